/*
 * Drives a four-mode exploration screen. Mode 1 is a swipeable carousel for picking an area, mode
 * 2 assigns up to four army cards, mode 3 shows a running search with a timer and progress track,
 * and mode 4 shows a finished one and opens its reward popup. OnEnable subscribes Build to the
 * SearchData and PlayerData callbacks and to the remain-timer tick, and OnDisable removes them.
 * Build takes the mode from SearchData.playerSearch.status and dispatches through BuildDetail. The
 * builders share curSearchIdx, dict, curModel, selectCountArmy, lastIdx and lastCardId, so which
 * builder runs last decides what these fields hold.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using Spine.Unity;

class Page_Search : MonoBehaviour
{

	/// <summary>
	/// Shown only in mode 1, where MainBgSet loads the current area's background into it;
	/// imgMainBgSe is used in modes 2 to 4.
	/// </summary>
	public RawImage imgMainBg;
	public RawImage imgMainBgSe;
	/// <summary>
	/// Its alpha is faded out and back in by the coroutines while the carousel slides.
	/// </summary>
	public CanvasGroup mainCanvas;
	public Text textTitle;

	public SilverPanel silverPanel;
	public CashPanel cashPanel;

	//슬롯 선택
	public GameObject objReadyTop;
	public GameObject objReadyDown;

	//자동 진행시 statu =1;
	public GameObject objSelectTop;
	public GameObject objSelectDown;

	// 자동 완료시 stats =2 진행시 stats =1
	public GameObject objProgressTop;
	public GameObject objProgressDown;

	//슬롯 선택 메인
	public GameObject objScrollMid;
	public GameObject objMainSlotMid;
	public GameObject objMainSlotPrev;
	public GameObject objMainSlotPrevSe;
	public GameObject objMainSlotNext;
	public GameObject objMainSlotNextSe;

	public SearchSlot searchSlotMid;
	public SearchSlot searchSlotPrev;
	public SearchSlot searchSlotPrevSe;
	public SearchSlot searchSlotNext;
	public SearchSlot searchSlotNextSe;

	public Text textRefreshCost;
	public ItemSlot itemSlotMain;
	public Button btnRefresh;

	//슬롯 선택 완료후 
	public SearchCharSlot[] searchCharSlots;
	public Text textUseTimeSelect;
	public Text textDifficultSelect;
	public ItemSlot itemSlotSelect;
	public Text textPerSelect;
	public Text textStartCost;
	public Button btnStart;
	public Button btnSelect;

	//필드 진행상황
	public SearchSmallChar[] searchSmallChars;
	public Text textRemain;

	public GameObject[] objProgresSlots;
	public SearchProgressSlot[] searchProgresSlots;
	public GameObject objSpinePos;
	public SkeletonGraphic charProgressView;
	public Text textUseTimePro;
	public Text textDifficultPro;
	public ItemSlot itemSlotPro;
	public Text textPerPro;
	public Text textCashCost;
	public Button btnCancel;
	public Button btnComplete;

	/// <summary>
	/// Build overwrites this only for status 1 (mode 3) and statuses 2 and 3 (mode 4); otherwise it
	/// keeps its value, so a mode 2 set by onClickSelectMode survives the rebuild.
	/// </summary>
	int mode = 1;
	/// <summary>
	/// Slot offsets are 544 apart, the same step goLeft and goRight tween by; BuildReadySlot reads
	/// only index 0 to snap the scroll container back.
	/// </summary>
	Vector2[] portV;

	/// <summary>
	/// True only during the Build run from OnEnable, so only that first build resets the carousel
	/// to area 1.
	/// </summary>
	bool firstChk = false;
	List<SearchModel> modelList = null;

	/// <summary>
	/// A 1-based key into dict; goLeft and goRight keep it within 1..totalCount.
	/// </summary>
	int curSearchIdx = 1;
	/// <summary>
	/// Blocks new swipes while a tween runs; BuildReadySlot sets it back to true when the slide
	/// finishes.
	/// </summary>
	bool clickEnable = false;
	int totalCount = 0;
	/// <summary>
	/// Rebuilt on every BuildReady with keys 1..N in list order, so neighbours are found with
	/// ContainsKey instead of bounds checks.
	/// </summary>
	Dictionary<int,SearchModel> dict = new Dictionary<int, SearchModel>() ;

	public SearchModel curModel;
	/// <summary>
	/// Each filled army slot adds 20% to the shown rate; for example, three filled slots give
	/// "60%".
	/// </summary>
	int selectCountArmy = 0;
	/// <summary>
	/// The first non-empty card in army_data, used for the running figure on the progress track.
	/// </summary>
	int lastCardId = 0;
	/// <summary>
	/// The highest filled progress slot; updateRemainTime compares against it to decide when to
	/// redraw the track.
	/// </summary>
	int lastIdx = 0;



	/// <summary>
	/// startPos is reset to this on every press; a release that still finds it here ignores the
	/// press, because the press did not land on slide_mask.
	/// </summary>
	Vector3 blankVecter = new Vector3(0,0,0);
	Vector3 startPos;
	Ray ray;
	RaycastHit hit;
	/// <summary>
	/// fadeOutBg stops its loop once startFadeIn clears this, so a fade-in can take over mid-fade.
	/// </summary>
	bool chkFadeOut = true;
	void Awake()
	{

		portV = new Vector2[] {
			new Vector2(-74f, -31f),//-1 /back
			new Vector2(-1088f, 0),	//-2 / area
			new Vector2(-544, 0),	//-1 / area
			new Vector2(0, 0),	//cur / area
			new Vector2(544, 0),	//+1/ area
			new Vector2(1088, 0),	//+2 / area
		};
	}

	/// <summary>
	/// Hides all six panel groups and resets the title and backgrounds; Build calls it first so
	/// only the current mode's panels end up visible.
	/// </summary>
	public void Clear()
	{
		objReadyTop.SetActive(false);
		objReadyDown.SetActive(false);
		objSelectTop.SetActive(false);
		objSelectDown.SetActive(false);
		objProgressTop.SetActive(false);
		objProgressDown.SetActive(false);

		textTitle.text = string.Empty;
		imgMainBg.enabled = false;
		imgMainBgSe.enabled = false;
		textRemain.enabled = false;
	}

	public void Preload()
	{
		// 모든 region을 다 하는것보다 버그 확률 낮으므로 여기서 로딩
		TextureLoader.reqCount+=6;
		TextureLoader.request("bg", "bg_02", loadedBgImage, imgMainBg, "png");
		TextureLoader.request("bg", "bg_03", loadedBgImage, imgMainBg, "png");
		TextureLoader.request("bg", "bg_04", loadedBgImage, imgMainBg, "png");
		TextureLoader.request("bg", "bg_05", loadedBgImage, imgMainBg, "png");
		TextureLoader.request("bg", "bg_13", loadedBgImage, imgMainBg, "png");
		TextureLoader.request("bg", "bg18", loadedBgImage, imgMainBg, "png");
	}

	/// <summary>
	/// Only balances reqCount; the texture itself is not applied here.
	/// </summary>
	void loadedBgImage(Texture2D texture, object imgCharMain){
		TextureLoader.reqCount --;
	}

	public void End()
	{
	}

	void OnEnable()
	{
		// Clears and resets mode before subscribing, so the Build at the end starts from ready
		// mode unless the status says otherwise.
		Clear();
		firstChk = true;
		mode = 1;
		SearchData.onCallBack += Build;
		SearchData.remainTimer.setTickCallback(updateRemainTime);
		PlayerData.callback += Build;

		Preload();
		Build();
	} 

	void OnDisable()
	{
		// Unhooks the same handlers and the tick callback, so a hidden page receives no rebuilds
		// or timer updates.
		SearchData.onCallBack -= Build;
		PlayerData.callback -= Build;
		SearchData.remainTimer.setTickCallback(null);
		End();
	}

	public void Build()
	{
		Clear();
		TopBuild();

		PlayerSearch playerSearch = SearchData.playerSearch;

		// 자동 진행 중일때 
		if(playerSearch.status == 1) {
			mode = 3;
			//check Timer
		}
		else if(playerSearch.status == 2) {
			mode = 4;
			//open complete reward popup
		}
		else if(playerSearch.status == 3) {
			mode = 4;
			//open complete reward popup
		}

		// Keeps the mode inside the cases BuildDetail handles.
		if(mode == 0) mode = 1;

		BuildDetail();
		// Runs after every builder has queued its texture requests.
		TextureLoader.loadComplete();
		firstChk = false;
	} 

	public void TopBuild()
	{
		Player player = PlayerData.player;
		this.silverPanel.Build(player.silver, true);
		this.cashPanel.Build(player.cash, true);
	}

	public void BuildDetail()
	{
		switch (mode) {
		case 1:
			imgMainBg.enabled = true;
			imgMainBgSe.enabled = false;
			BuildReady (); //슬롯선택
			break;
		case 2:
			imgMainBg.enabled = false;
			imgMainBgSe.enabled = true;
			BuildSelect (); //출전 인원 선택후 
			break;
		case 3:
			imgMainBg.enabled = false;
			imgMainBgSe.enabled = true;
			BuildProgres ();	//진행중
			break;
		case 4:
			imgMainBg.enabled = false;
			imgMainBgSe.enabled = true;
			BuildProgres ();	//진행중
			// Mode 4 builds the same progress view as mode 3 and then calls openPopup as well.
			openPopup();
			break;
		}
	}

	//### ready ### 
	public void BuildReady()
	{
		// Clears the shared army string, so a later BuildSelect shows four empty slots until it is
		// filled again.
		PlayerSearch playerSearch = SearchData.playerSearch;
		playerSearch.army_data = string.Empty;

		modelList = playerSearch.getCurModelList();

		objReadyTop.SetActive(true);
		objReadyDown.SetActive(true);
		clickEnable = true;
		objMainSlotMid.gameObject.SetActive(false); 
		objMainSlotPrev.gameObject.SetActive(false);
		objMainSlotPrevSe.gameObject.SetActive(false);
		objMainSlotNext.gameObject.SetActive(false);
		objMainSlotNextSe.gameObject.SetActive(false);

		if(firstChk) curSearchIdx = 1;
	
		int modelCount =  modelList.Count;
		// With no areas, every slot stays hidden, curModel keeps its old value, and goLeft and
		// goRight refuse to move because totalCount is 0.
		if(modelCount <= 0) 
		{ 
			totalCount = 0;
			return ;
		}

		totalCount = modelCount;
		dict.Clear();

		// Keys start at 1 so that curSearchIdx minus or plus 2 address neighbours. For example,
		// with three models and curSearchIdx 1, keys 0 and -1 are missing (hidden) while 2 and 3
		// are shown.
		int idx =1;
		foreach(SearchModel model in modelList)
		{
			dict.Add(idx, model);
			idx++;
		}

		BuildReadySlot();

	}

	public void MainBgSet(string image)
	{
		TextureLoader.reqCount ++;
		// One reqCount is added before each request.
		TextureLoader.request ("bg", image, ImageLoader.procImgMain, imgMainBg, "jpg");
	}

	public void BuildReadySlot() 
	{
		// With a single area, only the middle slot is filled; no background load, fade-in or
		// scroll reset happens.
		if(totalCount == 1)
		{
			//중앙 하나 
			objMainSlotMid.gameObject.SetActive(true); 
			searchSlotMid.Build(dict[curSearchIdx].id);
			textTitle.text = dict[curSearchIdx].name;
			BuildReadyDown(dict[curSearchIdx]);
			curModel = dict[curSearchIdx];
		}
		else
		{
			int midPos = 0;



			int left = curSearchIdx - 1;
			int right = curSearchIdx + 1;
			int leftSe = curSearchIdx - 2;
			int rightSe = curSearchIdx + 2;
			// A tween has just moved the container by one slot width; snapping it back and
			// refilling every slot around the new curSearchIdx makes the carousel look continuous.
			// With curSearchIdx 2 of 4, PrevSe is hidden and the slots show 1, 2, 3 and 4.
			objScrollMid.GetComponent<RectTransform>().anchoredPosition = portV[midPos];

			//리스트 인원수가 1보다 많으면 좌우 보여 
			//왼쪽
			if (dict.ContainsKey(left)) 
			{
				objMainSlotPrev.gameObject.SetActive(true); 
				searchSlotPrev.Build(dict[left].id);
			}
			else
			{
				objMainSlotPrev.gameObject.SetActive(false); 
			}

			if (dict.ContainsKey(leftSe)) 
			{
				objMainSlotPrevSe.gameObject.SetActive(true); 
				searchSlotPrevSe.Build(dict[leftSe].id);
			}
			else
			{
				objMainSlotPrevSe.gameObject.SetActive(false); 
			}


			if(dict.ContainsKey(curSearchIdx))
			{
				objMainSlotMid.gameObject.SetActive(true); 
				searchSlotMid.Build(dict[curSearchIdx].id);
				MainBgSet(dict[curSearchIdx].image);
				textTitle.text = dict[curSearchIdx].name;
				//current
				BuildReadyDown(dict[curSearchIdx]);
				// Starts the fade-in that ends the fade-out goLeft or goRight started.
				startFadeIn();
				curModel = dict[curSearchIdx];
			}
			else
			{
				objMainSlotMid.gameObject.SetActive(false); 
			}

			if (dict.ContainsKey(right))
			{
				objMainSlotNext.gameObject.SetActive(true); 
				searchSlotNext.Build(dict[right].id);
			}
			else
			{
				objMainSlotNext.gameObject.SetActive(false); 
			}

			if (dict.ContainsKey(rightSe))
			{
				objMainSlotNextSe.gameObject.SetActive(true); 
				searchSlotNextSe.Build(dict[rightSe].id);
			}
			else
			{
				objMainSlotNextSe.gameObject.SetActive(false); 
			}
		}

		clickEnable = true;

	}


	public void BuildReadyDown(SearchModel model)
	{
		PlayerSearch playerSearch = SearchData.playerSearch;

		// A cost of -1 marks refresh as unavailable: the button is greyed, disabled and shows 0.
		if (playerSearch.cost == -1 )
		{
			btnRefresh.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnRefresh.interactable = false;
			textRefreshCost.text = "0"; 
		}
		else
		{
			btnRefresh.GetComponent<Image>().material = null;
			btnRefresh.interactable = true;
			textRefreshCost.text = playerSearch.cost.ToString();
		}

		// The reward string is kept per area id on PlayerSearch and parsed by RewardItem.
		string raward = playerSearch.getAreaReward(model.id);
		RewardItem rewardItem = new RewardItem(raward);
		itemSlotMain.onBuild(rewardItem, false);
	}
	//### ready ###  

	//### Select ### 
	public void BuildSelect()
	{


		PlayerSearch playerSearch = SearchData.playerSearch;

		objSelectTop.SetActive(true);
		objSelectDown.SetActive(true);

		selectCountArmy = 0;
		// army_data holds comma-separated card ids, one per position, with an empty entry for an
		// empty slot. For example, "12,,7," fills slots 1 and 3 and gives selectCountArmy 2. The
		// loop reads four entries, so a non-empty string needs at least three commas.
		string army_data = playerSearch.army_data;
		if (army_data == null || army_data.Length <= 0)
		{
			// Positions are passed as 1..4, with card 0 meaning empty.
			searchCharSlots[0].Build(curModel, 1, 0, false);
			searchCharSlots[1].Build(curModel, 2, 0, false);
			searchCharSlots[2].Build(curModel, 3, 0, false);
			searchCharSlots[3].Build(curModel, 4, 0, false);
		}
		else
		{
			string[] arr = Regex.Split(army_data, ",");
			for (int i = 0; i < 4; i++)
			{
				if (arr[i] != null || arr[i].Length > 0)
				{
					if (arr[i].Equals(string.Empty))
					{
						//empty
						searchCharSlots[i].Build(curModel, i + 1, 0, false);
					}
					else
					{
						selectCountArmy++;
						//accept
						searchCharSlots[i].Build(curModel, i + 1, int.Parse(arr[i]), true);
					}
				}
				else
				{
					searchCharSlots[i].Build(curModel, i + 1, 0, false);

				}

			}
		}

		// Relies on curModel already being set by BuildReadySlot.
		textTitle.text = curModel.name;


		BuildSelectDown();
	}

	public void BuildSelectDown()
	{
		PlayerSearch playerSearch = SearchData.playerSearch;

		// use_time is in minutes; from 60 up it is shown in whole hours, so 90 shows as 1.
		if(curModel.use_time <60) textUseTimeSelect.text = L.get ("ID_PAGE_SEARCH_MSG_SLOT_USE_TIME_MINUTE", curModel.use_time.ToString());
		else textUseTimeSelect.text = L.get ("ID_PAGE_SEARCH_MSG_SLOT_USE_TIME", (curModel.use_time/60).ToString());

		int idx = 0;
		StringBuilder sb = new StringBuilder();
		// One star per difficulty level.
		for (idx = 0; idx < curModel.difficult; idx++)
		{
			sb.Append("★");
		}
		textDifficultSelect.text = sb.ToString();
		string raward = playerSearch.getAreaReward(curModel.id);
		RewardItem rewardItem = new RewardItem(raward);
		itemSlotSelect.onBuild(rewardItem, false);

		textPerSelect.text = (selectCountArmy * 20) + "%";


		// The start button is greyed when the player has less silver than the area costs.
		if (PlayerData.player.silver >= curModel.silver)
		{
			btnStart.GetComponent<Image>().material = null;
			btnStart.interactable = true;
		}
		else
		{
			btnStart.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnStart.interactable = true;
		}

	}
	//### Select ### 

	public void BuildProgres()
	{
		// Reset here and recomputed by BuildLastPos.
		lastIdx = 0;
		PlayerSearch playerSearch = SearchData.playerSearch;
		playerSearch.getCurModelList();

		// area is a comma list; its first entry is the id of the area being searched.
		string[] cur_areaArr = Regex.Split(playerSearch.area, ",");
		int curAreaId = int.Parse(cur_areaArr[0]);
		curModel =  SearchData.getSearchModel(curAreaId);

		string area_data = playerSearch.area;

		textRemain.enabled = true;
		objProgressTop.SetActive(true);
		objProgressDown.SetActive(true);

		selectCountArmy = 0;
		string army_data = playerSearch.army_data;
		// Same four-entry format as in BuildSelect, but filled entries are packed into
		// searchSmallChars from index 0, skipping gaps.
		string[] arrArmy = Regex.Split(army_data, ",");

		lastCardId = 0;

		foreach(SearchSmallChar smallChar in searchSmallChars)
		{
			smallChar.gameObject.SetActive(false);
		}

		int objIdx =0; 
		for (int i = 0; i < 4; i++)
		{
			if (arrArmy[i] != null || arrArmy[i].Length > 0)
			{
				if (arrArmy[i].Equals(string.Empty))
				{
					//empty

				}
				else
				{
					int cardId =  int.Parse(arrArmy[i]);
					selectCountArmy++;
					//accept
					searchSmallChars[objIdx].gameObject.SetActive(true);
					searchSmallChars[objIdx].Build(cardId);
					objIdx++;

					if(lastCardId==0) lastCardId = cardId;
				}
			}
			else
			{

			}

		}

		textTitle.text = curModel.name;

		BuildLastPos();
		BuildProgressDown();
	}

	public void BuildLastPos()
	{
		PlayerSearch playerSearch = SearchData.playerSearch;

		//remain
		int remain = SearchData.remainTimer.count; 

		//양수 이면 진행중 :  음수면 마지막 상태  
		if(remain<=0 || playerSearch.status >= 2)
		{		
			//end
			for(int i = 0; i < 10; i++)
			{
				searchProgresSlots [i].Build (10);
				lastIdx = i;
			}
		}
		else
		{
			//ing  
			int curPos= remain;

			// left is the elapsed seconds and leftPer is one tenth of the total. For example, with
			// use_time 30 the total is 1800 s and leftPer is 180; with remain at 1000, left is
			// 800, so slots 0 to 4 fill (720 ≤ 800 < 900) and lastIdx is 4.
			int left = 60 * curModel.use_time - curPos;
			int leftPer = 60 * curModel.use_time /10;

			for(int i = 0; i < 10; i++)
			{
				int limit = (leftPer*i);
				if(left >= limit)
				{
					searchProgresSlots [i].Build (10);
					lastIdx = i;
				}
				else
				{
					searchProgresSlots [i].Build (0);
				}
			}
		}

		CardModel model =  CardData.getModel(lastCardId);
		ArmyModel armyModel = CardData.getArmyModel(model.id);

		// Clears the previous skeleton before requesting the new one, so the old card never shows
		// while loading.
		charProgressView.gameObject.SetActive(false); 
		charProgressView.skeletonDataAsset = null;
		charProgressView.material = null;

		if (model.getArmyTypeStr().Equals("car"))
		{
			charProgressView.startingAnimation = "run";
			TextureLoader.reqCount ++;
			TextureLoader.requestDSpineObject("ArmyBase", model.image, ImageLoader.procArmySpineUI, charProgressView);
		}
		else
		{
			charProgressView.startingAnimation = "run";
			TextureLoader.reqCount ++;
			TextureLoader.requestDSpineObject("ArmyBase", model.image, ImageLoader.procArmySpineUI, charProgressView);
		}


		// Places the running figure over the furthest filled slot.
		objSpinePos.GetComponent<RectTransform>().anchoredPosition = objProgresSlots[lastIdx].GetComponent<RectTransform>().anchoredPosition;

	}

	public void BuildProgressDown()
	{
		PlayerSearch playerSearch = SearchData.playerSearch;

		if(curModel.use_time <60) textUseTimePro.text = L.get ("ID_PAGE_SEARCH_MSG_SLOT_USE_TIME_MINUTE", curModel.use_time.ToString());
		else textUseTimePro.text = L.get ("ID_PAGE_SEARCH_MSG_SLOT_USE_TIME", (curModel.use_time/60).ToString());
	
		int idx = 0;
		
		StringBuilder sb = new StringBuilder();
		for (idx = 0; idx < curModel.difficult; idx++)
		{
			sb.Append("★");
		}
		textDifficultPro.text = sb.ToString();
		string raward =  playerSearch.getAreaReward(curModel.id);
		RewardItem rewardItem = new RewardItem(raward);
		itemSlotPro.onBuild(rewardItem, false);
		
		textPerPro.text = (selectCountArmy * 20) + "%";

		//진행시간의 1/10 
		int cashCost =  curModel.use_time / 10; 
		textCashCost.text = Number.commaInt(cashCost);

		if(playerSearch.status == 1)
		{
			btnCancel.GetComponent<Image>().material = null;
			btnCancel.interactable = true;

			btnComplete.GetComponent<Image>().material = null;
			btnComplete.interactable = true;
		}
		else
		{
			//completed
			btnCancel.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnCancel.interactable = true;

			btnComplete.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnComplete.interactable = true;
		}


		// The reward popup opens every time the progress view is built with a finished status,
		// which means on each Build in mode 4.
		if(playerSearch.status >= 2)
		{
			afterComplete();
			string notice = L.get ("ID_PAGE_SEARCH_MSG_REMAIN_TIME_NOTICE", "00", "00", "00");
		}

	}

	/// <summary>
	/// Timer tick handler registered in OnEnable. For example, a remain of 3725 splits into hour 1,
	/// min 2 and sec 5.
	/// </summary>
	public void updateRemainTime()
	{
		PlayerSearch playerSearch = SearchData.playerSearch;
		int remain = SearchData.remainTimer.count; 

		int curIdx = 0;
		int curPos = 0;

		//양수 이면 진행중 :  음수면 마지막 상태  
		if(remain > 0 && playerSearch.status == 1)
		{		
			int hour = remain / 3600;
			int leftHour = remain % 3600;
			int min = leftHour / 60;
			int sec = leftHour % 60;
			
			string notice = L.get ("ID_PAGE_SEARCH_MSG_REMAIN_TIME_NOTICE", Number.TwoDigitInt(hour), Number.TwoDigitInt(min), Number.TwoDigitInt(sec));
			textRemain.text = notice;
			//ing  
			curPos= remain;

			int left = 60 * curModel.use_time - curPos;
			int leftPer = 60 * curModel.use_time /10;

			// Uses the same slot test as BuildLastPos, but only finds the index. The track and
			// spine are rebuilt only when that index differs from lastIdx, not on every tick.
			for(int i = 0; i < 10; i++)
			{
				int limit = (leftPer*i);
				if(left >= limit)
				{
					curIdx = i;
				}

			}
			
		}
		else
		{
			string notice = L.get ("ID_PAGE_SEARCH_MSG_REMAIN_TIME_NOTICE", "00", "00", "00");
			textRemain.text = notice;
			//end
		}

		if(curIdx != lastIdx && playerSearch.status == 1)
		{
			BuildLastPos();
		}
	}

	public void openPopup()
	{
	}


	public void onClickBack()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		// From mode 2, back returns to ready mode at the first area; from any other mode it leaves
		// for the main page.
		if(mode == 2)
		{
			mode = 1;
			curSearchIdx = 1;
			curModel = null;
			Build();
		}
		else
		{
			GameView.loadPage("main", true);
		}
	}


	public void onClickSelectArmy()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		// BuildSelect is passed as the completion callback, so the slots redraw with the army the
		// request returns.
		SearchLogic.doReqSelectArmy(curModel.id, BuildSelect);
	}

	void Update() 
	{
		if (Input.GetMouseButtonDown(0))
		{
			// A press counts as the start of a swipe only if a UI raycast hits an object named
			// slide_mask.
			startPos = blankVecter;
			PointerEventData pointerData = new PointerEventData(EventSystem.current);
			pointerData.position = Input.mousePosition;
			
			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointerData, results);
			if(results.Count > 0)
			{
				foreach (RaycastResult result in results)
				{
					if(result.gameObject.name == "slide_mask")
					{
						startPos = Input.mousePosition;
					}
				}
			}
			
		}


		if (Input.GetMouseButtonUp(0))
		{

			if( startPos == blankVecter)
			{
				return;
			}

			// The drag must cover at least 10% of the screen width in any direction (108 px on a
			// 1080-wide screen); only its horizontal sign picks the way. Dragging right shows the
			// previous area and dragging left shows the next.
			if(Vector2.Distance(startPos, Input.mousePosition) >= (Screen.width * 0.1f))
			{
				float moveH = Input.mousePosition.x - startPos.x;
				//좌우 방향
				//오른쪽 이동
				if(moveH > 0)
				{
					goRight();
				}
				else if(moveH<0)
				{
					goLeft();
				}
			}
		}
	}

	public void goLeft()
	{
		// Moves only when there is more than one area, no slide is running and a next area exists.
		if (totalCount <= 1 || clickEnable == false || curSearchIdx + 1 > totalCount)
		{
			return ;
		}

		startFadeOut();
		clickEnable = false;

		// Slides one slot width over 0.8 s and calls onCompleteMove at the end. curSearchIdx
		// changes right away, but the slots are refilled only on completion.
		iTween.MoveTo(objScrollMid, iTween.Hash("x", (objScrollMid.transform.position.x - 544), "easeType", "easeInOutExpo", "oncompletetarget", this.gameObject, "oncomplete", "onCompleteMove", "time", 0.8f));
		curSearchIdx = (curSearchIdx + 1);

	}

	public void goRight()
	{
		// Mirror of goLeft: refuses at the first area.
		if (totalCount <= 1 || clickEnable == false || curSearchIdx - 1 <= 0)
		{
			return ;
		}

		startFadeOut();
		clickEnable = false;
		iTween.MoveTo(objScrollMid, iTween.Hash("x", (objScrollMid.transform.position.x + 544), "easeType", "easeInOutExpo", "oncompletetarget", this.gameObject, "oncomplete", "onCompleteMove", "time", 0.8f));
		curSearchIdx = (curSearchIdx - 1);

	}

	public void onCompleteMove()
	{
		BuildReadySlot();
	}

	public void startFadeOut()
	{
		chkFadeOut = true;
		StartCoroutine(this.fadeOutBg());
	}
	
	public void startFadeIn()
	{
		chkFadeOut = false;
		StartCoroutine(this.fadeInBg());
	}

	/// <summary>
	/// Alpha drops by deltaTime each frame, taking about a second from 1 to 0 unless chkFadeOut is
	/// cleared first.
	/// </summary>
	IEnumerator fadeOutBg()
	{
		mainCanvas.alpha = 1;
		while (mainCanvas.alpha > 0)
		{
			mainCanvas.alpha -= Time.deltaTime;

			if(!chkFadeOut) break;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Always starts from fully transparent, whatever the fade-out reached.
	/// </summary>
	IEnumerator fadeInBg()
	{
		mainCanvas.alpha = 0;
		while (mainCanvas.alpha < 1 )
		{
			mainCanvas.alpha += Time.deltaTime;
			yield return null;
		}
	} 


	public void onClickRefresh()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		SearchLogic.refreshSearchArea();
	}

	public void onClickSelectMode()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// Build keeps mode 2 only while status is not 1, 2 or 3. curModel is kept because
		// BuildSelect reads it.
		mode = 2;
		curSearchIdx = 1;
		Build();
	}

	public void onClickStart()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// Sends the chosen area id with the comma-separated army string.
		SearchLogic.doReqStart(curModel.id, SearchData.playerSearch.army_data);
	}

	public void onClickCancel()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// Opens a confirmation popup whose confirm action is cancelSearch.
		GameView.loadPopupSimple("Decision", new object[] {L.get("ID_PAGE_SEARCH_MSG_CANCEL_POPUP_TITLE"), L.get("ID_PAGE_SEARCH_MSG_CANCEL_POPUP_DESC"), new Action(cancelSearch)});

	}

	public void cancelSearch()
	{
		// Resets local state before the request, so the next Build lands in ready mode at the
		// first area once the status is no longer 1, 2 or 3.
		mode = 1;
		curSearchIdx = 1;
		curModel = null;
		SearchLogic.cancelSearch();
	}

	public void onClickCashComplete()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		// Same formula as BuildProgressDown, so the popup quotes the price shown on screen.
		int cashCost =  curModel.use_time / 10; 
		GameView.loadPopupSimple("Decision", new object[] {L.get("ID_PAGE_SEARCH_MSG_CASH_COMPLETE_TITLE"), L.get("ID_PAGE_SEARCH_MSG_CASH_COMPLETE_DESC", cashCost.ToString()), new Action(cashComplete)});
	}

	public void cashComplete()
	{
		SearchLogic.completeCashSearch(null);
	}


	public void afterComplete()
	{
		// The popup receives the finished area and reloadIn, which returns the page to ready mode.
		GameView.loadPopupSimple("search_reward", new object[] {curModel, new Action(reloadIn)});
	}

	public void reloadIn()
	{
		mode = 1;
		curSearchIdx = 1;
		curModel = null;
		Build();
	}

	public void doTestCom()
	{
		// Calls completeSearch directly, logging the call first.
		Debug.Log("completeSearch");
		SearchLogic.completeSearch();
	}
}
