using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Synthesis page with two views: the recipe list for the current tab, and material selection for
/// one recipe. The views reuse pooled slots.
/// </summary>
class Page_Synthesis : MonoBehaviour {
	public CashPanel		cashPanel;				//Cash
	public SilverPanel		silverPanel;			//Silver
	public Transform		trScrollContent;		// content
	public RectTransform	scrollRect;				// scroll rect
    private int             tabIdx;                 // tab idx
    public Button[]	        decBtn = new Button[7]; // tab button
	public GameObject[]		decBtnCheck = new GameObject[7];// tab select display
	public GameObject		objBlank;				// card blank
	public GameObject		objMainScroll;			// main slot

	/// <summary>
	/// 1 = synthesis list, 2 = material selection.
	/// </summary>
	private int viewMode = 1;						// view mode 

	public GameObject		objSelectArea;			// select area
	public SynthesisSlot	selectSlot;				// top select area slot
	public Transform 		trMaterialTransform;	// material content
	public RectTransform	rectMaterial;			// material rect
	public ScrollRect 		scrollRectMaterial;		// material scroll rect

	public SynthesisBaseEffect synBaseEffect;		// synthesis base effect
	public SynResult		synResult;				// synthesis result display

	public GameObject		objEffectMain;			// effect
	public CanvasGroup[]	objSlotEffect;			// effect slot --> only list item

	Dictionary<int, GameObject> curListItem = new Dictionary<int, GameObject>();	// synthesis list
	List<GameObject> curMaterialListItem = new List<GameObject>();					// material list
	// material select map --> check input 
	Dictionary<int, ArmyInfoSlot> curMaterialSelectMap = new Dictionary<int, ArmyInfoSlot>();

	// = = = = = = = = = = = = = = = = = = = = 
	// variable
	private bool isSet = false;			// set flag
	private int listCount = 0;			// synthesis list count
	private int materialCount = 0;		// material card list count
	/// <summary>
	/// This is the model of the last completed synthesis. The close handlers use it to reopen
	/// material selection.
	/// </summary>
	private SynthesisModel selectedModel = null;	//selected model
	// = = = = = = = = = = = = = = = = = = = = = 

    // = = = = = = = = = = = = = = = = = = = = 
    // Clear
    // = = = = = = = = = = = = = = = = = = = = 
    void OnClear() {
		// synthesis base effect
		if (synBaseEffect.gameObject.activeSelf) {
			synBaseEffect.gameObject.SetActive(false);
		}
		// synthesis result effect
		if (synResult.gameObject.activeSelf) {
			synResult.gameObject.SetActive(false);
		}
		// effect
		if (objEffectMain.activeSelf) {
			objEffectMain.SetActive(false);
		}
	}	

	// -------------------------------------------- 
	// init
	// --------------------------------------------
	void init () {
        // OnEnable runs on every activation, but slot setup runs only once per component.
        if (isSet) return;

        // synthesis slot 
        selectSlot.init();
        selectSlot.Clear();

		// result slot 
		synResult.InitSlot();

		isSet = true;
	}

	// = = = = = = = = = = = = = = = = = = = = 
	// callback start
	// = = = = = = = = = = = = = = = = = = = = 
	void OnStart() {
	}

	// = = = = = = = = = = = = = = = = = = = = 
	// callback end
	// = = = = = = = = = = = = = = = = = = = = 
	void OnEnd() {
	}

	// = = = = = = = = = = = = = = = = = = = = 
	// start
	// = = = = = = = = = = = = = = = = = = = = 
	void OnEnable() {
		init();

		// callback 
		SynthesisData.synthesisResultCallback = this.completeSynthesis;
		// This must be paired with the -= in OnDisable, or each re-enable would add another call
		// to BuildResourcePanel.
		PlayerData.onCallBack += this.BuildResourcePanel;

		// view mode
		viewMode = 1;
        CardData.chkMakeDeployMap();

		OnStart();
        OnClear();

        // Every enable resets to tab 1 and rebuilds. This bypasses the same-tab check in clickTab.
        tabIdx = 1;
        procTab();
        BuildMainSlots();
	}

