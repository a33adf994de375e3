/*
 * Drives the main lobby screen. OnEnable hooks handlers into the static data stores (PlayerData,
 * Quest2Data, EventMain, GuildData), rebuilds the main-character carousel list, and redraws the
 * page. drawPage runs again on every PlayerData callback. It fills the header (currencies, name,
 * guild, level digits, exp gauge), badges and notice, then hands off to quest loading, attendance
 * and the main-quest tutorial flow. While the player is in the tutorial (tutorial <= 0), menu
 * buttons are locked and arrows point at the next step. A long press on the character enters a
 * selection mode where swipes cycle and save the main card. Coroutines animate the battle submenu,
 * the character slide and the card-get ticker fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;

internal class Page_Main : MonoBehaviour {
    /// <summary>
    /// Spine view of the carousel's current card. BuildMainChar hides it and hands it to
    /// TextureLoader, which fills it in asynchronously.
    /// </summary>
    public SkeletonGraphic charView;
    Canvas canvasObj;
    public SilverPanel silverPanel;
	public CashPanel cashPanel;
	public ApPanel apPanel;
    public Text textLock;
    public RawImage imgMainBg;

    public GameObject objBattleMain;
    public GameObject objTower;
    public GameObject objSearch;
    public GameObject objPvp;
    public GameObject objRaid;

    // new sign
    public Image imgNewCard;
    public Image imgNewResearch;
    public Image imgNewRelation;
	public Image imgNewCg;

    public GameObject objTutorial;
    public RawImage imgGachaFree;

	public Text textName;
    public Text textGuild;
    public Text textRank;
	public Text textExp;
    /// <summary>
    /// Level is drawn as digit sprites: imgNum1 (tens) and imgNum2 (ones) for levels of 10 or more,
    /// the single imgNum below 10.
    /// </summary>
    public Image imgNum1;
    public Image imgNum2;
    public Image imgNum;
	// exp gauge
	public Image imgGauge;

	public GameObject objDialog;
	public Text textDialog;

    public Button btnBattle;
    public Button btnStory;
    public Button btnCard;
    public Button btnGift;
    public Button btnResearch;
    public Button btnQuest;
    public Button btnCollection;
    public Button btnGuild;
    public Button btnShop;
    public Button btnGacha;

	/// <summary>
	/// Tutorial pointer arrows. ClearTutorial hides all six, and BuildTutorial shows at most one of
	/// them.
	/// </summary>
	public GameObject arrowTuto;
	public GameObject arrowCard;
	public GameObject arrowGift;
	public GameObject arrowResearch;
	public GameObject arrowGacha;
	public GameObject arrowStory;

	public GameObject objGift;
	public EventMainSlot eventMain;

    public GameObject objRemainMail;
    public GameObject objRemainQuest;
    public Text textRemainMail;
    public Text textRemainQuest;
    public Text textNotice;

    /// <summary>
    /// Cached by drawPage from PlayerData.get(). doAttendance reads player.tutorial through it, so
    /// drawPage must have run first.
    /// </summary>
    Player player = null;

    public GameObject objOverChar;
    public Button btnLeft;
    public Button btnRight;
    /// <summary>
    /// Parent of the page-indicator dots, one per carousel card.
    /// </summary>
    public Transform trPointList;              
    public GameObject prefabPoint;
    /// <summary>
    /// Pool of instantiated dots. setCardList only instantiates the shortfall, so dots are reused
    /// across rebuilds.
    /// </summary>
    List<GameObject> objPointList = new List<GameObject>();
    public BufMain bufMain;
    public RawImage imgIssueMainQuest;
    public RectTransform mainCharRect;

    public Text textCardGet;
    public CanvasGroup cvGroupCardGet;

    /// <summary>
    /// Gates a menu key, then loads the page. "quest" is silently ignored during the tutorial.
    /// "battle" needs progress past section 3 stage 4: last_section 3 with last_stage 4 shows a
    /// notice, while stage 5 passes. "stage" during the tutorial is blocked at main-quest idx 2
    /// until some card's level reaches 2, and at idx 4 until getDeployCountByIdx(1) reaches 7.
    /// </summary>
    public void clickMenu(string key) {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if(key == "quest") {
            if(PlayerData.player.tutorial <= 0) {
                return;
            }        
        }

        if(key == "battle") {
            if(PlayerData.player.last_section < 3) {
                GameView.loadNotice(L.get("ID_COMMON_ERROR_MSG_BATTLE_IN_BATTLE"));
                return;
            }else if(PlayerData.player.last_section == 3 && PlayerData.player.last_stage < 5) {
                GameView.loadNotice(L.get("ID_COMMON_ERROR_MSG_BATTLE_IN_BATTLE"));
                return;
            }
        }

        if(key == "stage" && PlayerData.player.tutorial <= 0) {
            Quest2 quest_main = null;
            if(Quest2Data.mainQuestQcode > 0) {                        
                quest_main = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
            }          
            if(quest_main !=null && quest_main.idx == 2 && CardData.getMaxCurCardLevel() < 2) {
                 GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_LEVELUP_TUTO_ALERT_MSG"));
                 return;
            }else if(quest_main!= null && quest_main.idx == 4 && CardData.getDeployCountByIdx(1) < 7) {
                GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_CARD_DEPLOY_ALERT_MSG"));
                return;
            }
        }
        GameView.loadPage(key);
    }

    /// <summary>
    /// Waits one frame before loading the page, so the load happens outside the current frame's
    /// input handling.
    /// </summary>
    private IEnumerator menuLoadRoutine(string key) {
        yield return null;
        GameView.loadPage(key);
    }

    /// <summary>
    /// Cards offered by the carousel. curCardIdx indexes it, and mainCharId holds the card id last
    /// shown by BuildMainChar, which ViewDialoge reads.
    /// </summary>
    List<Card> viewCardList;
    int curCardIdx = 0;
    int mainCharId;
    /// <summary>
    /// Rebuilds the carousel from CardData.getMainRelationCard() and positions it on the player's
    /// saved main card. With one card or none, the index stays 0.
    /// </summary>
    public void setCardList() {
        curCardIdx = 0;
        viewCardList = CardData.getMainRelationCard();
        int count = viewCardList.Count;
        if(count <= 1) {
            curCardIdx = 0;
        }else {
            if(PlayerData.player.main > 0) {
                   // Counts the cards before the match. For ids [5, 9, 12] with main 9, the index
                   // ends at 1. With main 7 (no match), it ends at 3, past the end, which
                   // BuildMainChar treats as "no card" and hides the character.
                   foreach(Card card in viewCardList) {
                        if(card.card_id == PlayerData.player.main) {
                            break;
                        }                    
                        curCardIdx ++;
                   }
            }else {
                curCardIdx = 0;
            }
        }
        
        // Only the missing dots are created. For 4 cards and a pool of 2, two new dots are
        // instantiated.
        int makeSize = count - objPointList.Count;
        if(makeSize > 0) {
            for(int i = 0; i < makeSize; i++) {
                GameObject pointObj = Instantiate(prefabPoint);
                objPointList.Add(pointObj);
            }
        }
        // Every pooled dot is reparented and reset to state 0. BuildMainChar later marks the
        // current one with state 10.
        foreach(GameObject pointObj in objPointList) {
            pointObj.transform.SetParent(trPointList);
            pointObj.GetComponent<CharPoint>().Build(0);
        }
        // A rebuilt list always starts outside selection mode, so no stale swipe state carries
        // over.
        selectMode = false;
        objOverChar.SetActive(false);
    }

    /// <summary>
    /// Resets the battle submenu, "new" badges, notice text and card-get ticker. OnEnable calls it
    /// after setCardList and before drawPage, so drawPage's values are not wiped.
    /// </summary>
    void onClear() {
        objBattleMain.SetActive(false);
        objTower.SetActive(false);
        objSearch.SetActive(false);
        objPvp.SetActive(false);
        objRaid.SetActive(false);
        imgNewCard.enabled = false;
        imgNewResearch.enabled = false;
        imgNewRelation.enabled = false;
        imgNewCg.enabled = false;
        textNotice.text = string.Empty;
        textCardGet.text =  string.Empty;
    }
	/// <summary>
	/// Order matters here. Static flags and callbacks are reset first, and setCardList must run
	/// before drawPage because BuildCharSlot and BuildMainChar read viewCardList. Subscribing to
	/// PlayerData.onCallBack before the immediate drawPage means later player updates redraw the
	/// page.
	/// </summary>
	void OnEnable () {
        if(eventMain != null) {
            eventMain.setEventSystem(EventSystem.current);
        }
        // The dialog is hidden only on the first enable of this instance. Later enables keep
        // whatever onDialog sets during drawPage.
        if(!chkFirst) {
            objDialog.SetActive(false);
            chkFirst = true;
        }
        // Resets the tutorial guard flags so mainQuestCallBack can start a fresh tutorial run for
        // this visit.
        Quest2Data.doTutoIng = false;
        Quest2Data.stateTutoPopup = false;
        Quest2Data.mainPageCallback = mainQuestCallBack;
        Quest2Data.mainPageShowChar = showMainChar;
        Quest2Data.attendanceOpen = doAttendance;
        // updateCardGet runs on each chat update. EventMain.eventUpdater gets two handlers (here
        // and below), and OnDisable removes both.
        GuildData.chatUpdater += updateCardGet;        
        EventMain.eventUpdater += refreshBufMain;
        callAttendance = false;
        Quest2Data.scriptOn = false;
        countStartMode = false;
        countValue = 0;
        setCardList();
        onClear();

        PlayerData.onCallBack += drawPage;
        EventMain.eventUpdater += BuildEventBanner;
        drawPage();
        Quest2Data.onQuest2Updater += BuildQuestCount;
        // Preloads reward images for the current main quest before any quest popup needs them.
        LoadPrevData();
        GuildLogic.reqCardGetList();
        TextureLoader.loadComplete();
    }    

    /// <summary>
    /// Calls preLoadImage for the main quest's group reward and for each reward of the quests in
    /// the same group. It returns early when there is no main quest (qcode 0 or less, or lookup
    /// null), and skips null or empty reward strings.
    /// </summary>
    void LoadPrevData() {        
        Quest2 quest2 = null;
        if(Quest2Data.mainQuestQcode > 0) {
            quest2 = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
        }
        if(quest2 == null) {
            return;
        }
        // 보상        
        if(quest2.group_reward!= null && quest2.group_reward.Length > 0 ) {
            RewardItem rItem = new RewardItem(quest2.group_reward);
            rItem.preLoadImage();
        }
        List<Quest2Model> quest2ModelList = Quest2Data.getQuest2ModelList(quest2.group_id);
        if(quest2ModelList !=null && quest2ModelList.Count > 0) {
            foreach(Quest2Model model in quest2ModelList) {
                if(model.reward != null && model.reward.Length > 0) {                
                    RewardItem rItem = new RewardItem(model.reward);
                    rItem.preLoadImage();
                }
            }
        }
    }

	/// <summary>
	/// Removes this page's event handlers and clears the main-page and attendance callbacks, so the
	/// static stores stop calling into a disabled page. It also ends the three currency panels.
	/// </summary>
	void OnDisable () {
        Quest2Data.mainPageCallback = null;
        Quest2Data.attendanceOpen = null;
        EventMain.eventUpdater -= refreshBufMain;
        PlayerData.onCallBack -= drawPage;
        Quest2Data.onQuest2Updater -= BuildQuestCount;
        MapData.onMapEventCallBack -= drawPage;
        EventMain.eventUpdater -= BuildEventBanner;
        GuildData.mainCardTimer.setCount(-1);
        GuildData.chatUpdater -= updateCardGet;
        apPanel.OnEnd();
		silverPanel.OnEnd();
		cashPanel.OnEnd();
	}
    /// <summary>
    /// Sums the normal, daily and repeat counters for the badge. For 2 + 1 + 0, it shows "3". A
    /// total of zero or less hides the badge.
    /// </summary>
    void BuildQuestCount() {
        int remain = Quest2Data.remainNormal + Quest2Data.remainDaily + Quest2Data.remainRepeat;
        if(remain > 0) {
            objRemainQuest.SetActive(true);
            textRemainQuest.text = remain.ToString();
        }else {
            objRemainQuest.SetActive(false);
        }
    }
    /// <summary>
    /// Alternates the rank line between tower (1) and war (0) each time updateCardGet runs.
    /// </summary>
    int chkRank = 1;
    /// <summary>
    /// Runs on each GuildData chat update. During the tutorial, it clears the ticker and returns
    /// before touching the rank text. Otherwise it writes the tower or war rank and flips chkRank.
    /// Ranks above 999 show "999+" (tower_rank 1500 gives "999+"), and 0 or less shows the no-rank
    /// message.
    /// </summary>
    void updateCardGet() {
        if(PlayerData.player.tutorial <= 0) {
            textCardGet.text = string.Empty;
            return;
        }
        int myRank = 0;
        if(chkRank == 1) {
            myRank = PlayerData.player.tower_rank;
            if(myRank > 999) {                                
                textRank.text =  L.get("ID_PAGE_COMMON_MSG_CARD_GET_TYPE_TOWER") + " " + L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", new string[] { "999+" });
            }else {                
                if(myRank <= 0) {
                    textRank.text =  L.get("ID_POPUP_RANK_MSG_NO_RANK_TOWER_ALERT_MSG");
                }else {
                    textRank.text =  L.get("ID_PAGE_COMMON_MSG_CARD_GET_TYPE_TOWER") + " " + L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", new string[] { myRank.ToString() });
                }                
            }                                    
            chkRank = 0;
        }else {
            myRank = PlayerData.player.war_rank;
            if(myRank > 999) {                                
                textRank.text =  L.get("ID_COMMON_RANK_MSG_WAR_NAME_NOTICE") + " " + L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", new string[] { "999+" });
            }else {                
                if(myRank <= 0) {
                    textRank.text =  L.get("ID_POPUP_RANK_MSG_NO_RANK_WAR_ALERT_MSG");
                }else {
                    textRank.text =  L.get("ID_COMMON_RANK_MSG_WAR_NAME_NOTICE") + " " + L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", new string[] { myRank.ToString() });
                }                
            }                                    
            chkRank = 1;
        }                
        // Only the newest card-get entry is shown. An empty or null list clears the ticker, while
        // a null newest entry leaves the text unchanged.
        List<Chat> chatList =  GuildData.getCardGetList();
        if(chatList == null || chatList.Count <= 0) {               
            textCardGet.text = string.Empty;
            return;
        }
        int size = chatList.Count;
        Chat chat = chatList[size-1];
        if(chat == null) {
            return;
        }
        // Replays the ticker only when the newest entry differs from the last one shown in any of
        // the five compared fields. Repeated updates with the same entry therefore do not restart
        // the fade.
        if(lastCharOne != null) {
            if(chat.idx != lastCharOne.idx || chat.name != lastCharOne.name || chat.msg != lastCharOne.msg
           || chat.type != lastCharOne.type || chat.player_id != lastCharOne.player_id) {
                lastCharOne = chat;
                StartCoroutine(hideEffectCardGet());
            }
        }else {
            lastCharOne = chat;
            StartCoroutine(hideEffectCardGet());
        }        
    }
    /// <summary>
    /// Last card-get entry shown. hideEffectCardGet and onClickCardGetPopup both read it.
    /// </summary>
    Chat lastCharOne = null;
    /// <summary>
    /// Shows the entry at full opacity, holds for 2 seconds, then lowers alpha by deltaTime each
    /// frame. With factor 1, tmpNum reaches 1 after about one second, when alpha is near 0. It
    /// stops early if nothing has been shown yet.
    /// </summary>
    IEnumerator hideEffectCardGet() {
        if(lastCharOne == null) {
            yield break;
        }
        textCardGet.text = lastCharOne.getCardMsg();
        cvGroupCardGet.alpha = 1.0f;        
        yield return new WaitForSeconds(2.0f);
        float factor = 1.0f;
        float tmpNum = 0f;
        while(tmpNum < 1.0f) {
            tmpNum += Time.deltaTime * factor;
            cvGroupCardGet.alpha -= Time.deltaTime * 1f * factor;
            yield return null;
        }
        yield return null;
    }
    /// <summary>
    /// Full redraw of the page from PlayerData. It runs on enable and on every
    /// PlayerData.onCallBack, so everything it sets must be safe to recompute.
    /// </summary>
    void drawPage() {
        player = PlayerData.get();       
        silverPanel.Build(player.silver);
        cashPanel.Build(player.cash);
        apPanel.Build(player);
        BuildEventBanner();
        // Rank and ticker start empty on each redraw. updateCardGet refills them on the next chat
        // update.
        textCardGet.text = string.Empty;
        textRank.text = string.Empty;
        imgIssueMainQuest.enabled = false;
        // mail remain count
        int mailRemainCount = MailData.remainReward + MailData.remainNormal;
        if(mailRemainCount > 0) {
            objRemainMail.SetActive(true);
            textRemainMail.text = mailRemainCount.ToString();
        }else {
            objRemainMail.SetActive(false);
        }
        BuildQuestCount();
        // Refreshes Quest2Data's main quest before the tutorial, issue-marker and objTutorial
        // checks further down read mainQuestQcode.
        Quest2Data.chkAndSetMainQuest();
        
        textName.text = player.name;
        if(player.guild_id > 0)
            textGuild.text = "[" +player.getGuildName() + "]"; 
        else
            textGuild.text = L.get("ID_PAGE_COMMON_MSG_NOGUILD_NOTICE_DETAIL");

        // Splits the level into digits. Level 27 gives val1 2 and val2 7, shown as two sprites.
        // Level 7 gives only imgNum with sprite 7.
        int val1 = (player.level/10);
        int val2 = (player.level%10);
        if(player.level >= 10) {               
            imgNum1.enabled = true;
            imgNum2.enabled = true;
            imgNum.enabled = false;
            imgNum1.sprite = AtlasMgr.getSpriteLevelNum("main",val1);
            imgNum2.sprite = AtlasMgr.getSpriteLevelNum("main",val2);
        }else {
            imgNum.enabled = true;
            imgNum1.enabled = false;
            imgNum2.enabled = false;
            imgNum.sprite = AtlasMgr.getSpriteLevelNum("main",val2);            
        }                
        // Exp is measured within the current level. With exp 1350, prev_exp 1200 and next_exp
        // 1500, it shows "150/300" and factor 0.5.
        int val3 = player.exp - player.prev_exp;
        int val4 = player.next_exp - player.prev_exp;
        StringBuilder strBuilder = new StringBuilder();
        strBuilder.Append(val3).Append("/").Append(val4);
        textExp.text = strBuilder.ToString();

        textExp.enabled = true;
        
        // gauge calc
        float factor = 0f;
        // Zero or negative progress gives an empty gauge. If val4 is 0 while val3 is positive, the
        // float division yields infinity, which the clamp below turns into 1.
        if(val3 <= 0) {
            factor = 0f;
        }else {
            factor = val3*1f / val4;
        }      
        if(factor >= 1) {
            factor = 1;
        }
        // Gauge width scales to 165 units at full: factor 0.5 gives (int)82.5 = 82, at a fixed
        // height of 21.
        int wid = (int)(165*factor);
        RectTransform gaugeRect = imgGauge.gameObject.GetComponent<RectTransform>();
        gaugeRect.sizeDelta = new Vector2(wid, 21);

        int tutoIdx = player.tutorial;        

        // Carousel arrows, the character (a coroutine that does its work on the first step) and
        // tutorial locks are rebuilt on every redraw.
        BuildCharSlot();
        StartCoroutine(BuildMainChar());
        BuildTutorial();
		// The battle button is always unlocked here. Its entry gate is checked in clickMenu
		// instead.
		btnBattle.GetComponentInChildren<RawImage>().enabled = false;
		btnBattle.gameObject.GetComponent<Image>().material = null;
        btnBattle.interactable = true;
        textLock.enabled = false;
        
        // Shows the saved main card's dialog line. In selection mode, BuildMainChar's ViewDialoge
        // call overwrites it with the buff text.
        onDialog();
        string serverNotice = string.Empty;

        // Notice fallback chain: last server notice title, then the "ValueMainNotice" value, then
        // the localized default if that is null or empty.
        NoticeModel model = NoticeData.getLastNotice();
        if(model != null) {
            serverNotice = model.title;
        }else {
            serverNotice = Value.getValueString("ValueMainNotice");
            if(serverNotice == null || serverNotice.Length <= 0) {
                serverNotice = L.get("ID_PAGE_MAIN_MSG_MID_NOTICE_MSG");
            }
        }       
        textNotice.text = serverNotice;
        // "New" badges only appear once the tutorial is finished (tutorial > 0).
        if(CardData.chkCardDeployNew() && PlayerData.player.tutorial > 0) {
            imgNewCard.enabled = true;
        }else {
            imgNewCard.enabled = false;
        }
        if(CardData.chkCardRelationNew() && PlayerData.player.tutorial > 0) {
            imgNewRelation.enabled = true;
        }else {
            imgNewRelation.enabled = false;
        }
        if(CollectionData.getCompletePuzzle() != null && PlayerData.player.tutorial > 0) {
            imgNewCg.enabled = true;
        }else {
            imgNewCg.enabled = false;
        }

        Quest2 quest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
        if(quest != null) {
            objTutorial.SetActive(true);            
        }else {
            objTutorial.SetActive(false);            
        }
        
        // The free gacha marker shows when either free count is positive, and never during the
        // tutorial.
        PlayerGacha playerGacha = GachaData.getPlayerGacha();
        if(PlayerData.player.tutorial > 0 && playerGacha != null) {
            if(playerGacha.free1 > 0 || playerGacha.free2 > 0) {
                imgGachaFree.enabled = true;
            }else {
                imgGachaFree.enabled = false;
            }
        }else {
            imgGachaFree.enabled = false;
        }

        // Both search markers show only after the tutorial, when the player search status is above
        // 1.
        PlayerSearch pSearch = SearchData.playerSearch;
        if(PlayerData.player.tutorial > 0 && pSearch != null && pSearch.status > 1) {
            objNewSearch1.SetActive(true);
            objNewSearch2.SetActive(true);
        }else {
            objNewSearch1.SetActive(false);
            objNewSearch2.SetActive(false);
        }

        // Restores the open battle submenu at its final layout, without the slide animation.
        if(GameView.isOpenMainBattleState) {
            openBattleState();
        }
        // The first redraw in the session fetches the quest list and runs doAttendance as its
        // completion callback. Later redraws call doAttendance directly. firstQuestChk is static,
        // so it survives disabling this page.
        if(!Quest2Data.firstQuestChk) {
            QuestLogic2.doGetQuest2List(doAttendance);
            Quest2Data.firstQuestChk = true;
        }else {
            doAttendance();
        }
	}

    public GameObject objNewSearch1;
    public GameObject objNewSearch2;

    // 로그인시 튜토리얼 체크 플래그
    bool chkFirst = false;
    /// <summary>
    /// Also reachable through Quest2Data.attendanceOpen. It does nothing while a tutorial popup is
    /// flagged. After the tutorial, the first call per enable requests attendance, and
    /// callAttendance (reset in OnEnable) blocks repeats. Every other call runs mainPageCallback,
    /// which is mainQuestCallBack while the page is enabled.
    /// </summary>
    void doAttendance() {
        if(Quest2Data.stateTutoPopup == true) {
            return;
        }
        if(player.tutorial > 0 && !callAttendance) {
            callAttendance = true;        
            AttendanceLogic.doAttendance();
        }else {
            if(Quest2Data.mainPageCallback != null) Quest2Data.mainPageCallback();
        }
    }

    bool callAttendance = false;           
    
    /// <summary>
    /// The left and right buttons appear only when there are at least two cards to cycle.
    /// </summary>
    void BuildCharSlot() {
        int count = viewCardList.Count;
        if(count <= 1) {  
            btnLeft.gameObject.SetActive(false);
            btnRight.gameObject.SetActive(false);
        }else {
            if(!btnLeft.gameObject.activeSelf) btnLeft.gameObject.SetActive(true);
            if(!btnRight.gameObject.activeSelf) btnRight.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// All of the work happens synchronously on the coroutine's first step. The single yield is at
    /// the end. save is true only from clickLeft and clickRight, which persist the new choice
    /// through PlayerLogic.doChangeMain.
    /// </summary>
    IEnumerator BuildMainChar(bool save = false) {
        Card curCard = null;
        int maxCount = viewCardList.Count;
        // An index past the end (for example, no card matched the saved main in setCardList) hides
        // the character instead of indexing the list.
        if(curCardIdx > (maxCount-1)) {
            curCard = null;
        }else {
            curCard = viewCardList[curCardIdx];
        }
        if(curCard == null) {
            charView.skeletonDataAsset = null;
            charView.gameObject.SetActive(false);
        }else {
            // The card is re-read from CardData by id, so the view uses the store's current entry
            // rather than the carousel's copy.
            int mainCharId = curCard.card_id;
            curCard = CardData.get(mainCharId);
            this.mainCharId = mainCharId;
            // One model image is drawn at 0.4 scale and all others at 0.55.
            if(curCard.model.image.Equals("s4_jwajwa")) {
                charView.gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.4f,0.4f,0.4f);
            }else {
                charView.gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.55f,0.55f,0.55f);
            }
            // The view stays hidden until the Spine asset arrives through the loader callback.
            // reqCount is incremented before the request is queued.
            charView.gameObject.SetActive(false);            
            TextureLoader.reqCount ++;       
            TextureLoader.requestObjectDialoge("CharLeader", curCard.model.image, ImageLoader.procCharSpineLeader, charView, false);
        }        
        // Resets every dot, then marks the current index with state 10.
        foreach(GameObject pointObj in objPointList) {
            pointObj.GetComponent<CharPoint>().Build(0);
        }
        objPointList[curCardIdx].GetComponent<CharPoint>().Build(10);
        if(save) {
            PlayerLogic.doChangeMain(curCard.card_id);
        }  
        ViewDialoge();        
		bufMain.Build (curCard);
        yield return null;
    }

    /// <summary>
    /// Rebuilds the buff panel for the current carousel card when EventMain updates. It uses the
    /// same out-of-range check as BuildMainChar, but passes the list entry directly and clears the
    /// panel when there is no card.
    /// </summary>
    void refreshBufMain() {
        Card curCard = null;
        int maxCount = viewCardList.Count;
        if(curCardIdx > (maxCount-1)) {
            curCard = null;
        }else {
            curCard = viewCardList[curCardIdx];
        }
        if(curCard == null) {
            bufMain.Clear();
        }else {
            bufMain.Build(curCard);
        }                
    }
    /// <summary>
    /// Steps back with wraparound. With 3 cards, index 0 becomes 2. The new card is then shown and
    /// saved.
    /// </summary>
    public void clickLeft() {
        int count = viewCardList.Count;
        if(count <= 1) {
            return;
        }        
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        curCardIdx--;
        if(curCardIdx < 0) {
            curCardIdx = (viewCardList.Count-1);
        }
        BuildCharSlot();
        StartCoroutine(BuildMainChar(true));
    }
    /// <summary>
    /// Steps forward with wraparound. With 3 cards, index 2 becomes 0.
    /// </summary>
    public void clickRight() {
        int count = viewCardList.Count;
        if(count <= 1) {            
            return;
        }      
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        curCardIdx++;
        if(curCardIdx > (viewCardList.Count-1)) {
            curCardIdx = 0;
        }
        BuildCharSlot();
        StartCoroutine(BuildMainChar(true));
    }

    /// <summary>
    /// Loader callback shape taking the Spine asset, an optional material and the target view. The
    /// material is applied only when non-null. Initialize(true) rebuilds the skeleton so the
    /// looping "idle" start animation takes effect, and charView is shown afterwards.
    /// </summary>
    void procCharSpine(object objSpine, object objMaterial, object objTarget) {        
        SkeletonGraphic targetCharView = objTarget as SkeletonGraphic;
        targetCharView.skeletonDataAsset = objSpine as SkeletonDataAsset;
        if(objMaterial != null) {
            targetCharView.material = objMaterial as Material;
        }
        targetCharView.startingLoop = true;
        targetCharView.startingAnimation = "idle";        
        targetCharView.Initialize(true);
        charView.gameObject.SetActive(true);
	}

	void BuildEventBanner () {
		eventMain.Build ();
	}

    /// <summary>
    /// Returns all nine menu buttons to normal: hides the lock RawImage child, removes the gray
    /// material and makes each interactable. It also hides every tutorial arrow. BuildTutorial
    /// calls it first, so locks never carry over between redraws.
    /// </summary>
    public void ClearTutorial() {
        btnStory.GetComponentInChildren<RawImage>().enabled = false;
        btnCard.GetComponentInChildren<RawImage>().enabled = false;
        btnGift.GetComponentInChildren<RawImage>().enabled = false;
        btnResearch.GetComponentInChildren<RawImage>().enabled = false;
        btnQuest.GetComponentInChildren<RawImage>().enabled = false;
        btnCollection.GetComponentInChildren<RawImage>().enabled = false;
        btnGuild.GetComponentInChildren<RawImage>().enabled = false;
        btnShop.GetComponentInChildren<RawImage>().enabled = false;
        btnGacha.GetComponentInChildren<RawImage>().enabled = false;
        btnStory.gameObject.GetComponent<Image>().material = null;
        btnCard.gameObject.GetComponent<Image>().material = null;
        btnGift.gameObject.GetComponent<Image>().material = null;
        btnResearch.gameObject.GetComponent<Image>().material = null;
        btnQuest.gameObject.GetComponent<Image>().material = null;
        btnCollection.gameObject.GetComponent<Image>().material = null;
        btnGuild.gameObject.GetComponent<Image>().material = null;
        btnShop.gameObject.GetComponent<Image>().material = null;
        btnGacha.gameObject.GetComponent<Image>().material = null;

        btnStory.interactable = true;
        btnCard.interactable = true;
        btnGift.interactable = true;
        btnResearch.interactable = true;
        btnQuest.interactable = true;
        btnCollection.interactable = true;
        btnGuild.interactable = true;
        btnShop.interactable = true;
        btnGacha.interactable = true;
         
		arrowTuto.SetActive(false);
        arrowCard.SetActive(false);
        arrowGift.SetActive(false);
        arrowResearch.SetActive(false);
        arrowGacha.SetActive(false);
        arrowStory.SetActive(false);
    }
    /// <summary>
    /// Locks all nine buttons, then unlocks them step by step by main-quest idx: 1 story, 2 card, 6
    /// research and collection, 7 gacha, 8 gift. At idx 6, story, card, research and collection
    /// open, while gacha, gift, quest, guild and shop stay locked. Quest, guild and shop are never
    /// unlocked here.
    /// </summary>
    public void tutorialLockBtn() {
        btnStory.GetComponentInChildren<RawImage>().enabled = true;
        btnCard.GetComponentInChildren<RawImage>().enabled = true;
        btnGift.GetComponentInChildren<RawImage>().enabled = true;
        btnResearch.GetComponentInChildren<RawImage>().enabled = true;
        btnQuest.GetComponentInChildren<RawImage>().enabled = true;
        btnCollection.GetComponentInChildren<RawImage>().enabled = true;
        btnGuild.GetComponentInChildren<RawImage>().enabled = true;
        btnShop.GetComponentInChildren<RawImage>().enabled = true;
        btnGacha.GetComponentInChildren<RawImage>().enabled = true;
        btnStory.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnCard.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnGift.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnResearch.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnQuest.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnCollection.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnGuild.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnShop.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnGacha.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;

        btnStory.interactable = false;
        btnCard.interactable = false;
        btnGift.interactable = false;
        btnResearch.interactable = false;
        btnQuest.interactable = false;
        btnCollection.interactable = false;
        btnGuild.interactable = false;
        btnShop.interactable = false;
        btnGacha.interactable = false;

        Quest2 quest = null;
        if(Quest2Data.mainQuestQcode > 0) {
            quest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
        }
        if(quest == null) {
            return;
        }
        // The early returns matter only below idx 2. From idx 2 up, each later threshold is tested
        // independently.
        if(quest.idx >= 1) {
            btnStory.GetComponentInChildren<RawImage>().enabled = false;
            btnStory.gameObject.GetComponent<Image>().material = null;
            btnStory.interactable = true;
        }else {
            return;
        }              
        if(quest.idx >= 2) {
            btnCard.GetComponentInChildren<RawImage>().enabled = false;
            btnCard.gameObject.GetComponent<Image>().material = null;
            btnCard.interactable = true;
        }else {
            return;
        }        
        if(quest.idx >= 6) {
            btnResearch.GetComponentInChildren<RawImage>().enabled = false;            
            btnResearch.gameObject.GetComponent<Image>().material = null;
            btnResearch.interactable = true;  
            btnCollection.GetComponentInChildren<RawImage>().enabled = false;            
            btnCollection.gameObject.GetComponent<Image>().material = null;
            btnCollection.interactable = true;  
        } 
        if(quest.idx >= 7) {
            btnGacha.GetComponentInChildren<RawImage>().enabled = false;            
            btnGacha.gameObject.GetComponent<Image>().material = null;
            btnGacha.interactable = true;  
        }
        if(quest.idx >= 8) {
            btnGift.GetComponentInChildren<RawImage>().enabled = false;
            btnGift.gameObject.GetComponent<Image>().material = null;
            btnGift.interactable = true;
        }
    }

    /// <summary>
    /// Recomputes tutorial visuals from scratch. Outside the tutorial, it only clears locks.
    /// Inside, it locks buttons and shows one arrow for the main quest. State 2 or 3 takes priority
    /// with the generic arrow, and otherwise idx 1 to 9 picks story, card or gacha. Other idx
    /// values show no arrow.
    /// </summary>
    public void BuildTutorial() {
        Quest2 quest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
        if(quest != null) {            
            objTutorial.SetActive(true);
        }else {            
            objTutorial.SetActive(false);
        }
        ClearTutorial();

        if(PlayerData.player.tutorial > 0) {
            return;
        }       
        tutorialLockBtn();
        Quest2 quest_main = null;
        if(Quest2Data.mainQuestQcode > 0) {            
            quest_main = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
        }
        if(quest_main == null) {          
            return;
        }

        if(quest_main.state == 2 || quest_main.state == 3) {
            arrowTuto.SetActive(true);
        }else if(quest_main.idx == 1) {
            arrowStory.SetActive(true);
        }else if(quest_main.idx == 2) {
            arrowCard.SetActive(true);
        }else if(quest_main.idx == 3) {
            arrowStory.SetActive(true);
        }else if(quest_main.idx == 4) {
            arrowCard.SetActive(true);
        }else if(quest_main.idx == 5) {
            arrowStory.SetActive(true);
        }else if(quest_main.idx == 6) {
            arrowStory.SetActive(true);
        }else if(quest_main.idx == 7) {
            arrowGacha.SetActive(true);
        }else if(quest_main.idx == 8) {
            arrowStory.SetActive(true);
        }else if(quest_main.idx == 9) {
            arrowStory.SetActive(true);
        }
    }

	/// <summary>
	/// Acts only in selection mode. It shows the buff line for mainCharId's buff_type 11 to 16, or
	/// a "nothing to change" message when there is one card or none. Any other buff type leaves the
	/// dialog text empty but still shows it.
	/// </summary>
	public void ViewDialoge() {
		if (selectMode == true) {
            // check condition single
            Card  card = CardData.get(mainCharId);
            int bufType = card.model.buf_type;
            string msg = string.Empty;
            int count = viewCardList.Count;
            if(count <= 1) {
                msg = L.get("ID_PAGE_MAIN_MSG_CHANGE_MAIN_CHAR_NONE");
            }else {
                if(bufType == 11) {
                    msg = L.get("ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_DIALOGE_MAGIC_ATK");
                } else if (bufType == 12) {
                    msg = L.get("ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_DIALOGE_ARCHER_ATK");
                } else if (bufType == 13) {
                    msg = L.get("ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_DIALOGE_SWORD_HP");
                } else if (bufType == 14) {
                    msg = L.get("ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_DIALOGE_SHIELD_HP");
                } else if (bufType == 15) {
                    msg = L.get("ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_DIALOGE_HORSE_HP");
                } else if (bufType == 16) {
                    msg = L.get("ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_DIALOGE_SEIRAN_HP");
                }
            } 
			textDialog.text = msg;
			objDialog.SetActive(true);
		}
	}

    

	/// <summary>
	/// Selection mode is entered by a long press on the character. countValue counts the frames
	/// held, and a zero startPos means no swipe has started.
	/// </summary>
	bool selectMode = false;
    bool countStartMode = false;
    int countValue = 0;
	bool isChange = false; 
	Vector3 startPos;
    Vector3 blankVecter  = new Vector3(0,0,0);   
	/// <summary>
	/// Polls raw mouse and touch input each frame and ignores it while any popup is open. Outside
	/// selection mode, a press that hits an object named "btn_char_m" starts the frame counter.
	/// Holding for more than 50 frames, about 0.85 seconds at 60 fps, enters selection mode, shows
	/// the overlay and the buff dialog. Releasing earlier cancels it.
	/// </summary>
	void Update () {
        if(GameView.getPopupCount() > 0){
            return;
        }
        if(selectMode == false) {
            if(Input.GetMouseButtonDown(0)) {                
                countStartMode = false;
                startPos = blankVecter;                                                
                PointerEventData pd = new PointerEventData(EventSystem.current);
                pd.position = Input.mousePosition;
                List<RaycastResult> rrl = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pd, rrl);
                if(rrl.Count > 0) {
                    foreach(var bp in rrl) {
                        if(bp.gameObject.name == "btn_char_m") {
                            startPos = Input.mousePosition;
                            countStartMode = true;
                            countValue = 0;
                            break;
                        }
                    }
                }else {
                    countStartMode = false;
                    countValue = 0;
                }
            }
            if(countStartMode == true) {
                countValue ++;
                if(countValue > 50) {  
                    if(countStartMode == true && countValue > 50) {
                        countStartMode = false;
                        countValue = 0;
                        selectMode = true;
                        objOverChar.SetActive(true);
                        ViewDialoge();
                        isChange = true;
                        SoundManager.playSound(SoundManager.Ch.UI, "click");
                    }            
                }
            }            
            if(Input.GetMouseButtonUp(0)) {
                countStartMode = false;
                countValue = 0;
            }
        }else {            
            if(Input.GetMouseButtonDown(0)) {
                startPos = blankVecter;
                PointerEventData pd = new PointerEventData(EventSystem.current);
                pd.position = Input.mousePosition;
                List<RaycastResult> rrl = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pd, rrl);
                bool findCharSlot = false;
                if(rrl.Count > 0) {
                    foreach(var bp in rrl) {
                        if(bp.gameObject.name == "btn_char_m") {
                            findCharSlot = true;
                            startPos = Input.mousePosition;
                        }
                    }
                    if(!findCharSlot) {
                        selectMode = false;
                        objOverChar.SetActive(false);
                        countStartMode = false;
                        countValue = 0;
                        onDialog();
                    }
                }else {
                    selectMode = false;
                    objOverChar.SetActive(false);
                    countStartMode = false;
                    countValue = 0;
                    onDialog();
                }
            }
            if(Input.GetMouseButtonUp(0)) {
                // A release whose press missed the slot left startPos at zero, so no swipe is
                // evaluated.
                if(startPos == blankVecter) {
                    return;
                }
                // The swipe must span at least 10% of the screen width in 2D distance (108 px on a
                // 1080-wide screen). Dragging right shows the previous card and dragging left the
                // next. A purely vertical drag past the threshold changes nothing.
                if(Vector2.Distance(startPos, Input.mousePosition) >= Screen.width*0.1f) {
                    float chk = Input.mousePosition.x - startPos.x;
                    if(chk > 0) {
                        clickLeft();
                    }else if(chk < 0) {
                        clickRight();
                    }
                }
            }
        }
	}
	/// <summary>
	/// Ignored in selection mode so the buff dialog is not replaced.
	/// </summary>
	public void onClickChar () {
        if(selectMode == true) {
            return;
        }                
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		onDialog ();
	}
	/// <summary>
	/// Shows the main-dialog line of the player's saved main card, which may differ from the
	/// carousel card if the saved main is not in the list.
	/// </summary>
	void onDialog () {
		int mainId = PlayerData.player.main;
		CardModel cardModel = CardData.getModel (mainId);
		string voice = cardModel.scriptMan.getMainDialogMsg();
		textDialog.text = voice;
		objDialog.SetActive (true);
	}

	/// <summary>
	/// Slides the character in from 600 units left. With 2 as the speed factor, this takes about
	/// half a second.
	/// </summary>
	public void onClickFade () {
		StartCoroutine (slideInChar (2f));
	}
	/// <summary>
	/// Lowers the view's CanvasGroup alpha from 1 by deltaTime times time each frame, ending near 0
	/// after about 1/time seconds.
	/// </summary>
	IEnumerator onFadein (float time) {
		CanvasGroup canvasGroup = charView.gameObject.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 1.0f;
		float tmpNum = 0;
		while (tmpNum < 1.0f) {
			tmpNum += Time.deltaTime*time;
			canvasGroup.alpha -= Time.deltaTime*1f*time;
			yield return null;
		}
	}
	/// <summary>
	/// Same fade as onFadein, but through the SkeletonGraphic color alpha, starting from opaque
	/// white.
	/// </summary>
	IEnumerator onFadeinaa (float time) {
		Color color = charView.color;        
		charView.color = new Color (1f, 1f, 1f, 1f);
		float aa = 1f;
		float tmpNum = 0;
		while (tmpNum < 1.0f) {
			tmpNum += Time.deltaTime*time;
			aa -= Time.deltaTime*1f*time;
			charView.color = new Color (1f, 1f, 1f, aa);
			yield return null;
		}
	}

    public void onClickTutorialBtn () {  
        SoundManager.playSound(SoundManager.Ch.UI, "click");      
        StartCoroutine(onStartTutoBtn());
    }

    /// <summary>
    /// Returns if there is no main quest. Otherwise it slides the character from x -298 to past
    /// -798 at 750 units per second (about 0.67 seconds), marks the tutorial as running, then opens
    /// the "new_tuto" popup with the quest.
    /// </summary>
    IEnumerator onStartTutoBtn() {
        Quest2 quest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
        if(quest == null) {
            yield break;
        }           
        mainCharRect.anchoredPosition = new Vector2(-298f, -21);
        float tmpNum = -298f;        
        while(tmpNum > -798) {
            tmpNum -= Time.deltaTime*500f*1.5f;
            mainCharRect.anchoredPosition = new Vector2(tmpNum, -21);
            yield return null;
        }
        
        Quest2Data.doTutoIng = true;
        GameView.loadPopupSimple("new_tuto", quest);        
        yield return null;
    }

    /// <summary>
    /// Offsets the view 600 units left and moves it back at 600 times time units per second until
    /// tmpNum reaches 1. It then snaps to the original x, so frame-time overshoot does not leave it
    /// off position.
    /// </summary>
    IEnumerator slideInChar (float time) {
        RectTransform charRect = charView.gameObject.GetComponent<RectTransform>();
        float baseX = charRect.anchoredPosition.x;
        float curX = charRect.anchoredPosition.x - 600f;
        charRect.anchoredPosition = new Vector2 (charRect.anchoredPosition.x - 600f, charRect.anchoredPosition.y);
        float tmpNum = 0;
        while (tmpNum < 1.0f) {
            tmpNum += Time.deltaTime*time;
            curX += Time.deltaTime*600f*time;            
            charRect.anchoredPosition = new Vector2 (curX, charRect.anchoredPosition.y);;
            yield return null;
        }
        charRect.anchoredPosition = new Vector2 (baseX, charRect.anchoredPosition.y);
    }

    /// <summary>
    /// Shows the submenu container immediately and animates its four buttons in.
    /// </summary>
    public void onViewBattle () {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
		objBattleMain.SetActive (true);
        StartCoroutine (onViewBtn ());
    }

    /// <summary>
    /// Places the four submenu buttons directly at the same final positions onViewBtn animates to.
    /// </summary>
    public void openBattleState() {
        objBattleMain.SetActive (true);
        objTower.SetActive(true);
        objSearch.SetActive(true);
        objPvp.SetActive(true);
        objRaid.SetActive(true);
        RectTransform towerRect = objTower.GetComponent<RectTransform>();
        RectTransform searchRect = objSearch.GetComponent<RectTransform>();
        RectTransform pvpRect = objPvp.GetComponent<RectTransform>();
        RectTransform raidRect = objRaid.GetComponent<RectTransform>();
        pvpRect.anchoredPosition = new Vector3(-447.7f , 6.7f);
        towerRect.anchoredPosition = new Vector3(-149.1f , 6.7f);
        searchRect.anchoredPosition = new Vector3(151.4f , 6.7f);
        raidRect.anchoredPosition = new Vector3(450.0f , 6.7f);
    }

    /// <summary>
    /// Parks all four buttons at x 900, then slides them in one after another: pvp, tower, search,
    /// raid. Each moveFactor is the distance from 900 to its target (900 to -447.7 is about 1347),
    /// and factor sets the duration to about 1/factor seconds. The whole run takes roughly 0.33 +
    /// 0.29 + 0.26 + 0.24 ≈ 1.1 seconds. Each loop then snaps to the exact target.
    /// </summary>
    IEnumerator onViewBtn () {
        RectTransform towerRect = objTower.GetComponent<RectTransform>();
        RectTransform searchRect = objSearch.GetComponent<RectTransform>();
        RectTransform pvpRect = objPvp.GetComponent<RectTransform>();
        RectTransform raidRect = objRaid.GetComponent<RectTransform>();
        towerRect.anchoredPosition = new Vector3(900.0f , 6.7f);
        searchRect.anchoredPosition = new Vector3(900.0f , 6.7f);
        pvpRect.anchoredPosition = new Vector3(900.0f , 6.7f);
        raidRect.anchoredPosition = new Vector3(900.0f , 6.7f);

        objTower.SetActive(true);
        objSearch.SetActive(true);
        objPvp.SetActive(true);
        objRaid.SetActive(true);
        
        float factor = 3f;
        float tmpNum = 0f;
        float lastPos = 900.0f;
        float moveFactor = 1347f;       
        while (tmpNum < 1.0f) {            
			tmpNum += Time.deltaTime*factor;            
			lastPos -= Time.deltaTime*moveFactor*factor;            
            pvpRect.anchoredPosition = new Vector3(lastPos , 6.7f);            
			yield return null;
		}
        pvpRect.anchoredPosition = new Vector3(-447.7f , 6.7f);

        tmpNum = 0f;
        factor = 3.4f;
        lastPos = 900.0f;
        moveFactor = 1049.1f;       
        while (tmpNum < 1.0f) {            
			tmpNum += Time.deltaTime*factor;            
			lastPos -= Time.deltaTime*moveFactor*factor;            
            towerRect.anchoredPosition = new Vector3(lastPos , 6.7f);            
			yield return null;
		}
        towerRect.anchoredPosition = new Vector3(-149.1f , 6.7f);

        tmpNum = 0f;
        factor = 3.8f;
        lastPos = 900.0f;
        moveFactor = 748.6f;       
        while (tmpNum < 1.0f) {
			tmpNum += Time.deltaTime*factor;            
			lastPos -= Time.deltaTime*moveFactor*factor;
            searchRect.anchoredPosition = new Vector3(lastPos , 6.7f);
			yield return null;
		}
        searchRect.anchoredPosition = new Vector3(151.4f , 6.7f);

        tmpNum = 0f;
        factor = 4.2f;
        lastPos = 900.0f;
        moveFactor = 450.0f;        
        while (tmpNum < 1.0f) {
			tmpNum += Time.deltaTime*factor;            
			lastPos -= Time.deltaTime*moveFactor*factor;
            raidRect.anchoredPosition = new Vector3(lastPos , 6.7f);
			yield return null;
		}
        raidRect.anchoredPosition = new Vector3(450.0f , 6.7f);
    }

    /// <summary>
    /// Hides the four submenu buttons and their container.
    /// </summary>
    public void onCloseBattle () {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        objTower.SetActive(false);
        objSearch.SetActive(false);
        objPvp.SetActive(false);
        objRaid.SetActive(false);
        objBattleMain.SetActive (false);
    }

    /// <summary>
    /// Requires progress past section 3 stage 9: last_section 3 with last_stage 10 passes. It
    /// closes the submenu before loading the tower page.
    /// </summary>
    public void onClickTower () {   
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        if(PlayerData.player.last_section < 3) {
            GameView.loadNotice(L.get("ID_COMMON_ERROR_MSG_BATTLE_IN_TOWER"));
            return;
        }else if(PlayerData.player.last_section == 3 && PlayerData.player.last_stage < 10) {
            GameView.loadNotice(L.get("ID_COMMON_ERROR_MSG_BATTLE_IN_TOWER"));
            return;
        }                
        onCloseBattle();
        GameView.loadPage("tower");
    }

    /// <summary>
    /// Requires section 3 stage 15 or any later section. Unlike the tower, it leaves the submenu
    /// open when the page loads.
    /// </summary>
    public void onClickSearch () {   
        SoundManager.playSound(SoundManager.Ch.UI, "click");                
        if(PlayerData.player.last_section < 3) {
            GameView.loadNotice(L.get("ID_COMMON_ERROR_MSG_BATTLE_IN_SEARCH"));
            return;
        }else if(PlayerData.player.last_section == 3 && PlayerData.player.last_stage < 15) {
            GameView.loadNotice(L.get("ID_COMMON_ERROR_MSG_BATTLE_IN_SEARCH"));
            return;
        }
        GameView.loadPage("search");
    }

    /// <summary>
    /// Raid only shows an error-titled base popup with the "ready" message.
    /// </summary>
    public void onClickRaid() {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GameView.loadPopupSimple("Base", L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_ERROR_NAME"), L.get("ID_GAME_COMMON_MSG_READY_ERROR"), null);
    }
    public void onClickNotice () {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GameView.loadPopupSimple ("notice");
    }

    /// <summary>
    /// Only sets the static InterDefence.onDefence flag. Nothing on this page reads it.
    /// </summary>
    public void onClickBattle () {
        SoundManager.playSound (SoundManager.Ch.UI, "click");
        InterDefence.onDefence = true;
    }
	public void clickDevPopup () {
        GameView.loadBasePopupDev();
	}

	public void clickOption () {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple ("option");
	}

	void teseLoaded (Response res) {
	}

    /// <summary>
    /// During the tutorial, it shows a notice instead of requesting the mail popup.
    /// </summary>
    public void clickPost (){
        SoundManager.playSound(SoundManager.Ch.UI, "click");       
        if(PlayerData.player.tutorial <= 0) {
            GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_ERROR_CONST"));
            return;
        }
        MailLogic.reqMailPopup();
    }
    /// <summary>
    /// During the tutorial, it shows a notice, unlike the "quest" key in clickMenu, which returns
    /// silently.
    /// </summary>
    public void clickQuest () {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        if(PlayerData.player.tutorial <= 0) {
            GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_ERROR_CONST"));
            return;
        }
        GameView.loadPopupSimple("quest_main");
    }

    public void mailTest () {
    }

    /// <summary>
    /// Opens the resource popup with the player's current resource list as its argument.
    /// </summary>
    public void openEtc () {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GameView.loadPopupSimple("resource", PlayerData.getResourceList());
    }

    
    public void onClickTutorial () {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GameView.loadPopupSimple ("tutorial");
    }
    

    // 튜토 진행중체크.. 잠깐..
    public void mainQuestCallBack () {
        BuildTutorial();
        if(Quest2Data.doTutoIng) {
            return;
        }
        Quest2Data.doTutoIng = true;
        Quest2 quest_main = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);        
        // The issue marker shows for any existing main quest whose state is not 4.
        if(quest_main != null && quest_main.state != 4) {
            imgIssueMainQuest.enabled = true;
        }else {
            imgIssueMainQuest.enabled = false;
        }

        if(quest_main == null) {
            Quest2Data.doTutoIng = false;     
            return;
        }
        
        // Starts the slide and "new_tuto" popup for a main quest in state 2, or for the first
        // tutorial quest (idx 1) still in state 1.
        if(quest_main.state == 2) {                 
            hideMainChar(quest_main, true);
        }else if(PlayerData.player.tutorial <= 0 
            && quest_main.idx == 1 
            && quest_main.state == 1) {              
            hideMainChar(quest_main, true);
        }else {
            Quest2Data.doTutoIng = false;
        }             
    }

    
    /// <summary>
    /// Resets the character to x -298, then slides it out. type false only slides, without opening
    /// the popup.
    /// </summary>
    public void hideMainChar(Quest2 quest, bool type) {        
        mainCharRect.anchoredPosition = new Vector2(-298f, -21);
        StartCoroutine(hideStartAni(quest, type));
    }

    /// <summary>
    /// Moves 750 units per second until x passes -798, about two-thirds of a second from -298.
    /// </summary>
    IEnumerator hideStartAni(Quest2 quest, bool type) {      
        float tmpNum = -298f;        
        while(tmpNum > -798) {
            tmpNum -= Time.deltaTime*500f*1.5f;
            mainCharRect.anchoredPosition = new Vector2(tmpNum, -21);
            yield return null;
        }
        if(type) {
            GameView.loadPopupSimple("new_tuto", quest);        
        }        
    }
    

    /// <summary>
    /// Puts the character back at its resting x after a slide-out. It is exposed through
    /// Quest2Data.mainPageShowChar.
    /// </summary>
    public void showMainChar() {
        mainCharRect.anchoredPosition = new Vector2(-298f, -21);        
    }

    #region Card get notice

    /// <summary>
    /// Once the ticker has fully faded (alpha 0 or less), a tap replays the last entry. While it is
    /// visible, a tap opens the card log popup instead.
    /// </summary>
    public void onClickCardGetPopup() {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        if(cvGroupCardGet.alpha <= 0.0f) {                        
            StartCoroutine(hideEffectCardGet());
        }else {
            GameView.loadPopupSimple("card_log", null);
        }
    }

    #endregion
    
    /// <summary>
    /// Silently ignored during the tutorial. Otherwise it requests the war rank popup.
    /// </summary>
    public void onClickRank() {
        if(PlayerData.player.tutorial <= 0) {            
            return;
        }
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        RankLogic.requestWarRankOpen();
    }
}
