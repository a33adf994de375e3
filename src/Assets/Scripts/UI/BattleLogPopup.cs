/*
 * Lists the records in WarData.logList in a vertical scroll, or shows a blank-state message when
 * there are none. onStart finds the list transform by child path and loads the slot prefab once,
 * and every enable rebuilds the list. Slot objects are pooled by position and reused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class BattleLogPopup : MonoBehaviour {
    private Popup basePopup;
    private Transform scrollContent;
    private GameObject listitem;
    private RectTransform scrollRect;
    private Vector3 posPuzzle;

    public GameObject  objBlank;
    public Text textMsg;

    private int rewardCount;
    private Dictionary<int, GameObject> curLogItemList = new Dictionary<int, GameObject>();

    private void onStart() {

        if (basePopup == null) {
            basePopup = this.GetComponent<Popup>();
        }

        if (scrollContent == null) {
            // The lookup and prefab load run only while scrollContent is null; scrollRect is the
            // list transform's own RectTransform.
            scrollContent = this.transform.Find("스크롤/마스크/리스트");
            listitem = Resources.Load("UI/ListItem/BattleLogSlot") as GameObject;
            scrollRect = scrollContent.GetComponent<RectTransform>();
            posPuzzle = new Vector3(scrollContent.transform.position.x, scrollContent.transform.position.y
            , scrollContent.transform.position.z);
        }

        objBlank.SetActive(false);
    }


    private void OnEnable() {
        onStart();
        this.Build();
    }

    private void Build() {       

        BuildList();
        TextureLoader.loadComplete();
    }

    public void onClose() {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        basePopup.closePopup();
    }

    private void onEnd() {
    }

    private void initRewardSlot() {

        
        if (curLogItemList.Count > 0) {
            foreach (GameObject g in curLogItemList.Values) {
                g.transform.SetParent(null);
                g.GetComponent<BattleLogSlot>().Clear();
            }
        }
    }

    private void BuildList() {

        initRewardSlot();        

        List<WarRecord> list = WarData.logList;
        // For a null or empty list the blank message is shown; the slots detached above stay
        // hidden.
        if(list == null || list.Count <= 0) {
            objBlank.SetActive(true);
            textMsg.text = L.get("ID_COMMON_CONST_MSG_BATTLE_LOG_NONE");
            return;
        }
        objBlank.SetActive(false);

        int listCnt = 1;
        rewardCount = 0;
        foreach (WarRecord wr in list) {

            GameObject g = null;
            BattleLogSlot s = null;

            // listCnt is the 1-based key, so the n-th record reuses the slot built for position n.
            if (curLogItemList.ContainsKey(listCnt)) {
                g = curLogItemList[listCnt];
                s = g.GetComponent<BattleLogSlot>();
            } else {
                g = (GameObject)Instantiate(listitem);
                curLogItemList.Add(listCnt, g);
                s = g.GetComponent<BattleLogSlot>();
            }
            s.Clear();
            
            s.Build(wr);

            g.transform.SetParent(scrollContent);            

            listCnt++;
            rewardCount++;
        }

        scrollUpdate();
    }

    /// <summary>
    /// The height is 131 per record plus 500; for example, 4 records give 1024. ForceUpdateCanvases
    /// applies it immediately.
    /// </summary>
    private void scrollUpdate() {
		float 	sz = 0;
		if (rewardCount == 0) {
			sz = 0;
		} else {
			sz = (rewardCount * 131);
		}
		scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, (sz + 500));
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Only plays a click sound.
    /// </summary>
    public void openHelp() {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
    }
}
