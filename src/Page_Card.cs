/*
 * Runs the card deck screen: a fixed grid of twelve slots shows the deck picked by the current
 * tab, and a scrolling lower list shows owned cards that are not in that deck. Every refresh runs
 * procTab, procSort and updateList in that order; updateList fills the grid, then calls
 * updateLowList, which fills the lower list and then calls scrollUpdate. Each card reports taps
 * through clickCard, whose dir code chooses between entering deploy mode, placing a card,
 * comparing two cards, or raising a floating copy of the tapped card. Deploy mode (statusDeploy
 * with deployCard) lasts until releaseDeployStatus, and while it is on, the lower list holds only
 * the card being placed. OnEnable subscribes to player and card data events and OnDisable removes
 * those handlers.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Page_Card : MonoBehaviour {

	/// <summary>
	/// Matches clickCard, which reads dir as a command code (-10, -1, -22) or else as a card's
	/// position.
	/// </summary>
	public delegate void callback_card(int dir, CharMain param1);  //카드 콜백

	/// <summary>
	/// Height of one lower-list row; scrollUpdate adds 9 for spacing, so each row of six takes 195.
	/// </summary>
	private static int listItemSize = 186;
	/// <summary>
	/// Number of cards placed in the lower list by the last updateLowList; scrollUpdate sizes the
	/// scroll area from it.
	/// </summary>
	private int countDownChar;

	// 덱카드
	public Transform midScrollContent;
	// 하단카드
	public Transform downScrollContent;

	public SilverPanel silverPanel;

	public CashPanel cashPanel;
	// 스크롤사이즈
	public RectTransform scrollSizeMain;
	// 정렬버튼
	public Button btnSort;
	// 정렬 텍스트
	public Text sortBtnText;
	// 카드덱
	public Button[] decBtn = new Button[3];
	public GameObject[] decBtnCheck = new GameObject[3];
	public Text txtHaveCard;
	public Text txtAvrCost;
	// 스크롤영역
	public RectTransform content;
	private Vector3 contentPos;

	public ScrollRect downScrollRect;

	/// <summary>
	/// Tabs 1 to 3 each check one deck button; tab 3 is the PvP deck, which uses army cards and
	/// shows the cost limit.
	/// </summary>
	private int tabIdx=0; //탭 Index
	/// <summary>
	/// 1 sorts by grade, 2 by level and 3 by cost; clickSort steps through them in that order.
	/// </summary>
	private int sortIdx=0; //정렬 Index
	public Transform selectViewUp; //상단선택뷰
	public Transform selectViewDown; //하단선택뷰

	/// <summary>
	/// Card id mapped to the object that shows it, rebuilt on every updateList; when an id repeats,
	/// the first entry is kept.
	/// </summary>
	private Dictionary<int, GameObject> curCards = new Dictionary<int, GameObject>();
	/// <summary>
	/// Pool of lower-list cards keyed by their 1-based position; entries are reused rather than
	/// created on each refresh.
	/// </summary>
	public Dictionary<int, CharMain> _other_cards = new Dictionary<int, CharMain>();
	/// <summary>
	/// Ids of cards in the current deck, which updateLowList leaves out of the lower list.
	/// </summary>
	private Dictionary<int, int> checkDic = new Dictionary<int, int>();

	/// <summary>
	/// Grid slots keyed 0 to 11, created once by initPage.
	/// </summary>
	public Dictionary<int, CharMain> _mid_chars;

	public Ray ray;
	public RaycastHit hitInfo;

	private Card selectCardMain;
	private Card selectCard;
	/// <summary>
	/// Last grid slot highlighted by viewAbleChange; its highlight is hidden when another slot is
	/// chosen, and releaseDeployStatus clears it.
	/// </summary>
	private CharMain prevDestCard;

	private float speed = 5f;

	/// <summary>
	/// Set by setDeployStatus and cleared by releaseDeployStatus; deployCard is the card being
	/// placed.
	/// </summary>
	private bool statusDeploy=false; //배치대기상태
	private Card deployCard=null;

	//오브젝트
	public GameObject objDiffMain;
	public GameObject objDiffRight;
	public GameObject objDiffCard;
	public GameObject objDiffDialog;

	private CardDiff cardDIff;
	private CharMain cardDIffMain;	

	//비교헤더 이름 변경
	public GameObject objDiffDialogRight;
	private CardDiff cardDIffRight;

	/// <summary>
	/// Floating copies raised above the grid when a card is tapped; they are created once and kept
	/// hidden between uses.
	/// </summary>
	private GameObject selectRightCard;
	private GameObject selectLeftCard;

	//덱 추가  및 클릭관련
	public Text textMidDetail;

	//화살표 종료.
	public GameObject arrowClose;

	//pvp 관련
	public GameObject objPvpGuide;
	public Text textPvpGuide;
	public Text textCostName;

	public Page_Card(){
		
	}
		
	/// <summary>
	/// When a previous page key exists, returns to that page and resets PvP mode; otherwise loads
	/// the main page.
	/// </summary>
	public void close() {

		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		if(MapData.prev_page_key != null && MapData.prev_page_key.Length > 0){
			GameView.loadPage(MapData.prev_page_key, true);

			MapData.pvp_mode = 0;

		} else {
			SoundManager.playSound(SoundManager.Ch.UI, "click");
			if(PlayerData.player.tutorial <= 0){
				Quest2 quest2 = null;
				if(Quest2Data.mainQuestQcode > 0){
					quest2 = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
				}
			}
			GameView.loadPage("main", true);
		}
		
	}

	//모든카드 초기화
	private void initPage() {
		txtHaveCard.text = string.Empty;
		txtAvrCost.text = string.Empty;
		countDownChar = 0;

		if(_mid_chars == null){
			_mid_chars = new Dictionary<int, CharMain>();
			_mid_chars.Clear();

			for (int i = 0; i < 12; i++) {
				GameObject o = null;
				if(i == 5 || i == 11){
					o = PrefabLoader.initPrefab("card_main");
				} else {
					o = PrefabLoader.initPrefab("card_main_se");
				}
				o.transform.SetParent(midScrollContent);
				CharMain cc = o.GetComponent<CharMain>();
				_mid_chars.Add(i, cc);
				cc.initCard();
				//카드 콜백
				cc.setCallback(clickCard, onClearSelect);
			}
		}

		if (null == cardDIff) {
			cardDIff = objDiffDialog.GetComponent<CardDiff>();
		}

		if (null == cardDIffMain) {
			cardDIffMain = objDiffCard.GetComponent<CharMain>();
		}

		if (null == cardDIffRight) {
			cardDIffRight = objDiffDialogRight.GetComponent<CardDiff> ();
		}

		// The left copy uses the card_main prefab and the right copy uses card_main_se, matching
		// the grid columns they stand in for.
		if(null == selectLeftCard){
			selectLeftCard = PrefabLoader.initPrefab("card_main");
			selectLeftCard.GetComponent<CharMain>().setCallback(clickCard, onClearSelect);
			selectLeftCard.SetActive(false);
		}

		if(null == selectRightCard){
			selectRightCard = PrefabLoader.initPrefab("card_main_se");
			selectRightCard.GetComponent<CharMain>().setCallback(clickCard, onClearSelect);
			selectRightCard.SetActive(false);
		}

		arrowClose.SetActive(false);
	}
	/// <summary>
	/// initPage has to run first, because releaseDeployStatus reads all twelve grid slots and
	/// onClearSelect needs the floating copies.
	/// </summary>
	private void OnEnable () {
		
		initPage();

		//데이터 업데이트 되면 갱신하기 위하여.
		PlayerData.onCallBack += updateTop;

		//새로운...정보를 가지기 위해..
		CardData.updater += refreshPage;
		
		// A sortIdx of 0 means not yet set, so the first opening defaults to grade order.
		if(sortIdx == 0){
			sortIdx = 1;
		}

		tabIdx = PlayerData.player.deck;
        // PvP mode always opens on the PvP deck tab, whatever deck the player last used.
        if(MapData.pvp_mode > 0){
            tabIdx = 3;
		}
		objDiffMain.SetActive(false);
		objDiffRight.SetActive(false);

		releaseDeployStatus();

		onClearSelect();

		procTab();
		procSort();
		updateList();

		content.transform.position = new Vector3(contentPos.x, contentPos.y, contentPos.z);

		//폰트 정상화 처리.
		TextureLoader.loadComplete();
	}

	/// <summary>
	/// Null entries in the check array are skipped.
	/// </summary>
	private void unCheckTab() {
		foreach (var o in decBtnCheck) {
			if(o == null) continue;
			o.SetActive(false);
		}
		objPvpGuide.SetActive(false);
		textPvpGuide.text = string.Empty;
	}

	/// <summary>
	/// A tabIdx outside 1 to 3 leaves every check mark off; if a check object is missing, the
	/// method returns before showing anything.
	/// </summary>
	private void procTab() {
		unCheckTab();
		switch(tabIdx){
		case 1:
			if(decBtnCheck[0] == null) return;
			decBtnCheck[0].SetActive(true);
			break;
		case 2:
			if(decBtnCheck[1] == null) return;
			decBtnCheck[1].SetActive(true);
			break;
		case 3:
			if(decBtnCheck[2] == null) return;
			decBtnCheck[2].SetActive (true);
			objPvpGuide.SetActive (true);
			textPvpGuide.text = L.get ("ID_PAGE_CARD_MSG_PVP_ALERT_NOTICE");
			break;
		}
	}

	private void OnDisable() {
		PlayerData.onCallBack -= updateTop;

		CardData.updater -= refreshPage;
	}

	// 모든 카드 초기화.
	private void initMidCards() {
		foreach (CharMain c in _mid_chars.Values) {
			c.initCard();
		}
	}

	/// <summary>
	/// Redraws the silver and cash panels; it is also the handler for PlayerData.onCallBack.
	/// </summary>
	private void updateTop() {
		
		Player player = PlayerData.get();

		//실버는 버그처리
		silverPanel.Build(player.silver, true);
		//캐시
		cashPanel.Build(player.cash, true);
	}
		
	/// <summary>
	/// Reads the deck for tabIdx as a comma-separated id list in which an empty entry or 0 means an
	/// empty slot. It fills the grid and sums the cost of cards whose cost is above zero, so
	/// zero-cost cards affect neither the total nor the average.
	/// </summary>
	private void updateList() {

		updateTop();

		Deploy deploy = CardData.getDeploy(tabIdx);

		//기존배치수량
		curCards.Clear();

		string[] cardList = null;

		// With no deck or an empty list, cardList stays null, so no slot gets a card.
		if (null == deploy || null == deploy.card_list || deploy.card_list.Length <= 0) {
			txtAvrCost.text = "0";
		} else {
			//, split
			cardList = Regex.Split(deploy.card_list, ",");
		}

		initMidCards();

		int i = 0;

		int len = 0;
		if (null != cardList) {
			len = cardList.Length;
		}
		int origLen = len;
		// Only twelve slots exist, so ids past the twelfth are ignored.
		if(len > 12){
			len = 12;
		}
		// In deploy mode every slot is processed, so slots past the end of the list also take
		// deploy state as empty targets.
		if(statusDeploy){
			len = 12;
		}

		Quest2 mainQuest = null;
		if(Quest2Data.mainQuestQcode > 0){
			mainQuest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
		}

		//누적 정보.
		int acc = 0;
		int acload = 0;
		i = 0;
		for (; i < len; i++) {
			// 카드 아이디
			int cardId = 0;
			if(i < origLen){
				if (cardList[i] == string.Empty || 0 >= cardList[i].Length) {
					cardId = 0;
				} else {
					// A non-numeric entry makes int.Parse throw a FormatException.
					cardId = int.Parse(cardList[i]);
				}
			}
			// 클래스
			CharMain charClass = _mid_chars[i];
			Card card = null;
			if (cardId > 0) {
				// 정보군.
				card = CardData.get(cardId);
				if (null != card) {

					//코스트가 있으면.
					if(card.model.getCost() > 0){
						acload += card.model.getCost();
						acc++;
					}

					//기존 배치 카드군.
					if (!curCards.ContainsKey(cardId)) {
						curCards.Add(cardId, charClass.gameObject);
					}
				}
			}
			charClass.setCard(i+1, card, tabIdx);

			// While player.tutorial is 0 or less and a main quest exists, empty slots get
			// viewLickOrEmpty(1), the locked case in the inline notes, from index 6 when the quest
			// idx is below 4, from index 8 when it is 4 to 8, and never when it is above 8.
			// Example: quest idx 5 and i = 9 gives 1.
			if(card == null){
				if(PlayerData.player.tutorial <= 0){
					if(mainQuest != null){
						int chkQcode = mainQuest.idx;
						if(chkQcode < 4){
							//6를 넘어서면, 락
							if(i >= 6){
								charClass.viewLickOrEmpty(1);
							}else{
								charClass.viewLickOrEmpty(0);
							}
						}else if(chkQcode <= 8){
							//8를 넘어서면, 락
							if(i >= 8){
								charClass.viewLickOrEmpty(1);
							}else{
								charClass.viewLickOrEmpty(0);
							}
						}else{
							charClass.viewLickOrEmpty(0);
						}
					}
				}else{
					charClass.viewLickOrEmpty(0);
				}
			}

            charClass.updateCard();
			charClass.viewRelation();

			// The tutorial arrow goes on a slot only if that slot reports itself selected while
			// the reach_deploy quest is active.
			if (statusDeploy) {
				charClass.setOutLine(0);
				charClass.setStatusDeploy(true);

                if (PlayerData.player.tutorial <= 0) {
                    if (mainQuest != null) {
                        if (mainQuest.cond == "reach_deploy" && mainQuest.state == 1 && charClass.chkSelected()) {
                            charClass.viewTargetArrow();
                        }
                    }
                }

			} else {
				charClass.setStatusDeploy(false);
			}

			//여기서만 제어 처리.
			if(PlayerData.player.tutorial <= 0){
				if(Quest2Data.mainQuestQcode > 0){
					mainQuest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
				}

				//레벨업 튜토리얼 처리.
				if(mainQuest != null && mainQuest.state == 1){
					if(mainQuest.cond == "reach_card_level" && charClass.chkLevelAble()){
						charClass.viewSelectLevelArrow();
					}
				}
			}

		}

		//추가 처리.
		if(tabIdx == 3){
			textCostName.text = L.get("ID_PAGE_CARD_MSG_INFO_COST_REST");
			if(acload == 0){
				txtAvrCost.text = "0/" + Value.getValueInt ("ValueMaxCostPvp");
			}else{
				txtAvrCost.text = acload + "/" + Value.getValueInt ("ValueMaxCostPvp");
			}
		}else{
			textCostName.text = L.get("ID_PAGE_CARD_MSG_INFO_AVR_COST");
			if(acload == 0){
				txtAvrCost.text = "0";
			}else{
				txtAvrCost.text = ( acload * 1.0f / acc).ToString("F1");
			}
		}

		updateLowList(cardList);

		//튜토리얼의 경우.
		if(PlayerData.player.tutorial <= 0){
			if(mainQuest != null){
				if(mainQuest.cond == "reach_card_level" || mainQuest.cond == "reach_deploy"){
					//보상시
					if(mainQuest.state == 2){
						arrowClose.SetActive(true);
					}
				}
			}
		}

	}

	//initLowCards
	private void initLowCards() {
		if(_other_cards.Count > 0){
			foreach (CharMain cc in _other_cards.Values) {
				cc.gameObject.transform.SetParent(null);
				cc.initCard();
			}
		}
	}

	// 카드 하단
	private void updateLowList(string[] cardList) {

		countDownChar = 0;

		initLowCards();

		List<Card> lists = null;
		if(tabIdx != 3){
			lists = CardData.getCardList();
		}else{
			lists = CardData.getArmyCardList();
		}

		// This returns before scrollUpdate, so the scroll height from the previous fill is kept.
		if (null == lists || lists.Count <= 0) {
			txtHaveCard.text = "0";
			return;
		}

		txtHaveCard.text = lists.Count.ToString();


		// 장착한 것 보여주지 않기.
		checkDic.Clear();
		if (null != cardList && cardList.Length > 0) {
			foreach (string cardId in cardList) {
				if (string.IsNullOrEmpty(cardId)) continue;
				int t = int.Parse(cardId);
				if(t > 0){
					checkDic.Add(int.Parse(cardId), 1);
				}
			}
		}

		StringBuilder sb = new StringBuilder();

		List<Card> clist = new List<Card> ();

		//만약 배치일 경우..
		if (!statusDeploy) {

			for (int i = 0; i < lists.Count; i++) {
				if (!checkDic.ContainsKey(lists[i].card_id)) {
					clist.Add (lists[i]);
				}
			}

			sb.Append("<color=#ffffff>").Append (L.get ("ID_COMMON_CONST_MSG_CARD_DEPLOY_TITLE2")).Append (" </color>");

			textMidDetail.text = sb.ToString();

			btnSort.gameObject.SetActive(true);
		} else {
			//가운데 설정한.
			btnSort.gameObject.SetActive(false);
			sb.Append("<color=#ff9f9f>").Append (L.get ("ID_COMMON_CONST_MSG_CARD_DEPLOY_TITLE")).Append (" </color>");
			textMidDetail.text = sb.ToString();

			// Deploy mode relies on setDeployStatus having set deployCard.
			if (!checkDic.ContainsKey(deployCard.card_id)) {
				clist.Add (deployCard);

				//장착모드일 경우만 처리.
				BuildDiffMain();
			}
		}

		//리스트 작업하기.
		if (clist.Count <= 0) {
			return;
		}
		// Any other sortIdx keeps the source order.
		switch(sortIdx){
		case 1:
			clist.Sort (compareGrade);
			break;
		case 2:
			clist.Sort (compareLevel);
			break;
		case 3:
			clist.Sort (compareCost);
			break;
		}

		int idx = 1;
		GameObject o = null; 
		CharMain cc = null;

		foreach (Card c in clist) {

			// Positions 6, 12, 18 and so on, the last in each row of six, use card_main; the rest
			// use card_main_se.
			int chkIdx = idx % 6;

			cc = null;
			if (_other_cards.ContainsKey(idx)) {
				cc = _other_cards[idx];
			} else {
				if(chkIdx <= 0){
					o = PrefabLoader.initPrefab("card_main");
				} else {
					o = PrefabLoader.initPrefab("card_main_se");
				}
				cc = o.GetComponent<CharMain>();
				_other_cards.Add(idx, cc);
			}
			cc.setCallback(clickCard, onClearSelect);

			cc.initCard();
			cc.setCard(idx, c, tabIdx);
            cc.updateCard();
			cc.viewRelation();

			if (!curCards.ContainsKey(c.card_id)) {
				curCards.Add(c.card_id, o);
			}

			if (statusDeploy) {
				//보낸다 항상 -1을. (업데이트 뒤에 넣어준다.)
				cc.setOutLine(0);
				cc.setStatusDeploy(true);
			} else {
				cc.setStatusDeploy(false);
				if(PlayerData.player.tutorial <= 0){
					Quest2 mainQuest = null;
					if(Quest2Data.mainQuestQcode > 0){
						mainQuest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
					}
					if(mainQuest != null){
						if(mainQuest.cond == "reach_deploy" && mainQuest.state == 1){
							cc.viewSelectArrow();
						}
					}
				}
			}

			//부모 오브젝트.
			cc.gameObject.transform.SetParent(downScrollContent.transform);

			// The pool key and the count both advance once per listed card, so positions stay
			// 1-based and contiguous.
			countDownChar ++;
			idx++;
		}

		scrollUpdate();

	}

	//덱카드 정보 설정.
	private void BuildDiffMain() {
		if (null == deployCard) {
			return;
		}

		objDiffMain.SetActive(true);
		objDiffRight.SetActive(false);
		cardDIff.Build(deployCard);
		
	}

	//카드등급을 구분할 기준.
	private int compareGrade(Card one, Card two) {
		int gradeOne = one.getGrade();
		int gradeTwo = two.getGrade();

		//큰수가 높으므로, 다시 반대로.
		return gradeOne.CompareTo(gradeTwo) * -1;
	}	

	//카드레벨
	private int compareLevel(Card one, Card two) {
		int levelOne = one.level;
		int levelTwo = two.level;
		
		return levelOne.CompareTo(levelTwo) * -1;
	}	

	//카드 코스트
	private int compareCost(Card one, Card two) {
		int order = one.model.getCost().CompareTo(two.model.getCost());
		order *= -11;
		return order;
	}	

	//컨텐츠 사이즈 업데이트
	private void scrollUpdate () {

		float y = 0;
		if (0 == countDownChar) {
			y = 0;
		} else if (1 == countDownChar) {
			y = listItemSize + 9;
		} else {
			y = ((countDownChar - 1) / 6 + 1) * (listItemSize + 9) ;
		}

		scrollSizeMain.sizeDelta = new Vector2(1280f, y + 500f);

		// In deploy mode the list is scrolled to the top, where the single card being placed
		// appears, and the canvas layout is forced to update so the change shows at once.
		if (statusDeploy) {
			downScrollRect.verticalNormalizedPosition = 1;
			Canvas.ForceUpdateCanvases();
		}
	}


	/// <summary>
	/// 탭을 클릭
	/// </summary>
	public void clickTab(int idx) {

		SoundManager.playSound(SoundManager.Ch.UI, "click");
		
		if(PlayerData.player.tutorial <= 0){
			GameView.loadNotice (L.get("ID_COMMON_CONST_MSG_TUTORIAL_NO_ACT"));
			return;
		}

		releaseDeployStatus ();
		onClearSelect();

		if (idx == tabIdx) {
			return;
		}

		tabIdx = idx;

		// 덱 번호 PLAYER에 넣어주따.
		if(idx != 3){
			CardLogic.doChangeDeck(idx);		
		}

		procTab();
		procSort();
		updateList();
	}

	/// <summary>
	/// Steps 1 to 2 to 3 and back to 1; any other value stays as it is.
	/// </summary>
	public void clickSort() {

		SoundManager.playSound(SoundManager.Ch.UI, "click");

		releaseDeployStatus ();
		onClearSelect();

		switch (sortIdx) {
		case 1 : 
			sortIdx = 2;
			break;
		case 2 :
			sortIdx = 3;
			break;
		case 3 :
			sortIdx = 1;
			break;
		}

		procTab();
		procSort();

		updateList();

	}

	// 소팅 사이클
	private void procSort() {
		switch (sortIdx) {
		case 1 :
			sortBtnText.text = L.get ("ID_COMMON_CONST_MSG_SORT_GRADE_BTN_NAME");
			break;
		case 2 :
			sortBtnText.text = L.get ("ID_COMMON_CONST_MSG_SORT_LEVEL_BTN_NAME");
			break;
		case 3 :
			sortBtnText.text = L.get ("ID_COMMON_CONST_MSG_SORT_COST_BTN_NAME");
			break;
		}
	}

	//카드 선택할 위치.
	private void clickCard(int dir, CharMain charMain) {
		if (dir == -10) {

			setDeployStatus(charMain);
			selectCard = null;

		} else if (dir == -1) {
			// 카드를 클릭할 경우.
			Card card = charMain.getCard();
			if (statusDeploy) {
				// 배치모드에 같은 카드 누르면.
				if (null != card && card.card_id == deployCard.card_id) {
					
					releaseAndView();
					return;
				} 
			} else {
				// 같은 카드 누르면.
				if (null != selectCard && card.card_id == selectCard.card_id) {
					
					onClearSelect();
					releaseAndView();
					return;
				}
			}


			// 비어있는 곳이면, 배치.
			if (null == card) {
				CardLogic.deploy(tabIdx, charMain.getDir(), deployCard.card_id);
				charMain.setStatusDeploy(false);
				selectCard = null;
			} else {
				//여기는 교체.
				onClickChangeChar(charMain);
				//가능한 카드 표시.
				charMain.viewAbleChange();

				if(PlayerData.player.tutorial <= 0){
					Quest2 mainQuest = null;
					if(Quest2Data.mainQuestQcode > 0){
						mainQuest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
					}
					if(mainQuest != null){
						//튜토리얼 처리.
						if(mainQuest.cond == "reach_deploy" && mainQuest.state == 1){
							charMain.viewTargetArrow();
						}
					}
				}

				if (prevDestCard != null) {
					prevDestCard.hideAbleChange();
				}
				prevDestCard = charMain;
			}
		} else if (dir == -22){

			CardLogic.deploy(tabIdx, charMain.getDir(), deployCard.card_id);
			charMain.setStatusDeploy(false);
			selectCard = null;

		} else {

			// 위치 계산.
			int location = 0;
			if ((dir) % 6 == 0) {
				location = 1;
			} else {
				location = 2;
			}

			// The copy is parented under selectViewUp and moved to the tapped card's world
			// position, so it appears on top of it.
			selectCard = charMain.getCard();

			if (location == 1) {

				selectLeftCard.SetActive(true);
				CharMain cc = selectLeftCard.GetComponent<CharMain>();
				cc.initCard();
				cc.preAni(1);
				cc.setCard(0, charMain.getCard(), tabIdx);
                cc.updateCard();
                cc.imgNew.enabled = false;
				cc.viewRelation();
				cc.setSelected();
				cc.setOutLine(0);
				cc.setStatusDeploy(true);
				selectLeftCard.transform.SetParent(selectViewUp);
				selectLeftCard.transform.position = charMain.gameObject.transform.position;

				cc.hideSelectLevelArrow();
				chkLevelTutorial(cc);

			} else {

				selectRightCard.SetActive(true);
				CharMain cc = selectRightCard.GetComponent<CharMain>();
				cc.initCard();
				cc.preAni(2);
				cc.setCard(0, charMain.getCard(), tabIdx);
                cc.updateCard();
                cc.imgNew.enabled = false;
				cc.viewRelation();
				cc.setSelected();
				cc.setOutLine(0);
				cc.setStatusDeploy(true);
				selectRightCard.transform.SetParent(selectViewUp);
				selectRightCard.transform.position = charMain.gameObject.transform.position;

				cc.hideSelectLevelArrow();
				chkLevelTutorial(cc);

			}

			// Saves the tapped card's new-card flag through CardData.
			CardData.chkCardOneNewSave(selectCard.card_id);

		}
	}

	/// <summary>
	/// Hides the arrows on every pooled lower-list card.
	/// </summary>
	public void ClearLowCardArrow(){
		if (_other_cards.Count > 0) {
            foreach (CharMain cc in _other_cards.Values) {
				cc.hidetArrow();;				
            }
        }
	}

	/// <summary>
	/// Hides the arrow when player.tutorial is above 0 or the quest is at state 2. For
	/// reach_card_level it shows the level arrow only if the card can level up. For reach_deploy it
	/// clears the lower-list arrows so only this card's deploy arrow shows.
	/// </summary>
	public void chkLevelTutorial(CharMain selectCharMain){
		
		//튜토리얼 막음.
		if(PlayerData.player.tutorial > 0){
			selectCharMain.hidetArrow();
			return;
		}

		Quest2 mainQuest = null;
		if(Quest2Data.mainQuestQcode > 0){
			mainQuest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
		}
		
		//튜토리얼 상태를 체크하여, 화살표 표시.
		if(mainQuest == null){
			return;
		}
		
		if(mainQuest.state == 2){
			selectCharMain.hidetArrow();
			return;
		}

		if(mainQuest.cond == "reach_card_level"){
			if(selectCharMain.chkLevelAble()){
				selectCharMain.viewLevelArrow();
			}
		}else if(mainQuest.cond == "reach_deploy"){
			//다른 카드 정리
			ClearLowCardArrow();
			selectCharMain.viewDeployArrow();
		}
	}
	
	public void onClickChangeClear(){

		objDiffRight.SetActive(false);
		
	}

	//카드 서로 비교/ ...
	public void onClickChangeChar(CharMain destChar) {

		Card card = destChar.getCard();

		objDiffRight.SetActive(true);
		cardDIffMain.initCard();
		cardDIffMain.setCard(0, card, tabIdx);
		cardDIffMain.updateCard();
		cardDIffMain.viewRelation();
		cardDIffRight.Build(card);
	}

	//배치할 카드
	public void setDeployStatus(CharMain charMain) {

		//배치상태임.

		deployCard = charMain.getCard();

		statusDeploy = true;



		procTab();
		procSort();
		updateList();
	}

	//배치끝냄.
	public void releaseDeployStatus() {
		arrowClose.SetActive(false);

		deployCard = null;

		statusDeploy = false;

		for (int i = 0; i < 12; i++) {
			CharMain cc = _mid_chars[i];
			cc.hideAbleChange();
		}

		prevDestCard = null;
	}


	//배치 취소.
	public void releaseAndView() {

		releaseDeployStatus();

		procTab();
		procSort();
		updateList();

		objDiffMain.SetActive(false);
		objDiffRight.SetActive(false);
	}

	//원래대로 돌리기.
	public void refreshPage() {
		onClearSelect();
		releaseDeployStatus();
		
		procTab();
		procSort();
		updateList();
	}

	/// <summary>
	/// Sets the scroll content height to the lower card block's height plus 550, at width 1280.
	/// </summary>
	public void test() {
		// 컨텐츠

		RectTransform x = transform.Find ("스크롤/내용").GetComponent<RectTransform> ();

		//임시로 높이
		GameObject o = transform.Find ("스크롤/내용/목록-하단/카드").gameObject;

		RectTransform y = o.GetComponent<RectTransform>();

		x.sizeDelta = new Vector2(1280f, (y.sizeDelta.y + 550 /*하단 합치*/));
	}

	// popup test
	public void testPopup () {

		object[] args = new object[3];
		args[0] = L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_NAME");
		args[1] = L.get("ID_COMMON_CONST_MSG_POPUP_MSG_DESC");
		args[2] = new Action(aaa);
		
		GameView.loadPopup("Decision", args);
	}

	public void aaa () {

	}

	/// <summary>
	/// 카드 차분히 보기.
	/// </summary>
	public void onClearSelect() {

		if(null == selectLeftCard || null == selectRightCard){
			return;
		}
		//여기서 클릭인지 여부 체크.
		if (!CardData.isCardClick) {
			return;
		}
		//선택된카드 무시


		if(selectLeftCard.activeSelf){
			selectLeftCard.GetComponent<CharMain>().hideAni();
			selectLeftCard.SetActive(false);
		}
		if(selectRightCard.activeSelf) {
			selectRightCard.GetComponent<CharMain>().hideAni();
			selectRightCard.SetActive(false);
		}

		releaseAndView();

	}

	/// <summary>
	/// Opens the base development popup.
	/// </summary>
	private void onClickHelp () {
		GameView.loadBasePopupDev ();

	}

	private void Update() {

		if(!chk2){
			chk2 = true;
		}

	}
	private bool chk2 = false;

	/// <summary>
	/// Opens the same development popup as onClickHelp.
	/// </summary>
	private void onClickSilver () {
		GameView.loadBasePopupDev ();
	}
}
