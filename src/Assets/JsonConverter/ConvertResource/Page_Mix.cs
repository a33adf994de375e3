/*
 * Displays the mix list for one of seven tabs, together with the player's cash and silver panels.
 * OnEnable subscribes Build to CardData.updater, hands items the onReBuildSlot callback, selects
 * tab 1 and builds; OnDisable undoes the subscription and the callback. Build pools slot objects
 * in curListItem by 1-based position: it detaches every slot, then reuses or instantiates one per
 * MixModel and re-parents it under trScrollContent. Both exits of Build call
 * TextureLoader.loadComplete, closing the loading started by clickTab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/*
 * 프로세스
 */
public class Page_Mix : MonoBehaviour {
    // CASH
    public CashPanel cashPanel;
    // GOLD
    public SilverPanel silverPanel;
    public Transform trScrollContent;
	/// <summary>
	/// Looked up lazily in OnStart from the child path and read only by scrollUpdate.
	/// </summary>
	private RectTransform scrollRect;
    public Button[] decBtn = new Button[7];
    /// <summary>
    /// Entry tabIdx-1 is the check mark shown for the selected tab.
    /// </summary>
    public GameObject[] decBtnCheck = new GameObject[7];
    private int tabIdx;
    /// <summary>
    /// Key is the slot's 1-based position in the last built list; slots are kept and re-parented,
    /// never destroyed, so the count equals the longest list built so far.
    /// </summary>
    Dictionary<int, GameObject> curListItem = new Dictionary<int, GameObject>();
    public GameObject objBlank;

	/// <summary>
	/// Set to onReBuildSlot while enabled and passed to every item in Build; null while disabled.
	/// </summary>
	private System.Action<int> onClearCallback = null;
    private bool isSet = false;
    private int listCount = 0;

    public Page_Mix() {
    }

    private void OnClear() {
    }

    private void init() {
        if(!isSet){
            isSet = true;
        }
    }

    private void OnStart() {
        if(
			scrollRect==null)
		{
			scrollRect = transform.Find("스크롤/마스크/내용").GetComponent<RectTransform>();
		}
    }

    private void OnEnd() {
    }

    private void OnEnable() {
        init();

        // Paired with the removal in OnDisable, so a disabled page is not rebuilt and re-enabling
        // adds only one handler.
        CardData.updater += Build;
		// Must be assigned before Build runs below, or items would receive a null callback.
		onClearCallback = onReBuildSlot;

        OnStart();

        OnClear();

        // Every enable starts on the first tab, whatever tab was open before.
        tabIdx = 1;
        procTab();

        Build();
    }

    private void OnDisable() {
        CardData.updater -= Build;
		onClearCallback = null;
        OnEnd();
    }

	/// <summary>
	/// Asks every visible slot to rebuild for the given model id; hidden slots are skipped.
	/// </summary>
	private void onReBuildSlot(int modelId){
		if(curListItem.Count>0)
		{
			foreach(var key in curListItem.Keys)
			{
				GameObject obj = curListItem[key];
				if(obj.activeSelf)
				{
					obj.GetComponent<MixListItem>().ReBuild(modelId);
				}
			}
		}
	}

    private void unCheckTab() {
        foreach (GameObject icon in decBtnCheck) {
            if (icon == null) continue;
            icon.SetActive(false);
        }
    }

    private void procTab() {
        unCheckTab();

        // Tabs 1 to 7 map to decBtnCheck[0] to [6]; any other value, or a null entry, leaves all
        // marks hidden.
        switch (tabIdx) {
            case 1: 
				if(decBtnCheck[0]==null)return;
                decBtnCheck[0].SetActive(true); 
                break;
            case 2: 
				if(decBtnCheck[1]==null)return;
                decBtnCheck[1].SetActive(true); 
                break;
            case 3: 
				if(decBtnCheck[2]==null)return;
                decBtnCheck[2].SetActive(true); 
                break;
            case 4: 
				if(decBtnCheck[3]==null)return;
                decBtnCheck[3].SetActive(true); 
                break;
            case 5: 
				if(decBtnCheck[4]==null)return;
                decBtnCheck[4].SetActive(true); 
                break;
            case 6:
				if(decBtnCheck[5]==null)return;
                decBtnCheck[5].SetActive(true); 
                break;
            case 7:
				if(decBtnCheck[6]==null)return;
                decBtnCheck[6].SetActive(true); 
                break;
        }
    }