	// = = = = = = = = = = = = = = = = = = = = 
	// disable
	// = = = = = = = = = = = = = = = = = = = = 
	void OnDisable() {
        // callback 
		PlayerData.onCallBack -= this.BuildResourcePanel;
		SynthesisData.synthesisResultCallback = null;

		OnEnd();
	}

	// -------------------------------------------- 
	// unCheck Tab
	// --------------------------------------------
	void unCheckTab() {
		foreach( GameObject check in decBtnCheck )
		{
			if( check == null ) continue;
			check.SetActive(false);
		}
	}

	// -------------------------------------------- 
	// process Tab 
	// --------------------------------------------
	void procTab() {
		// tab check -- set true
		unCheckTab();
        switch( tabIdx ) {
			case (int)SynthesisData.CAT.WEAPON : 
                // decBtnCheck index is the CAT case order. A null entry or an unmatched tabIdx
                // leaves every check off, because unCheckTab already cleared them.
                if( decBtnCheck[0] == null ) return;
				decBtnCheck[0].SetActive(true);
				break; 
            case (int)SynthesisData.CAT.ARMOR: 
                if( decBtnCheck[1] == null ) return;
				decBtnCheck[1].SetActive(true);
				break; 
			case (int)SynthesisData.CAT.BOOK : 
                if( decBtnCheck[2] == null ) return;
				decBtnCheck[2].SetActive(true);
				break; 
            case (int)SynthesisData.CAT.RING: 
                if( decBtnCheck[3] == null ) return;
				decBtnCheck[3].SetActive(true);
				break; 
			case (int)SynthesisData.CAT.NECKLACE : 
                if( decBtnCheck[4] == null ) return;
				decBtnCheck[4].SetActive(true);
				break; 
            case (int)SynthesisData.CAT.WAND : 
                if( decBtnCheck[5] == null ) return;
				decBtnCheck[5].SetActive(true);
				break; 
			case (int)SynthesisData.CAT.CLOAK : 
                if( decBtnCheck[6] == null ) return;
				decBtnCheck[6].SetActive(true);
				break; 
        }

	}

	// -------------------------------------------- 
	// click tab
	// --------------------------------------------
	public void clickTab( int idx ) {
		SoundManager.playSound(SoundManager.Ch.UI, "click");

        // 현재와 동일 탭 선택시 로딩 하지 않음
        if (idx == tabIdx) return;

        // BuildMainSlots ends with loadComplete on every path, which closes this loading state.
        TextureLoader.startLoading(0f);

        // process tab
        tabIdx = idx;
        procTab();
        BuildMainSlots();
    }

    // -------------------------------------------- 
    // 자원 리스트 만들기
    // --------------------------------------------
    void BuildResourcePanel() {
        Player player = PlayerData.get();
        //Silver 
		silverPanel.Build(player.silver, true);
        //Cash
		cashPanel.Build(player.cash, true);
	}

	// -------------------------------------------- 
	// BuildCardSlots
	// --------------------------------------------
	void BuildMainSlots() {
        // blank complete
        if( objBlank.activeSelf ) objBlank.SetActive(false);

        // resource slot
        BuildResourcePanel();

        // BuildCardList
        BuildSynthesisSlots();

		TextureLoader.loadComplete();
	}

	// -------------------------------------------- 
	// initListSlot
	// -------------------------------------------- 
	void initListSlot() {
		if (curListItem.Count > 0) {
			foreach( GameObject data in curListItem.Values ) {
				// Pooled slots are detached and cleared but kept in the pool. Any slot beyond the
				// new list length simply stays detached.
				data.transform.SetParent(null, true);
				data.GetComponent<SynthesisSlot>().Clear();
			}
		}
	}

