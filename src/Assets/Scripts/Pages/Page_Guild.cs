/*
 * Drives the guild page. A player without a guild sees a searchable guild list. A member sees four
 * tabs: guild list, chat timeline with a banquet panel, member list and join requests. OnEnable
 * picks the starting tab from PlayerData, requests data from GuildLogic and PlayerLogic, and
 * subscribes Build, procTab and BuildTimeLine to data events that OnDisable removes again. Build
 * decides the mode from guild membership and calls procTab, which hides every panel, shows the
 * ones curTab needs and calls the matching Build method. Each list reuses pooled slot objects
 * keyed by 1-based position, and scrollUpdate sizes the scroll content from the item count the
 * last build stored.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Page_Guild : MonoBehaviour
{
    /// <summary>
    /// Set back to true on every enable; scrollUpdate sets it to false when the timeline tab is
    /// laid out.
    /// </summary>
    private bool isFirstLine = true;

    // 페이지 분기
    private int curTab;
    /// <summary>
    /// curTab is 1 for the guild list, 2 for the timeline, 3 for members and 4 for join requests,
    /// and it indexes the tab arrays as curTab - 1. curMode is 1 for a player without a guild and 2
    /// for a member, and stays 0 until Build first runs.
    /// </summary>
    private int curMode;

    // Tab 종류
    public GameObject[] btnClickTab = null;
    /// <summary>
    /// btnSelectTab holds the selected look of each tab and btnClickTab the clickable one; index i
    /// belongs to tab i + 1, so index 3 is the join request tab.
    /// </summary>
    public GameObject[] btnSelectTab = null;

    // 스크롤 연맹리스트
    public GameObject objScrollList = null;
    public GameObject objMembnerlList = null;
    public GameObject objReqList = null;
    public GameObject objSilverPanel = null;

    private SilverPanel silverPanel;
    public CashPanel cashPanel;

    private Transform guildScrollContent = null;
    private GameObject guildListitem = null;
    /// <summary>
    /// Pool of guild list slots keyed by 1-based position in the last built list. Entries are never
    /// removed, so the pool grows to the longest list shown and is reused afterwards.
    /// </summary>
    private Dictionary<int, GameObject> curGuildListItem = new Dictionary<int, GameObject>();
    private RectTransform scrollRectGuildList = null;
    private Vector3 posGuildList;

    // 왼쪽 연맹 리스트(공용 패널)
    public GameObject midBoundaryPanel;
    public GameObject listRightPanel;
    public InputField inputSearch;
    public Button btnMakeGUild;

    // 연맹원
    private Transform scrollMemberContent = null;
    private GameObject memberListitem = null;
    private Dictionary<int, GameObject> curGuildMemberListItem = new Dictionary<int, GameObject>();
    private RectTransform memberScrollRect = null;

    // 오른쪽 연맹원 패널(공용 패널)
    public GameObject guildMemberRighrPanel;
    /// <summary>
    /// Shared right-side guild panel, filled from GuildData.guild by BuildGuildMemberList and
    /// BuildTimeLine; initAll disables each text and image until one of them runs.
    /// </summary>
    public RawImage imgSdChar;
    public Text textGuildName;
    public Text textGuildLevel;
    public Text textGuildRank;
    public Text textGuildPoint;
    public Text textGuildMember;
    public Text textGuildNotice;

    // 연맹 가입요청
    private Transform scrollReqContent = null;
    private GameObject rwqListitem = null;
    private Dictionary<int, GameObject> curGuildReqListItem = new Dictionary<int, GameObject>();
    private RectTransform reqScrollRect = null;
    private Vector3 posReq;

    // 오른쪽 가입요청 패널(공용 패널)
    public GameObject guildReqRighrPanel;
    public Button btnAllCance;

    // 공용 빈 패널
    public GameObject objBlank;
    public Text textBlankMsg;

    // 타임라인 연맹창
    public GameObject objTimeLine;
    private Transform scrollLineContent = null;
    private GameObject msgListitem = null;
    private Dictionary<int, GameObject> curChatListItem = new Dictionary<int, GameObject>();
    private RectTransform lineScrollRect = null;
    public ScrollRect scrollTimeLineRect;
    private Vector3 posLine;

    // 채팅
    public InputField inputMsg;

    // 연맹 레벨
    public RectTransform trGauge;

    // 연회장
    public GameObject objBanq;
    /// <summary>
    /// Banquet panel fields, filled in BuildTimeLine from the banquet GuildData returns.
    /// </summary>
    public Text textBufName;
    public Text textOpenName;
    public RawImage imgGradeIconMaster;
    public RawImage imgGradeIconSubMaster;
    public Text textInCount;
    public Text textGrade;
    public Button btnJoin;
    public Text textRemain;
    public Text textSilverJoin;

    // 전역 변수
    private int guildListCount;
    /// <summary>
    /// Item counts from the latest build of each list, read by scrollUpdate to size the matching
    /// scroll content.
    /// </summary>
    private int guildMemberListCount;
    private int guildReqListCount;
    private int chatCount;
    private int prevCount;

    /// <summary>
    /// Public entry that hides every panel; procTab calls it first, so each tab starts from an
    /// empty page.
    /// </summary>
    public void onClear()
    {
        initAll();
    }

    /// <summary>
    /// Hides the lists, side panels, search box, make button, guild texts, blank message, timeline
    /// and banquet panel; procTab then turns back on only what the current tab needs.
    /// </summary>
    private void initAll()
    {
        objScrollList.SetActive(false);
        objMembnerlList.SetActive(false);
        objReqList.SetActive(false);
        midBoundaryPanel.SetActive(false);
        listRightPanel.SetActive(false);
        
        inputSearch.enabled = false;
        btnMakeGUild.gameObject.SetActive(false);

        guildMemberRighrPanel.SetActive(false);
        imgSdChar.enabled = false;
        textGuildName.enabled = false;
        textGuildLevel.enabled = false;
        textGuildRank.enabled = false;
        textGuildPoint.enabled = false;
        textGuildMember.enabled = false;
        textGuildNotice.enabled = false;

        guildReqRighrPanel.SetActive(false);
        btnAllCance.gameObject.SetActive(false);

        objBlank.SetActive(false);

        objTimeLine.SetActive(false);

        objBanq.SetActive(false);

    }

    // Use this for initialization
    void OnEnable()
    {
        // A player with a guild_id above zero starts on the timeline tab, so chat and banquet data
        // are requested now; everyone else starts on the guild list.
        if (PlayerData.player.guild_id > 0)
        {
            curTab = 2;
            GuildLogic.reqSendList();
            PlayerLogic.reqBanqList();
        }
        else
        {
            curTab = 1;
        }

        // onStart must run before Build, because the builds and scrollUpdate use the transforms
        // and prefabs it looks up.
        onStart();
        isFirstLine = true;

        // Each handler added here is removed in OnDisable. Without that pairing, a disabled page
        // would keep rebuilding on data events, and re-enabling would add duplicate handlers.
        PlayerData.onCallBack += Build;
        GuildData.guildListUpdater += procTab;
        GuildData.chatUpdater += BuildTimeLine;

        // Page 1 of the guild list is requested on every enable in either mode; Build then draws
        // whatever data is already cached.
        GuildLogic.reqGuildList(1);
        Build();
    }

    void OnDisable()
    {
        PlayerData.onCallBack -= Build;
        GuildData.guildListUpdater -= procTab;
        GuildData.chatUpdater -= BuildTimeLine;

        // Setting both GuildData timers to -1 matches what procTab does for every tab except the
        // timeline.
        GuildData.chatTimer.setCount(-1);
        GuildData.banqTimer.setCount(-1);
        onEnd();
    }

    /// <summary>
    /// Runs on enable and on each PlayerData.onCallBack, so the mode follows membership as it
    /// changes. If curMode is 1 and the player now has a guild id, the page jumps to tab 2,
    /// requests its data and sets curMode to 2. A player without a guild gets curMode 1 and tab 1.
    /// On the first enable curMode is still 0, so no second request is sent.
    /// </summary>
    private void Build()
    {
        Player player = PlayerData.get();

        if(player.guild_id > 0)
        {
            // 연맹 마을
            if (curMode == 1)
            {
                curTab = 2;
                GuildLogic.reqSendList();
                PlayerLogic.reqBanqList();
            }
            curMode = 2;
        }
        else
        {
            // 연맹 미가입 마을
            curMode = 1;
        }

        if (curMode == 1)
        {
            curTab = 1;
        }

        // Silver and cash displays are refreshed on every build, so amounts changed by guild
        // actions show at once.
        objSilverPanel.GetComponent<SilverPanel>().Build(player.silver, true);
        cashPanel.Build(player.cash, true);

        procTab();
    }

    /// <summary>
    /// Finds each scroll content by hierarchy path under this page, loads its item prefab from
    /// Resources and caches its RectTransform. Each block runs only while its guard field is still
    /// null, so later enables reuse the cached objects.
    /// </summary>
    public void onStart()
    {
        if (scrollMemberContent == null)
        {
            guildScrollContent = transform.Find("스크롤-리스트/마스크/리스트화면");
            guildListitem = Resources.Load("UI/ListItem/GuildListItem") as GameObject;
            scrollRectGuildList = guildScrollContent.GetComponent<RectTransform>();
            posGuildList = new Vector3(guildScrollContent.transform.position.x,
                                       guildScrollContent.transform.position.y,
                                       guildScrollContent.transform.position.z);
        }

        if (scrollMemberContent == null)
        {
            scrollMemberContent = transform.Find("스크롤-연맹원/마스크/리스트화면");
            memberListitem = Resources.Load("UI/ListItem/GuildMemberListItem") as GameObject;
            memberScrollRect = scrollMemberContent.GetComponent<RectTransform>();
        }

        if (scrollReqContent == null)
        {
            scrollReqContent = transform.Find("스크롤-가입요청/마스크/요청리스트화면");
            rwqListitem = Resources.Load("UI/ListItem/GuildRequestListItem") as GameObject;
            reqScrollRect = scrollReqContent.GetComponent<RectTransform>();
            posReq = new Vector3(scrollReqContent.transform.position.x,
                                       scrollReqContent.transform.position.y,
                                       scrollReqContent.transform.position.z);
        }

        if (scrollLineContent == null)
        {
            scrollLineContent = transform.Find("타임라인/스크롤-타임라인/마스크/라인화면");
            msgListitem = Resources.Load("UI/Slot/TimeSlot") as GameObject;
            lineScrollRect = scrollLineContent.GetComponent<RectTransform>();
            posLine = new Vector3(scrollLineContent.transform.position.x,
                                       scrollLineContent.transform.position.y,
                                       scrollLineContent.transform.position.z);
        }

        if (silverPanel == null)
        {
            silverPanel = objSilverPanel.GetComponent<SilverPanel>();
        }
       
    }

    /// <summary>
    /// Pairs with OnDisable and passes the shutdown on to the silver panel.
    /// </summary>
    public void onEnd()
    {
        objSilverPanel.GetComponent<SilverPanel>().OnEnd();
    }

    /// <summary>
    /// Hides both button sets for every tab; procTab then shows the ones the mode and tab need.
    /// </summary>
    private void initTab()
    {
        for (int i = 0; i < btnSelectTab.Length; i++)
        {
            btnSelectTab[i].GetComponent<CanvasRenderer>().gameObject.SetActive(false);
        }

        for (int i = 0; i < btnClickTab.Length; i++)
        {
            btnClickTab[i].GetComponent<CanvasRenderer>().gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Subscribed to GuildData.guildListUpdater, so it redraws the current tab whenever that event
    /// fires; onClickTab also calls it right after changing curTab. curTab must be between 1 and
    /// the length of btnSelectTab, because it indexes the array as curTab - 1.
    /// </summary>
    public void procTab()
    {
        onClear();
        initTab();

        btnSelectTab[curTab - 1].GetComponent<CanvasRenderer>().gameObject.SetActive(true);

        // Without a guild only the list view exists: no clickable tabs are shown, just the
        // selected tab 1.
        if (curMode == 1)
        {
            objScrollList.SetActive(true);
            midBoundaryPanel.SetActive(true);
            listRightPanel.SetActive(true);

            inputSearch.enabled = true;
            btnMakeGUild.gameObject.SetActive(true);

            // The timers are set to -1 here, and TextureLoader.loadComplete is called on every tab
            // path. This pairs with the TextureLoader.startLoading call onClickTab makes before
            // switching.
            BuildGuildList();
            GuildData.chatTimer.setCount(-1);
            GuildData.banqTimer.setCount(-1);
            TextureLoader.loadComplete();
        }
        else
        {
            // 탭 개수만큼 활성화
            for (int i = 0; i < btnClickTab.Length; i++)
            {
                // Every tab is made clickable first; the current one is then hidden so only its
                // selected form shows.
                btnClickTab[i].GetComponent<CanvasRenderer>().gameObject.SetActive(true);
            }

            // 현재 선택된 탭 비활성화
            btnClickTab[curTab - 1].gameObject.SetActive(false);

            if (curTab == 1)
            {
                objScrollList.SetActive(true);
                midBoundaryPanel.SetActive(true);
                listRightPanel.SetActive(true);

                inputSearch.enabled = true;
                btnMakeGUild.gameObject.SetActive(true);

                BuildGuildList();
                GuildData.chatTimer.setCount(-1);
                GuildData.banqTimer.setCount(-1);
                TextureLoader.loadComplete();
            }
            else if (curTab == 2)
            {
                // The timeline is the only tab that leaves the chat and banquet timers untouched.
                objTimeLine.SetActive(true);
                guildMemberRighrPanel.SetActive(true);

                BuildTimeLine();
                TextureLoader.loadComplete();
            }
            else if (curTab == 3)
            {
                objMembnerlList.SetActive(true);
                guildMemberRighrPanel.SetActive(true);

                BuildGuildMemberList();
                GuildData.chatTimer.setCount(-1);
                GuildData.banqTimer.setCount(-1);
                TextureLoader.loadComplete();
            }
            else if (curTab == 4)
            {
                objReqList.SetActive(true);
                guildReqRighrPanel.SetActive(true);
                btnAllCance.gameObject.SetActive(true);

                BuildGuildReqList();
                GuildData.chatTimer.setCount(-1);
                GuildData.banqTimer.setCount(-1);
                TextureLoader.loadComplete();
            }


            // A guild whose is_public is zero or less hides tab 4 in both its forms, overriding
            // the loop above that made it visible.
            if (GuildData.guild != null)
            {
                if (GuildData.guild.is_public <= 0)
                {
                    if (btnClickTab[3].gameObject.activeSelf)
                    {
                        btnClickTab[3].gameObject.SetActive(false);
                    }

                    if (btnSelectTab[3].gameObject.activeSelf)
                    {
                        btnSelectTab[3].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tab 5 opens a popup and leaves curTab unchanged. Tabs 2 to 4 send fresh requests, then
    /// procTab redraws with the data cached at that moment. Tab 1 sends no request here.
    /// </summary>
    public void onClickTab(int tab)
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (tab == 5)
        {
            GameView.loadBasePopupDev();
            return;
        }

        if (tab == 4)
        {
            // Members with grade 1 are refused the request tab with a notice. When player_guild is
            // null the check is skipped and the tab opens.
            if (GuildData.player_guild != null)
            {
                if (GuildData.player_guild.grade == 1)
                {
                    GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_GUILD_NO_PRIV_DESC"));
                    return;
                }
            }

            TextureLoader.startLoading();
            GuildLogic.reqGuildReqList(PlayerData.get().guild_id);

        }
        else if (tab == 3)
        {
            TextureLoader.startLoading();
            GuildLogic.reqGuildMemberList();
        }
        else if (tab == 2)
        {
            TextureLoader.startLoading();
            GuildLogic.reqSendList();
            // The banquet list is refreshed along with the chat, because the timeline tab also
            // shows the banquet panel.
            PlayerLogic.reqBanqList();
        }

        curTab = tab;
        procTab();
    }

    public void onBack()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        GameView.loadPage("main");
    }

    public void onCLickBtnG()
    {
    }

    /// <summary>
    /// Detaches each pooled slot from the scroll content and clears it. Slots the next build does
    /// not reuse stay detached, which is how a shorter list drops its extra rows.
    /// </summary>
    private void initGuildListSlot()
    {
        if (curGuildListItem.Count > 0)
        {
            foreach (GameObject slot in curGuildListItem.Values)
            {
                slot.transform.SetParent(null);
                slot.GetComponent<GuildListItem>().Clear();
            }
        }
    }

    private void BuildGuildList()
    {
        initGuildListSlot();

        List<Guild> list = GuildData.getGuildList();
        // The shared blank panel is placed at (-159, -17), left of centre, for the list view; the
        // request tab puts the same object at (0, 0).
        if ((list == null) || (list.Count <= 0))
        {
            objBlank.GetComponent<RectTransform>().anchoredPosition = new Vector2(-159.0f, -17.0f);
            objBlank.SetActive(true);

            textBlankMsg.text = L.get("ID_PAGE_GUILD_MSG_NO_GUILD_BLANK_MSG");

            return;
        }

        // Sorts the cached list in place, highest contribution first, through compareCon.
        list.Sort(compareCon);

        // count is the 1-based pool key: slot n shows the nth guild, and a new slot is created
        // only when the pool has no entry for that position yet.
        int count = 1;
        guildListCount = 0;

        foreach (Guild item in list)
        {
            GameObject slot = null;
            GuildListItem slotScript = null;

            if (curGuildListItem.ContainsKey(count))
            {
                slot = curGuildListItem[count];
                slotScript = slot.GetComponent<GuildListItem>();
            }
            else
            {
                slot = Instantiate(guildListitem);
                curGuildListItem.Add(count, slot);

                slotScript = slot.GetComponent<GuildListItem>();
            }

            // Clear runs before Build so a reused slot drops what it showed for its previous
            // guild.
            slotScript.Clear();
            slotScript.Build(item);


            // Each slot is attached under the content in loop order, so the sorted order is the
            // display order.
            slot.transform.SetParent(guildScrollContent);

            count++;
            guildListCount++;
        }

        scrollUpdate();

        // 자신이 가입한 길드가 있다면 길드 생성하기 버튼 비활성
        Player player = PlayerData.get();
        // A player already in a guild gets a grayed, non-interactable make button;
        // onClickGuildMake checks the same condition.
        if (player.guild_id > 0)
        {
            btnMakeGUild.interactable = false;
            btnMakeGUild.GetComponent<Image>().material = ImageLoader.grayMaterial;
        }
        else
        {
            btnMakeGUild.interactable = true;
            btnMakeGUild.GetComponent<Image>().material = null;
        }
    }

    /// <summary>
    /// Same detach-and-clear step as the guild list, applied to the member pool.
    /// </summary>
    private void initGuildMemberListSlot()
    {
        if (curGuildMemberListItem.Count > 0)
        {
            foreach (GameObject slot in curGuildMemberListItem.Values)
            {
                slot.transform.SetParent(null);
                slot.GetComponent<GuildMemberListItem>().Clear();
            }
        }
    }

    private void BuildGuildMemberList()
    {
        initGuildMemberListSlot();

        List<PlayerGuild> list = GuildData.getGuildMemberList();
        // An empty member list returns before the right panel and the scroll size are updated.
        if ((list == null) || (list.Count <= 0))
        {
            return;
        }

        int count = 1;
        guildMemberListCount = 0;

        foreach (PlayerGuild item in list)
        {
            GameObject slot = null;
            GuildMemberListItem slotScript = null;

            if (curGuildMemberListItem.ContainsKey(count))
            {
                slot = curGuildMemberListItem[count];
                slotScript = slot.GetComponent<GuildMemberListItem>();
            }
            else
            {
                slot = Instantiate(memberListitem);
                curGuildMemberListItem.Add(count, slot);

                slotScript = slot.GetComponent<GuildMemberListItem>();
            }

            slotScript.Clear();
            slotScript.Build(item);

            slot.transform.SetParent(scrollMemberContent);

            count++;
            guildMemberListCount++;
        }

        // 오른쪽 포더
        Guild guild = GuildData.guild;
        // Fills the shared right-side guild panel; BuildTimeLine runs the same steps.
        if (guild != null)
        {
            // 문양
            TextureLoader.reqCount += 1;
            TextureLoader.request("CharacterSD", guild.image+"_sd", ImageLoader.procImgMain, imgSdChar, "png");

            textGuildName.text = guild.name;
            textGuildName.enabled = true;

            textGuildLevel.text = guild.level.ToString();
            textGuildLevel.enabled = true;

            textGuildRank.text = guild.rank.ToString();
            textGuildRank.enabled = true;

            textGuildPoint.text = guild.contribution.ToString();
            textGuildPoint.enabled = true;

            textGuildNotice.text = guild.notice;
            textGuildNotice.enabled = true;

            textGuildMember.text = guild.cur_member + "/" + guild.max_member;
            textGuildMember.enabled = true;

            // The gauge shows progress within the current level. Contribution 150 with prev_exp
            // 100 and next_exp 300 gives sub 50, total 200, ratio 0.25 and width (int)47.5 = 47
            // out of 190. Contribution at or below prev_exp gives 0, and ratio is capped at 1.
            int sub = guild.contribution - guild.prev_exp;
            int total = guild.next_exp - guild.prev_exp;

            float ratio = 0;
            if (sub <= 0)
            {
                ratio = 0;
            }
            else
            {
                ratio = (sub * 1.0f) / total;
            }

            if (ratio >= 1)
            {
                ratio = 1;
            }

            int width = (int)(190 * ratio);
            // A next_exp of -1 draws the full 190-wide bar regardless of the ratio.
            if (guild.next_exp == -1)
            {
                trGauge.sizeDelta = new Vector2(190, 17);
            }
            else
            {
                trGauge.sizeDelta = new Vector2(width, 17);
            }
        }

        scrollUpdate();
    }

    private void initGuildReqListSlot()
    {
        if (curGuildReqListItem.Count > 0)
        {
            foreach (GameObject slot in curGuildReqListItem.Values)
            {
                slot.transform.SetParent(null);
                slot.GetComponent<GuildReqListItem>().Clear();
            }
        }
    }

    private void BuildGuildReqList()
    {
        initGuildReqListSlot();

        List<GuildReq> list = GuildData.getGuildReqList();
        // With no join requests, the shared blank panel is centred and shows the no-requests
        // message.
        if ((list == null) || (list.Count <= 0))
        {
            objBlank.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
            objBlank.SetActive(true);

            textBlankMsg.text = L.get("ID_COMMON_CONST_MSG_GUILD_REQ_NONE");

            return;
        }

        int count = 1;
        guildReqListCount = 0;

        foreach (GuildReq item in list)
        {
            GameObject slot = null;
            GuildReqListItem slotScript = null;

            if (curGuildReqListItem.ContainsKey(count))
            {
                slot = curGuildReqListItem[count];
                slotScript = slot.GetComponent<GuildReqListItem>();
            }
            else
            {
                slot = Instantiate(rwqListitem);
                curGuildReqListItem.Add(count, slot);

                slotScript = slot.GetComponent<GuildReqListItem>();
            }

            slotScript.Clear();
            slotScript.Build(item);

            slot.transform.SetParent(scrollReqContent);

            count++;
            guildReqListCount++;
        }

        scrollUpdate();
    }

    private void initCurChatListItem()
    {
        if (curChatListItem.Count > 0)
        {
            foreach (GameObject slot in curChatListItem.Values)
            {
                slot.transform.SetParent(null);
                slot.GetComponent<TimeSlot>().Clear();
            }
        }
    }

    GameObject getCurSlotItem(int count)
    {
        GameObject slot = null;

        if (curChatListItem.ContainsKey(count))
        {
            slot = curChatListItem[count];
        }
        else
        {
            slot = Instantiate(msgListitem);
            curChatListItem.Add(count, slot);
        }

        return slot;
    }

    /// <summary>
    /// Subscribed to GuildData.chatUpdater, which can fire on any tab, so it does nothing unless
    /// the timeline panel is active.
    /// </summary>
    private void BuildTimeLine()
    {
        if (!objTimeLine.activeSelf)
        {
            return;
        }

        initCurChatListItem();

        List<Chat> list = GuildData.getChatList();
        // Unlike the other lists, an empty chat list still goes on to the guild panel and the
        // banquet section below.
        if ((list != null) && (list.Count > 0))
        {
            int count = 1;
            chatCount = 0;
            foreach (Chat item in list)
            {
                GameObject slot = null;
                TimeSlot slotScript = null;

                if (curChatListItem.ContainsKey(count))
                {
                    slot = curChatListItem[count];
                    slotScript = slot.GetComponent<TimeSlot>();
                }
                else
                {
                    slot = Instantiate(msgListitem);
                    curChatListItem.Add(count, slot);

                    slotScript = slot.GetComponent<TimeSlot>();
                }

                slotScript.Clear();
                slotScript.Build(item);

                slot.transform.SetParent(scrollLineContent);

                count++;
                chatCount++;
            }
        }

        // 오른쪽 포더
        Guild guild = GuildData.guild;
        if (guild != null)
        {
            // 문양
            TextureLoader.reqCount += 1;
            TextureLoader.request("CharacterSD", guild.image + "_sd", ImageLoader.procImgMain, imgSdChar, "png");

            textGuildName.text = guild.name;
            textGuildName.enabled = true;

            textGuildLevel.text = guild.level.ToString();
            textGuildLevel.enabled = true;

            textGuildRank.text = guild.rank.ToString();
            textGuildRank.enabled = true;

            textGuildPoint.text = guild.contribution.ToString();
            textGuildPoint.enabled = true;

            textGuildNotice.text = guild.notice;
            textGuildNotice.enabled = true;

            textGuildMember.text = guild.cur_member + "/" + guild.max_member;
            textGuildMember.enabled = true;

            int sub = guild.contribution - guild.prev_exp;
            int total = guild.next_exp - guild.prev_exp;

            float ratio = 0;
            if (sub <= 0)
            {
                ratio = 0;
            }
            else
            {
                ratio = (sub * 1.0f) / total;
            }

            if (ratio >= 1)
            {
                ratio = 1;
            }

            int width = (int)(190 * ratio);
            if (guild.next_exp == -1)
            {
                trGauge.sizeDelta = new Vector2(190, 17);
            }
            else
            {
                trGauge.sizeDelta = new Vector2(width, 17);
            }
        }

        scrollUpdate();

        // Without a banquet the panel is hidden and no countdown is set up.
        Banq banq = GuildData.getBanqOne();
        if (banq == null)
        {
            objBanq.SetActive(false);
            return;
        }

        //시간 타임체크
        timer.setCompleteCallback(updateCounter);

        objBanq.SetActive(true);

        // Looks the banquet up again by the id getBanqOne returned; the rest of this section reads
        // the object from that second lookup.
        int myIdx = banq.id;      

        banq = GuildData.getBanq(myIdx);

        // The model name carries a "$0" placeholder, replaced with the banquet's value text.
        // Literal backslash-n sequences are then turned into real line breaks.
        string eft_msg = banq.getModel().name.Replace("$0", banq.getValueToString());
        textSilverJoin.text = Number.commaInt(banq.getModel().silver);
        textBufName.text = eft_msg.Replace("\\n", "\n");
        int grade = banq.grade;
        textOpenName.text = banq.name;

        // Grade 3 shows the master icon and label, grade 2 the sub-master ones, and any other
        // grade the member label with no icon.
        if (grade == 3)
        {
            imgGradeIconMaster.enabled = true;
            imgGradeIconSubMaster.enabled = false;
            textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_MASTER");
        }
        else if (grade == 2)
        {
            imgGradeIconMaster.enabled = false;
            imgGradeIconSubMaster.enabled = true;
            textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_SUB");
        }
        else
        {
            imgGradeIconMaster.enabled = false;
            imgGradeIconSubMaster.enabled = false;
            textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_MEMBER");
        }

        textInCount.text = banq.count + "/" + banq.max_count;

        // updateCounter treats this remaining time as seconds once it becomes the timer's count.
        int endTime = ClientTime.getRemainTime(banq.end_at);

        // Checks run in order. Too little silver grays the button first, even while the banquet is
        // open. Otherwise an open banquet allows joining only when a place is free and chkIn finds
        // the player not yet inside. Only an open banquet starts the countdown; an ended one shows
        // 00:00.
        if (PlayerData.player.silver < banq.getModel().silver)
        {
            btnJoin.interactable = false;
            btnJoin.GetComponent<Image>().material = ImageLoader.grayMaterial;
        }
        else if (endTime > 0)
        {
            if ((banq.count < banq.max_count) && (!banq.chkIn(PlayerData.player.id)))
            {
                btnJoin.interactable = true;
                btnJoin.GetComponent<Image>().material = null;
            }
            else
            {
                btnJoin.interactable = false;
                btnJoin.GetComponent<Image>().material = ImageLoader.grayMaterial;
            }
            
            
            // The tick callback redraws the remaining time on each tick of the shared timer.
            timer.setCount(endTime);
            timer.setTickCallback(updateCounter);
            
        }
        else
        {
            textRemain.text = "00:00";
            btnJoin.interactable = false;
            btnJoin.GetComponent<Image>().material = ImageLoader.grayMaterial;
        }
    }

    // 연맹 컨텐츠 스크롤 사이즈 리셋
    void scrollUpdate()
    {
        float size = 0.0f;

        if (curTab == 1)
        {
            if (guildListCount == 0)
            {
                size = 0;
            }
            else
            {
                size = guildListCount * 119;
            }

            scrollRectGuildList.sizeDelta = new Vector2(scrollRectGuildList.sizeDelta.x, size + 300);
        }
        else if (curTab == 2)
        {
            if (isFirstLine)
            {
                isFirstLine = false;
            }

            if (chatCount == 0)
            {
                size = 0;
            }
            else
            {
                size = chatCount * 75;
            }

            lineScrollRect.sizeDelta = new Vector2(lineScrollRect.sizeDelta.x, size + 500);
            // The canvas layout is forced first so the new height applies before the view moves; a
            // normalized position of 0 scrolls the timeline to its bottom.
            Canvas.ForceUpdateCanvases();
            scrollTimeLineRect.verticalNormalizedPosition = 0;
        }
        else if (curTab == 3)
        {
            if (guildMemberListCount == 0)
            {
                size = 0;
            }
            else
            {
                size = guildMemberListCount * 131;
            }

            memberScrollRect.sizeDelta = new Vector2(memberScrollRect.sizeDelta.x, size + 500);
        }
        else if (curTab == 4)
        {
            if (guildReqListCount == 0)
            {
                size = 0;
            }
            else
            {
                size = guildReqListCount * 108;
            }

            reqScrollRect.sizeDelta = new Vector2(reqScrollRect.sizeDelta.x, size + 500);
        }
    }

    // 연맹 만들기
    public void onClickGuildMake()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        // The make popup opens only for players without a guild; everyone else gets an error
        // popup.
        if (PlayerData.get().guild_id > 0)
        {
            GameView.loadPopupSimple("Base", new object[] {
            L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_ERROR_NAME"),L.get("ID_COMMON_CONST_MSG_GUILD_HAVE_GUILD"), null});
            return;
        }

        GameView.loadPopupSimple("guild_make");
    }

    // 모두 거절하기
    public void onClickAllCancel()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // One request covers all pending join requests of the player's guild.
        GuildLogic.reqGuildReqAllCancel(PlayerData.get().guild_id);
    }

    // 연맹 정보
    public void onClickGuildInfo()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GameView.loadPopupSimple("guild_info", GuildData.guild);
    }

    // 연맹 관리
    public void onClickGuildManage()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // Grades 2 and up, which the banquet panel labels sub-master and master, open the
        // management popup; lower grades get the other popup.
        if (GuildData.player_guild.grade >= 2)
        {
            GameView.loadPopupSimple("guild_manage");
        }
        else
        {
            GameView.loadPopupSimple("guild_auth");
        }
        
    }

    // 채팅보내기
    public void sendMsg()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // Empty input sends nothing; the field is cleared only after a message request has been
        // made.
        if (inputMsg.text == null || inputMsg.text.Length <= 0)
        {
            return;
        }

        GuildLogic.reqSendMsg(inputMsg.text);
        inputMsg.text = string.Empty;

    }

    public void onClickOpenBanq()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        GameView.loadPopupSimple("banq");
    }

    // 연맹 검색
    public void onClickSearchList()
    {
        // Search and the list filters act only on tab 1; on other tabs they return before even the
        // click sound plays.
        if (curTab != 1)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (inputSearch.text == null || inputSearch.text.Length <= 0)
        {
            GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_GUILD_SEARCH_ERROR"));
            return;
        }

        // The raw input text is sent as the search term, without trimming.
        GuildLogic.reqGuildListSearch(1, inputSearch.text);
    }

    // 추천 연맹
    public void onClickReqRecomList()
    {
        if (curTab != 1)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // reqGuildListOther picks the list kind with 1 here, 2 in the rank handler and 3 in the
        // level handler.
        GuildLogic.reqGuildListOther(1);
    }

    // 명예 순위
    public void onClickReqRankList()
    {
        if (curTab != 1)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GuildLogic.reqGuildListOther(2);
    }

    // 연맹 레벨
    public void onClickReqLevelList()
    {
        if (curTab != 1)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GuildLogic.reqGuildListOther(3);
    }

    /// <summary>
    /// Serves as both the tick and the complete callback of the shared timer; it returns when the
    /// banquet panel is hidden.
    /// </summary>
    void updateCounter()
    {
        if (!objBanq.activeSelf)
        {
            return;
        }

        int r = timer.count;

        // Minutes come from the remainder after whole hours. For r = 125: m is 125, mm is 2, s is
        // 5, and the text reads "02:05".
        int h = r / 3600;
        int m = r % 3600;
        int mm = m / 60;
        int s = m % 60;
        textRemain.text = Number.TwoDigitInt(mm) + ":" + Number.TwoDigitInt(s);
    }

    public void onClickBanqIn()
    {
        // Joins the banquet getBanqOne returns; when there is none, nothing happens, not even the
        // click sound.
        Banq banq = GuildData.getBanqOne();
        if (banq == null)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");
        PlayerLogic.reqJoinBanq(banq.id);
    }

    int compareCon(Guild one, Guild two)
    {
        // Negating CompareTo gives a descending sort. For contributions 10 and 30 the result is -1
        // * -1 = 1, so the guild with 30 comes first.
        return one.contribution.CompareTo(two.contribution) * -1;
    }

    /// <summary>
    /// The single countdown behind the banquet panel: BuildTimeLine sets its count and callbacks,
    /// and updateCounter reads its count.
    /// </summary>
    public RemainTimer timer = new RemainTimer();
}
