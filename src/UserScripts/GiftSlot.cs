/*
 * Shows one gift requirement as the gift's image and a colored owned/needed count, and opens an
 * item-info popup when tapped. Build fills the slot from a GiftModel and the player's Gift, and
 * Clear hides it. onClickThis uses the model that Build stored.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

class GiftSlot : MonoBehaviour {
	public RawImage imgGift;
	public RawImage imgComplete;
	public Text textCount;

	GiftModel giftModel;

	public void onStart() {
		Clear();
	}

	public void onEnd() {
	
	}

	public void Clear() {
		imgGift.enabled = false;
		imgComplete.enabled = false;
		textCount.enabled = false;
		giftModel = null;
	}

	/// <summary>
	/// A null model clears the slot. A null gift is shown as zero owned, so reqCount 3 gives 0/3 in
	/// white.
	/// </summary>
	public void Build(GiftModel giftModel, int reqCount, Gift gift) {
		if(giftModel == null) {
			Clear ();
			return;
		}
		this.giftModel = giftModel;		

		imgComplete.enabled = false;
		textCount.enabled = true;

		TextureLoader.reqCount++;
		TextureLoader.request ("Gift", giftModel.image, ImageLoader.procImgMain, imgGift, "png");

		StringBuilder sb = new StringBuilder ();
		if (gift != null) {
			// Owning at least the required count switches to the highlight color, so 7 owned
			// against 5 renders 7/5 highlighted instead of white.
			if (gift.count >= reqCount) {
				sb.Append ("<color=#baff36>");
			} else {
				sb.Append ("<color=#ffffff>");
			}
			sb.Append (gift.count).Append ("/").Append(reqCount);
		} else {
			sb.Append ("<color=#ffffff>");
			sb.Append ("0/").Append(reqCount);
		}
		sb.Append ("</color>");
		textCount.text = sb.ToString ();
	}

	public void onClickBuy() {

		SoundManager.playSound (SoundManager.Ch.UI, "click");

	}

	public void onClickThis() {
		if(giftModel != null) {
			SoundManager.playSound (SoundManager.Ch.UI, "click");
			RewardItem ri = new RewardItem ();
			ri.type = "Gift";
			ri.id = giftModel.id;
			ri.amount = 1;

			GameView.loadPopupSimple ("item_info", ri);
		}
	}

}
