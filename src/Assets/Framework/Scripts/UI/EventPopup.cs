/*
 * Shows the currently valid events as a tab list, with the selected event's details beside it.
 * OnEnable loads the slot prefabs and builds the tabs with BuildTabData, which also picks curIdx
 * from the event passed in the popup data. Build then refreshes the tab highlight and the right
 * side. Tab clicks and EventMain.eventUpdater both call Build again with the shared curIdx.
 * BuildRight picks a header layout by banner, then either lays out quest slots for "quest_event"
 * events or sizes the content from value2. Tab buttons and quest slots are cached by position and
 * reused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

public class EventPopup: MonoBehaviour
{
    public RectTransform    trContentTab;
    public ScrollRect       scrollRectTab;
    public RectTransform    trContentQuest;
    public RectTransform    trContentNest;
    public ScrollRect       scrollRectQuest;

    public GameObject       objBanner;
    public GameObject       objTopTitle;
    public GameObject       objMidTitle;

    public Text             textTitle;
    public Text             textDate;
    public Text             textDetail;

    public Text             textTitleSe;
    public Text             textDateSe;
    public Text             textDetailSe;

    public RawImage         imgBanner;

    private Popup basePopup;
    private System.Action callback;

    /// <summary>
    /// Tab and quest slot prefabs, loaded from Resources on the first enable and kept for later
    /// ones.
    /// </summary>
    private GameObject objTabButton = null;
    private GameObject objQuestSlot = null;
    /// <summary>
    /// Tab buttons and quest slots cached by 1-based position and reused across rebuilds; only new
    /// positions instantiate a prefab.
    /// </summary>
    private Dictionary<int, GameObject> curTabButtonItemList = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> curQuestItemList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Maps 1-based tab position to its event; rebuilt by BuildTabData and read by BuildRight with
    /// curIdx.
    /// </summary>
    private Dictionary<int, GameEvent> tabDict = new Dictionary<int, GameEvent>();

    GameEvent selectEvent       = null;

    /// <summary>
    /// 1-based key of the selected tab in both tabDict and curTabButtonItemList; procTab and
    /// BuildRight throw KeyNotFoundException if it is not a key there.
    /// </summary>
    private int curIdx          = 0;
	private int tabCount        = 0;
    private int questCount      = 0;

    void Awake()
    {
        basePopup = GetComponent<Popup>();
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        object[] datas = basePopup.getData().data;
        // Added here and removed in OnDisable, so each enabled period holds one handler and
        // EventMain updates rebuild the view.
        EventMain.eventUpdater += Build;
        selectEvent = datas[0] as GameEvent;
        if (objTabButton == null)
        {
            objTabButton = Resources.Load("UI/Slot/TabButton") as GameObject;
        }
        if (objQuestSlot == null)
        {
            objQuestSlot = Resources.Load("UI/Slot/EventQuestSlot") as GameObject;
        }
        bool tabData = BuildTabData();
        // The right side is built at once only when an event was passed in and at least one valid
        // event exists; otherwise it waits for a tab click or an update.
        if (selectEvent != null && tabData)
        {
            Build();
        }
    }

    void OnDisable()
    {
        EventMain.eventUpdater -= Build;
    }
    
    private void initTablSlot()
    {
		if (curTabButtonItemList.Count > 0)
		{
            foreach (GameObject goicon in curTabButtonItemList.Values)
            {
                goicon.transform.SetParent(null);
                goicon.GetComponent<TabButton>().Clear();
            }
        }
    }

    /// <summary>
    /// Rebuilds the tabs from EventMain.getValidEvents and returns false when there are none,
    /// leaving the tab objects untouched. curIdx becomes the position of selectEvent, or 1 if it is
    /// null or not found. E.g. valid events with ids 7, 9 and 12 and selectEvent id 9 give tabs 1
    /// to 3 and curIdx 2.
    /// </summary>
    private bool BuildTabData()
    {
        List<GameEvent> listData = EventMain.getValidEvents();
        tabDict.Clear();
        if (listData.Count <= 0)
            return false;
        int idx = 1;
        curIdx = 1;
        foreach (GameEvent geVent in listData)
        {
            if (selectEvent != null && geVent.id == selectEvent.id)
                curIdx = idx;
            tabDict.Add(idx, geVent);
            idx++;
        }
        
        // All cached buttons are detached and cleared first, then re-parented in order, so surplus
        // buttons from a longer earlier list stay out of the tab list.
        initTablSlot();
        int iIDX = 1;
        tabCount = 0;
        foreach (GameEvent geVent in tabDict.Values)
        {
            GameObject goIcon = null;
            TabButton curItemLog = null;
            if (curTabButtonItemList.ContainsKey(iIDX))
            {
                goIcon = curTabButtonItemList[iIDX];
                curItemLog = goIcon.GetComponent<TabButton>();
            }
            else
            {
                goIcon = Instantiate(objTabButton) as GameObject;
                curTabButtonItemList.Add(iIDX, goIcon);
                curItemLog = goIcon.GetComponent<TabButton>();
            }
            curItemLog.Clear();
            // onClickTab is handed to each button; the int it receives becomes curIdx.
            curItemLog.Build(iIDX, geVent, onClickTab);
            goIcon.transform.SetParent(trContentTab);
            iIDX += 1;
            tabCount += 1;
        }

        float rectHgh = 0;
        if (tabCount == 0)
            rectHgh = 0;
        else
            rectHgh = tabCount * 40;

        scrollRectTab.verticalNormalizedPosition = 1;
        trContentTab.sizeDelta = new Vector2(trContentTab.sizeDelta.x, 0);
        return true;
    }

    private void onClickTab(int selectIdx)
    {
        curIdx = selectIdx;
        Build();
    }

    void Clear()
    {
        objBanner.SetActive(false);
        objTopTitle.SetActive(false);
        objMidTitle.SetActive(false);
    }

    /// <summary>
    /// Order matters: Clear hides every header object, initTab turns all tabs off and procTab turns
    /// the selected one on, then BuildRight activates the header layout for the selected event.
    /// </summary>
    void Build()
    {
        Clear();
        initTab();
        procTab();
        BuildRight();
        TextureLoader.loadComplete();
    }
    
    private void initTab()
    {
        if (curTabButtonItemList.Count > 0)
        {
            foreach (GameObject goicon in curTabButtonItemList.Values)
            {
                goicon.GetComponent<TabButton>().turnOff();
            }
        }
    }

    private void procTab()
    {
        TabButton curItemLog = curTabButtonItemList[curIdx].GetComponent<TabButton>();
        curItemLog.turnOn();
    }

    private void BuildRight()
    {
        GameEvent geVent = tabDict[curIdx];

        // With a non-empty banner1 the banner layout is used: the image loads from the web, the
        // mid title shows and the quest area starts at y -430. Otherwise the top title shows and
        // the area starts at y -302.
        if (geVent.banner1 != null && geVent.banner1.Length > 0)
        {
            objBanner.SetActive(true);
            ImageLoader.LoadTextureWeb(geVent.banner1, imgBanner);

            objMidTitle.SetActive(true);

            textTitleSe.text = geVent.title;
            textDetailSe.text = geVent.detail;

            StringBuilder tempDate = new StringBuilder();
            // The date line is the localized prefix, then the start and end times without seconds,
            // joined by " - ".
            tempDate.Append(L.get("ID_POPUP_EVENT_MSG_DATE_NOTICE_PREFIX")).Append(" ");
            tempDate.Append(ClientTime.getTimeToStrNoSec(geVent.start_at)).Append(" - ");
            tempDate.Append(ClientTime.getTimeToStrNoSec(geVent.end_at));

            textDateSe.text = tempDate.ToString();

            trContentNest.anchoredPosition = new Vector2(trContentNest.anchoredPosition.x, -430f);
        }
        else
        {
            objTopTitle.SetActive(true);

            textTitle.text = geVent.title;
            textDetail.text = geVent.detail;

            StringBuilder tempDate = new StringBuilder();
            tempDate.Append(L.get("ID_POPUP_EVENT_MSG_DATE_NOTICE_PREFIX")).Append(" ");
            tempDate.Append(ClientTime.getTimeToStrNoSec(geVent.start_at)).Append(" - ");
            tempDate.Append(ClientTime.getTimeToStrNoSec(geVent.end_at));

            textDate.text = tempDate.ToString();

            trContentNest.anchoredPosition = new Vector2(trContentNest.anchoredPosition.x, -302f);
        }
        
        // Quest slots from the previous event are detached first, so a non-quest event shows none.
        initQuestSlot();

        if (geVent.type != "quest_event")
        {
            scrollRectQuest.verticalNormalizedPosition = 1;
            int val = 0;
            if(geVent.value2 != null && geVent.value2.Length > 0)
            {
                // TryParse leaves 0 for text that is not an integer; e.g. "120" gives a height of
                // 620 and "abc" gives 500.
                int.TryParse(geVent.value2, out val);
            }
            else
            {
                val = 0;
            }
            trContentQuest.sizeDelta = new Vector2(trContentQuest.sizeDelta.x, 500 + val);
            return;
        }
        else
        {
            BuildQuestSlot(geVent);
        }
    }
    
    private void initQuestSlot()
    {
        if (curQuestItemList.Count > 0)
        {
            foreach (GameObject goicon in curQuestItemList.Values)
            {
                goicon.transform.SetParent(null);
                goicon.GetComponent<EventQuestSlot>().Clear();
            }
        }
    }

    /// <summary>
    /// Shows one quest slot for each of value1 and value2 that parses to a positive number.
    /// int.Parse throws FormatException for non-empty text that is not an integer. Slots take keys
    /// in order, so when value1 is 0 the value2 slot uses key 1.
    /// </summary>
    private void BuildQuestSlot(GameEvent curEvent)
    {
        int val1 = 0;
        int val2 = 0;

        if(curEvent.value1 != null && curEvent.value1.Length > 0)
        {
            val1 = int.Parse(curEvent.value1);
        }

        if(curEvent.value2 != null && curEvent.value2.Length > 0)
        {
            val2 = int.Parse(curEvent.value2);
        }
        

        int iIDX = 1;
        GameObject goIcon = null;
        EventQuestSlot curItemLog = null;
        int tempQuestCnt = 0;
        if (val1 > 0)
        {
            if (!curQuestItemList.ContainsKey(iIDX))
            {
                goIcon = Instantiate(objQuestSlot) as GameObject;
                curQuestItemList.Add(iIDX, goIcon);
                curItemLog = goIcon.GetComponent<EventQuestSlot>();

            }
            else
            {
                goIcon = curQuestItemList[iIDX];
                curItemLog = goIcon.GetComponent<EventQuestSlot>();
            }
            curItemLog.Build(val1);
            goIcon.transform.SetParent(trContentNest);
            iIDX += 1;
            tempQuestCnt += 1;
        }

        if (val2 > 0)
        {
            if (!curQuestItemList.ContainsKey(iIDX))
            {
                goIcon = Instantiate(objQuestSlot) as GameObject;
                curQuestItemList.Add(iIDX, goIcon);
                curItemLog = goIcon.GetComponent<EventQuestSlot>();

            }
            else
            {
                goIcon = curQuestItemList[iIDX];
                curItemLog = goIcon.GetComponent<EventQuestSlot>();
            }
            curItemLog.Build(val2);

            goIcon.transform.SetParent(trContentNest);
            tempQuestCnt += 1;
        }

        scrollRectQuest.verticalNormalizedPosition = 1;
        
        // Height is 360 plus 121 per slot shown: 360 for none, 481 for one, 602 for two.
        trContentQuest.sizeDelta = new Vector2(trContentQuest.sizeDelta.x, 360 + (121 * tempQuestCnt));
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }
}