	// -------------------------------------------- 
	// BuildSynthesisSlots 
	// -------------------------------------------- 
	void BuildSynthesisSlots() {
        // 메인 영역 활성화 
        if (!objMainScroll.activeSelf) objMainScroll.SetActive(true);
		// 합성 기존 카드 영역 비활성화 
		if (objSelectArea.activeSelf) objSelectArea.SetActive(false);
        // blank complete
        if (objBlank.activeSelf) objBlank.SetActive(false);

		// 리스트 초기화
		initListSlot();
		// 합성 메인 뷰 
		viewMode = 1;

        // 합성 리스트 가져오기 
        List<SynthesisModel> synList = SynthesisData.getSynthesisList(tabIdx);
        // A null or empty list shows the blank card and stops. The pooled slots stay detached from
        // initListSlot.
        if (synList == null || synList.Count <= 0) {
            objBlank.SetActive(true);
            TextureLoader.loadComplete();
            return;
        }

        // 합성 리스트 갱신 
        int setIdx = 1;             // slot index
		listCount = 0;

		foreach (SynthesisModel synModel in synList) {
            GameObject slotObj = null; SynthesisSlot slot = null;
			// slot pool 에서 읽어 오기
			if( curListItem.ContainsKey(setIdx) ) {
				// Pool keys start at 1 and follow list order. A slot created for a key is reused
				// for that position on every later build.
				slotObj = curListItem[setIdx];
				slot = slotObj.GetComponent<SynthesisSlot>();
			} else {
				slotObj = Instantiate( PrefabLoader.load("synthesis_slot") );
				curListItem.Add(setIdx, slotObj);
				slot = slotObj.GetComponent<SynthesisSlot>();
				slot.init();
                slot.setClickCallback( this.onCallbackClickSynthesisSlot );
        	}

			slot.Clear();
            slot.Build( synModel );

            slotObj.transform.SetParent(this.trScrollContent);
			setIdx += 1;
			listCount += 1;
        }
	}

	// -------------------------------------------- 
	// initMaterialListSlot
	// -------------------------------------------- 
	void initMaterialListSlot() {
		if (curMaterialListItem.Count > 0) {
			foreach( GameObject data in curMaterialListItem ) {
				// This detaches every material slot so that only the ones rebuilt below are
				// reattached under trMaterialTransform.
				data.transform.SetParent(null, true);
				data.GetComponent<ArmyInfoSlot>().Clear();
			}
		}	
	}

	// -------------------------------------------- 
	// BuildSelectAreaSlots 
	// -------------------------------------------- 
	void BuildSelectAreaSlots(SynthesisModel selectModel) {

		// setting view mode
		viewMode = 2;
        // synthesis 리스트 비활성화
        if (objMainScroll.activeSelf) objMainScroll.SetActive(false);
		// synthesis slot 활성화 
		if( !objSelectArea.activeSelf ) objSelectArea.SetActive(true);
		// top slot set
		selectSlot.Clear();
		selectSlot.Build( selectModel );
		// button, card info setting
		selectSlot.BuildSelectTop();

		// init material list slot
		initMaterialListSlot();
		// 선택한 재료 리스트 초기화
		curMaterialSelectMap.Clear();
		// blank complete
		if(objBlank.activeSelf) objBlank.SetActive(false);

		// 합성 재료 리스트 가져오기  ... top model :: grade --> card_grade
        List<Card> unitList = CardData.getSynthesisCardList( selectModel.card_grade);
        // No materials for this card_grade shows the blank card. The material map is left empty.
        if (unitList == null || unitList.Count <= 0) {
            objBlank.SetActive(true);
            TextureLoader.loadComplete();
            return;
        }

		// 합성 재료 리스트 갱신 
        int setIdx = 1;             // slot index
		materialCount = 0;
		foreach( Card card in unitList ) {
            GameObject slotObj = null; ArmyInfoSlot slot = null;
			// slot pool 에서 읽어 오기
			if( setIdx <= curMaterialListItem.Count)  {
				// The pool list is 0-based while setIdx starts at 1, so slot N lives at index N-1.
				// New slots are appended only when setIdx passes the pool size, which keeps the
				// two in step.
				slotObj = curMaterialListItem[setIdx - 1];
                slot = slotObj.GetComponent<ArmyInfoSlot>();
			} else {
				slotObj = Instantiate( PrefabLoader.load("army_slot") );
				curMaterialListItem.Add(slotObj);
				slot = slotObj.GetComponent<ArmyInfoSlot>();
                slot.Init();

				// synthesis mode set
				slot.setSynthesis();
				// click callback
				slot.SetSynthesisCallback( this.onCallbackArmySlotClick );
        	}

			// A reused slot still holds the previous card and its exp values, so they are cleared
			// before Build. For a repeated card_id, the select map keeps only the first slot.
			slot.Clear();
			// material exp clear
			slot.synMinExp = 0; slot.synPlusExp = 0; slot.addAll = 0;
            slot.Build( card.card_id ); 
			// add card info 
			if( !curMaterialSelectMap.ContainsKey(card.card_id) ) curMaterialSelectMap.Add( card.card_id, slot);

			// Build Disable ani
			slot.BuildDisableAni();
			// Build Disable new
			slot.BuildDiableNew();

			// set parents
            slotObj.transform.SetParent(trMaterialTransform);
			setIdx += 1;
			materialCount += 1;
        }

		float materialSize = 0f;
		// Materials sit in rows of 6 and each row is 195 high. For example, 1 card gives 195, 6
		// give 195, 7 give (6/6+1)*195 = 390, and 13 give 585. Integer division makes the count
		// round up to whole rows.
		if( materialCount == 0 )  	{ materialSize = 0f; }
		else if( materialCount == 1 )  { materialSize = 195f; }
		else { materialSize = ( (materialCount - 1) / 6 + 1 ) * 195; } //6개당 1줄씩 늘어남

		// The scroll is moved to the top before the content height changes, so the view does not
		// land partway down.
		scrollRectMaterial.verticalNormalizedPosition = 1;  // move top position
		rectMaterial.sizeDelta = new Vector2( rectMaterial.sizeDelta.x, materialSize);

		TextureLoader.loadComplete();
	}