    public void clickTab(int idx) {
		SoundManager.playSound(SoundManager.Ch.UI, "click"); // 소리 - 터치------------------------------
        // Re-clicking the open tab plays the sound only, with no reload or rebuild.
        if (idx == tabIdx) return;
		TextureLoader.startLoading(0f); //다시 읽으려면 초기화 해줘야 함
        tabIdx = idx;
        procTab();
		
        Build();
    }

    /// <summary>
    /// Detaching every slot empties the scroll content; slots beyond the new list's length stay
    /// detached. For example, 5 old slots and 3 new entries leave slots 4 and 5 cleared and
    /// unparented.
    /// </summary>
    private void initListSlot() {
		if(curListItem.Count>0)
		{
			foreach(var key in curListItem.Keys)
			{
				GameObject obj = curListItem[key];
				obj.transform.SetParent(null);
				obj.GetComponent<MixListItem>().Clear();
			}
		}
    }

	private void Build() {
		if(objBlank.activeSelf)
		{
			objBlank.SetActive(false);
		}
		
		Player player = PlayerData.get();
		silverPanel.Build(player.silver, true);
		cashPanel.Build(player.cash, true);

        initListSlot();

        List<MixModel> mixList = MixData.getMixList(tabIdx);
		
		// No entries: only the blank notice shows, and loading is still marked complete.
		if(mixList==null || mixList.Count <=0)
		{
			objBlank.SetActive(true);
			TextureLoader.loadComplete();
			return;
		}
		
		// Starts at 1 to match the pool keys.
		int idx = 1;
		listCount = 0;
        foreach (MixModel mix in mixList){
			
			GameObject itemObj = null;
            MixListItem item = null;
            if (curListItem.ContainsKey(idx))
            {
                itemObj = curListItem[idx];
				item = itemObj.GetComponent<MixListItem>();
            }
            else
            {
				
                itemObj = (GameObject)Instantiate(PrefabLoader.load("mix_slot"));
                curListItem.Add(idx, itemObj);
				item = itemObj.GetComponent<MixListItem>();
            }
			// Init, Clear, then Build resets a reused slot before it is filled with the new entry.
			item.Init();
            item.Clear();
            item.Build(mix);
			item.setReBuildCallbac(onClearCallback);
			// Re-parenting in list order places each slot after the previous one.
			item.gameObject.transform.SetParent(trScrollContent);
			idx+=1;
			listCount+=1;
        }
		
		TextureLoader.loadComplete();
    }

	/// <summary>
	/// Waits about five seconds of frame time, then ends the loading display.
	/// </summary>
	IEnumerator onStartChap() {
		float tmpNum = 0f;
        while (tmpNum < 5f)
		{
			tmpNum = tmpNum + Time.deltaTime;
			yield return 0;
        }
		
		TextureLoader.loadComplete();
    }

	/// <summary>
	/// Content height is 600 per entry; 3 entries give 1800. Needs scrollRect, which OnStart sets.
	/// </summary>
	private void scrollUpdate() {
        float rY = 0;
        if (listCount == 0) {
            rY = 0;
        }
        else {
            rY = listCount * 600;
        }

		scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, rY);
    }

    public void onClickBack(){
		SoundManager.playSound(SoundManager.Ch.UI, "click_back"); // 소리 - 뒤로가기------------------------------
        GameView.loadPage("main", true);
    }
}
