/*
 * Shows a scrollable list of buffs passed in as the first element of the popup's data whenever the
 * popup is enabled. Component, container and slot-prefab lookups are cached on the first enable.
 * BuildList detaches every cached slot, then reuses slots by 1-based index or instantiates new
 * ones, builds each from a Buf and reparents it under the container before resizing it. Closing
 * runs the optional callback before the popup closes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;


public class BufPopup : MonoBehaviour
{
    Popup basePopup = null;
    /// <summary>
    /// Invoked on close only when non-null.
    /// </summary>
    Action callback = null;

    Transform scrollContent;
    GameObject listitem;
    RectTransform scrollRect;

    Dictionary<int, GameObject> curRewardItemList = new Dictionary<int, GameObject>();

    int rewardCount = 0;

    void onStart()
    {
        if (basePopup == null)
        {
            basePopup = GetComponent<Popup>();
        }

        if (scrollContent == null)
        {
            scrollContent = transform.Find("스크롤/mask/내용");

            listitem = Resources.Load("UI/ListItem/BufSlot") as GameObject;

            scrollRect = scrollContent.GetComponent<RectTransform>();
        }
    }

    void OnEnable()
    {
        onStart();

        object[] data = basePopup.getData().data;

        // as yields null when the element is not a List<Buf>. In that case Build returns early,
        // leaving the previous slots and height untouched.
        List<Buf> tmpList = data[0] as List<Buf>;

        Build(tmpList);
    }

    void Build(List<Buf>bufList)
    {
        if (bufList == null)
        {
            return;
        }

        BuildList(bufList);

        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();

        if (callback != null)
        {
            callback();
        }

        basePopup.closePopup();
    }

    void onEnd()
    {

    }

    void initQuestSlot()
    {
        if (curRewardItemList.Count > 0)
        {
            foreach (GameObject item in curRewardItemList.Values)
            {
                // Only slots rebuilt in BuildList are reparented, so surplus cached slots stay
                // hidden from the list.
                item.transform.SetParent(null);
                item.GetComponent<BufSlot>().Clear();
            }
        }
    }

    void BuildList(List<Buf> rewardList)
    {
        initQuestSlot();

        // A null list is already filtered out by Build. An empty list leaves all slots detached
        // and the container height unchanged.
        if (rewardList == null || rewardList.Count <= 0)
        {
            return;
        }

        int idx = 1;

        rewardCount = 0;

        foreach (Buf item in rewardList)
        {
            GameObject tmp = null;
            BufSlot tmpSc = null;

            // Reuses the slot already created for this position instead of instantiating a new
            // one.
            if (curRewardItemList.ContainsKey(idx))
            {
                tmp = curRewardItemList[idx];
                tmpSc = tmp.GetComponent<BufSlot>();
            }
            else
            {
                tmp = (GameObject)Instantiate(listitem);
                curRewardItemList.Add(idx, tmp);
                tmpSc = tmp.GetComponent<BufSlot>();
            }

            tmpSc.Clear();

            tmpSc.Build(item);

            tmp.transform.SetParent(scrollContent);

            idx += 1;

            rewardCount += 1;
        }

        scrollUpdate();
    }

    void scrollUpdate()
    {
        float tmpSize = 0;

        if (rewardCount == 0)
        {
            tmpSize = 0;
        }
        else
        {
            // 35 units per buff plus 500: 6 buffs give 210 + 500 = 710.
            tmpSize = rewardCount * 35;
        }

        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, tmpSize + 500);
    }
}
