/*
 * Announces a shop level-up. OnEnable reads a Shop and an optional callback from the popup data,
 * shows the previous and new level with the new one colored, and lists the new items. onYes closes
 * the popup and then invokes the callback if one was given.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class ShopLevelPopup : MonoBehaviour
{
	public Text title;
	public Text detail1;
	public Text detail2;
	public Text detail3;

	private Popup basePopup;
	private System.Action callback;

	void Awake()
	{
		this.basePopup = GetComponent<Popup>();
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	void OnEnable()
	{
		object[] popup_data = basePopup.getData().data;

		title.text = L.get ("ID_POPUP_SHOP_MSG_TITLE_NOTICE"); 
		Shop shop = popup_data [0] as Shop;
		this.callback = popup_data [1] as System.Action;

		StringBuilder sb = new StringBuilder ();
		// For shop.level 3 this builds the notice text followed by " 2>" and a colored 3.
		sb.Append(L.get ("ID_POPUP_SHOP_MSG_LEVEL_NOTICE")).Append(" ").Append(shop.level - 1).Append(">").Append("<color=#fffc00>").Append(shop.level).Append("</color>");
		detail1.text = sb.ToString();
		detail2.text = "<" + L.get ("ID_POPUP_SHOP_MSG_NEW_ITEM_NOTICE") + ">";
		detail3.text = shop.new_item; 

		TextureLoader.loadComplete ();
	}

	public void onYes()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click_back");
		this.basePopup.closePopup ();
		if (this.callback != null) {
			this.callback ();
		}
	}
}
