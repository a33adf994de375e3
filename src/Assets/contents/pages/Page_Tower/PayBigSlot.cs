/*
 * Shows one in-app purchase item. Build fills the title, the price with a currency sign, the
 * description and the image. For the premium1 and premium2 keys, once that premium is active, it
 * replaces the price with a time from premiumAt or premiumAt2 and turns the button into a claim
 * that is live or greyed. Build also sets isPremiumGet. onClickBuy reads it to claim directly or
 * to ask for confirmation first. onConfirm reads it to send either IapLogic.doPremium or
 * IapLogic.purchase.
 */
using UnityEngine;
using System.Text;
using System;
using UnityEngine.UI;

class PayBigSlot : MonoBehaviour
{
	public RawImage imgItem;
	public Image imgBtnIcon;
	public Image imgBtnIconSe;
	public Text textTitle;
	
	public Text textBtnName;
	public Text textPrice;
	public Text textDesc;
	private Iap curIap;
	/// <summary>
	/// True only when an active premium has something to claim; reset on each Build.
	/// </summary>
	private bool isPremiumGet = false;
	public Button btnBuy;

	public void Clear(){
		imgItem.enabled = false;
		imgBtnIcon.enabled = false;
		textTitle.text = string.Empty;
		textBtnName.text = string.Empty;
		textPrice.text = string.Empty;
		textDesc.text = string.Empty;
		imgBtnIconSe.enabled = false;
		// Resets the button material so a greyed state from an earlier Build does not carry over.
		btnBuy.gameObject.GetComponent<Image>().material = null;
	}

	public void Build(Iap iap){
		Clear();
		
		this.curIap = iap;
		isPremiumGet = false;
		textBtnName.text = L.get("ID_POPUP_PAYMENT_MSG_BUY_BTN_NAME");
		textTitle.text = iap.title;
		StringBuilder sb = new StringBuilder();
		// JPY, KRW and USD get a currency sign before Number.commaInt(iap.money); CASH gets the
		// number alone, and any other code leaves the price empty.
		if(iap.ccode == "JPY"){
			sb.Append("¥ ");
			sb.Append(Number.commaInt(iap.money));
		}else if(iap.ccode == "KRW"){
			sb.Append("₩ ");
			sb.Append(Number.commaInt(iap.money));
		}else if(iap.ccode == "USD"){
			sb.Append("$ ");
			sb.Append(Number.commaInt(iap.money));
		}else if(iap.ccode == "CASH"){
			sb.Append(Number.commaInt(iap.money));
		}

		textPrice.text = sb.ToString();
		// Only types 4, 6 and 7 show a description.
		if(iap.type == 4 || iap.type == 6 || iap.type == 7){
			textDesc.text = iap.desc;
		}
		// Uses the preloaded texture when one is attached; otherwise the image is fetched under
		// "/payment/".
		if(iap.imgSlot != null){
			imgItem.texture = iap.imgSlot;
			imgItem.enabled = true;
		}else{
			ImageLoader.LoadTextureWeb("/payment/" + iap.image, imgItem);
		}

		btnBuy.interactable = true;
		// An inactive premium keeps the normal buy layout. An active one shows a time from
		// premiumAt or premiumAt2, enables the button when premiumPoss or premiumPoss2 is above 0,
		// and greys it otherwise.
		if(iap.type == 1){
			if(iap.key.Equals("premium1")){
				if(PlayerData.player.premium > 0){
					imgBtnIcon.enabled = true;
					textPrice.text = ClientTime.getTimeToStr(PlayerData.player.premiumAt);
					textBtnName.text = L.get("ID_POPUP_PAYMENT_MSG_PREMIUM_GET");
					if(PlayerData.player.premiumPoss > 0){
						imgBtnIcon.material = null;
						btnBuy.gameObject.GetComponent<Image>().material = null;
						btnBuy.interactable = true;
						isPremiumGet = true;
					}else{
						btnBuy.interactable = false;
						imgBtnIcon.material = ImageLoader.grayMaterial;
						btnBuy.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
					}
				}
			}else if(iap.key.Equals("premium2")){
				if(PlayerData.player.premium2 > 0){
					imgBtnIcon.enabled = true;
					textPrice.text = ClientTime.getTimeToStr(PlayerData.player.premiumAt2);
					textBtnName.text = L.get("ID_POPUP_PAYMENT_MSG_PREMIUM_GET");
					if(PlayerData.player.premiumPoss2 > 0){
						imgBtnIcon.material = null;
						btnBuy.gameObject.GetComponent<Image>().material = null;
						btnBuy.interactable = true;
						isPremiumGet = true;
					}else{
						imgBtnIcon.material = ImageLoader.grayMaterial;
						btnBuy.interactable = false;
						btnBuy.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
					}
					
				}
			}
		}		

	}
	
	public void End(){
		
	}
	
	public void onClickBuy(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		StringBuilder sb = new StringBuilder();
		if(curIap != null){
			// Only types 1 and 2 respond to the button; a premium claim skips the confirmation
			// popup.
			if(curIap.type == 1 || curIap.type == 2){
				if(isPremiumGet){
					onConfirm();
				}else{
					sb.Append(L.get("ID_POPUP_PAYMENT_MSG_OK_POPUP_MSG_DIA", new string[]{ConstMsg.getBuyMoney(curIap.money, curIap.ccode)}));
					GameView.loadPopupSimple("Decision", new object[]{curIap.title, sb.ToString(), new Action(onConfirm)});
				}
			}
		}
	}

	/// <summary>
	/// Runs directly for claims or as the popup's accept action, so it checks curIap again.
	/// </summary>
	public void onConfirm(){
		if(curIap != null){
			if(curIap.type == 1 || curIap.type == 2){
				if(isPremiumGet){
					IapLogic.doPremium(curIap.key);				
				}else{
					IapLogic.purchase(curIap);
				}
			}
		}
	}
}
