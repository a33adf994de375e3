/*
 * Shows the collection page: a currency header and one of two pooled lists, puzzles for tabs 3 and
 * 6 or card collections for tab 1, with a completion percentage. The first enable looks up the
 * scroll contents, loads both item prefabs and records the content positions, which every later
 * enable restores. Each enable opens tab 3, subscribes Build to player data changes and
 * onLoadCompleteAfter to the loading callback, and OnDisable removes both. Tab clicks and data
 * changes go through procTab, which switches the visible scroll and rebuilds the matching list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Page_Collection : MonoBehaviour
{
    private int curTab;
	public GameObject[] btnClickTab;
	/// <summary>
	/// Needs an entry for every tab number in use, since procTab indexes it with curTab - 1.
	/// </summary>
	public GameObject[] btnSelectTab;

	/// <summary>
	/// 퍼즐 탭
	/// </summary>
	private Transform puzzleScrollContent;		//Panel Transform
	private GameObject puzzleListitem;			//Panel Prefab
	public GameObject objSilverPanel;
    public CashPanel cashPanel;
    private SilverPanel silverPanel;
    private RectTransform scrollRectPuzzle;
    /// <summary>
    /// Captured once in initPage; OnEnable writes these positions back so each visit starts both
    /// lists from the recorded place.
    /// </summary>
    private Vector3 posPuzzle;
    public Text curStatus;
    public Text curStatusValue;

	/// <summary>
	/// 카드 탭
	/// </summary>
	private Transform cardCollectionScrollContent;		//Panel Transform
	private GameObject cardCollectionListitem;			//Panel Prefab
    private RectTransform scrollRectCardCollection;
    private Vector3 posCardCollection;

    public GameObject objScrollPuzzle;
    public GameObject objScrollCardCollection;

	void initPage()
	{
		silverPanel = objSilverPanel.GetComponent<SilverPanel>();

		puzzleScrollContent = transform.Find("스크롤-퍼즐/마스크-퍼즐/퍼즐내용");
		puzzleListitem = Resources.Load("UI/ListItem/PuzzleListItem") as GameObject;
        scrollRectPuzzle = puzzleScrollContent.GetComponent<RectTransform>();
        posPuzzle = new Vector3(puzzleScrollContent.transform.position.x, puzzleScrollContent.transform.position.y, puzzleScrollContent.transform.position.z);

        cardCollectionScrollContent = transform.Find("스크롤-카드/마스크-카드/카드내용");
        cardCollectionListitem = Resources.Load("UI/ListItem/CardCollectionListItem") as GameObject;
        scrollRectCardCollection = cardCollectionScrollContent.GetComponent<RectTransform>();
        posCardCollection = new Vector3(cardCollectionScrollContent.transform.position.x, cardCollectionScrollContent.transform.position.y, cardCollectionScrollContent.transform.position.z);
    }

    /// <summary>
    /// Makes initPage run only on the first enable.
    /// </summary>
    bool isFirst = true;
	void OnEnable()
	{
		if (isFirst) {
            initPage ();
            isFirst = false;
		}
		// Rearms the one-time completed-puzzle check in onLoadCompleteAfter for this visit.
		isEffect = true;

		PlayerData.onCallBack += Build;

        // Set before Build so that procTab builds the type 1 puzzle list on every enable.
        curTab = 3;

		Build ();

        puzzleScrollContent.transform.position = new Vector3 (posPuzzle.x, posPuzzle.y, posPuzzle.z);
        cardCollectionScrollContent.transform.position = new Vector3(posCardCollection.x, posCardCollection.y, posCardCollection.z);

        GameView.loadingCallBack += onLoadCompleteAfter;
	}

	void OnDisable()
	{
        PlayerData.onCallBack -= Build;

        GameView.loadingCallBack -= onLoadCompleteAfter;
    }

	/// <summary>
	/// Also runs on every player data callback, so the header and the current tab's list are
	/// rebuilt whenever player data changes; GameView.removeLoading is called first.
	/// </summary>
	private void Build()
	{
        GameView.removeLoading();

		Player player = PlayerData.get();
        silverPanel.Build(player.silver, true);
        cashPanel.Build(player.cash, true);

        procTab();
	}

	private Dictionary<int, GameObject> curPuzzleItemList = new Dictionary<int, GameObject>();
	private void initPuzzleList()
	{
		if (curPuzzleItemList.Count > 0) {
			foreach (GameObject gObj in curPuzzleItemList.Values) {
				gObj.transform.SetParent (null);

				gObj.GetComponent<PuzzleListItem> ().Clear ();
			}
		}
	}

    private bool isEffect = true;

    /// <summary>
    /// Runs at most once per enable: isEffect is cleared before the lookup, so later loading
    /// callbacks do nothing even when no completed puzzle was found; a found puzzle passes its
    /// model to the puzzle_full popup.
    /// </summary>
    public void onLoadCompleteAfter()
    {
        if (!isEffect)
        {
            return;
        }

        isEffect = false;
        Puzzle puzzleComplete = CollectionData.getCompletePuzzle();

        if (puzzleComplete != null)
        {
            isEffect = false;

            GameView.loadPopupSimple("puzzle_full", new object[] { puzzleComplete.getModel() });
        }
    }

    /// <summary>
    /// 퍼즐 리스트
    /// </summary>
    private int puzzleCount = 0;
	/// <summary>
	/// Tab 3 lists puzzle type 1 and tab 6 type 2; on any other tab, or when the data is null, the
	/// pooled items stay detached and the content height is not updated.
	/// </summary>
	private void BuildPuzzle()
	{
		initPuzzleList();

        List<PuzzleModel> puzzleValues = null;

        if (curTab == 3)
        {
            puzzleValues = CollectionData.puzzleModelListType(1);
        }else if (curTab == 6)
        {
            puzzleValues = CollectionData.puzzleModelListType(2);
        }

		if (puzzleValues == null) {
			return;
		}

		int count = 1;
		puzzleCount = 0;
		foreach (PuzzleModel model in puzzleValues)
		{
			GameObject slot = null;
			PuzzleListItem slotObj = null;
			// Items are pooled by 1-based position: reused when present, instantiated from the
			// loaded prefab otherwise, then cleared and rebuilt.
			if (curPuzzleItemList.ContainsKey (count)) {
				slot = curPuzzleItemList [count];
				slotObj = slot.GetComponent<PuzzleListItem> ();
			} else {
				slot = GameObject.Instantiate (puzzleListitem);
				curPuzzleItemList.Add (count, slot);
				slotObj = slot.GetComponent<PuzzleListItem> ();
			}
			slotObj.Clear ();
			slotObj.Build (model);
			slot.transform.SetParent (puzzleScrollContent);

			count++;
            puzzleCount++;
		}

        scrollUpdate();
    }

    /// <summary>
    /// Sets the active list's content height from its item count plus padding; tabs other than 1, 3
    /// and 6 leave both heights unchanged.
    /// </summary>
    private void scrollUpdate()
    {
        float listSize = 0;

        if (curTab == 3 || curTab == 6)
        {
            if (puzzleCount == 0)
            {
                listSize = 0;
            }
            else
            {
                // Four puzzles per row at 188 units each, plus 500: 9 puzzles give ((9 - 1) / 4 +
                // 1) * 188 + 500 = 1064, and no puzzles give 500.
                listSize = (((puzzleCount - 1) / 4) + 1) * 188;
            }

            scrollRectPuzzle.sizeDelta = new Vector2(scrollRectPuzzle.sizeDelta.x, listSize + 500);
        }else if (curTab == 1)
        {
            if (cardCollectionCount == 0)
            {
                listSize = 0;
            }
            else
            {
                // One card collection per row at 228 units plus 300: 3 entries give 3 * 228 + 300
                // = 984.
                listSize = (cardCollectionCount) * 228;
            }

            scrollRectCardCollection.sizeDelta = new Vector2(scrollRectCardCollection.sizeDelta.x, listSize + 300);
        }
    }

    private Dictionary<int, GameObject> curCardCollectionItemList = new Dictionary<int, GameObject>();
    private void initCardCollectionList()
    {
        if (curCardCollectionItemList.Count > 0)
        {
            foreach (GameObject gObj in curCardCollectionItemList.Values)
            {
                gObj.transform.SetParent(null);

                gObj.GetComponent<CardCollectionListItem>().Clear();
            }
        }
    }

    /// <summary>
    /// 카드 리스트
    /// </summary>
    private int cardCollectionCount = 0;
    /// <summary>
    /// Rebuilds the card collection list from the "card" entries, reusing pooled items by position
    /// as BuildPuzzle does, then resizes the content.
    /// </summary>
    private void BuildCard()
    {
        initCardCollectionList();

        List<CollectionModel> collectionValues = CollectionData.cardCollectionModelList("card");

        if (collectionValues == null)
        {
            return;
        }

        int count = 1;
        cardCollectionCount = 0;
        foreach (CollectionModel model in collectionValues)
        {
            GameObject slot = null;
            CardCollectionListItem slotObj = null;
            if (curCardCollectionItemList.ContainsKey(count))
            {
                slot = curCardCollectionItemList[count];
                slotObj = slot.GetComponent<CardCollectionListItem>();
            }
            else
            {
                slot = GameObject.Instantiate(cardCollectionListitem);
                curCardCollectionItemList.Add(count, slot);
                slotObj = slot.GetComponent<CardCollectionListItem>();
            }
            slotObj.Clear();
            slotObj.Build(model);
            slot.transform.SetParent(cardCollectionScrollContent);

            count++;
            cardCollectionCount++;
        }

        scrollUpdate();
    }

    private void initTab()
    {
		foreach(GameObject obj in btnSelectTab)
		{
			obj.GetComponent<CanvasRenderer>().gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Shows only the current tab's selection marker and matching scroll; tabs 2, 4 and 5 hide both
    /// scrolls and leave the status texts as they were.
    /// </summary>
    private void procTab()
    {
        initTab();

		btnSelectTab[curTab - 1].GetComponent<CanvasRenderer>().gameObject.SetActive(true);

        switch (curTab)
        {
            case 1:
                // 카드뒷면수집
                curStatus.text = L.get("ID_COMMON_CONST_MSG_COLLECTION_STATUS_CARD");
                // The card tab appends the percent sign here, while the puzzle tabs show the
                // string from getPuzzleTotalPer as returned.
                curStatusValue.text = CollectionData.getCollectionCardTotalPer() + "%";
                objScrollPuzzle.SetActive(false);
                objScrollCardCollection.SetActive(true);
				BuildCard();
                TextureLoader.loadComplete();
                break;
            case 2:
                objScrollPuzzle.SetActive(false);
                objScrollCardCollection.SetActive(false);
                break;
            case 3:
                // 퍼즐
                curStatus.text = L.get("ID_COMMON_CONST_MSG_COLLECTION_STATUS_PUZZLE");
                curStatusValue.text = CollectionData.getPuzzleTotalPer(1);
                objScrollPuzzle.SetActive(true);
                objScrollCardCollection.SetActive(false);
                BuildPuzzle();
                TextureLoader.loadComplete();
                break;
            case 4:
                objScrollPuzzle.SetActive(false);
                objScrollCardCollection.SetActive(false);
                break;
            case 5:
                objScrollPuzzle.SetActive(false);
                objScrollCardCollection.SetActive(false);
                break;
            case 6:
                // 용호상박
                curStatus.text = L.get("ID_COMMON_CONST_MSG_COLLECTION_STATUS_PUZZLE");
                curStatusValue.text = CollectionData.getPuzzleTotalPer(2);
                objScrollPuzzle.SetActive(true);
                objScrollCardCollection.SetActive(false);
				BuildPuzzle();
                TextureLoader.loadComplete();
                break;
        }
    }

    /// <summary>
    /// Only tabs 1, 3 and 6 can be selected; any other tab opens the dev popup and keeps the
    /// current tab. startLoading runs before procTab, whose content tabs call loadComplete.
    /// </summary>
    public void onClickTab(int tab)
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

		if (tab != 1 && tab != 3 && tab != 6) {
			GameView.loadBasePopupDev();
			return;
		}

        curTab = tab;
        TextureLoader.startLoading(0f);
        procTab();
    }

    /// <summary>
    /// Always returns to the main page, with no tutorial checks.
    /// </summary>
    public void onClickBack()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		GameView.loadPage ("main", true);
    }
}
