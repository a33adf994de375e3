/*
 * Shows the icon, name and description of a single reward item in a popup. On enable it resets
 * every image and text, then takes the RewardItem from the first popup data element. Build picks
 * what to show from the item's type string. Currency-like types turn on a fixed icon and read
 * their texts from Value, while puzzle, gift, scroll, ticket and medal types turn on imgItem and
 * request a texture for it. An unknown type clears the popup again and returns before
 * loadComplete.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoPopup : MonoBehaviour {
	private Popup basePopup;
    public RawImage imgItem;
    public Image imgIconGold;
    public Image imgIconSilver;
    public Image imgIconPOint;
    public Image imgIconAp;
    
    public RawImage imgCardBg;
    public Text textName;
    public Text textDetail;
    /// <summary>
    /// Set from the popup data on enable; it is null after Clear, and Build then does nothing.
    /// </summary>
    private RewardItem item;
	
	/// <summary>
	/// Runs on each enable, but only the first call looks up the Popup.
	/// </summary>
	void onStart() {
		if (basePopup == null) {
			basePopup = GetComponent<Popup>();
		}
	}
	
	/// <summary>
	/// Hides every image so that only the one Build turns on is visible, empties both texts and
	/// drops the item.
	/// </summary>
	private void Clear() {
        imgItem.enabled = false;
        imgIconGold.enabled = false;
        imgIconSilver.enabled = false;
        imgIconPOint.enabled = false;
        imgIconAp.enabled = false;
        imgCardBg.enabled = false;

		textName.text = string.Empty;
        textDetail.text = string.Empty;
		item = null;
    }
	
	
	void OnEnable() {	
		onStart();
		Clear();
		object[] data = basePopup.getData().data;
        // 'as' yields null for anything that is not a RewardItem; Build then returns early,
        // leaving the popup cleared and skipping loadComplete.
        item = data[0] as RewardItem;
		Build();
    }
	
	 private void Build() {		
		if (item == null) {
			return;
		}
		StringBuilder rstrFile = new StringBuilder();
		switch (item.type) {
            case "Silver" :
                imgIconSilver.enabled = true;
                textName.text = Value.getValueString("ValueSilverName");
                textDetail.text = Value.getValueString("ValueSilverDesc");
                break;                
            case "Point" :
                imgIconPOint.enabled = true;
                textName.text = Value.getValueString("ValuePointName");
                textDetail.text = Value.getValueString("ValuePointDesc");
                break;
            case "AP" :
                // AP is shown only when its icon is assigned; otherwise both texts stay empty.
                if(imgIconAp != null) {
                    imgIconAp.enabled = true;
                    textName.text = Value.getValueString("ValueApName");
                    textDetail.text = Value.getValueString("ValueApDesc");
                }
                break;
            case "Puzzle" :
			    imgItem.enabled = true;
				PuzzleModel tModel = CollectionData.getPuzzle(item.id);
			    // The puzzle texture name is the model image, '_' and the amount; e.g. image "p3"
			    // with amount 2 requests "p3_2" from the Puzzle group as a jpg.
			    rstrFile.Append(tModel.image).Append("_").Append(item.amount.ToString());
				++TextureLoader.reqCount;
				TextureLoader.request("Puzzle", rstrFile.ToString(), ImageLoader.procImgMain, imgItem, "jpg");
                break;
            case "Gift" :
			    imgItem.enabled = true;
				GiftModel tGiftModel = RelationData.getGift(item.id);
				++TextureLoader.reqCount;
				// Gifts take their name and description from the gift model rather than from
				// Value.
				TextureLoader.request("Gift", tGiftModel.image, ImageLoader.procImgMain, imgItem, "png");
				textName.text = tGiftModel.name;
                textDetail.text = tGiftModel.desc;
                break;
            // Exp shows text only; no image is enabled.
            case "Exp" :
                textName.text = Value.getValueString("ValueExpName");
                textDetail.text = Value.getValueString("ValueExpDesc");
                break;
            case "Cash" :
                imgIconGold.enabled = true;
                textName.text = Value.getValueString("ValueCashName");
                textDetail.text = Value.getValueString("ValueCashDesc");
                break;
            case "Scroll" :
                imgItem.enabled = true;
				string pScrollName = null;
				string pTitle = null;
				string pDetail = null;
				// Ids 1, 2 and 3 select the attack, defence and support scroll; any other id
				// leaves the image name and both texts null.
				if (item.id == 1) {
					pScrollName = "atk_scroll";
					pTitle = Value.getValueString("ValueAtkScrollName");
					pDetail = Value.getValueString("ValueAtkScrollDesc");
				}
				else if (item.id == 2) {
					pScrollName = "def_scroll";
					pTitle = Value.getValueString("ValueDefScrollName");
					pDetail = Value.getValueString("ValueDefScrollDesc");
				}
				else if (item.id == 3) {
					pScrollName = "support_scroll";
					pTitle = Value.getValueString("ValueSupportScrollName");
					pDetail = Value.getValueString("ValueSupportScrollDesc");
				}
				// Each type that requests a texture raises reqCount first, and the single
				// loadComplete after the switch covers them all, including types that request
				// nothing.
				++TextureLoader.reqCount;
				TextureLoader.request("COMMON", pScrollName, ImageLoader.procImgMain, imgItem, "jpg");
				textName.text = pTitle;
                textDetail.text = pDetail;
                break;
            case "InstantTicket" :
                imgItem.enabled = true;
				++TextureLoader.reqCount;
				TextureLoader.request("COMMON", "instant", ImageLoader.procImgMain, imgItem, "jpg");
                textName.text = Value.getValueString("ValueInstantTicketName");
                textDetail.text = Value.getValueString("ValueInstantTicketDesc");
                break;
            case "GachaPoint" :
                imgItem.enabled = true;
				++TextureLoader.reqCount;
				TextureLoader.request("COMMON", "gacha_point", ImageLoader.procImgMain, imgItem, "jpg");
                textName.text = Value.getValueString("ValueGachaPointName");
                textDetail.text = Value.getValueString("ValueGachaPointDesc");
                break;
            case "TowerMedal" :
                imgItem.enabled = true;
				++TextureLoader.reqCount;
				TextureLoader.request("COMMON", "tower_medal", ImageLoader.procImgMain, imgItem, "jpg");
                textName.text = Value.getValueString("ValueTowerMedalName");
                textDetail.text = Value.getValueString("ValueTowerMedalDesc");
                break;
            case "Medal" :
                imgItem.enabled = true;
				++TextureLoader.reqCount;
				TextureLoader.request("COMMON", "medal", ImageLoader.procImgMain, imgItem, "jpg");
				textName.text = Value.getValueString("ValueMedalName");
                textDetail.text = Value.getValueString("ValueMedalDesc");
                break;
			// An unknown type clears the popup and drops the item, then returns without
			// loadComplete.
			default:
                Clear();
                return;
        }		
		TextureLoader.loadComplete();
	}
		
    public void onClose() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        basePopup.closePopup();
    }

	/// <summary>
	/// Hook run by onClose before the popup closes; there is nothing to release here.
	/// </summary>
	private void onEnd() {
	}
}
