/*
 * Shows a two-tab ranking popup, with the player's own tower and war standings at the top and a
 * paged list of up to 20 ranked players below. OnEnable registers Build as RankLogic's ranking
 * callback, resets texts and paging buttons, and builds tab 1, page 1. Clicking a tab only sends a
 * rank request through RankLogic and resets the page; the view redraws when that callback runs
 * Build. Prev and next change the page and rebuild from the lists RankLogic already holds. Row
 * objects are pooled by position and reattached to trContent on each build.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RankPopup : MonoBehaviour
{
    private Popup basePopup;
    private System.Action callback;

    public GameObject[] btnClickTab;
    public GameObject[] btnSelectTab;

    public RectTransform trContent;
    public ScrollRect scrollRectT;

    public Text textTowerRank;
    public Text textTowerDetail1;
    public Text textTowerDetail2;

    public Text textWarRank;
    public Text textWarDetail;

    public Button btnPrev;
    public Button btnNext;
    public Text textPrev;
    public Text textNext;

    private Button btnOk;

    /// <summary>
    /// Tab 1 is the war ranking and tab 2 the tower ranking; BuildSlot and onClickTab choose their
    /// lists and requests by these values.
    /// </summary>
    private int curTab = 1;
    /// <summary>
    /// 1-based page number, with 20 rows per page.
    /// </summary>
    private int page = 1;

    Dictionary<int, GameObject> curListItem = new Dictionary<int, GameObject>();
    private int listCount = 0;

    void Awake()
    {
        basePopup = GetComponent<Popup>();
    }

    private void Clear()
    {
        textTowerRank.text = string.Empty;
        textTowerDetail1.text = string.Empty;
        textTowerDetail2.text = string.Empty;

        textWarRank.text = string.Empty;
        textWarDetail.text = string.Empty;

        btnPrev.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnPrev.interactable = false;
        btnNext.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnNext.interactable = false;
        textPrev.text = string.Empty;
        textNext.text = string.Empty;
    }

    void OnEnable()
    {
        // This is a plain assignment, so this popup holds the single RankLogic callback while
        // enabled; OnDisable clears it.
        RankLogic.onCallbackRankingPopup = Build;

        object[] obj = basePopup.getData().data;

        // Clear disables both paging buttons, and they stay disabled if BuildSlot finds no list.
        Clear();

        //탭
        curTab = 1;
        page = 1;

        Build();
    }

    void OnDisable()
    {
        RankLogic.onCallbackRankingPopup = null;
    }

    //Highlight 끄기
    void initTab()
    {
        //Highlight
        foreach (GameObject each in btnSelectTab)
        {
            each.GetComponent<CanvasRenderer>().gameObject.SetActive(false);
        }
    }

    public void onClickTab(int tab)
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        curTab = tab;

        // Nothing here rebuilds the view. The highlight and list change only when Build runs
        // through onCallbackRankingPopup.
        if (curTab == 1)
        {
            RankLogic.requestWarRank();
        }
        else if (curTab == 2)
        {
            RankLogic.requestTowerRank();
        }
            
        page = 1;
    }

    //상단 영역 갱신
    void procTab()
    {
        initTab();

        //탭 이펙트 갱신
        btnSelectTab[curTab - 1].GetComponent<CanvasRenderer>().gameObject.SetActive(true);
    }

    //Slot 작성
    private void BuildRank()
    {
        Build();
    }

    public void Build()
    {
        procTab();
        BuildOwnRank();
        BuildSlot();
        TextureLoader.loadComplete();
    }

    //내 최종 순위
    private void BuildOwnRank()
    {
        //Tower
        if (PlayerData.player.tower_rank > 0)
        {
            // Ranks above 999 show as "999+". A rank of 0 or below falls through to the no-rank
            // message.
            if (PlayerData.player.tower_rank > 999)
            {
                textTowerRank.text = L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", "999+");
            }
            else
            {
                textTowerRank.text = L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", PlayerData.player.tower_rank.ToString());
            }

            // tower_ladder is split by place value. Digits from 1e15 up give rankLayer, the next
            // five digits give rankReinCarnation, the next three give rankStage, and the lowest
            // seven are dropped; e.g. 2000050123000000 gives layer 2, reincarnation 5 and stage
            // 12.
            long rankLayer = PlayerData.player.tower_ladder / 1000000000000000L;
            long rankUpper5Num = PlayerData.player.tower_ladder % 1000000000000000L;
            long rankReinCarnation = rankUpper5Num / 10000000000;
            rankUpper5Num = rankUpper5Num % 10000000000;
            long rankStage = rankUpper5Num / 10000000;

            // The reincarnation text is appended only when that field is above zero.
            if (rankReinCarnation > 0) {
                textTowerDetail1.text = L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL1", rankLayer.ToString()) + " " + L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL3", rankReinCarnation.ToString());
            }
            else
            {
                textTowerDetail1.text = L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL1", rankLayer.ToString());
            }
            
            textTowerDetail2.text = L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL2", rankStage.ToString());
        }
        else
        {
            textTowerRank.text = string.Empty;
            textTowerDetail1.text = L.get("ID_POPUP_RANK_MSG_NO_RANK_TOWER_ALERT_MSG");
            textTowerDetail2.text = string.Empty;
        }

        //Arena
        if (PlayerData.player.war_rank > 0)
        {
            if (PlayerData.player.war_rank > 999)
            {
                textWarRank.text = L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", "999+");
            }
            else
            {
                textWarRank.text = L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", PlayerData.player.war_rank.ToString());
            }
            
            // war_ladder is split the same way. Digits from 1e13 up give win and the five digits
            // from 1e8 to 1e12 give draw; e.g. 300001000000000 gives win 30 and draw 10.
            long win = PlayerData.player.war_ladder / 10000000000000L;
            long lose = PlayerData.player.war_ladder % 10000000000000L;
            long draw = lose / 100000000L;
            lose = lose % 100000000L;
            long battleCnt = lose / 1000000L;
            int rate = 0;
            
            // rate is win / (draw + win) as a truncated percentage, and the zero check avoids
            // dividing by zero; win 30 and draw 10 give 75.
            if (draw + win == 0) rate = 0;
            else {
            	rate = (int)(((float)win / (float)(draw + win)) * 100);
            }

            textWarDetail.text = L.get("ID_COMMON_RANK_MSG_WAR_RANK_DETAIL", win.ToString(), draw.ToString(), rate.ToString() + "%");
        }
        else
        {
            textWarRank.text = string.Empty;
            textWarDetail.text = L.get("ID_POPUP_RANK_MSG_NO_RANK_WAR_ALERT_MSG");
        }
    }

    //Slot init
    void initListSlot()
    {
        // Detaches and clears every pooled slot, so only the current page's rows end up under
        // trContent.
        if (curListItem.Count > 0)
        {
            foreach (GameObject each in curListItem.Values)
            {
                each.transform.SetParent(null);
                each.GetComponent<RankSlot>().Clear();
            }
        }
    }

    //List 작성
    void BuildSlot()
    {
        initListSlot();

        List<RankPlayer> rankList = null;

        //Build
        if (curTab == 1)
        {
            rankList = RankLogic.warRankList;
        }
        else if (curTab == 2)
        {
            rankList = RankLogic.towerRankList;
        }

        // With no list, the method returns before the paging buttons, labels and content height
        // are updated.
        if (rankList == null || rankList.Count <= 0)
        {
            return;
        }

        int real_index = 1;
        listCount = 0;

        int rank = 0;
        // Page 2 covers indices 20 to 39, so textPrev reads 21 and textNext reads 40.
        int startRank = (page - 1) * 20;
        int endRank = startRank + 20;

        //20명씩..
        int listCnt = rankList.Count;

        if (startRank <= 0)
        {
            btnPrev.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnPrev.interactable = false;
        }
        else
        {
            btnPrev.GetComponent<Image>().material = null;
            btnPrev.interactable = true;
        }
        
        // Next is enabled only when entries exist past endRank. With 35 entries, page 1 enables it
        // and page 2 disables it.
        if (endRank >= listCnt)
        {
            btnNext.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnNext.interactable = false;
        }
        else
        {
            btnNext.GetComponent<Image>().material = null;
            btnNext.interactable = true;
        }

        textPrev.text = L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", (startRank + 1).ToString ());
        textNext.text = L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", endRank.ToString());

        // Entries before startRank are counted and skipped, and the loop stops at endRank, so at
        // most 20 slots are filled.
        foreach (RankPlayer data in rankList)
        {
            if (rank < startRank)
            {
                rank++;
                continue;
            }
            else if (rank >= endRank)
            {
                break;
            }
            else
            {
                rank++;
            }

            GameObject root = null;
            RankSlot logic = null;

            // Slot N on this page reuses pool entry N, and new slots are instantiated from the
            // rank_slot prefab.
            if (curListItem.ContainsKey(real_index))
            {
                root = curListItem[real_index];
                logic = root.GetComponent<RankSlot>();
            }
            else
            {
                root = Instantiate(PrefabLoader.load("rank_slot")) as GameObject;
                curListItem.Add(real_index, root);
                logic = root.GetComponent<RankSlot>();
            }

            logic.Build(data, curTab);
            logic.gameObject.transform.SetParent(trContent);

            real_index++;
            listCount++;
        }

        float height = 0f;

        if(listCount == 0)
        {
            height = 0f;
        }
        else
        {
            // Each row takes 105 units (75 + 30), so a full page of 20 gives 2100.
            height = listCount * (75 + 30);
        }

        // The scroll jumps back to the top on every rebuild, including page changes.
        scrollRectT.verticalNormalizedPosition = 1f;
        trContent.sizeDelta = new Vector2(trContent.sizeDelta.x, height);
        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		basePopup.closePopup();
    }

    public void onClickPrev()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        page--;

        // Rebuilds from RankLogic's current lists without sending a new request.
        Build();
    }

    public void onClickNext()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        page++;

        Build();
    }
}
