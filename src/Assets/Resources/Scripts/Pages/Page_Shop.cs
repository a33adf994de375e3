/*
 * Drives a tabbed shop screen. When enabled, it resets to the first tab, subscribes Build to
 * player and shop data callbacks, and requests the shop list. When disabled, it unsubscribes and
 * sets the shared shop timer count to -1. Build maps each shop from ShopData to a 1-based tab
 * number and calls procTab, which shows the tab buttons and calls BuildSlot for the selected shop.
 * BuildSlot picks the balance panel by shop type, sets up the refresh button, countdown and level
 * gauge, and fills the scroll list from pooled items keyed by position, while the timer's tick
 * callback formats the remaining time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class Page_Shop : MonoBehaviour
{
	public GameObject[] btnClickTab;
	public GameObject[] btnSelectTab;
	public Text[] textTabName;
	public Text[] textSelectTabName;
	public GameObject objSilverPanel;
	SilverPanel silverPanel;
	public GameObject objCashPanel;
	CashPanel cashPanel;
	public GameObject objMedalPanel;
	MedalPanel medalPanel;
	public TowerMedalPanel tmedalPanel;
	public CashPanel objNewCash;
	Transform scrollContent;
	GameObject listitem;

	public Transform shopBgTransform;
	public GameObject shopBgSlotPregab;
	RectTransform scrollRect;
	Vector3 posList;

	public RawImage imgBgGauge;
	public RawImage imgGauge;
	public Text textShopName;
	public Text textShopExp;
	public Text textRefreshRemain;
	public RawImage imgTimeBg;
	public Button btnRefresh;
	public Image imgIconCash;
	public Image imgIconSilver;
	public Text textCost;
	RectTransform gaugeSizeRect;

	int maxTab = 0;
	int curTab;
	/// <summary>
	/// Keys are 1-based tab numbers matching curTab, while the tab button and text arrays are
	/// indexed with curTab - 1.
	/// </summary>
	Dictionary<int, Shop> tabShopDict = new Dictionary<int, Shop>();
	/// <summary>
	/// Pool of list items keyed by 1-based position; between builds they are detached and cleared,
	/// not destroyed, and reused on the next build.
	/// </summary>
	Dictionary<int, GameObject> curListItem = new Dictionary<int, GameObject>();
	/// <summary>
	/// Background row pool keyed by 0-based row index, reused the same way as curListItem.
	/// </summary>
	Dictionary<int, GameObject> curBgListItem = new Dictionary<int, GameObject>();
	int listCount = 0;

	public void onClear(){

	}

	/// <summary>
	/// onStart runs before any subscription so cached components exist by the time a callback
	/// reaches BuildSlot; tab 1 is selected for the first Build that follows the shop list request.
	/// </summary>
	void OnEnable(){
		curTab = 1;
		onStart();

		textRefreshRemain.text = String.Empty;
		ShopData.shopTimer.setTickCallback(updateRefreshTime);
		PlayerData.onCallBack += Build;
		ShopData.shopUpdater += Build;

		ShopLogic.reqShopList();
	}

	void OnDisable(){
		PlayerData.onCallBack -= Build;
		ShopData.shopUpdater -= Build;
		ShopData.shopTimer.setCount(-1);
		onEnd();
	}

	void Build(){
		// Clearing first lets repeated callbacks refill the dictionary without duplicate-key
		// failures in Add; an empty or null list returns early with the dictionary empty and the
		// tab display untouched.
		tabShopDict.Clear();
		ShopData.makeTabList();

		List<Shop> list = ShopData.getShopList();
		if (list == null || list.Count <= 0) {
			return;
		}

		int i = 1;
		maxTab = 0;
		foreach (Shop model in list) {
			tabShopDict.Add(i, model);
			
			// maxTab is the 0-based array index and i the 1-based key, so i equals maxTab + 1 on
			// every pass; the text arrays need a slot for every shop in the list.
			this.textTabName[maxTab].text = model.name;
			this.textSelectTabName[maxTab].text = model.name.Trim();
			
			i++;
			maxTab++;
		}

		this.procTab();
	}

	public void onStart(){
		// The child lookups and prefab load happen once; later enables reuse the cached
		// references.
		if (this.scrollContent == null) {
			scrollContent = transform.Find("리스트/마스크/내용/슬롯");
			listitem = Resources.Load("UI/ListItem/ShopListItem") as GameObject;
			scrollRect = transform.Find("리스트/마스크/내용").GetComponent<RectTransform>();
			posList = new Vector3(this.scrollContent.transform.position.x, this.scrollContent.transform.position.y, this.scrollContent.transform.position.z);
		}

		if (this.silverPanel == null) {
			this.silverPanel = this.objSilverPanel.GetComponent<SilverPanel>();
		}

		if (this.gaugeSizeRect == null) {
			this.gaugeSizeRect = this.imgGauge.gameObject.GetComponent<RectTransform>();
		}

		if (this.cashPanel == null) {
			this.cashPanel = this.objCashPanel.GetComponent<CashPanel>();
		}

		if (this.medalPanel == null) {
			this.medalPanel = this.objMedalPanel.GetComponent<MedalPanel>();
		}

	}
	
	public void onEnd(){

	}

	void initTab(){
		foreach (GameObject obj in this.btnSelectTab) {
			// Both button sets are hidden first so procTab can reveal only the buttons for the
			// current number of tabs.
			obj.GetComponent<CanvasRenderer>().gameObject.SetActive(false);
		}
		
		foreach (GameObject obj in this.btnClickTab) {
			obj.GetComponent<CanvasRenderer>().gameObject.SetActive(false);
		}
	}

	public void procTab(){
		this.initTab();

		for (int i = 0; i < maxTab; i++) {
			this.btnClickTab[i].gameObject.SetActive(true);
		}

		// The selected tab swaps its click button for its select button, so the current tab cannot
		// be clicked again.
		this.btnSelectTab[(this.curTab - 1)].SetActive(true);
		this.btnClickTab[(this.curTab - 1)].gameObject.SetActive(false);

		this.BuildSlot();

		// Paired with TextureLoader.startLoading in clickTab.
		TextureLoader.loadComplete();
	}

	void initListSlot(){
		if (curListItem.Count > 0) {
			foreach (GameObject item in curListItem.Values) {
				item.transform.SetParent(null);
				item.GetComponent<ShopListItem>().Clear();
			}
		}

		if (curBgListItem.Count > 0) {

			foreach (GameObject item in curBgListItem.Values) {
				item.transform.SetParent(null);
			}
		}

	}

	void BuildSlot(){
		Shop shop_model = tabShopDict [curTab];
		Player player = PlayerData.get ();

		// Each branch chooses the visible balance panel and builds objNewCash with the player's
		// cash; in the cash branch cashPanel is built while its object stays hidden. A type
		// outside these four leaves the panels as they were.
		if (shop_model.type.Equals ("cash")) {
			objSilverPanel.SetActive(false);
			objMedalPanel.SetActive(false);
			objCashPanel.SetActive(false);
			cashPanel.Build (player.cash, true);
			tmedalPanel.gameObject.SetActive(false);
			objNewCash.gameObject.SetActive(true);
			objNewCash.Build (player.cash, true);
		} else if (shop_model.type.Equals ("silver")) {
			objSilverPanel.SetActive(true);
			objMedalPanel.SetActive(false);
			objCashPanel.SetActive(false);
			this.silverPanel.Build (player.silver, true);
			tmedalPanel.gameObject.SetActive(false);
			objNewCash.gameObject.SetActive(true);
			objNewCash.Build (player.cash, true);
		} else if (shop_model.type.Equals ("medal")) {
			objSilverPanel.SetActive(false);
			objMedalPanel.SetActive(true);
			objCashPanel.SetActive(false);
			this.medalPanel.Build (player.medal, true);
			tmedalPanel.gameObject.SetActive(false);
			objNewCash.gameObject.SetActive(true);
			objNewCash.Build (player.cash, true);
		} else if (shop_model.type.Equals ("tower")) {
			objSilverPanel.SetActive(false);
			objMedalPanel.SetActive(false);
			objCashPanel.SetActive(false);
			tmedalPanel.gameObject.SetActive(true);
			tmedalPanel.Build (player.tower_medal, true);
			objNewCash.gameObject.SetActive(true);
			objNewCash.Build (player.cash, true);
		}

		//refresh btn
		ShopCostModel costModel = ShopData.getShopCostModel (shop_model.id, shop_model.buy_count);
		// With no cost model for this shop id and buy count, the refresh button is hidden.
		if (costModel == null) {
			this.btnRefresh.gameObject.SetActive(false);
		} else {
			this.btnRefresh.gameObject.SetActive(true);
			// Cost type 1 shows the silver icon; any other type shows the cash icon.
			if (costModel.type == 1) {
				this.imgIconCash.enabled = false;
				this.imgIconSilver.enabled = true;
			} else {
				this.imgIconCash.enabled = true;
				this.imgIconSilver.enabled = false;
			}

			// A cost of -1 or below greys out and disables the button and leaves the price text
			// empty.
			if (costModel.cost <= -1) {
				this.btnRefresh.GetComponent<Image>().material = ImageLoader.grayMaterial;
				this.btnRefresh.interactable = false;
				textCost.text = String.Empty;
			} else {
				this.btnRefresh.GetComponent<Image>().material = null;
				this.btnRefresh.interactable = true;
				textCost.text = costModel.cost.ToString();
			}
		}
		
		
		//timer

		if (shop_model.refresh_at > 0) {
			int remainTime = ClientTime.getRemainTime(shop_model.refresh_at);
			if (remainTime > 0) {
				ShopData.shopTimer.setCount(remainTime);
			} else {
				this.textRefreshRemain.enabled = false;
				this.imgTimeBg.enabled = false;
				ShopData.shopTimer.setCount(-1);
			}
		} else {
			this.textRefreshRemain.enabled = false;
			this.imgTimeBg.enabled = false;
			ShopData.shopTimer.setCount(-1);
		}

		switch (shop_model.type) {
		case "event":
			imgBgGauge.enabled = false;
			imgGauge.enabled = false;
			textShopName.enabled = false;
			textShopExp.enabled = false;
			break;
		default:
			imgBgGauge.enabled = true;
			imgGauge.enabled = true;
			textShopName.enabled = true;
			textShopExp.enabled = true;

			textShopName.text = "LV " + shop_model.level + " " + shop_model.name;
			// Experience is measured from the start of the level: exp 150, prev_exp 100 and
			// next_exp 300 give 50/200, a rate of 0.25, and a gauge width of 59 (238 * 0.25 =
			// 59.5, truncated).
			int curExp = shop_model.exp - shop_model.prev_exp;
			int maxExp = shop_model.next_exp - shop_model.prev_exp;
			// next_exp of -1 marks the top level: the text reads MAX and the gauge width is set to
			// 0.
			if (shop_model.next_exp == -1) {
				textShopExp.text = "MAX";
				textShopExp.enabled = true;
				gaugeSizeRect.sizeDelta = new Vector2(0f, gaugeSizeRect.sizeDelta.y);
			} else {
				textShopExp.text = curExp + "/" + maxExp;
				textShopExp.enabled = true;
				float gaugeRate = 0f;
				if (curExp <= 0) {
					gaugeRate = 0f;
				} else {
					gaugeRate = (curExp * 1.0f / maxExp);
				}
				// The clamp keeps the gauge from growing past its full width when exp exceeds
				// next_exp.
				if (gaugeRate >= 1d) {
					gaugeRate = 1f;
				}

				int width = (int)(238f * gaugeRate); //width - max(238) * 경험치 비율
				gaugeSizeRect.sizeDelta = new Vector2 (width, gaugeSizeRect.sizeDelta.y);
			}
			break;
		}

		// Runs after the gauge switch and overrides it for tower and medal shops: the gauge and
		// exp text are hidden and the name is shown without the level prefix.
		switch (shop_model.type) {
		case "tower":
		case "medal":
			imgBgGauge.enabled = false;
			imgGauge.enabled = false;
			textShopExp.enabled = false;
			textShopName.text = shop_model.name;
			break;
		default:
			break;
		}

		initListSlot ();

		List<ShopItem> item_list = shop_model.getItemList();
		if (item_list == null || item_list.Count <= 0) {
			return;
		}

		int cnt = 1;
		GameObject item = null;
		ShopListItem script;
		listCount = 0;
		foreach (ShopItem model in item_list) {
			// The item at position cnt is taken from the pool when present; otherwise the loaded
			// prefab is instantiated and added to the pool.
			if (curListItem.ContainsKey (cnt)) {
				item = curListItem[cnt];
				script = item.GetComponent<ShopListItem>();
			} else {
				item = Instantiate(listitem) as GameObject;
				curListItem.Add (cnt, item);
				script = item.GetComponent<ShopListItem>();
			}

			script.Clear();
			script.Build(shop_model, model);
			script.setClick(true);
			item.transform.SetParent(this.scrollContent);

			cnt++;
			listCount++;
		}

		// Items sit in rows of five, so the row count is the ceiling of listCount / 5: 12 items
		// give 2 remainder 2, so 3 background rows.
		int temp = listCount / 5;
		int temp2 = listCount % 5;

		if (temp2 > 0) {
			temp++;
		}

		for (int t = 0; t < temp; t++) {
			GameObject item2 = null;
			if (curBgListItem.ContainsKey (t)) {
				item2 = curBgListItem[t];
			} else {
				item2 = Instantiate(shopBgSlotPregab) as GameObject;
				curBgListItem.Add (t, item2);
			}
			item2.transform.SetParent(this.shopBgTransform);
		}

		// Layout is forced before the content is resized; each row adds 371 to the height, so 3
		// rows give 1113.
		Canvas.ForceUpdateCanvases ();
		float scrollRectHeight = 0f;
		if (temp == 0) {
			scrollRectHeight = 0f;
		} else {
			scrollRectHeight = temp * 371;
		}
		scrollRect.sizeDelta = new Vector2 (scrollRect.sizeDelta.x, scrollRectHeight);
	}

	/// <summary>
	/// tab is a 1-based tab number, the same numbering as the tabShopDict keys.
	/// </summary>
	public void clickTab(int tab){
		SoundManager.playSound(SoundManager.Ch.UI, "click");

		TextureLoader.startLoading(0f);
		this.curTab = tab;
		this.procTab();
	}

	public void onBack() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		GameView.loadPage("main", true);
	}

	/// <summary>
	/// A count of zero or less hides the label and its background.
	/// </summary>
	public void updateRefreshTime() {
		int t = ShopData.shopTimer.count;
		if (t <= 0) {
			this.textRefreshRemain.enabled = false;
			this.imgTimeBg.enabled = false;
			return;
		}
		this.textRefreshRemain.enabled = true;
		this.imgTimeBg.enabled = true;


		//시간 수식
		int time = t;
		//시
		int hour = time / 3600;
		int temp_hour_t = time % 3600;
		//분
		int min = temp_hour_t / 60;
		int temp_min_t = temp_hour_t % 60;


		StringBuilder builder = new StringBuilder();
		// Under 300 seconds only minutes and seconds are shown, inside a colour tag; from 300
		// upward the hour is prefixed only when it is nonzero.
		if (t < 300) {
			builder.Append("<color=#FF3A00>").Append(Number.TwoDigitInt(min)).Append(":").Append(Number.TwoDigitInt(temp_min_t)).Append("</color>");
		} else {
			if (hour > 0) {
				builder.Append(Number.TwoDigitInt(hour)).Append(":");
			}
			builder.Append(Number.TwoDigitInt(min)).Append(":").Append(Number.TwoDigitInt(temp_min_t));
		}
		// The built time string is passed as the argument to the localized notice text.
		textRefreshRemain.text = L.get("ID_PAGE_SHOP_MSG_REMAIN_TIME_NOTICE_TITLE", new string[]{builder.ToString()});
	}

	public void onClickPay() {
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		
		// Paying is refused with a notice while the player's tutorial value is zero or less.
		if (PlayerData.player.tutorial <= 0) {
			GameView.loadNotice (L.get("ID_COMMON_CONST_MSG_TUTORIAL_NO_ACT"));
			return;
		}
		
		GameView.loadPopupSimple("pay", new object[]{4});
	}

	public void onClickRefresh() {
		Shop shop_model = tabShopDict [curTab];
		if (shop_model == null) {
			return;
		}
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		
		ShopCostModel model = ShopData.getShopCostModel (shop_model.id, shop_model.buy_count);
		if (model == null) {
			return;
		}

		// The confirmation popup shows the refresh cost and receives runRefresh as its action, so
		// the refresh request is sent only from that popup.
		GameView.loadPopupSimple("Decision", new object[]{L.get("ID_COMMON_CONST_MSG_POST_NORMAL_EXIST"), L.get ("ID_PAGE_SHOP_MSG_REFRESH_BTN_ALERT_MSG", new string[]{model.cost.ToString()}), new Action(runRefresh)});
	}

	void runRefresh() {
		Shop shop_model = tabShopDict [curTab];
		if (shop_model == null) {
			return;
		}

		ShopLogic.reqShopRefresh (shop_model, new Action(afterRefresh));
	}

	void afterRefresh(){

	}

	public void onClickOnDetail(){
		Shop shop_model = tabShopDict [curTab];
		if (shop_model == null) {
			return;
		}
		// A null or empty detail_link returns before the click sound, so nothing happens.
		if (shop_model.detail_link == null || shop_model.detail_link.Length <= 0) {
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple("gacha_detail", new object[]{Value.getValueString (shop_model.detail_link)});
	}
}