	// -------------------------------------------- 
	// 스크롤 사이즈 조정
	// -------------------------------------------- 
	void scrollUpdate() {
		// Each synthesis item counts 600 in height. For example, 3 items give 1800, and 0 gives 0.
		float nomalizeValue = 0f;
		if( listCount == 0 ) { nomalizeValue = 0f; }
		else { nomalizeValue = listCount * 600; } 

		scrollRect.sizeDelta = new Vector2( scrollRect.sizeDelta.x, nomalizeValue );
	}

	// = = = = = = = = = = = = = = = = = = = = 
	// on activity Back
	// = = = = = = = = = = = = = = = = = = = = 
	public void onClickBack() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		// viewMode 1 is the synthesis list and 2 is material selection. Any other value makes Back
		// do nothing.
		if( viewMode == 1 ) {
			// 합성 리스트일때 :: 뒤로가기 없음 . mainPage로
			GameView.loadPage("main", true);
		} else if( viewMode == 2 ) {
			// 합성 진행할때 :: 뒤로가기 처리 --> 합성 리스트로 --> 리스트 갱신 하지 않고 뷰만 복구
			BuildSynthesisSlots();
		}
	}

	// -------------------------------------------- 
	// 합성 카드 리스트 클릭 했을때 
	// -------------------------------------------- 
	void onCallbackClickSynthesisSlot(SynthesisModel selectedModel) {
		BuildSelectAreaSlots(selectedModel);
	}

	// -------------------------------------------- 
	// 합성 재료 리스트 클릭 했을때 
	// -------------------------------------------- 
	void onCallbackArmySlotClick(ArmyInfoSlot clickSlot) {
		// Slots with no current card are ignored.
		Card targetUnit = clickSlot.getCurCard();
		if( targetUnit == null ) return;

		// Each click adds exactly one card.
		selectSlot.addCardOne( clickSlot, 1 );
	}

	// -------------------------------------------- 
	// 합성 결과 처리 
	// -------------------------------------------- 
	public void onCloseBaseEffect() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		if(synBaseEffect.gameObject.activeSelf) synBaseEffect.gameObject.SetActive(false);

		// 합성 모드 재 진입 --> 합성 완료된 model 로 돌아가기
		if ( selectedModel != null ) {
			// selectedModel is set by onEffectPre. Clearing it after use means a second close does
			// not re-enter selection.
			BuildSelectAreaSlots(selectedModel);
			selectedModel = null;
		}
	}
	public void onCloseResult() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		if(synResult.gameObject.activeSelf) synResult.gameObject.SetActive(false);

		// 합성 모드 재 진입 --> 합성 완료된 model 로 돌아가기
		if ( selectedModel != null ) {
			BuildSelectAreaSlots(selectedModel);
			selectedModel = null;
		}
	}

	// -------------------------------------------- 
	// 합성 결과 받아온뒤 
	// -------------------------------------------- 
	// Synthesis synBean : 서버 결과값
	// List<Card> : 드랍된 카드 리스트
	// -------------------------------------------- 
	public void completeSynthesis(Synthesis synBean, List<Card> resultList) {
		// A null result plays no effect and leaves the selection slot buttons as they were.
		if ( synBean == null ) {
			Debug.Log ("error no sysBean");
			return;
		}

		// 합성 재료 선택영역 슬롯 버튼 비활성화
		selectSlot.BuildNoReleaseBtn(objSlotEffect);

		// 기본 연출 
		StartCoroutine( onEffectPre(synBean, resultList) );
	}

	// -------------------------------------------- 
	private IEnumerator onEffectPre( Synthesis synBean, List<Card> resultList) {
		// 최초 이펙트
		SoundManager.playSound(SoundManager.Ch.UI, "light");
		objEffectMain.SetActive(true);
		// Main effect runs for 1s, then the army slots clear, and another 1s passes. The result
		// shows about 2s after the call.
		yield return new WaitForSeconds(1f);

		// 초기화 
		selectSlot.ClearArmySlot();
		yield return new WaitForSeconds(1f);

		objEffectMain.SetActive(false);

		// 합성 결과  모델 
		selectedModel = SynthesisData.getModel(synBean.synthesis_id);

		// 드롭된 유닛이 있으면 :: 합성 결과
		if ( resultList.Count > 0 ) {
			// resultList must be non-null here. Dropped cards show the result panel; otherwise the
			// base effect shows.
			synResult.gameObject.SetActive(true);
			synResult.Build(selectedModel, resultList);
		} else {
			// 기본 연출
			synBaseEffect.gameObject.SetActive(true);
			synBaseEffect.Build(selectedModel);
		}
	}
}			

