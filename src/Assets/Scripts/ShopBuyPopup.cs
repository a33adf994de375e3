/*
 * Shows a purchase confirmation popup for a shop item. OnEnable reads the Shop (index 0) and
 * ShopItem (index 1) from the Popup component's data array and builds the view. onClickBuy sends
 * the purchase through ShopLogic with closeSe as the callback, which closes this popup and, for a
 * positive level-up value, opens the shop level popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyPopup : MonoBehaviour
{
	private Popup basePopup;
	public GameObject objShopItem;
	private ShopListItem listItem;

	public Text textName;
	public Text textDesc;
	public Text textGetExp;
	public Text textCount;
	public Button btnBuy;
	public Image imgBtnCash;
	public Image imgBtnSilver;
	public Image imgBtnMedal;
	public Image imgBtnTMedal;
	public Text textPrice;

	public ShopItem ownItem;
	public Shop ownShop;

	/// <summary>
	/// Caches the Popup and ShopListItem lazily so repeated enables reuse them; OnEnable calls it
	/// first because it needs basePopup right away.
	/// </summary>
	void onStart()
	{
		if (basePopup == null) {
			basePopup = GetComponent<Popup> ();
		}

		if (listItem == null) {
			listItem = objShopItem.GetComponent<ShopListItem> ();
		}
	}

	void OnEnable()
	{
		onStart ();

		object[] popup_data = basePopup.getData().data;

		this.ownShop = popup_data [0] as Shop;
		this.ownItem = popup_data [1] as ShopItem;

		this.Build (this.ownItem);
	}

    void OnDisable() 
	{
		onEnd ();
	}

	void Build (ShopItem item)
	{
		listItem.BuildSimple (item);
		textName.text = string.Empty;
		textDesc.text = string.Empty;
		textCount.text = string.Empty;

		RewardItem reward = new RewardItem(item.cost);

		// The cost's reward type picks which currency icon appears. For any unlisted type all
		// icons stay hidden and the price text is still set, but the method returns before the
		// experience text and loadComplete.
		switch (reward.type) {
		case "Silver":
			imgBtnCash.enabled = false;
			imgBtnSilver.enabled = true;
			imgBtnMedal.enabled = false;
			imgBtnTMedal.enabled = false;
			textPrice.enabled = true;
			textPrice.text= Number.commaInt(reward.amount);
			break;
		case "Cash":
			imgBtnCash.enabled = true;
			imgBtnSilver.enabled = false;
			imgBtnMedal.enabled = false;
			imgBtnTMedal.enabled = false;
			textPrice.enabled = true;
			textPrice.text= Number.commaInt(reward.amount);
			break;
		case "Medal": 
			imgBtnCash.enabled = false;
			imgBtnSilver.enabled = false;
			imgBtnMedal.enabled = true;
			imgBtnTMedal.enabled = false;
			textPrice.enabled = true;
			textPrice.text= Number.commaInt(reward.amount);
			break;
		case "TowerMedal": 
			imgBtnCash.enabled = false;
			imgBtnSilver.enabled = false;
			imgBtnMedal.enabled = false;
			imgBtnTMedal.enabled = true;
			textPrice.enabled = true;
			textPrice.text= Number.commaInt(reward.amount);
			break;
		default: 
			imgBtnCash.enabled = false;
			imgBtnSilver.enabled = false;
			imgBtnMedal.enabled = false;
			imgBtnTMedal.enabled = false;
			textPrice.text= Number.commaInt(reward.amount);
			return;
		}

		// Locale "KO" gets the Korean label and every other locale gets the Japanese one.
		if (Setting.locale == "KO") {
			textGetExp.text = "상점경험치" + " + " + item.exp;
		} else {
			textGetExp.text = "商店経験値" + " + " + item.exp;
		}

		TextureLoader.loadComplete ();
	}

	public void onClose()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click_back");
		onEnd ();
		this.basePopup.closePopup ();
	}

	void onEnd()
	{
	}

	private void closeSe(ShopItem item, int levelupChk)
	{
		this.onClose ();

		// levelupChk is used as the shop id for ShopData.getShop, and the level popup receives
		// null as its callback.
		if (levelupChk > 0) {
			Shop shop = ShopData.getShop (levelupChk);
			GameView.loadPopupSimple ("shop_level", new object[]{shop, null});
		}
	}

	//구매하기
	public void onClickBuy()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");

		if (this.ownItem != null) {
			ShopLogic.reqShopBuy (this.ownShop, this.ownItem, this.closeSe);
		}
	}
}
