/*
 * Fills a scrollable popup list with one slot per war grade each time the popup is enabled.
 * onStart caches the Popup component, the list container, its RectTransform and the slot prefab
 * loaded from Resources, and only does so on the first enable. BuildList detaches every cached
 * slot, then reuses or instantiates one slot per grade, builds it and reparents it under the
 * container. scrollUpdate then sizes the container from the number of slots built.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;


public class BattleRewardPopup : MonoBehaviour
{
    Popup basePopup = null;

    Transform scrollContent;
    GameObject listitem;
    RectTransform scrollRect;

    /// <summary>
    /// Slots keyed by 1-based position; a slot created for position 3 is reused whenever a later
    /// build has at least 3 grades.
    /// </summary>
    Dictionary<int, GameObject> curRewardItemList = new Dictionary<int, GameObject>();

    Vector3 posPuzzle;

    int rewardCount = 0;

    void onStart()
    {
        if (basePopup == null)
        {
            basePopup = GetComponent<Popup>();
        }

        if (scrollContent == null)
        {
            scrollContent = transform.Find("스크롤/마스크/리스트");

            listitem = Resources.Load("UI/ListItem/BattlePreRewardSlot") as GameObject;

            scrollRect = scrollContent.GetComponent<RectTransform>();

            posPuzzle = new Vector3(scrollContent.transform.position.x, scrollContent.transform.position.y, scrollContent.transform.position.z);
        }
    }

    void OnEnable()
    {
        onStart();

        object[] data = basePopup.getData().data;

        Build();
    }

    void Build()
    {
        BuildList();

        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();

        basePopup.closePopup();
    }

    void onEnd()
    {

    }

    void initRewardSlot()
    {
        if (curRewardItemList.Count > 0)
        {
            foreach (GameObject item in curRewardItemList.Values)
            {
                // Detaching first means cached slots beyond the new list length stay out of the
                // container. For example, with 5 cached slots and 3 grades, slots 4 and 5 remain
                // unparented.
                item.transform.SetParent(null);
                item.GetComponent<BattleRewardSlot>().OnClear();
            }
        }
    }

    void BuildList()
    {
        initRewardSlot();

        List <WarGrade>rewardList = WarData.getWarGradeList();

        // Slots are already detached at this point, so the list shows empty. scrollUpdate is
        // skipped, so the container keeps its previous height.
        if (rewardList == null || rewardList.Count <= 0)
        {
            return;
        }

        int idx = 1;

        rewardCount = 0;

        foreach (WarGrade item in rewardList)
        {
            GameObject tmp = null;
            BattleRewardSlot tmpSc = null;

            if (curRewardItemList.ContainsKey(idx))
            {
                tmp = curRewardItemList[idx];
                tmpSc = tmp.GetComponent<BattleRewardSlot>();
            }
            else
            {
                tmp = (GameObject)Instantiate(listitem);
                curRewardItemList.Add(idx, tmp);
                tmpSc = tmp.GetComponent<BattleRewardSlot>();
            }

            tmpSc.OnClear();
            tmpSc.Build(item);
            // SetParent appends the slot as the last child, so display order follows the grade
            // list order.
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
            // 108 units per slot plus the 500 added below: 4 grades give 432 + 500 = 932. Width is
            // left unchanged.
            tmpSize = rewardCount * 108;
        }

        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, tmpSize + 500);

        // Forces the canvases to recalculate immediately, so the new container size takes effect
        // before the next frame.
        Canvas.ForceUpdateCanvases();
    }

    public void openHelp()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
    }
}
