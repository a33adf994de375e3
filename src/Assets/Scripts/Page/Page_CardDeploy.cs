/*
 * Runs the deck-arrangement screen: it shows twelve deck slots for the chosen deck tab, a sorted
 * list of owned cards not yet in that deck, and a comparison panel used while moving cards between
 * slots. Build is the single refresh path; it runs on enable, on tab and sort changes, on swap
 * reset, and whenever the card or player data callbacks fire. Touches are read each frame in
 * Update. A tap on a slot's "img_empty" child goes to onClickSlot, which drives a swap state
 * machine kept in statusDeploy and the select/lastSelect fields. A long press instead releases the
 * card. Deck changes are handed to CardLogic, and the screen redraws from CardData through
 * BuildDeployArea and BuildScrollBottom.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

public class Page_CardDeploy : MonoBehaviour
{
	/// <summary>
	/// Guards init so the hierarchy lookups and dictionary fills run only on the first enable of
	/// this component.
	/// </summary>
	private bool isSet = false;

	private GameObject objDeploySlot;				// 슬롯 프리팹 객체
	private ScrollRect scrollRectList;				// 리스트 스크롤 객체
	private Transform scrollMain;					// 메인 스크롤 객체
	private RectTransform rectScroll;				// 스크롤의 높이를 늘리거나 줄이기 위해 선언

	private SilverPanel panelSilver;                // 은화 패널
	private CashPanel panelCash;                    // 원보 패널

	private GameObject objPvpView;                  // PVP덱 뷰
    private GameObject objPvpView2;                 // PVP덱 뷰2
    private GameObject objCommonView;               // 공통덱 뷰
    private GameObject objCommonView2;              // 공통덱 뷰2
	private Text textDetail;						// 슬롯효과 설명
	private Text textAlert;							// 조합효과 설명
	private Text textCostf;                         // 배치 코스트표현
	private Text textCostValue;                     // 배치 코스트값
	private Text textNotice;						// 카드 배치 상태 표시
	private GameObject objDiffMain;					// 슬롯 캐릭터 정보 비교 객체
	private CardDiff cardDiffLeft;					// 선택한 카드 정보 객체
	private GameObject objDiffRight;				// 변경 예정인 슬롯 캐릭터 정보 객체
	private CardDiff cardDiffRight;					// 변경 예정 슬롯의 정보 객체
	private DeploySlot slotTarget;					// 캐릭터 정보 비교의 대상 슬롯
	private DeploySlot slotDiff;					// 캐릭터 정보 비교의 비교 슬롯

	private Transform scrollBottom;					// 표시될 카드의 부모

	// 튜토리얼 객체
	private GameObject objTutorialCardSelect;
	private GameObject objTutorialBack;
	private GameObject objTutorialDeploy;
	private GameObject objTutorialDeploySub1;
	private GameObject objTutorialDeploySub2;

	// 탭 버튼 관련
	private Dictionary<int, Button> tabButtonDic = new Dictionary<int, Button>();
	private Dictionary<int, GameObject> tabSelectDic = new Dictionary<int, GameObject>();
	/// <summary>
	/// Deck tab in use, 1-based (1 and 2 are the non-PVP decks, 3 is the PVP deck); the matching
	/// selection marker is tabSelectDic[curTab - 1].
	/// </summary>
	private int curTab = 1;

	// 현재 배치된 카드 객체
	private Dictionary<int, DeploySlot> deploiedSlotDic = new Dictionary<int, DeploySlot>();

	// 카드 분류 탭 버튼 관련
	private Dictionary<int, Button> tabSortButtonDic = new Dictionary<int, Button>();
	private Dictionary<int, GameObject> tabSortSelectDic = new Dictionary<int, GameObject>();
	/// <summary>
	/// Card sort tab in use, 1-based like curTab; it is passed straight to
	/// CardData.getCardListByType and indexes tabSortSelectDic as curSortTab - 1.
	/// </summary>
	private int curSortTab = 1;

	// 배치된 카드들
	private Dictionary<int, GameObject> curCards = new Dictionary<int, GameObject>();
	// 화면에 표시된 카드들
	private Dictionary<int, GameObject> curCardListDic = new Dictionary<int, GameObject>();

	/// <summary>
	/// All-zero vector used as a "no slot was pressed" marker for startPos in Update.
	/// </summary>
	private Vector3 blankVecter = new Vector3(0f, 0f, 0f);

	// 슬롯교체 상태
	private bool statusDeploy = false;
	// 슬롯교체 진행시 선택한 캐릭터 정보 객체
	private DeploySlot selectDeploySlot = null;
	private Card selectDeployCard = null;
	// 슬롯교체 진행시 교체대상으로 선택한 캐릭터 정보 객체
	private DeploySlot lastSelectDeploySlot = null;
	private Card lastSelectDeployCard = null;

	// 해당슬롯 위치 여부 확인
	private int slotCount = 0;
	// 드래그시 포인터 위치 돌아 왔는지 확인
	private Vector3 startPos = new Vector3(0f, 0f, 0f);
	private DeploySlot clickedSlot = null;
	// 포인터 기준 카드 UI 재계산을 위해 선언
	private Ray ray;
	private RaycastHit hit;
	private bool chkClick = false;
	// 슬롯 누르고 있을 경우 시간 체크
	private int countValue = 0;

    // 배치된 카드 체크를 위한 배열
    private Dictionary<int, int> checkDic = new Dictionary<int, int>();

    /// <summary>
    /// Caches every child reference by fixed hierarchy path and fills the tab, sort and deck-slot
    /// dictionaries. If a path is not found, Transform.Find returns null and the following
    /// .gameObject access throws, so renaming any child here breaks the page.
    /// </summary>
    void init()
	{
		if (isSet == false)
		{
			// 프리팹
			objDeploySlot = PrefabLoader.load("deploy_slot");

			//소스 설정
			scrollRectList = transform.Find("스크롤").gameObject.GetComponent<ScrollRect>();
			scrollMain = transform.Find("스크롤/마스크/내용");
			rectScroll = transform.Find("스크롤/마스크/내용").gameObject.GetComponent<RectTransform>();

			panelSilver = transform.Find("상단/실버/TopSilver").gameObject.GetComponent<SilverPanel> ();
			panelCash = transform.Find("상단/캐시/TopCash").gameObject.GetComponent<CashPanel> ();

			// 탭버튼들
			tabButtonDic.Clear();
			tabSelectDic.Clear();
			tabButtonDic.Add(0, transform.Find("스크롤/마스크/내용/목록-상단/덱버튼/btn_dec1").gameObject.GetComponent<Button>()); 
			tabSelectDic.Add(0, transform.Find("스크롤/마스크/내용/목록-상단/덱버튼/btn_dec1/click").gameObject);
			tabButtonDic.Add(1, transform.Find("스크롤/마스크/내용/목록-상단/덱버튼/btn_dec2").gameObject.GetComponent<Button>()); 
			tabSelectDic.Add(1, transform.Find("스크롤/마스크/내용/목록-상단/덱버튼/btn_dec2/click").gameObject);
			tabButtonDic.Add(2, transform.Find("스크롤/마스크/내용/목록-상단/덱버튼/btn_dec3").gameObject.GetComponent<Button>()); 
			tabSelectDic.Add(2, transform.Find("스크롤/마스크/내용/목록-상단/덱버튼/btn_dec3/click").gameObject);

			objTutorialCardSelect = transform.Find("튜토리얼/tuto_select").gameObject;
			objTutorialBack = transform.Find("튜토리얼/tuto_back").gameObject;
			objTutorialDeploy = transform.Find("튜토리얼/tuto_target").gameObject;
			objTutorialDeploySub1 = transform.Find("튜토리얼/tuto_level_deploy_sub1").gameObject;
			objTutorialDeploySub2 = transform.Find("튜토리얼/tuto_level_deploy_sub2").gameObject;


			// Deck slots are keyed 1 to 12 so that the key equals the deployIdx that
			// BuildDeployArea later assigns to each slot.
			deploiedSlotDic.Clear();
			deploiedSlotDic.Add(1, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot1").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(2, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot2").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(3, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot3").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(4, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot4").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(5, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot5").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(6, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot6").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(7, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot7").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(8, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot8").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(9, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot9").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(10, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot10").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(11, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot11").gameObject.GetComponent<DeploySlot>());
			deploiedSlotDic.Add(12, transform.Find("스크롤/마스크/내용/목록-상단/캐릭터카드/DeploySlot12").gameObject.GetComponent<DeploySlot>());

			// Each deck slot is initialised once here; later rebuilds only call Clear and Build on
			// them.
			foreach(DeploySlot slot in deploiedSlotDic.Values)
			{
				slot.Init();
			}

		    // 덱뷰 설정
            objPvpView = transform.Find("스크롤/마스크/내용/목록-상단/PVP덱").gameObject;
            objPvpView2 = transform.Find("스크롤/마스크/내용/목록-상단/PVP덱2").gameObject;
            objCommonView = transform.Find("스크롤/마스크/내용/목록-상단/공통덱").gameObject;
            objCommonView2 = transform.Find("스크롤/마스크/내용/목록-상단/공통덱2").gameObject;

            // 텍스트
            textDetail = transform.Find("스크롤/마스크/내용/목록-상단/설명/text_detail1").gameObject.GetComponent<Text>();
            textAlert = transform.Find("스크롤/마스크/내용/목록-상단/설명/text_detail2").gameObject.GetComponent<Text>();
            textCostf = transform.Find("스크롤/마스크/내용/목록-상단/설명/text_const_namef").gameObject.GetComponent<Text>();
            textCostValue = transform.Find("스크롤/마스크/내용/목록-상단/설명/text_const_value").gameObject.GetComponent<Text>();
            textNotice = transform.Find("스크롤/마스크/내용/목록-상단/중단/text_detail").gameObject.GetComponent<Text>();
			

			// 출전설정
			objDiffMain = transform.Find("스크롤/마스크/내용/목록-상단/중단/비교").gameObject;
			cardDiffLeft = transform.Find("스크롤/마스크/내용/목록-상단/중단/비교/CardDiffSlot").gameObject.GetComponent<CardDiff>();
			objDiffRight = transform.Find("스크롤/마스크/내용/목록-상단/중단/비교/오른쪽비교").gameObject;
			cardDiffRight = transform.Find("스크롤/마스크/내용/목록-상단/중단/비교/오른쪽비교/CardDiffSlot").gameObject.GetComponent<CardDiff>();
			// The two comparison-panel slots are separate DeploySlot instances that show the
			// selected card (slotTarget) and the pending swap target (slotDiff). They are never
			// part of deploiedSlotDic.
			slotTarget = transform.Find("스크롤/마스크/내용/목록-상단/중단/비교/대상/DeploySlot").gameObject.GetComponent<DeploySlot>();
			slotTarget.Init();
			slotDiff = transform.Find("스크롤/마스크/내용/목록-상단/중단/비교/슬롯/DeploySlot").gameObject.GetComponent<DeploySlot>();
			slotDiff.Init();

			scrollBottom = transform.Find("스크롤/마스크/내용/목록-상단/목록-하단");

			// 분류별 탭버튼들
			tabSortButtonDic.Clear();
			tabSortSelectDic.Clear();
			tabSortButtonDic.Add(0, transform.Find("탭버튼영역/레이아웃/버튼_모두/btn_normal").gameObject.GetComponent<Button>()); 
			tabSortSelectDic.Add(0, transform.Find("탭버튼영역/레이아웃/버튼_모두/img_select").gameObject);
			tabSortButtonDic.Add(1, transform.Find("탭버튼영역/레이아웃/버튼_보병/btn_normal").gameObject.GetComponent<Button>()); 
			tabSortSelectDic.Add(1, transform.Find("탭버튼영역/레이아웃/버튼_보병/img_select").gameObject);
			tabSortButtonDic.Add(2, transform.Find("탭버튼영역/레이아웃/버튼_궁병/btn_normal").gameObject.GetComponent<Button>()); 
			tabSortSelectDic.Add(2, transform.Find("탭버튼영역/레이아웃/버튼_궁병/img_select").gameObject);
			tabSortButtonDic.Add(3, transform.Find("탭버튼영역/레이아웃/버튼_전술병/btn_normal").gameObject.GetComponent<Button>()); 
			tabSortSelectDic.Add(3, transform.Find("탭버튼영역/레이아웃/버튼_전술병/img_select").gameObject);
			tabSortButtonDic.Add(4, transform.Find("탭버튼영역/레이아웃/버튼_방패병/btn_normal").gameObject.GetComponent<Button>()); 
			tabSortSelectDic.Add(4, transform.Find("탭버튼영역/레이아웃/버튼_방패병/img_select").gameObject);
			tabSortButtonDic.Add(5, transform.Find("탭버튼영역/레이아웃/버튼_기병/btn_normal").gameObject.GetComponent<Button>()); 
			tabSortSelectDic.Add(5, transform.Find("탭버튼영역/레이아웃/버튼_기병/img_select").gameObject);
			tabSortButtonDic.Add(6, transform.Find("탭버튼영역/레이아웃/버튼_정란병/btn_normal").gameObject.GetComponent<Button>()); 
			tabSortSelectDic.Add(6, transform.Find("탭버튼영역/레이아웃/버튼_정란병/img_select").gameObject);
			tabSortButtonDic.Add(7, transform.Find("탭버튼영역/레이아웃/버튼_책략/btn_normal").gameObject.GetComponent<Button>()); 
			tabSortSelectDic.Add(7, transform.Find("탭버튼영역/레이아웃/버튼_책략/img_select").gameObject);

			// Set last, so the lookups above run again on the next enable if any of them threw.
			isSet = true;
		}
	}

	/// <summary>
	/// Hides all five tutorial overlays. Build calls it first so that BuildTutoroal can then switch
	/// on only the overlay that fits the current state.
	/// </summary>
	void OnClearTutorial()
	{
		if(objTutorialCardSelect != null)
		{
			if(objTutorialCardSelect.activeSelf == true)
			{
				objTutorialCardSelect.SetActive(false);
			}
		}
				
		if(objTutorialBack != null)
		{
			if (objTutorialBack.activeSelf == true)
			{
				objTutorialBack.SetActive (false);
			}
		}

		if (objTutorialDeploy != null)
		{
			if(objTutorialDeploy.activeSelf == true)
			{
				objTutorialDeploy.SetActive(false);
			}
		}

		if (objTutorialDeploySub1 != null)
		{
			if(objTutorialDeploySub1.activeSelf == true)
			{
				objTutorialDeploySub1.SetActive(false);
			}
		}

		if (objTutorialDeploySub2 != null)
		{
			if(objTutorialDeploySub2.activeSelf == true)
			{
				objTutorialDeploySub2.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Chooses the starting tab from the player's active deck, forced to the PVP tab 3 when an AI
	/// PvP mode is set. It then subscribes to data callbacks and draws the page once.
	/// </summary>
	void OnEnable()
	{
		init();

		curTab = PlayerData.player.deck;
		curSortTab = 1;

		// AI PvP 의 경우 탭을 PVP 덱 탭으로 설정
		if (MapData.pvp_mode > 0)
		{
			curTab = 3;
		}

		// PlayerData에 콜백을 설정
		PlayerData.onCallBack += new System.Action(BuildTop);
		CardData.updater += new CardData.deployUpdater(Build);
		Build();
	}

	void OnDisable()
	{
		// PlayerData 콜백 끄기
		PlayerData.onCallBack -= new System.Action(BuildTop);
		CardData.updater -= new CardData.deployUpdater(Build);
	}

	/// <summary>
	/// Refreshes only the currency panels; it is the handler for PlayerData.onCallBack, so currency
	/// changes do not rebuild the whole page.
	/// </summary>
	void BuildTop()
	{
		Player pdata = PlayerData.player;

		panelCash.Build (pdata.cash, true);
		panelSilver.Build (pdata.silver, true);
	}

	/// <summary>
	/// Full redraw in a fixed order. Overlays are cleared before the tutorial step picks one, and
	/// the comparison panel is hidden before BuildDeployArea, which may show it again through
	/// BuildScrollBottom when a swap is in progress.
	/// </summary>
	void Build()
	{
		OnClearTutorial();

		BuildTop();
		
		BuildTab();

		BuildTutoroal();

		objDiffMain.SetActive(false);

		// 카드 슬롯들 빌드
		BuildDeployArea();

		TextureLoader.loadComplete ();
	}

	/// <summary>
	/// Shows tutorial prompts only while PlayerData.player.tutorial is 0 or less and a main quest
	/// exists. With an active (state 1) "reach_deploy" quest, it shows the card-select prompt, or
	/// in swap mode the target prompt plus a hint that depends on whether the picked card is a
	/// skill card. With any other quest state it shows the back prompt.
	/// </summary>
	void BuildTutoroal()
	{
		// 튜토리얼 중, 배치 너무 오랜 시간 방치 시 채크
		if(PlayerData.player.tutorial <= 0)
		{
			Quest2 quest = null;
			if(Quest2Data.mainQuestQcode>0)
			{
				quest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
			}

			if(quest!=null)
			{
				if(quest.state == 1 && quest.cond.Equals("reach_deploy") )
				{
					if(statusDeploy == false)
					{
						objTutorialCardSelect.SetActive(true);
					}
					else
					{
						// selectDeployCard is set whenever statusDeploy is true, because
						// onClickSlot assigns both together and initStatus clears both.
						if(selectDeployCard.model.type.Equals("skill") )
						{
							objTutorialDeploySub1.SetActive(true);
						}
						else
						{
							objTutorialDeploySub2.SetActive(true);
						}
						
						objTutorialDeploy.SetActive(true);
					}
				}
				else
				{
					objTutorialBack.SetActive(true);
				}
			}
		}
	}

	// 슬롯 Tab 버튼 관련
	void initTab()
	{
		if (tabSelectDic.Count > 0)
		{
			foreach (GameObject select in tabSelectDic.Values)
			{
				if (select.activeSelf == true)
				{
					select.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Marks the selected deck tab and switches the cost/PVP views for it. Cases 1 and 2 behave the
	/// same; case 3 swaps to the PVP views and hides sort button 7. curTab and curSortTab must stay
	/// within 1 to 3 and 1 to 8, or the dictionary lookups throw KeyNotFoundException.
	/// </summary>
	void BuildTab()
	{
		initTab();

		GameObject objSelect = tabSelectDic[curTab - 1];
		objSelect.SetActive(true);
				
		switch (curTab)
		{
			// 공통덱 일 때
			case 1:
             
				textCostf.text = string.Empty;
				textCostValue.text = string.Empty;
				// PVP전용덱 뷰 설정
				objPvpView.SetActive(false);
                objPvpView2.SetActive(false);
                // 공통덱 뷰 설정
                objCommonView.SetActive(true);
                objCommonView2.SetActive(true);

                tabSortButtonDic[7].gameObject.SetActive(true);

                break;
			// 이벤트 덱 일 때
			case 2:
				textCostf.text = string.Empty;
				textCostValue.text = string.Empty;
				// PVP전용덱 뷰 설정
				objPvpView.SetActive(false);
                objPvpView2.SetActive(false);
                // 공통덱 뷰 설정
                objCommonView.SetActive(true);
                objCommonView2.SetActive(true);

                tabSortButtonDic[7].gameObject.SetActive(true);

                break;
			// PVP 덱 일 때
			case 3:
				textCostf.text = string.Empty;
				textCostValue.text = string.Empty;
				// PVP전용덱 뷰 설정
				objPvpView.SetActive(true);
                objPvpView2.SetActive(true);
                // 공통덱 뷰 설정
                objCommonView.SetActive(false);
                objCommonView2.SetActive(false);

                tabSortButtonDic[7].gameObject.SetActive(false);
                break;

			default:
				break;
		}

		initTabSort();

		// 탭이동시 마지막에 본 카드 분류 탭으로 설정
		GameObject objSortSelect = tabSortSelectDic[curSortTab - 1];
		objSortSelect.SetActive(true);

	}

	// 분류별 슬롯 Tab 버튼 관련
	void initTabSort()
	{
		if (tabSortSelectDic.Count > 0)
		{
			foreach (GameObject select in tabSortSelectDic.Values)
			{
				if (select.activeSelf == true)
				{
					select.SetActive(false);
				}
			}
		}
	}


	// 상단영역의 캐릭터 슬롯 설정
	public void BuildDeployArea()
	{
		// 현재 탭에 설정된 카드들 얻어오기
		Deploy deploy = CardData.getDeploy(curTab);
		// 출전 배치된 카드
		curCards.Clear();
		// Stays null when the deck is missing or its list is null or empty, which leaves every
		// deck slot cleared.
		string[] card_list = null;

		// NULL 체크
		if(deploy == null)
		{
		}else if (deploy.card_list == null) {

		} else if (deploy.card_list.Length <= 0) {

		} else {
			// Empty entries are kept, so "5,,9" gives three entries with an empty slot 2.
			card_list = Regex.Split(deploy.card_list, ",");
		}

		// 상단 배치 슬롯 초기화
		foreach(DeploySlot slot in deploiedSlotDic.Values)
		{
			slot.Clear();
		}
		
		// 상단 슬롯 세팅

		int iii = 0;
		int len = 0;
		int cnt = 0;
		if(card_list != null)
		{
			len = card_list.Length;
		}

		// card_count keeps the real entry count, while len is how many slots to draw: capped at
		// 12, and forced to 12 in swap mode. That way empty slots past the list also get built and
		// outlined as drop targets. With "5,,9" outside swap mode only slots 1 to 3 are built; in
		// swap mode slots 4 to 12 are built with id 0.
		int card_count = len;
		if(len>12)
		{
			len = 12;
		}
		if(statusDeploy == true)
		{
			len = 12;
		}

		Quest2 quest = null;
		if(Quest2Data.mainQuestQcode > 0)
		{
			quest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
		}

		// 배치 수와 코스트 계산
		int currCost = 0;

		// doCnt counts every non-zero id, even when CardData.get returns null. cnt and currCost
		// include only found cards whose cost is positive.
		int doCnt = 0;

		// 배치 카드 표시
		for(iii = 0;iii<len;iii++)
		{
			int card_id = 0;

			if(iii < card_count)
			{
				if(card_list[iii] == "" || card_list[iii].Length <= 0)
				{
					card_id = 0;
				}
				else
				{
					card_id = int.Parse(card_list[iii]);
				}
			}

			DeploySlot deploySlot = deploiedSlotDic[iii + 1];
			Card card = null;
			if(card_id > 0)
			{
				doCnt++;
				card = CardData.get(card_id);
				if(card != null)
				{
					if(card.model.getCost() > 0)
					{
						currCost = currCost + card.model.getCost();
						cnt++;
					}

					if(curCards.ContainsKey(card_id) == false)
					{
						curCards.Add(card_id, deploySlot.gameObject);
					}
				}
			}

			
			deploySlot.Build(card_id);
			// deployIdx is the 1-based slot position. onClickSlot and onClickRelease use a value
			// above 0 to tell deck slots from list slots.
			deploySlot.deployIdx = (iii + 1);

			//슬롯교체 상태
			if(statusDeploy == true)
			{
				deploySlot.setDeployStstus(true);
				
				// In swap mode the selected card's own slot is covered. The other slots are
				// outlined where the picked card may go.
				if(selectDeployCard.card_id == deploySlot.getCardInfo())
				{
					deploySlot.setViewCover();
				}
				else
				{
					// On decks 1 and 2, army cards may go anywhere except slots 6 and 12, and
					// skill cards only into slots 5, 6, 11 and 12. The PVP deck outlines every
					// slot.
					if(curTab < 3)
					{
						if(selectDeployCard.model.type.Equals("army") )
						{
							if( deploySlot.deployIdx != 6 && deploySlot.deployIdx != 12 )
							{
								deploySlot.setOutline();
							}
						}
						else if(selectDeployCard.model.type.Equals("skill") )
						{
							if( deploySlot.deployIdx == 5
							       || deploySlot.deployIdx == 6
							       || deploySlot.deployIdx == 11
							       || deploySlot.deployIdx == 12 )
							{
								deploySlot.setOutline();
							}
						}
					}
					else
					{
						deploySlot.setOutline();
					}
				}
			}
			else
			{
				deploySlot.setDeployStstus(false);
			}
		}

		if (curTab == 3)
		{
			textCostf.text = L.get("ID_PAGE_DEPLOY_MSG_COST_REST_NOTICE");
			textDetail.text = string.Empty;
			textAlert.text = string.Empty;

			// PVP cost cap grows by one per three player levels through integer division; level 10
			// adds 3, level 11 still adds 3.
			int nextCost = Value.getValueInt("ValueMaxCostPvp") + PlayerData.player.level / 3;

			// Both branches give the same text; for example a current cost of 7 prints "7/"
			// followed by the cap.
			if (currCost == 0)
			{
				textCostValue.text = "0/" + nextCost;
			}
			else
			{
				textCostValue.text = currCost + "/" + nextCost;
			}
		}
		else
		{
			textCostf.text = string.Empty;
			textCostValue.text = string.Empty;
			textAlert.text = string.Empty;

			StringBuilder sb = new StringBuilder();
			// Non-PVP decks show how many of the 12 slots are filled and a bonus tier. 6 or fewer
			// cards give no bonus; 7, 8, 9, 10 and 11 cards give 15, 30, 50, 65 and 80; 12 gives
			// 100.
			sb.Append(L.get("ID_PAGE_DEPLY_MSG_PREFIX_SLOT_EFFECT_NOTICE_DETAIL", new string[] { doCnt.ToString() }));
			sb.Append(" : ").Append(doCnt).Append("/12").Append("(");
			if (doCnt <= 6)
			{
				sb.Append(L.get("ID_PAGE_DEPLY_MSG_NODEPLOY_BONUS_NOTICE_DETAIL"));
			}
			else if (doCnt <= 7)
			{
				sb.Append(L.get("ID_PAGE_DEPLY_MSG_DEPLOY_BONUS_NOTICE_DETAIL", new string[] { "15" }));
			}
			else if (doCnt <= 8)
			{
				sb.Append(L.get("ID_PAGE_DEPLY_MSG_DEPLOY_BONUS_NOTICE_DETAIL", new string[] { "30" }));
			}
			else if (doCnt <= 9)
			{
				sb.Append(L.get("ID_PAGE_DEPLY_MSG_DEPLOY_BONUS_NOTICE_DETAIL", new string[] { "50" }));
			}
			else if (doCnt <= 10)
			{
				sb.Append(L.get("ID_PAGE_DEPLY_MSG_DEPLOY_BONUS_NOTICE_DETAIL", new string[] { "65" }));
			}
			else if (doCnt <= 11)
			{
				sb.Append(L.get("ID_PAGE_DEPLY_MSG_DEPLOY_BONUS_NOTICE_DETAIL", new string[] { "80" }));
			}
			else
			{
				sb.Append(L.get("ID_PAGE_DEPLY_MSG_DEPLOY_BONUS_NOTICE_DETAIL", new string[] { "100" }));
			}
			sb.Append(")");

			textDetail.text = sb.ToString();
		}

		// 아래 보유 카드 배치
		BuildScrollBottom(card_list);
	}

	/// <summary>
	/// Detaches every pooled list slot from the scroll content and clears it. BuildScrollBottom
	/// then re-parents only as many as it needs, so leftover pooled slots stay detached and unseen.
	/// </summary>
	void initCardSlot()
	{
		if (curCardListDic.Count > 0)
		{
			foreach (GameObject slotObj in curCardListDic.Values)
			{
				slotObj.transform.SetParent(null);
				slotObj.GetComponent<DeploySlot>().Clear();
			}
		}
	}
	
	/// <summary>
	/// Fills the left half of the comparison panel with the card picked for swapping and hides the
	/// right half until a target is chosen in onClickChangeChar.
	/// </summary>
	void BuildDiffMain()
	{
		if(selectDeployCard == null)
		{
			return;
		}

		slotTarget.gameObject.SetActive(true);	
		slotTarget.Clear();
		slotTarget.Build(selectDeployCard.card_id);
		slotTarget.setViewBottomName();
		objDiffMain.SetActive(true);
		objDiffRight.SetActive(false);
		slotDiff.gameObject.SetActive(false);
		cardDiffLeft.Build(selectDeployCard);
	}

	// 하단 카드 리스트 설정
	void BuildScrollBottom(string[] cardList)
	{
		// 슬롯의 프리팹이 추가 생성이기 때문에 스크롤영역 슬롯들 초기화
		initCardSlot();

		List<Card> cardListData = null;

		// PVP의 경우 궁병,책사,보병,궁병,특기 분류 외 카드 숨기기
		if (curTab != 3)
		{
			cardListData = CardData.getCardListByType(curSortTab);
		}
		else if (curSortTab == 1)
		{
			cardListData = CardData.getArmyCardList();
		}
		else
		{
			cardListData = CardData.getCardListByType(curSortTab);
		}

		// With no cards for this sort tab it returns after the pooled slots were detached, so the
		// list area is left empty.
		if( cardListData == null || cardListData.Count <= 0 )
		{
			return;
		}

		// 배치된 카드 Dic 객체 정리
		checkDic.Clear();
		// checkDic is used only as a set of the deck's non-zero card ids, so deployed cards can be
		// filtered out of the list below.
		if (cardList != null && cardList.Length > 0)
		{
			foreach (string card_id in cardList)
			{
				int card_py_id = card_id.Length > 0 ? int.Parse(card_id) : 0;
				// 0 이상일 때만
				if(card_py_id > 0)
				{
					checkDic.Add(int.Parse(card_id), 1);
				}
			}
		}

        // 배치 여부 표시
        StringBuilder sb = new StringBuilder();
		List<Card> view_list = new List<Card>();
        // view_list is filled only outside swap mode; in swap mode it stays empty and the early
        // return below runs after BuildDiffMain.
        if (statusDeploy == false)
		{
			// 실제 리스트에 담긴 객체와, 배치된 객체 비교
			foreach (Card tempCard in cardListData)
			{
				if (checkDic.ContainsKey(tempCard.card_id) == false)
				{
					view_list.Add(tempCard);
				}
			}

			sb.Append("<color=#ffffff>").Append(L.get("ID_COMMON_CONST_MSG_CARD_DEPLOY_TITLE2")).Append(" </color>");
			textNotice.text = sb.ToString();
        }
		else
		{
            sb.Append("<color=#ff9f9f>").Append(L.get("ID_COMMON_CONST_MSG_CARD_DEPLOY_TITLE")).Append(" </color>");
            textNotice.text = sb.ToString();
			BuildDiffMain();
		}

		if (view_list.Count <= 0)
		{
			// With nothing to list, the content keeps a fixed 500 height for the deck area,
			// scrolls to the top, and forces a canvas update so the new size takes effect at once.
			rectScroll.sizeDelta = new Vector2(0, 500);
			scrollRectList.verticalNormalizedPosition = 1f;
			Canvas.ForceUpdateCanvases();
			return;
		}

		// Orders the list by compareGrade: higher grade first, then higher level, then name.
		view_list.Sort(new System.Comparison<Card> (compareGrade));

		int slotIdxCount = 1;
		slotCount = 0;
		GameObject go = null;

		// 중단 카드리스트 배치
		DeploySlot deploySlot = null;
		for (int iii = 0; iii < view_list.Count; iii++)
		{
			deploySlot = null;
			// Slot objects are pooled in curCardListDic by 1-based list position. They are created
			// from the prefab only when the list is longer than any earlier one, and reused after
			// that.
			if (curCardListDic.ContainsKey(slotIdxCount) == true)
			{
				deploySlot = curCardListDic[slotIdxCount].GetComponent<DeploySlot>();
			}
			else
			{
				go = Instantiate(objDeploySlot) as GameObject;
				deploySlot = go.GetComponent<DeploySlot>();
				curCardListDic.Add(slotIdxCount, go);
				deploySlot.Init();
			}
			deploySlot.Clear();

			// 데이터 ID가 0이 아닌: 모두  빌드
			deploySlot.Build(view_list[iii].card_id);

			if(curCards.ContainsKey(view_list[iii].card_id) == false)
			{
				curCards.Add(view_list[iii].card_id, go);
			}
			
			// 출전슬롯 변경 시 체크
			if(statusDeploy == true)
			{
				deploySlot.setDeployStstus(true);

				if(selectDeployCard.card_id == deploySlot.getCardInfo())
				{
					deploySlot.setViewCover();
				}
			}
			else
			{
				deploySlot.setDeployStstus(false);
			}

			deploySlot.gameObject.transform.SetParent(scrollBottom);
			slotCount++;
			slotIdxCount++;
		}

		float scrollHeight = 0f;

		if (slotCount == 0)
		{
			scrollHeight = 0f;
		}
		else if (slotCount == 1)
		{
			scrollHeight = 160f;
		}
		else
		{
			// Six cards per 160-high row: slotCount 7 gives ((6 / 6) + 1) * 160 = 320, and 12
			// gives 320 as well. The 500 added below is room for the deck area.
			scrollHeight = (((slotCount - 1) / 6 ) + 1) * 160;
		}
		
		rectScroll.sizeDelta = new Vector2(0, scrollHeight + 500);
		if(statusDeploy == true)
		{
			scrollRectList.verticalNormalizedPosition = 1f;
			Canvas.ForceUpdateCanvases();
		}
	}

	/// <summary>
	/// Sort comparison: grade descending, then level descending by negating CompareTo, then model
	/// name1 ascending as the last tie-break.
	/// </summary>
	private int compareGrade(Card one, Card two)
	{
		// 등급
		int re = one.getGrade().CompareTo(two.getGrade()) * -1;
		
		if (re == 0)
		{
			// 등급 스펙
			re = one.level.CompareTo(two.level) * -1;
		}
		else
		{
			return re;
		}
		
		if (re == 0)
		{
			// 이름 순
			return one.model.name1.CompareTo (two.model.name1);
		}
		return re;
	}

	// 창 닫기
	public void onClose()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		// Returns to the recorded previous page when one exists and clears the AI PvP mode.
		// Otherwise it goes to the main page, unless an active "reach_deploy" tutorial quest
		// forbids leaving. In that case it only shows a notice.
		if (MapData.prev_page_key != null && MapData.prev_page_key.Length > 0)
		{
			GameView.loadPage(MapData.prev_page_key, true);
			MapData.pvp_mode = 0;
		}
		else
		{
			if(PlayerData.player.tutorial <= 0)
			{
				Quest2 quest = null;
				if(Quest2Data.mainQuestQcode>0)
				{
					quest = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
				}

				if(quest!=null)
				{
					if(quest.cond.Equals("reach_deploy") && quest.state == 1 )
					{
						GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_ERROR_MSG_CARD_DEPLOY_CLOSE"));
						return;
					}
					else
					{
						GameView.loadPage("main", true);
					}
				}
				else
				{
					GameView.loadPage("main", true);
				}
			}
			else
			{
				GameView.loadPage("main", true);
			}
		}
	}

	// 상단 덱 버튼 선택
	public void onClickTab(int tabNum)
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		// 튜토리얼 중에는 다른 덱 선택 막기
		if (PlayerData.player.tutorial <= 0 && tabNum > 1)
		{
			GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_TUTORIAL_NO_ACT"));
			return;
		}

		// 슬롯 정보 변경
		if(tabNum != 3)
		{
			CardLogic.doChangeDeck(tabNum);
		}

		// 현재 탭 Restore
		curTab = tabNum;
		// 현재 카드 분류 탭을 전체 이동으로 설정
		curSortTab = 1;
		// 슬롯 리스트 갱신
		Build();
	}

	// Update is called once per frame
	void Update()
	{
		if (GameView.getPopupCount() > 0)
		{
			return;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			startPos = blankVecter;

			PointerEventData pointerEvent = new PointerEventData(EventSystem.current);
			pointerEvent.position = Input.mousePosition;
			List<RaycastResult> raycastResults = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointerEvent, raycastResults);

			// 초기에는 특별한 일이 없는 이상
			if( raycastResults.Count > 0 )
			{
				chkClick = false;
				foreach (RaycastResult result in raycastResults)
				{
					// Every raycast hit is checked, so if several "img_empty" images overlap, the
					// last hit in the list becomes clickedSlot.
					if(result.gameObject.name == "img_empty")
					{
						DeploySlot temp_slot = result.gameObject.GetComponentInParent<DeploySlot>();

						clickedSlot = temp_slot;
						startPos = Input.mousePosition;

						// 체크용
						chkClick = true;
					}
				}

				if(chkClick == false)
				{
					clickedSlot = null;
					countValue = 0;
					initStatus();
				}
			}
		}
		
		// 해당 카드 바로 해제 처리

		// 눌렀으면 해제 (슬롯을 누르고 있어도 해제)
		if(clickedSlot!=null && statusDeploy == false)
		{
			countValue++;

			if (countValue > 80)
			{
				if (PlayerData.player.tutorial > 0)
				{
					onClickRelease (clickedSlot);
					clickedSlot = null;
					countValue = 0;
				}
				else
				{
					clickedSlot = null;
					countValue = 0;
				}
			}
		}

		// 누른 손 떼고, 포인트 위치가 시작위치와 비슷하면
		
		if (Input.GetMouseButtonUp(0))
		{
			// null 이면 드래그 안함 => 리턴
			if(startPos == blankVecter )
			{
				clickedSlot = null;
				countValue = 0;
				return;
			}

			// 눌렀지만 컴포넌트 없을 시 슬롯 또는 빈 상태로 바꿔주기
			if(clickedSlot == null)
			{
				initStatus();
				return;
			}
			
			// 포지션차가 적으면 그냥 클릭으로 판단
			if (Vector2.Distance(startPos, Input.mousePosition) < Screen.width * 0.02f)
			{
				onClickSlot(clickedSlot);
			}

			clickedSlot = null;
			countValue = 0;
		}
	}

	//실버카드 해제 버튼 누름
	public void onClickRelease(DeploySlot paramSlot)
	{
		if(paramSlot.getCardInfo() > 0)
		{
			if(paramSlot.deployIdx > 0)
			{
				SoundManager.playSound(SoundManager.Ch.UI, "click_back");

				// 해제 알림 팝업 빼고 바로 실행
				CardLogic.doReleaseOne(curTab, paramSlot.deployIdx);
			}
		}
	}
	
	// 창 초기화 
	public void initStatus()
	{
		statusDeploy = false;
		chkClick = false;
		countValue = 0;
		clickedSlot = null;
		selectDeploySlot = null;
		selectDeployCard = null;
		lastSelectDeploySlot = null;
		lastSelectDeployCard = null;

		// 슬롯교체 종료 시 갱신
		Build();
	}

	// 슬롯 클릭 시 발생하는 이벤트
	public void onClickSlot(DeploySlot paramSlot)
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		
		// 첫 실행 : 슬롯교체를 열어준다.
		if (statusDeploy == false)
		{
			Card tempCard = paramSlot.getCardInfoObj();
			if(tempCard == null)
			{
				return;
			}

			// 선택 상태
			statusDeploy = true;
			// 슬롯 정보 초기화
			selectDeploySlot = paramSlot;
			selectDeployCard = paramSlot.getCardInfoObj();
			lastSelectDeploySlot = null;
			lastSelectDeployCard = null;
			clickedSlot = null;
			// 슬롯교체 준비
			Build();
		}
		else
		{
			// 배치되지 않은 카드 위치를 눌렀다면
			if(paramSlot.deployIdx <= 0)
			{
				// 초기화
				initStatus();
				return;
			}

			// 메인 탭이면 특기 카드만 들어가는 자리와 병종이 들어가는 자리 체크
			if(curTab < 3)
			{
				if(selectDeployCard.model.type.Equals("skill") )
				{
					if( paramSlot.deployIdx != 5
					   && paramSlot.deployIdx != 6
					   && paramSlot.deployIdx != 11
					   && paramSlot.deployIdx != 12 )
					{
						GameView.loadNotice(L.get("ID_PAGE_DEPLOY_MSG_SKILL_DEPLOY_ERROR"));
						return;
					}

					// A skill card taken from slots 6 or 12 may not be moved onto a slot holding
					// an army card.
					if(selectDeploySlot.deployIdx > 0)
					{
						if( selectDeploySlot.deployIdx == 6
						   || selectDeploySlot.deployIdx == 12 )
						{
							if(paramSlot.deployIdx > 0 && paramSlot.getCardInfo() > 0 && paramSlot.getCardInfoObj().model.type.Equals("army") )
							{
								GameView.loadNotice(L.get("ID_PAGE_DEPLOY_MSG_SKILL_DEPLOY_ONLY_ERROR"));
								return;
							}
						}
					}
					
				}
				if(selectDeployCard.model.type.Equals("army") )
				{
					if( paramSlot.deployIdx == 6 || paramSlot.deployIdx == 12 )
					{
						GameView.loadNotice(L.get("ID_PAGE_DEPLOY_MSG_SKILL_DEPLOY_ONLY_ERROR"));
						return;
					}

					if(selectDeploySlot.deployIdx > 0)
					{
						// For an army card coming from a deck slot, a skill card in target slot 5
						// or 10 only triggers a notice here. Processing then goes on.
						if( paramSlot.deployIdx == 5
						   || paramSlot.deployIdx == 10 )
						{
							if(paramSlot.getCardInfo() > 0 && paramSlot.getCardInfoObj().model.type.Equals("skill"))
							{
								GameView.loadNotice(L.get("ID_PAGE_DEPLOY_MSG_ALERT_DEPLOY_SKILL_ERROR"));
							}
						}
					}
				}
			}

			// 선택된 카드가 없으면
			if (lastSelectDeploySlot == null)
			{
				// 비어있으면
				if(paramSlot.getCardInfo() <= 0) // id : 0
				{
                    statusDeploy = false;
                    chkClick = false;
                    countValue = 0;
                    CardLogic.deploy(curTab, paramSlot.deployIdx, selectDeployCard.card_id);

					// 슬롯 정보 초기화
					selectDeploySlot = null;
					selectDeployCard = null;
					lastSelectDeploySlot = null;
					lastSelectDeployCard = null;
					clickedSlot = null;
				}
				else
				{
					// 같은 카드라면
					if (paramSlot.getCardInfo() == selectDeployCard.card_id)
					{
						// 초기화
						initStatus();
						return;
					}
					// An occupied target becomes the pending target: its button is shown and the
					// comparison panel compares it with the selected card.
					lastSelectDeploySlot = paramSlot;
					lastSelectDeployCard = paramSlot.getCardInfoObj();
					paramSlot.setViewBtn();
					// 오른쪽 공간에 선택한 슬롯의 정보 표시
					onClickChangeChar();
				}
			} // 기존 선택된 카드가 있으면
			else
			{
				// 선택했던 카드와 같은 카드가 선택됐다면
				if(lastSelectDeploySlot.getCardInfo() == paramSlot.getCardInfo())
				{
                    statusDeploy = false;
                    chkClick = false;
                    countValue = 0;
                    CardLogic.deploy(curTab, paramSlot.deployIdx, selectDeployCard.card_id);

					// 슬롯 정보 초기화
					selectDeploySlot = null;
					selectDeployCard = null;
					lastSelectDeploySlot = null;
					lastSelectDeployCard = null;
					clickedSlot = null;
				}
				else
				{
					// 같은 카드라면
					if (paramSlot.getCardInfo() == selectDeployCard.card_id)
					{
						// 초기화
						initStatus();
						return;
					}
					
					// 선택하지 않은 다른 위치에 다른 카드 배치 시
					if(paramSlot.getCardInfo() <= 0)
					{
						{
                            statusDeploy = false;
                            chkClick = false;
                            countValue = 0;
                            CardLogic.deploy(curTab, paramSlot.deployIdx, selectDeployCard.card_id);

							// 슬롯 정보 초기화
							selectDeploySlot = null;
							selectDeployCard = null;
							lastSelectDeploySlot = null;
							lastSelectDeployCard = null;
							clickedSlot = null;
						}
					}
					else
					{
						// Choosing another occupied slot hides the previous target's button and
						// moves the pending target to the new slot.
						lastSelectDeploySlot.seHideBtn();
						// 정보 변경
						lastSelectDeploySlot = paramSlot;
						lastSelectDeployCard = paramSlot.getCardInfoObj();
						paramSlot.setViewBtn();
						// 오른쪽 화면 변경
						onClickChangeChar();
					}
				}
			}
		}
	}

	// 선택한 캐릭터 정보 변경
	public void onClickChangeChar()
	{
		objDiffRight.SetActive(true);

		if (slotDiff.gameObject.activeSelf == false)
		{
			slotDiff.gameObject.SetActive(true);
		}
		slotDiff.Clear();
		slotDiff.Build(lastSelectDeployCard.card_id);
		slotDiff.setViewBottomName();
		cardDiffRight.Build(lastSelectDeployCard);
		cardDiffLeft.BuildDiff(lastSelectDeployCard);
	}

	// 카드 정보 보기
	public void onClickInfo()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		GameView.loadPage("card_info",true);
	}

	//모두 내림
	public void onClickReleaseAll()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		if (PlayerData.player.tutorial <= 0)
		{
			GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_TUTORIAL_NO_ACT"));
			return;
		}

		// 빈슬롯일 때 해제 알림 메세지 출력
		if(CardData.getDeployCountByIdx(curTab) <= 0)
		{
			GameView.loadNotice(L.get("ID_PAGE_DEPLOY_MSG_UNDEPLOY_ALL_ERROR_EMPTY"));
			return;
		}

		GameView.loadPopupSimple("Decision", new object[] { L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_NAME"), L.get("ID_PAGE_DEPLOY_MSG_RELEASE_ALL_NOTICE"), new System.Action(releaseAll) });
	}

	// 해제 시키고 갱신
	void releaseAll(){
		CardLogic.doReleaseAll(curTab);
	}

	// 상단 카드 분류 버튼 선택
	public void onClickSortTab(int tabSortNum)
	{
		// 튜토리얼 중 카드 정보 변경 계속 나오므로 막기
		if(PlayerData.player.tutorial <= 0)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");

		// 카드 분류별 리스트 갱신
		curSortTab = tabSortNum;
		// 슬롯 리스트 갱신
		Build();
	}
}