/// <summary>
/// Title page that shows the version and pulses the loading and tab images until pageEnd is set.
/// </summary>
public class Page_Title : MonoBehaviour {

    public Text         textVersion;
    public Image        imgLoading;
    public Image        imgTab;

    // -------------------------------------------- 
    private bool        pageEnd = false;

    // ---------------------------------------------- 
    // lock : 반응 잠금
    private bool        processLock;

    // -------------------------------------------- 
    // Use this for initialization
    // -------------------------------------------- 
    void Start () {
        StartCoroutine(loadProcess());

        textVersion.text = "version : " + Setting.version;
        imgLoading.enabled = true;
        imgTab.enabled = false;

        pageEnd = false;
        StartCoroutine ("FadeOut");
	}

    /// <summary>
    /// This swaps the loading image for the tab image and releases the input lock.
    /// </summary>
    void unlock() {
        processLock = false;
        imgLoading.enabled = false;
        imgTab.enabled = true;
    }

    IEnumerator loadProcess() {
        yield return null;
    }

    /// <summary>
    /// Each cycle fades both images to 0.2 alpha over 1s and back to 1 over 1s. It restarts itself
    /// while pageEnd is false.
    /// </summary>
    IEnumerator FadeOut() {
        imgLoading.CrossFadeAlpha (0.2f, 1f, false);
        imgTab.CrossFadeAlpha(0.2f, 1f, false);
        yield return new WaitForSeconds (1f);

        imgLoading.CrossFadeAlpha(1f, 1f, false);
        imgTab.CrossFadeAlpha(1f, 1f, false);
        yield return new WaitForSeconds (1f);

        if (!pageEnd) {
            StartCoroutine ("FadeOut");
        }
    }
}
