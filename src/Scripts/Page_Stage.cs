/*
 * Drives a stage-selection page with three views: a chapter list, the stage list of one chosen
 * chapter, and a stage detail window that shows enemy previews, rewards and attack buttons. Two
 * integers steer the views: mode picks the chapter list (1) or the stage list (2), and mode2 picks
 * normal (1) or hard (2) sections. Build redraws the map markers, lists and top bar from these
 * fields and from MapData and PlayerData. Click handlers change the fields and then rebuild,
 * either at once or after an iTween slide whose completion callback calls Build. Before the page
 * is left for a battle or the card page, setPrevSet saves the current view in MapData's static
 * fields, and OnEnable restores it through BuildViewMode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Unity page component whose serialized fields are wired in the scene; the map arrays (active,
/// select, flag, sword) are indexed by a section's map_id minus one, so map_id is treated as
/// 1-based.
/// </summary>
public class Page_Stage : MonoBehaviour
{
	public Image[] objActiveMap;
	public Image[] objSelectMap;
	public Flag[] objFlagMap;
	public Flag[] objSwordMap;
	public GameObject objApPanel;
	public GameObject objSilverPanel;
	public GameObject objCashPanel;
	private ApPanel apPanel;
	private SilverPanel silverPanel;
	private CashPanel cashPanel;
	/// <summary>
	/// 1 shows the chapter list and 2 shows one chapter's stage list; BuildSlot and scrollUpdate
	/// branch on it.
	/// </summary>
	private int mode;
	/// <summary>
	/// 1 is normal difficulty and 2 is hard; it picks the section list, the top images and the
	/// mode-change button, and setPrevSet turns it into MapData.hardMode.
	/// </summary>
	private int mode2;
	private int curSectionId;
	private int curStageIdx;
	private StageModel curStageModel;
	private SectionModel curSectionModel;
	private Section curSection;
	private Transform scrollContent;
	private GameObject listitem;
	/// <summary>
	/// Pool of chapter list items keyed by 1-based row position, so a later build reuses row j
	/// instead of instantiating it again.
	/// </summary>
	private Dictionary<int , GameObject> curChapListItem = new Dictionary<int, GameObject>();
	/// <summary>
	/// Rest position of the chapter scroll, captured once in initPage; the slide animations start
	/// or end 500 units to the right of it.
	/// </summary>
	private Vector3 chapScrollPos;
	private Vector3 stageScrollPos;
	private Transform scrollContentStage;
	private GameObject listitemStage;
	/// <summary>
	/// Pool of stage list items keyed by 1-based row position, reused the same way as the chapter
	/// pool.
	/// </summary>
	private Dictionary<int , GameObject> curStageListItem = new Dictionary<int, GameObject>();
	private Transform stageContent;
	private RectTransform scrollSizeMainChap;
	private RectTransform scrollSizeMain;
	public GameObject chapScroll;
	public GameObject stageScroll;
	public Text textSelectedChapName;
	public Text textSelectedChapDesc;
	public Text textSelectedChapProgress;
	private Vector3 worldPos;
	public Button btnCard;
	public GameObject stageWindow;
	public Text stageTitle;
	public Text textStageAp;
	public Button btnStageRealBack;
	public Button btnStageBack;
	public Button btnStageAttack;
	/// <summary>
	/// Set only by onCompleteMove; when true, the next BuildSlot starts the visible scroll 500
	/// units to the right and tweens it back in, then clears the flag.
	/// </summary>
	private bool secAni;
	/// <summary>
	/// Makes initPage run only on the first OnEnable, so scene lookups and prefab loads are not
	/// repeated when the page is shown again.
	/// </summary>
	private bool isFirst = true;
	/// <summary>
	/// True while the stage detail window is open; close uses it to decide what "back" means, and
	/// setPrevSet uses it to save view mode 3.
	/// </summary>
	private bool isPopupOpen;
	public GameObject itemSlotClear;
	public GameObject itemSlot1;
	public GameObject itemSlot2;
	public GameObject itemSlot3;
	public ScrollRect scrollRectSection;
	public ScrollRect scrollRectStage;
	public GameObject arrowClose;
	public GameObject arrowAtk;
	public Text textDeck;
	public Text textMode;
	public Button btnModeChangeNormal;
	public Button btnModeChange;
	public Image imgHardNew;
	public Image imgTop;
	public Image imgTopMode;
	public GameObject[] spineSlots;
	public Spine.Unity.SkeletonGraphic[] spineChars;
	public Text[] textCharLevels;
	public RawImage imgSmallBg;
	public ItemSlot itemSlotPuzzle;
	public Text textBaseRewardSilver;
	public Text textBaseRewardExp;
	public Text textBtnUseInstant;

	/// <summary>
	/// Row counts from the last BuildSlot pass; scrollUpdate multiplies them by the row height to
	/// size the content and divides by them to place the scroll.
	/// </summary>
	int chapSlotCount;
	int stageSlotCount;

	/// <summary>
	/// Caches the currency panel components, finds the chapter and stage scroll contents under this
	/// transform by path, and loads the two list item prefabs from Resources. A failed Find leaves
	/// its field null and the later GetComponent call throws.
	/// </summary>
	private void initPage(){
		apPanel = objApPanel.GetComponent<ApPanel>();
		silverPanel = objSilverPanel.GetComponent<SilverPanel>();
		cashPanel = objCashPanel.GetComponent<CashPanel>();
		mode = 0;
		mode2 = 0;
		worldPos = new Vector2(0,  0);

		/// 챕터
		scrollContent = transform.Find("스크롤/마스크/스테이지");
		listitem = Resources.Load("UI/ListItem/ChapListItem") as GameObject;
		scrollSizeMainChap = scrollContent.GetComponent<RectTransform>();

		/// 스테이지
		stageContent = transform.Find("스크롤_스테이지/스테이지_마스크/스테이지_내용/스테이지_슬롯");
		scrollContentStage = transform.Find("스크롤_스테이지/스테이지_마스크/스테이지_내용");
		listitemStage = Resources.Load("UI/ListItem/StageListItem") as GameObject;
		scrollSizeMain = scrollContentStage.GetComponent<RectTransform>();

		// The scroll positions are copied here as the rest points that every later slide returns
		// to.
		chapScrollPos = new Vector3(chapScroll.transform.position.x, chapScroll.transform.position.y, chapScroll.transform.position.z);
		stageScrollPos = new Vector3(stageScroll.transform.position.x, stageScroll.transform.position.y, stageScroll.transform.position.z);
		
		stageWindow.SetActive(false);
	}

	public void ClearCharSlots(){
		foreach(GameObject g in spineSlots){
			g.SetActive(false);
		}
	}

	/// <summary>
	/// Runs each time the page is shown. It clears leftover character and reward slots, subscribes
	/// BuildTop and Build to the player and map events, and then either restores a saved view
	/// (MapData.viewMode above 0) or opens the normal chapter list.
	/// </summary>
	void OnEnable()
	{
		if(isFirst){
			initPage();
			isFirst = false;
		}

		// Points the instant-run completion hook at this page so the puzzle slot refreshes after
		// doInstant; OnDisable sets it back to null.
		DefenceLogic.callbackInstant = callbackInstant;

		ClearCharSlots();

		itemSlotClear.GetComponent<ItemSlot>().Clear();
		itemSlot1.GetComponent<ItemSlot>().Clear();
		itemSlot2.GetComponent<ItemSlot>().Clear();
		itemSlot3.GetComponent<ItemSlot>().Clear();

		textMode.text = string.Empty;

		imgTop.enabled = true;
		imgTopMode.enabled = false;
		imgHardNew.enabled = false;

		// These subscriptions are matched by the removals in OnDisable; without that pairing,
		// every show would add another handler and Build would run several times per event.
		PlayerData.onCallBack += BuildTop;
		MapData.onMapEventCallBack += Build;

		isPopupOpen = false;

		arrowClose.SetActive(false);
		arrowAtk.SetActive(false);

		LoadPrevData();

		if(MapData.viewMode > 0){
			BuildViewMode();
		}else{
			mode = 1;
			mode2 = 1;
			Build();
		}
		GameView.removeLoading();
	}

	/// <summary>
	/// Preloads the reward images of the player's last normal and last hard section, so those icons
	/// are already requested when their chapter is opened.
	/// </summary>
	private void LoadPrevData(){
		List<RewardItem> rewardList = MapData.getSectionRewardList(PlayerData.player.last_section, PlayerData.player.last_hard_section);
		foreach(RewardItem item in rewardList){
			item.preLoadImage();
		}
	}

	public void ClearActivePiece(){
		foreach(Image obj in objActiveMap){
			obj.enabled = false;
		}
	}

	public void ClearSelectPiece(){
		foreach(Image obj in objSelectMap){
			obj.enabled = false;
		}
	}

	public void ClearFlagPiece(){
		foreach(Flag obj in objFlagMap){
			obj.gameObject.SetActive(false);
		}
	}

	public void ClearSwordPiece(){
		foreach(Flag obj in objSwordMap){
			obj.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Restores the view saved by setPrevSet. Any hardMode above 0 reopens hard mode; viewMode 1
	/// reopens the chapter list, 2 reopens one chapter's stage list, and 3 also reopens the saved
	/// stage's detail window. Build resets viewMode to 0 afterwards, so the restore happens only
	/// once.
	/// </summary>
	private void BuildViewMode(){
		secAni = false;

		if(MapData.hardMode > 0){
			mode2 = 2;
		}else{
			mode2 = 1;
		}

		if(MapData.viewMode == 1){
			mode = 1;
			Build();
		}else if(MapData.viewMode == 2){
			curSectionId = MapData.viewSection;
			curSectionModel = MapData.getSectionModel(MapData.viewSection);
			mode = 2;
			Build();
		}else if(MapData.viewMode == 3){
			curSectionId = MapData.viewSection;
			curSectionModel = MapData.getSectionModel(MapData.viewSection);
			curStageIdx = MapData.viewStage;
			// The stage model is fetched with a first argument of 1, the same value onClickStage
			// passes.
			curStageModel = MapData.getStageModel(1, MapData.viewSection, MapData.viewStage); 
			mode = 2;
			Build();
			BuildOpenStageDetail();
		}
	}

	private static void gotoSurvey() {
		string url = Value.getValueString("ValueLinkSurbey");
		if (url == null || url.Length <= 0) {
			url = "https://survey.example/forms/d/FORM_ID/edit";
		}
		Application.OpenURL (url);
	}

	/// <summary>
	/// Full redraw of the current view: clears every map marker and both arrows, refreshes the top
	/// bar, rebuilds the list for mode and mode2, and sets the scroll position. It also serves as
	/// the MapData map-event handler, so outside data changes redraw the page.
	/// </summary>
	public void Build(){
	
		ClearActivePiece();
		ClearSelectPiece();
		ClearFlagPiece();
		ClearSwordPiece();
		arrowClose.SetActive(false);
		arrowAtk.SetActive(false);

		BuildTop();
		BuildSlot(); 
		
		scrollUpdate();
		
		isPopupOpen = false;
		
		// Clearing the saved view here means a later OnEnable shows the default chapter list
		// unless setPrevSet runs again first.
		MapData.prev_page_key = null;
		MapData.viewMode = 0;
		MapData.viewSection = 0;
		MapData.viewStage = 0;
		
		// Outside the tutorial, a main quest in state 2 shows the arrow on the close button.
		if(PlayerData.player.tutorial <= 0){
			Quest2 mqs = null;
			if(Quest2Data.mainQuestQcode > 0){
				mqs = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
			}
			if(mqs != null && mqs.state == 2){
				arrowClose.SetActive(true);
				arrowAtk.SetActive(false);
			}
		}

	  	textDeck.text = PlayerData.player.deck + L.get("ID_COMMON_CONST_MSG_DECK_NAME");

		TextureLoader.loadComplete();
	}

	/// <summary>
	/// Refreshes the AP, silver and cash panels from the current player and sets the hard-mode
	/// caption. It is also the PlayerData callback, so currency changes redraw it. When mode2 is 0
	/// the caption is left unchanged.
	/// </summary>
	public void BuildTop(){
		Player player = PlayerData.get();
		apPanel.Build(player, true);
		silverPanel.Build(player.silver, true);
		cashPanel.Build(player.cash, true);

		if(mode2 == 1){
			textMode.text = string.Empty;
		}else if(mode2 == 2){
			textMode.text = L.get("ID_PAGE_STAGE_MSG_HARD_MODE_TITLE");
		}
	}

	/// <summary>
	/// Detaches every pooled chapter row from the scroll content and clears it. BuildSlot then
	/// re-parents only the rows it needs, so rows beyond a shorter list stay detached and do not
	/// show.
	/// </summary>
	private void initChapList(){
		if(curChapListItem.Count > 0){
			foreach(GameObject obj in curChapListItem.Values){
				obj.transform.SetParent(null);
				obj.GetComponent<ChapListItem>().Clear();
			}
		}
	}

	private void initStageList(){
		if(curStageListItem.Count > 0){
			foreach(GameObject obj in curStageListItem.Values){
				obj.transform.SetParent(null);
				obj.GetComponent<StageListItem>().Clear();
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the scroll for the current mode. Mode 1 fills the chapter list and marks each
	/// reachable section on the map. Mode 2 marks reachable sections and the selected chapter,
	/// fills that chapter's stage list, and shows its name and progress. Both paths slide their
	/// scroll in from the right when secAni is set.
	/// </summary>
	public void BuildSlot(){
		stageWindow.SetActive(false); 
		if(mode2 == 2){
			imgTopMode.enabled = true;
			imgTop.enabled = false; 
			btnModeChangeNormal.gameObject.SetActive(true);
			btnModeChange.gameObject.SetActive(false);
			imgHardNew.enabled = false;
		}else{
			imgTopMode.enabled = false;
			imgTop.enabled = true;
			btnModeChangeNormal.gameObject.SetActive(false);
			btnModeChange.gameObject.SetActive(true);
			// The "new" badge on the hard-mode button appears only in normal mode, and only when
			// MapData reports a new hard section.
			if(MapData.chkNewHardSection()){
				imgHardNew.enabled = true;
			}else{
				imgHardNew.enabled = false;
			}
		}

		if(mode == 1){
			// Back on the chapter list, any previously chosen stage is forgotten so scrollUpdate
			// does not position by it.
			curStageModel = null;
			curStageIdx = 0;
			if(secAni){
				chapScroll.transform.position = new Vector3(chapScrollPos.x + 500, chapScrollPos.y, chapScrollPos.z);
				iTween.MoveTo(chapScroll, iTween.Hash("x", chapScrollPos.x, "easeType", "easeInOutExpo", "time", 0.3));
				secAni = false;
			}else{
				chapScroll.transform.position = new Vector3(chapScrollPos.x, chapScrollPos.y, chapScrollPos.z);
			}
			chapScroll.SetActive(true); 
			stageScroll.SetActive(false);
			initChapList();
			List<SectionModel> list = null;
			if(mode2 == 1){
				list = MapData.getNormalSectionModellist();
			}else if(mode2 == 2){
				list = MapData.getHardSectionModellist();
			}
			// A null section list returns before any rows are built, leaving the pooled rows
			// detached and the counts from earlier in this pass.
			if(list == null){
				return;
			}
			
			int j = 1;
			int i = 0;
			chapSlotCount = 0; 
			foreach(SectionModel model in list){
				GameObject chap = null;
				ChapListItem li = null;
				// Row j is reused from the pool when present. Otherwise a new row is instantiated,
				// stored under j, and given onClickChap as its click callback once.
				if(curChapListItem.ContainsKey(j)){
					chap = curChapListItem[j];
					li = chap.GetComponent<ChapListItem>();
				}else{
					chap = Instantiate(listitem);
					curChapListItem.Add (j, chap);
					li = chap.GetComponent<ChapListItem>();
					li.setCallback(onClickChap);
				}

				li.Clear(); 
				li.Build(model, mode2);
				chap.transform.SetParent(scrollContent);
				j++;
				chapSlotCount++;
				
				// Only sections the row marks as enabled get a map marker: a flag and lit map
				// piece when complete, or a sword otherwise. Section id 7 always takes the sword
				// branch. Completing section id 8 also changes the flag of the map piece before
				// its own (map_id minus 2).
				if(li.chkEnable){
					if(li.isComplete && li.model.id != 7){
						objFlagMap[model.map_id -1].Build(1,string.Empty);
						objFlagMap[model.map_id -1].gameObject.SetActive(true);
						if(li.model.id == 8){
							objFlagMap[model.map_id -2].ChangeFlag(1);
						}
						objActiveMap[model.map_id -1].enabled = true;
					}else{
						objSwordMap[model.map_id -1].gameObject.SetActive(true);
						objSwordMap[model.map_id -1].Build(-10,string.Empty);
					}

					// Sections of type 3 never keep a visible sword, even when incomplete.
					if(model.type == 3){
						objSwordMap[model.map_id -1].gameObject.SetActive(false);
						objSwordMap[model.map_id -1].Build(-10,string.Empty);
					}
				}
				i++;
			}
		}else if(mode == 2){
			btnModeChange.gameObject.SetActive(false); 
			btnModeChangeNormal.gameObject.SetActive(false);
			imgHardNew.enabled = false;

			ClearActivePiece();
			ClearSelectPiece();
			ClearFlagPiece();
			ClearSwordPiece();
			
			chapScroll.SetActive(false); 
			stageScroll.SetActive(true); 
			if(secAni){
				stageScroll.transform.position = new Vector3(stageScrollPos.x + 500, stageScrollPos.y, stageScrollPos.z);
				iTween.MoveTo(stageScroll, iTween.Hash("x", stageScrollPos.x, "easeType", "easeInOutExpo", "time", 0.3));
				secAni = false;
			}else{
				stageScroll.transform.position = new Vector3(stageScrollPos.x, stageScrollPos.y, stageScrollPos.z);
			}

			List<SectionModel> list = null;
			if(mode2 == 2){
				list = MapData.getHardSectionModellist();
			}else if(mode2 == 1){
				list = MapData.getNormalSectionModellist();
			}
			if(list == null){
				return;
			}
			
			int j = 1;
			int i = 0;
			chapSlotCount = 0; 

			// The highest reachable section id. In normal mode a missing value (0 or below) counts
			// as 1, so the first chapter stays open; in hard mode it stays 0, so no hard section
			// is reachable by this test.
			int playerLastSection = 0;
			if(mode2 == 2){//하드모드
				playerLastSection = PlayerData.player.last_hard_section;
				if(playerLastSection <= 0){
					playerLastSection = 0;
				}
			}else if(mode2 == 1){//일반모드
				playerLastSection = PlayerData.player.last_section;
				if(playerLastSection <= 0){
					playerLastSection = 1;
				}
			}
			// A section is reachable when its id is at most playerLastSection. Outside the
			// tutorial only id 1 qualifies, and type 3 sections are always reachable. Example:
			// playerLastSection 4 with tutorial above 0 enables ids 1 to 4.
			foreach(SectionModel model in list){
				bool chkEnable = true;
				if(model.id > playerLastSection){
					chkEnable = false;
				}else if(PlayerData.player.tutorial <= 0 && model.id > 1){
					chkEnable = false;
				}

				if(model.type == 3){
					chkEnable = true;
				}
				
				if(chkEnable){
					bool isComplete = false;
					Section section = MapData.getSection(model.id);
					int stageCount = MapData.getStageCount(model.id);
					int clearCount = 0;
					if (section != null){
						clearCount = section.getClearTotal();
					}
					// A section with no Section record has 0 clears, so it counts as complete only
					// when its stage count is also 0.
					if (clearCount >= stageCount){
						isComplete = true;
					}else{
						isComplete = false;
					}

					if(isComplete){
						objFlagMap[model.map_id -1].Build(1,string.Empty);
						objFlagMap[model.map_id -1].gameObject.SetActive(true);
						objActiveMap[model.map_id -1].enabled = true;
					}
					
					// The chosen chapter gets the select highlight and a sword, and its flag is
					// hidden so the sword shows in its place.
					if(model.id == curSectionModel.id){
						objSelectMap[model.map_id -1].enabled = true;
						objSwordMap[model.map_id -1].gameObject.SetActive(true);
						objSwordMap[model.map_id -1].Build(-10,string.Empty);
						objFlagMap[model.map_id -1].gameObject.SetActive(false);// 스위치깃발 가리기
					}
				}
				i++;
			}

			if(curSectionModel.type == 3){
				objSwordMap[curSectionModel.map_id -1].gameObject.SetActive(false);
				objSwordMap[curSectionModel.map_id -1].Build(-10,string.Empty);
			}

			stageSlotCount = 0; 
			curSection = MapData.getSection(curSectionModel.id);	
			
			// 챕터 정보 표시
			textSelectedChapName.text = "Chapter " + Number.TwoDigitInt(curSectionModel.idx);
			textSelectedChapDesc.text = curSectionModel.name;
			if(curSection != null){
				int stageCount = MapData.getStageCount(curSectionModel.id);
				int clearCount = curSection.getClearTotal();	
				// Whole-number percentage, truncated. Example: 3 clears out of 8 stages gives
				// 0.375 times 100, which is 37.5 and becomes "37%".
				int progress = (int)(((float)clearCount / (float)(stageCount)) * 100);
				textSelectedChapProgress.text = progress+"%";
			}else{
				textSelectedChapProgress.text = "0%";
			}
			
			initStageList();
			
			List<StageModel> list2 = null;
			// Section ids below 10000 read the normal or hard stage list for mode2; larger ids
			// read the special list, which ignores mode2.
			if(curSectionId < 10000){
				list2 = MapData.stageNormalList(curSectionId, mode2);
			}else{
				list2 = MapData.stageSpecialList(curSectionId);
			}
			if(list2 == null){
				return;
			}

			j = 1;
			foreach(StageModel model2 in list2){
				stageSlotCount++;
				
				GameObject stage = null;
				StageListItem li = null;
				// Stage rows are pooled by position like chapter rows, and a new row is wired to
				// onClickStage only when it is first created.
				if(curStageListItem.ContainsKey(j)){
					stage = curStageListItem[j];
					li = stage.GetComponent<StageListItem>();
				}else{
					stage = Instantiate(listitemStage);
					curStageListItem.Add (j, stage);
					li = stage.GetComponent<StageListItem>();
					li.setCallback(onClickStage);
				}

				li.Clear();
				li.Build(model2, mode2);
				stage.transform.SetParent(stageContent);
				j++;
			}
			scrollUpdate();
		}
	}

	/// <summary>
	/// Sizes the visible scroll content and sets its position. Each chapter row adds 155 units and
	/// each stage row 125, plus 18 in total. The normalized position, where 1 is the top, comes
	/// from the chosen item's index divided by the row count. Example: curSectionId 3 of 10
	/// chapters gives 1 - 3/10 = 0.7.
	/// </summary>
	private void scrollUpdate(){
		float position = 1f;
		float height = 0f;
		if(mode == 1){
			height = chapSlotCount * 155;
			scrollSizeMainChap.sizeDelta = new Vector2(scrollSizeMainChap.sizeDelta.x , height + 18);
			// Forcing a canvas update applies the new content size before the normalized position
			// is set, so the position is measured against the resized content.
			Canvas.ForceUpdateCanvases();
			
			if(curSectionId != 0){
				position = 1f - ((float)curSectionId * 1f / (float)chapSlotCount);
			}else{
				position = 1f;
			}
			scrollRectSection.verticalNormalizedPosition = position;
		}else{
			height = stageSlotCount * 125;
			scrollSizeMain.sizeDelta = new Vector2(scrollSizeMain.sizeDelta.x , height + 18);
			Canvas.ForceUpdateCanvases();
			// With no chosen stage, the list scrolls to the player's last stage when this chapter
			// is the player's last normal or hard section. Positions above 0.85 snap to the top.
			// Example: last stage 1 of 10 gives 0.9, which becomes 1; last stage 4 of 10 gives
			// 0.6.
			if(curStageIdx != 0){
				position = 1f - ((float)curStageIdx * 1f / (float)stageSlotCount);
			}else{
				if(mode2 == 2){
					if(PlayerData.player.last_hard_section == curSectionId){
						position = 1f - ((float)PlayerData.player.last_hard_stage * 1f / (float)stageSlotCount);
						if(position > 0.85f){
							position = 1f;
						}
					}else{
						position = 1f;
					}
				}else if(mode2 == 1){
					if(PlayerData.player.last_section == curSectionId){
						position = 1f - ((float)PlayerData.player.last_stage * 1f / (float)stageSlotCount);
						if(position > 0.85f){
							position = 1f;
						}
					}else{
						position = 1f;
					}
				}
			}
			scrollRectStage.verticalNormalizedPosition = position;
		}
	}

	/// <summary>
	/// Reverses OnEnable: it drops the instant-run hook and both event subscriptions, then ends the
	/// currency panels and reward slots.
	/// </summary>
	void OnDisable()
	{
		DefenceLogic.callbackInstant = null;

		PlayerData.onCallBack -= BuildTop;
		MapData.onMapEventCallBack -= Build;
		
		apPanel.OnEnd();
		silverPanel.OnEnd();
		cashPanel.OnEnd();

		itemSlotClear.GetComponent<ItemSlot>().onEnd();
		itemSlot1.GetComponent<ItemSlot>().onEnd();
		itemSlot2.GetComponent<ItemSlot>().onEnd();
		itemSlot3.GetComponent<ItemSlot>().onEnd();
	}

	/// <summary>
	/// Back button behavior depends on the view. With the detail window open it closes the window
	/// and rebuilds the stage list. In the stage list it returns to the chapter list with a
	/// slide-out animation. In the chapter list it leaves for the main page.
	/// </summary>
	public void close()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		if(isPopupOpen){
			stageWindow.SetActive(false); 
			secAni = false;
			curStageModel = null;
			curStageIdx = 0;
			Build();
		}else{
			curStageIdx = 0;
			curStageModel = null;
			if(mode == 2){
				mode = 1;
				// Clearing curSectionId also makes scrollUpdate place the chapter list at the top.
				curSectionId = 0;
				curSectionModel = null;
				startAniBack();
			}else{
				GameView.loadPage("main", true);
			}
		}
	}

	public void onTest3(){
	}

	/// <summary>
	/// Stores the chosen chapter and switches to mode 2, but Build runs only after the chapter
	/// scroll has slid out, through onCompleteMove.
	/// </summary>
	public void onClickChap(int sectionId){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		curSectionId = sectionId;
		curSectionModel = MapData.getSectionModel(sectionId);
		mode = 2;
		StartCoroutine(onStartChap(curSectionModel));
	}
	
	private IEnumerator onStartChap(SectionModel model)
	{
		iTween.MoveTo(chapScroll, iTween.Hash("x", chapScrollPos.x + 500, "easeType", "easeInOutExpo", "oncompletetarget", gameObject, "oncomplete", "onCompleteMove", "time", 0.3));
		yield return null;
	}

	/// <summary>
	/// Stores the chosen stage index and model, then opens the detail window over the current view
	/// without running Build.
	/// </summary>
	public void onClickStage(int stageIdx){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		curStageIdx = stageIdx;
		curStageModel = MapData.getStageModel(1, curSectionId, stageIdx);
		BuildOpenStageDetail();
	}
	
	private void startAniBack(){
		iTween.MoveTo (stageScroll, iTween.Hash ("x", stageScrollPos.x + 500, "easeType", "easeInOutExpo", "oncompletetarget", gameObject, "oncomplete", "onCompleteMove", "time", 0.3));
	}
	
	/// <summary>
	/// Completion target of every slide-out tween. It sets secAni so the rebuilt scroll slides back
	/// in from the right.
	/// </summary>
	private void onCompleteMove(){
		secAni = true;
		Build();
	} 

	/// <summary>
	/// Fills the stage detail window for curStageModel and curSectionModel, both of which must be
	/// set. It hides both scrolls, requests enemy previews and the map thumbnail, sets the back and
	/// instant-run buttons, shows the title and rewards, and marks the popup open.
	/// </summary>
	private void BuildOpenStageDetail(){
		ClearCharSlots();

		chapScroll.SetActive(false);
		stageScroll.SetActive(false);

		btnModeChange.gameObject.SetActive(false); 
		btnModeChangeNormal.gameObject.SetActive(false);
		imgHardNew.enabled = false;
		
		stageWindow.SetActive(true);  
		
		string mainImage = null;
		if(PlayerData.player.main > 0){
			mainImage = CardData.getModel(PlayerData.player.main).image;
		}else{
			mainImage = "sonkwon";
		}
		
		List<TowerInfoModel.MonsterInfo> soldier = curStageModel.monsterList;
		if(soldier != null && soldier.Count > 0){
			int length = soldier.Count;
			// A single enemy is placed in slot index 2. Two or more fill slots from index 0 in
			// list order, so the list must not exceed the number of spine slots.
			if(length == 1){
				TowerInfoModel.MonsterInfo model = soldier[0];
				spineSlots[2].SetActive(true);
				spineChars[2].gameObject.SetActive(false);
				
				// Army type "car" is drawn at scale 0.25 and every other type at 0.2.
				if(model.model.getArmyTypeStr() == "car"){
					spineChars[2].gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.25f, 0.25f, 0.25f);
				}else{
					spineChars[2].gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.2f, 0.2f, 0.2f);
				}
				
				// The skeleton and material are cleared before the asynchronous request, so the
				// slot keeps nothing from the previous stage. reqCount is raised once per request.
				spineChars[2].skeletonDataAsset = null;
				spineChars[2].material = null;
				spineChars[2].startingAnimation = "idle";
				TextureLoader.reqCount += 1;
				TextureLoader.requestDSpineObject("ArmyBase", model.model.image, ImageLoader.procArmySpineUI, spineChars[2]);

				textCharLevels[2].text = "LV" + model.level;
			}else{
				int s = 0;
				foreach(TowerInfoModel.MonsterInfo model in soldier){
					spineSlots[s].SetActive(true);
					spineChars[s].gameObject.SetActive(false);
					
					if(model.model.getArmyTypeStr() == "car"){
						spineChars[s].gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.25f, 0.25f, 0.25f);
					}else{
						spineChars[s].gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.2f, 0.2f, 0.2f);
					}
					
					spineChars[s].skeletonDataAsset = null;
					spineChars[s].material = null;
					spineChars[s].startingAnimation = "idle";
					TextureLoader.reqCount += 1;
					TextureLoader.requestDSpineObject("ArmyBase", model.model.image, ImageLoader.procArmySpineUI, spineChars[s]);
					
					textCharLevels[s].text = "LV" + model.level;

					s++;
				}
			}
		}
		
		if(curStageModel.img_map != null && curStageModel.img_map.Length > 0){
			TextureLoader.reqCount += 1;
			TextureLoader.request("Stage", curStageModel.img_map, ImageLoader.procImgMain, imgSmallBg, "jpg");
		}
		
		objSwordMap[curSectionModel.map_id -1].gameObject.SetActive(true);
		objSwordMap[curSectionModel.map_id -1].Build(0,string.Empty);  

		// The back-style button stays clickable only when the section's stage info at index idx
		// minus 1 is above 0. Otherwise, or when the section has no record, it is disabled and
		// drawn with the gray material.
		Section section = MapData.getSection(curStageModel.section_id);
		if (section != null){
			int cnt = section.getSatgeInfo(curStageModel.idx-1);
			if(cnt > 0){
				btnStageBack.interactable = true;
				btnStageBack.GetComponent<Image>().material = null;
			}else{
				btnStageBack.interactable = false;
				btnStageBack.GetComponent<Image>().material = ImageLoader.grayMaterial;
			}
		}else{
			btnStageBack.interactable = false;
			btnStageBack.GetComponent<Image>().material = ImageLoader.grayMaterial;
		}

		// Type 3 sections swap in the other back button.
		if(curSectionModel.type == 3){
			btnStageBack.gameObject.SetActive(false);
			btnStageRealBack.gameObject.SetActive(true);
		}else{
			btnStageBack.gameObject.SetActive(true);
			btnStageRealBack.gameObject.SetActive(false);
		}

		textBtnUseInstant.text = curStageModel.use_instant.ToString();

		textStageAp.text = curStageModel.use_ap.ToString();
		stageTitle.text = curSectionModel.idx + "-" + curStageModel.idx+" "+ curStageModel.name;

		textBaseRewardSilver.text = Number.commaInt(curStageModel.earn_silver);
		textBaseRewardExp.text = Number.commaInt(curStageModel.earn_exp);

		isPopupOpen = true;
		// The first-clear reward slot is marked complete under the same stage-info test used for
		// the back button.
		if(curStageModel.first_reward != null && curStageModel.first_reward.Length > 0){
			RewardItem item = new RewardItem(curStageModel.first_reward);
			itemSlotClear.GetComponent<ItemSlot>().onBuild(item, false);
			if (section != null){
				int cnt = section.getSatgeInfo(curStageModel.idx-1);
				if(cnt > 0){
					itemSlotClear.GetComponent<ItemSlot>().onComplete();
				}
			}
		}else{
			itemSlotClear.GetComponent<ItemSlot>().onBuild(null,false);
		}

		if(curStageModel.puzzle != null && curStageModel.puzzle.Length > 0){
			RewardItem item = new RewardItem(curStageModel.puzzle);
			itemSlotPuzzle.onBuild(item, false);
			// Puzzle rewards are marked complete when the player's puzzle info at amount minus 1
			// is above 0.
			PuzzleModel p = CollectionData.getPuzzle(item.id);
			Puzzle cp = CollectionData.getPlayerPuzzle(p.id);
			if(cp != null){
				int cnt = cp.getPuzzleInfo(item.amount-1);
				if(cnt > 0){
					itemSlotPuzzle.onComplete();
				}
			}
		}else{
			itemSlotPuzzle.Clear();
		}

		List<RewardItem> rewardList = curStageModel.displayRewardList;
		// All three reward slots are emptied first, then filled from the first three display
		// rewards; any further rewards are not shown.
		itemSlot1.GetComponent<ItemSlot>().onBuild(null,false);
		itemSlot2.GetComponent<ItemSlot>().onBuild(null,false);
		itemSlot3.GetComponent<ItemSlot>().onBuild(null,false);
		if(rewardList.Count > 0){
			int i = 0;
			foreach(RewardItem item in rewardList){
				if(i == 0){
					itemSlot1.GetComponent<ItemSlot>().onBuild(item, false);
				}else if(i == 1){
					itemSlot2.GetComponent<ItemSlot>().onBuild(item, false);
				}else if(i == 2){
					itemSlot3.GetComponent<ItemSlot>().onBuild(item, false);
				}
				i++;
			}
		}

		// Outside the tutorial, while the main quest is in state 1 with one of the two listed
		// conditions, specific pairs of stage idx and quest idx (1-1, 2-3, 3-5, 4-6, 5-8, 6-9)
		// move the guide arrow to the attack button.
		if(PlayerData.player.tutorial <= 0){
			Quest2 mqs = null;
			if(Quest2Data.mainQuestQcode > 0){
				mqs = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
			}
			if(mqs != null){
				if(mqs.state == 1){
					if(mqs.cond == "do_dungeon_fix" || mqs.cond == "reach_player_level"){
						if(curStageModel.idx == 1 && mqs.idx == 1){
							arrowClose.SetActive(false);
							arrowAtk.SetActive(true);
						}
						if(curStageModel.idx == 2 && mqs.idx == 3){
							arrowClose.SetActive(false);
							arrowAtk.SetActive(true);
						}
						if(curStageModel.idx == 3 && mqs.idx == 5){
							arrowClose.SetActive(false);
							arrowAtk.SetActive(true);
						}
						if(curStageModel.idx == 4 && mqs.idx == 6){
							arrowClose.SetActive(false);
							arrowAtk.SetActive(true);
						}
						if(curStageModel.idx == 5 && mqs.idx == 8){
							arrowClose.SetActive(false);
							arrowAtk.SetActive(true);
						}
						if(curStageModel.idx == 6 && mqs.idx == 9){
							arrowClose.SetActive(false);
							arrowAtk.SetActive(true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Closes the detail window by forgetting the chosen stage and rebuilding the current view
	/// without a slide.
	/// </summary>
	public void onClickBack()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		secAni = false;
		curStageModel = null;
		curStageIdx = 0; 
		Build();
	}
	/// <summary>
	/// Runs the stage with instant tickets. It first checks the same story-deploy condition as
	/// onClickAttack, then the ticket count, and then asks for confirmation; only the confirm
	/// action calls doInstant.
	/// </summary>
	public void onClickAttackByInstant(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		if(PlayerData.player.tutorial > 0 && !CardData.isAbleStory()){
			GameView.loadNotice(L.get("ID_PAGE_STAGE_MSG_NEW_DEFENCE_COND_DEPLOY_ERROR"));
			return;
		}
		if(PlayerData.player.instant_ticket < curStageModel.use_instant){
			GameView.loadPopupSimple("Base", 
			                         new object[] {
				L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_IN_DEV")
				, L.get("ID_PAGE_STAGE_MSG_NOT_ENOUGH_INSTANT_TICKET_MSG")
				, null
			}
			);
			return;
		}
		
		GameView.loadPopupSimple("Decision", 
		                         new object[] {
			L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_IN_DEV")
			, L.get("ID_PAGE_STAGE_MSG_ALERT_ISNTANT_RUN_ALERT_NOTICE",
			    	new string[] { curStageModel.use_ap.ToString(), curStageModel.use_instant.ToString() })
			, new Action(doInstant)
			, new Action(noAct)
		}
		);
	}

	private void noAct(){
		Debug.Log("noaaa");
	}
	
	/// <summary>
	/// Passes the chosen section, stage type and stage index to DefenceLogic. When the run
	/// finishes, DefenceLogic calls callbackInstant through the hook set in OnEnable.
	/// </summary>
	private void doInstant(){
		DefenceLogic.doInstant(curSectionId, curStageModel.type, curStageIdx);
	}
	
	/// <summary>
	/// Redraws only the puzzle slot, using the same completion test as BuildOpenStageDetail, so a
	/// piece earned by the instant run shows as complete.
	/// </summary>
	private void callbackInstant(){
		if(curStageModel.puzzle != null && curStageModel.puzzle.Length > 0){
			RewardItem item = new RewardItem(curStageModel.puzzle);
			itemSlotPuzzle.onBuild(item, false);
			PuzzleModel p = CollectionData.getPuzzle(item.id);
			Puzzle cp = CollectionData.getPlayerPuzzle(p.id);
			if(cp != null){
				int cnt = cp.getPuzzleInfo(item.amount-1);
				if(cnt > 0){
					itemSlotPuzzle.onComplete();
				}
			}
		}else{
			itemSlotPuzzle.Clear();
		}
	}
	
	/// <summary>
	/// Starts a normal battle. It checks the story-deploy condition and that AP covers the stage
	/// cost; when AP is short it offers the pay popup instead.
	/// </summary>
	public void onClickAttack()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		if(PlayerData.player.tutorial > 0 && !CardData.isAbleStory()){
			GameView.loadNotice(L.get("ID_PAGE_STAGE_MSG_NEW_DEFENCE_COND_DEPLOY_ERROR"));
			return;
		}
		if(PlayerData.player.ap < (curStageModel.use_ap)){
			GameView.loadPopupSimple("Decision", new object[] { L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_IN_DEV"), L.get("ID_COMMON_NOTICE_MSG_ENOUGH_AP_GOTO_PAY"), new Action(gotoPay) });
			return;
		}
		
		InterDialogue.playerName = PlayerData.player.name;
		InterDialogue.textName = curStageModel.story;
		InterDialogue.textName2 = curStageModel.story2;
		InterDefence.onDefence = true;
		// The view is saved before the battle starts, so returning to this page reopens the same
		// stage window through BuildViewMode.
		setPrevSet();
		InterDefence.sectionId = curSectionId;
		InterDefence.sectionIdx = curSectionModel.idx;
		InterDefence.stageType = curStageModel.type;
		InterDefence.defenceType = curStageModel.defence_type;
		InterDefence.stageIdx = curStageIdx;

		DefenceLogic.isRetry = false;
        DefenceLogic.defenceStart(InterDefence.DefenceType.DEFENCE, 0);
		
	}
	
	public void gotoPay(){
		GameView.loadPopupSimple("pay", new object[] { 5 });
	}
	public void onClickCard()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		if(PlayerData.player.tutorial <= 0){
			GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_ERROR_CONST"));
			return;
		}
		setPrevSet();
		GameView.loadPage("card_deploy", true);
	}

	/// <summary>
	/// Records the current view for BuildViewMode. An open popup saves mode 3 with section and
	/// stage, no chosen section saves mode 1, and otherwise mode 2 with the section. Hard mode is
	/// stored as 10, which BuildViewMode reads only as above 0.
	/// </summary>
	private void setPrevSet(){
		if(isPopupOpen){
			MapData.viewMode = 3;
			MapData.viewSection = curSectionId;
			MapData.viewStage = curStageIdx;
		}else if(curSectionId == 0){
			MapData.viewMode = 1;
			MapData.viewSection = 0;
			MapData.viewStage = 0;
		}else{
			MapData.viewMode = 2;
			MapData.viewSection = curSectionId;
			MapData.viewStage = 0;
		}

		if(mode2 == 2){
			MapData.hardMode = 10;
		}else{
			MapData.hardMode = 0;
		}

		MapData.prev_page_key = "stage";
	}

	/// <summary>
	/// Toggles between normal and hard mode. Switching to hard requires at least one hard-only
	/// section. The chapter scroll then slides out, and onCompleteMove rebuilds the list for the
	/// new mode2 with a slide back in; mode itself is left unchanged.
	/// </summary>
	public void changeMode(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		if(PlayerData.player.tutorial <= 0){
			GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_ERROR_CONST"));
			return;
		}
		if(mode2 == 1){
			List<SectionModel> hardlist = MapData.getHardSectionOnlylist();
			if(hardlist.Count <= 0){
				GameView.loadNotice(L.get("ID_PAGE_STAGE_MSG_NO_HARD_SECTION_NOTICE"));
				return;
			}

			TextureLoader.startLoading(0f);
			mode2 = 2;
		}else if(mode2 == 2){
			mode2 = 1;
		}

		iTween.MoveTo(chapScroll, iTween.Hash("x", chapScrollPos.x + 500, "easeType", "easeInOutExpo", "oncompletetarget", gameObject, "oncomplete", "onCompleteMove", "time", 0.3));
	}

}
