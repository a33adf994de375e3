/*
 * Shows the research page with tabs, currency panels and a leader character. On each enable it
 * runs one-time setup and subscribes Build to the research and player update events. It then loads
 * the leader's Spine model and builds the page. Build refreshes the silver and cash panels,
 * highlights the current tab, and rebuilds the research list for that tab. Slot objects are pooled
 * by list position and reused across rebuilds, while a second map from research id to slot lets
 * the completion callback find the right slot to animate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Spine.Unity;

public class Page_Research : MonoBehaviour
{
	public GameObject[] btnClickTab;
	public GameObject[] btnSelectTab;

	public SkeletonGraphic charView;
	public Text textDialoge;

	private Transform researchScrollContent;
	private GameObject researchListitem;

	public GameObject objSilverPanel;
	public CashPanel cashPanel;
	private SilverPanel silverPanel;

	/// <summary>
	/// Pool of slot objects keyed by 1-based list position. Entries are never removed, so a tab
	/// with fewer items leaves the extra pooled objects detached.
	/// </summary>
	private Dictionary<int, GameObject> curResearchListItem = new Dictionary<int, GameObject>();
	/// <summary>
	/// Cleared and refilled on every list rebuild so playResearchComplete only reaches slots on the
	/// current tab.
	/// </summary>
	private Dictionary<int, ResearchSlot> curResearchMap = new Dictionary<int, ResearchSlot>();

	private RectTransform scrollRectResearch;

	private Vector3 posResearch;

	public GameObject arrowClose;
	public GameObject arrowSelect;

	private int curTab;
	private int researchCount;

	/// <summary>
	/// Lets initPage run only on the first enable, since its lookups and prefab load are cached in
	/// fields.
	/// </summary>
	private bool isFirst = true;

	private void initPage()
	{
		silverPanel = objSilverPanel.GetComponent<SilverPanel>();

		researchScrollContent = transform.Find("스크롤/마스크/리스트");
		researchListitem = Resources.Load("UI/ListItem/ResearchSlot") as GameObject;

		scrollRectResearch = researchScrollContent.GetComponent<RectTransform>();
		posResearch = new Vector3(researchScrollContent.transform.position.x, researchScrollContent.transform.position.y, researchScrollContent.transform.position.z);
	}

	void OnEnable()
	{
		if(isFirst)
		{
			initPage();
			isFirst = false;
		}
		// Each enable resets the page to the first tab.
		curTab = 1;

		ResearchData.researchCompleteCallback = playResearchComplete;
		// Paired with the removals in OnDisable so repeated enables do not stack duplicate
		// handlers.
		ResearchData.onResearchUpdater += Build;
		PlayerData.onCallBack += Build;

		string image;
		Player player = PlayerData.get();
		// Falls back to the default image when the player has no main card (main of zero or less).
		if(player.main > 0) {
			image = CardData.getModel(player.main).image;
		} else {
			image = "s4_jwajwa";
		}

		if(image.Equals("s4_jwajwa"))
			charView.gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.4f, 0.4f, 0.4f);
		else
			charView.gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.55f, 0.55f, 0.55f);
		charView.gameObject.SetActive(true);

		TextureLoader.reqCount++;
			TextureLoader.requestObjectDialoge("CharLeader", image, ImageLoader.procCharSpineLeader, charView, false);

			Build();
		TextureLoader.loadComplete();
	}

	void OnDisable()
	{
		ResearchData.onResearchUpdater -= Build;
		PlayerData.onCallBack -= Build;
	}

	private void Build()
	{
		GameView.removeLoading();

		Player player = PlayerData.get();

		silverPanel.Build(player.silver, true);
		cashPanel.Build(player.cash, true);

		procTab();

		BuildResearch();
	}

	private void initTab()
	{
		foreach(GameObject btn in btnSelectTab)
		{
			if(btn.activeSelf)
				btn.SetActive(false);
		}
	}

	public void procTab()
	{
		initTab();

		// curTab is 1-based, so tab 1 highlights btnSelectTab[0]. A tab outside the array's range
		// throws.
		btnSelectTab[curTab - 1].SetActive(true);
	}

	private void initList()
	{
		if(curResearchListItem.Count > 0)
		{
			foreach(GameObject obj in curResearchListItem.Values)
			{
				// Detaching every pooled object keeps unused slots off screen. The slots that are
				// used are reparented in BuildResearch.
				obj.transform.SetParent(null);
				obj.GetComponent<ResearchSlot>().Clear();
			}
		}

		curResearchMap.Clear();
	}

	private void BuildResearch()
	{
		arrowClose.SetActive(false);
		arrowSelect.SetActive(false);

		initList();

		List<ResearchModel> list = ResearchData.researchMainModelListByType(curTab);
		// A null list leaves the list empty.
		if(list == null)
			return;

		int index = 1;
		researchCount = 0;
		foreach(ResearchModel model in list)
		{
			GameObject obj = null;
			ResearchSlot slot = null;

			if(curResearchListItem.ContainsKey(index))
			{
				obj = curResearchListItem[index];
				slot = obj.GetComponent<ResearchSlot>();
			}
			else
			{
				// A position beyond the pool's size instantiates a new slot from the prefab and
				// pools it at this index.
				obj = Instantiate(researchListitem);
				curResearchListItem.Add(index, obj);
				slot = obj.GetComponent<ResearchSlot>();
			}
			slot.Clear();
			slot.Build(model);

			obj.transform.SetParent(researchScrollContent);

			index++;
			researchCount++;

			// Dictionary.Add throws if two models in the list share a research_id.
			curResearchMap.Add(model.research_id, slot);
		}

		scrollUpdate();

		if(PlayerData.player.tutorial <= 0)
		{
		}
	}

	private void scrollUpdate()
	{
		float con = 0f;

		if(researchCount == 0)
		{
			con = 0f;
		}
		else
		{
			con = (researchCount) * 136;
		}
	}

	// 홈으로
	public void onClickBack()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		GameView.loadPage("main", true);
	}

	public void onDevPopup()
	{
		GameView.loadBasePopupDev();
	}

	void playResearchComplete(int researchId)
	{
		// Completion events for research not shown on the current tab are ignored.
		if(curResearchMap.ContainsKey(researchId))
		{
			curResearchMap[researchId].playCompleteEffect();
		}
	}

	public void clickTab(int tab)
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// A tab change runs the full Build, so the currency panels are refreshed too.
		curTab = tab;
		Build();
	}
}
