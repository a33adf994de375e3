/*
 * Shows the gacha shop page: a scrolling list of gacha offers, the player's cash and point totals,
 * and tutorial arrows. On the first enable it finds its child objects and loads the row prefab.
 * Each enable hooks updateList to player and card data callbacks and registers the gacha result
 * callbacks; OnDisable removes both hooks. updateList reuses pooled rows, fills them with base
 * offers sorted by seq, then merges add-on offers into their base rows. Cards reported through
 * addGachaHero collect in gachaCardList until clearEffect empties it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine.Unity;

public class Page_Gacha : MonoBehaviour {

	Transform scrollContent;
	GameObject listitem;
	UnityEngine.UI.ScrollRect scrollRectGacha;
	CashPanel cashPanel;
	PointPanel pointPanel;
	GameObject arrowClose;
	GameObject arrowSelect;
	bool firstChkeck;
	List<GachaCard> gachaCardList = new List<GachaCard>();
	Dictionary<string, SkeletonDataAsset> cacheSpineObjs = new Dictionary<string, SkeletonDataAsset>();
	Dictionary<string, Material> cacheMaterial = new Dictionary<string, Material>();
	bool isPlay;
	bool isFirst = true;

	string currentChecksum = string.Empty;

	/// <summary>
	/// Pooled row objects keyed by 1-based display slot, so rows are only instantiated when the
	/// list grows.
	/// </summary>
	Dictionary<int, GameObject> curGachaListItem = new Dictionary<int, GameObject>();

	public void close() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		GameView.loadPage("main", true);
	}

	void initPage()
	{
		// initPage runs only on the first OnEnable, so the scroll lookups and prefab load happen
		// once.
		if(scrollContent == null)
		{
			scrollContent = transform.Find("스크롤/스크롤-마스크/내용");
			listitem = PrefabLoader.load("gacha_slot");
			scrollRectGacha = transform.Find("스크롤").gameObject.GetComponent<ScrollRect>();
		}
		cashPanel = transform.Find("상단/캐시/TopCash").gameObject.GetComponent<CashPanel>();
		pointPanel = transform.Find("상단/마일리지/TopPoint").gameObject.GetComponent<PointPanel>();		

		arrowClose = transform.Find("튜토리얼/tuto_arrow_close").gameObject;
		arrowSelect = transform.Find("튜토리얼/tuto_arrow_select").gameObject;

		clearEffect();
	}

	public void clearEffect()
	{
		gachaCardList.Clear();
	}

	void OnEnable() {
		if(isFirst)
		{
			initPage();
			isFirst = false;
		}

		// OnDisable removes both subscriptions, which keeps each enable/disable pair balanced.
		PlayerData.onCallBack += updateList;
		firstChkeck = true;
		updateList();
		CardData.updater += updateList;

		MapData.prev_page_key = null;

		GachaData.setGachaCallback (addGachaHero, startGachaScene, null);

		TextureLoader.loadComplete();
	}

	void initGachaList() {
		// Detaches every pooled row; updateList reattaches only the rows it refills, so extra rows
		// stay hidden.
		if (curGachaListItem.Count > 0) {
			foreach (GameObject obj in curGachaListItem.Values) {
				obj.transform.SetParent(null);
				obj.GetComponent<GachaListItem>().Clear();
			}
		}
	}

	/// <summary>
	/// Orders by seq ascending, not by grade.
	/// </summary>
	int compareGrade(GachaModel one, GachaModel two) {
		return one.seq.CompareTo(two.seq);
	}

	void updateList() {
		arrowClose.SetActive(false);
		arrowSelect.SetActive(false);
		GameView.removeLoading();

		PlayerGacha playerGacha = GachaData.getPlayerGacha();
		if(playerGacha != null)
		{
			pointPanel.Build(playerGacha.point1, true);
		}

		Player player = PlayerData.get();
		if(player != null)
		{
			cashPanel.Build(player.cash, true);
		}

		initGachaList ();

		List<GachaModel> gachaModelList = GachaData.list();
		if(gachaModelList == null)
			return;

		gachaModelList.Sort (compareGrade);

		// Only base offers (add_id <= 0) take a slot. For example, seq-sorted A(add_id 0),
		// B(add_id 5), C(add_id 0) put A in slot 1 and C in slot 2, and B is held back.
		int cardIdx = 1;

		Dictionary<int, GameObject> curGachaCardId = new Dictionary<int, GameObject>();
		List<GachaModel> addGachaModelList = new List<GachaModel> ();
		curGachaCardId.Clear ();

		foreach (GachaModel gachaModel in gachaModelList) {
			if (gachaModel.add_id > 0) {
				addGachaModelList.Add (gachaModel);
			} else {
				GameObject obj = null;
				GachaListItem item1 = null;
				if (curGachaListItem.ContainsKey (cardIdx)) {
					obj = curGachaListItem [cardIdx];
					item1 = obj.GetComponent<GachaListItem> ();
				} else {
					obj = Instantiate (listitem);
					curGachaListItem.Add (cardIdx, obj);
					item1 = obj.GetComponent<GachaListItem> ();
				}
				item1.Clear ();
				item1.setData (gachaModel);
				item1.Build ();
				// Two base offers with the same id would make Add throw.
				curGachaCardId.Add (gachaModel.id, obj);
				// SetParent adds the row as the last child, so rows appear in seq order.
				obj.transform.SetParent (scrollContent);
				cardIdx++;
			}
		}

		if (addGachaModelList.Count > 0) {
			foreach (GachaModel gachaModel in addGachaModelList) {
				// An add-on whose add_id matches no base offer is skipped.
				if (curGachaCardId.ContainsKey (gachaModel.add_id)) {
					GameObject obj = curGachaCardId [gachaModel.add_id];
					GachaListItem item = obj.GetComponent<GachaListItem> ();
					item.Build2 (gachaModel);
				}
			}
		}

		firstChkeck = false;

		// 튜토리얼
		if (PlayerData.player.tutorial <= 0) {
			Quest2 mainQuest = null;
			if (Quest2Data.mainQuestQcode > 0) {
				mainQuest = Quest2Data.getQuest2 (Quest2Data.mainQuestQcode);
			}
			// This early return also skips the scroll reset below.
			if (mainQuest == null)
				return;

			// State 1 points at the offer and state 2 at the close button; any other state keeps
			// both arrows hidden.
			if (mainQuest.cond == "do_gacha" && mainQuest.state == 1) {
				arrowClose.SetActive (false);
				arrowSelect.SetActive (true);
			}
			if (mainQuest.cond == "do_gacha" && mainQuest.state == 2) {
				arrowClose.SetActive (true);
				arrowSelect.SetActive (false);
			}
		}

		// A value of 1 scrolls the list back to the top.
		scrollRectGacha.verticalNormalizedPosition = 1;
	}

	public void onClickPoint() {
		GameView.loadBasePopupDev ();
	}

	void OnDisable()
	{
		CardData.updater -= updateList;
		PlayerData.onCallBack -= updateList;
		GachaData.initTickUpdater();
	}

	public void addGachaHero(Card cardOne)
	{
		if (cardOne == null)
			return;

		GachaCard card = new GachaCard(cardOne, cardOne.gacha_count);
		gachaCardList.Add (card);
	}	

	public void startGachaScene()
	{
		Log.i ("start gacha scene call");
		SceneControl.loadGacha ();
	}

	/// <summary>
	/// Empties the collected cards before drawing again, so the new results start from an empty
	/// list.
	/// </summary>
	public void onClickTry()
	{
		clearEffect ();
		isPlay = false;
		GachaLogic.reGacha ();
	}

	public void onClickOk()
	{
		clearEffect ();
		isPlay = false;
		updateList ();
	}
}
