/*
 * Fills one shop slot from an Iap offer and runs its purchase flow. Build first calls Clear, then
 * sets the title, a price string chosen by currency code, the button state, the description texts
 * by offer type, and the item image. It stores the offer in curIap. onClickBuy reads curIap and
 * opens a Decision popup, passing onConfirm as its callback. onConfirm then sends the same stored
 * offer to IapLogic.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Text;

internal class PaySlot : MonoBehaviour
{
    public RawImage imgItem;
    public Image imgBtnIcon;
    public Image imgBtnIconSe;

    public Text textTitle;
    public Text textDetail;
    public Text textBtnName;
    public Text textPrice;
    public Text textDesc;

    /// <summary>
    /// Set only by Build. While it is null, onClickBuy and onConfirm both do nothing, so a click
    /// before any Build opens no popup.
    /// </summary>
    private Iap curIap;

    public Button btnBuy;

    /// <summary>
    /// Hides both button icons and the item image, and empties all five texts. It does not touch
    /// btnBuy, so its material and interactable state stay as the previous Build left them.
    /// </summary>
    public void Clear()
    {
        imgItem.enabled = false;

        imgBtnIcon.enabled = false;

        textTitle.text = String.Empty;
        textDetail.text = String.Empty;
        textBtnName.text = String.Empty;
        textPrice.text = String.Empty;
        textDesc.text = String.Empty;

        imgBtnIconSe.enabled = false;
    }

    public void Build(Iap iap)
    {
        // Clearing first matters because later branches fill only some texts. For types 3, 4, 6
        // and 7, textDesc is never set, so without this it would keep the previous offer's text.
        Clear();

        curIap = iap;

        textBtnName.text = L.get("ID_POPUP_PAYMENT_MSG_BUY_BTN_NAME");
        textTitle.text = iap.title;

        // A ccode other than JPY, KRW, USD or CASH leaves this empty, so the price shows blank and
        // btnBuy keeps its previous state.
        StringBuilder sb = new StringBuilder();

        if (iap.ccode == "JPY")
        {
            sb.Append("¥ ");
            sb.Append(Number.commaInt(iap.money));

            btnBuy.GetComponent<Image>().material = null;
            btnBuy.interactable = true;
        }
        else if (iap.ccode == "KRW")
        {
            sb.Append("₩ ");
            sb.Append(Number.commaInt(iap.money));

            btnBuy.GetComponent<Image>().material = null;
            btnBuy.interactable = true;
        }
        else if (iap.ccode == "USD")
        {
            sb.Append("$ ");
            sb.Append(Number.commaInt(iap.money));

            btnBuy.GetComponent<Image>().material = null;
            btnBuy.interactable = true;
        }
        else if (iap.ccode == "CASH")
        {
            // For CASH offers, keys ap1 and key1 take their price from ShopData, looked up by the
            // player's ap_buy or key_buy value, instead of from iap.money.
            ShopCostModel shopCostModel = null;

            if (iap.key.Equals("ap1"))
            {
                shopCostModel = ShopData.getShopCostModel(ShopCostModel.COST_TYPE_AP, PlayerData.player.ap_buy);
                // A missing entry or a cost of zero or less shows 0 with the gray material and a
                // disabled button. Any positive cost is shown and re-enables the button.
                if (null == shopCostModel || shopCostModel.cost <= 0)
                {
                    sb.Append(Number.commaInt(0));

                    btnBuy.GetComponent<Image>().material = ImageLoader.grayMaterial;
                    btnBuy.interactable = false;
                }
                else
                {
                    sb.Append(Number.commaInt(shopCostModel.cost));

                    btnBuy.GetComponent<Image>().material = null;
                    btnBuy.interactable = true;    
                }
            }
            else if (iap.key.Equals("key1"))
            {
                shopCostModel = ShopData.getShopCostModel(ShopCostModel.COST_TYPE_KEY, PlayerData.player.key_buy);
                if (null == shopCostModel || shopCostModel.cost <= 0)
                {
                    sb.Append(Number.commaInt(0));

                    btnBuy.GetComponent<Image>().material = ImageLoader.grayMaterial;
                    btnBuy.interactable = false;
                }
                else
                {
                    sb.Append(Number.commaInt(shopCostModel.cost));

                    btnBuy.GetComponent<Image>().material = null;
                    btnBuy.interactable = true;    
                }
            }
            else
            {
                sb.Append(Number.commaInt(iap.money));

                btnBuy.GetComponent<Image>().material = null;
                btnBuy.interactable = true;            
            }
        }

        textPrice.text = sb.ToString();

        textDetail.text = iap.desc;
        // For type 2, a getFirstCashOne result of zero or less fills textDesc with the first-cash
        // subtitle formatted with iap.cash and keeps desc. Any positive result blanks textDetail
        // and leaves textDesc empty.
        if (iap.type == 2)
        {
            Player player = PlayerData.player;
            int firstCashOne = player.getFirstCashOne(iap.order);
            if (firstCashOne <= 0)
            {

                StringBuilder sb3 = new StringBuilder();
                sb3.Append(L.get("ID_POPUP_PAYMENT_MSG_FIRST_CASH_SUB_TITLE",
                    new string[] { iap.cash.ToString() }));
                textDesc.text = sb3.ToString();
                textDetail.text = iap.desc;
            }
            else
            {
                textDetail.text = string.Empty;
            }
        }
        else if (iap.type == 3 || iap.type == 4 || iap.type == 6 || iap.type == 7)
        {
            // These types show the extra button icon, and textDesc stays empty from Clear.
            imgBtnIconSe.enabled = true;
        }
        else
        {
            textDesc.text = iap.sub_title;
        }

        // A preloaded imgSlot texture is shown at once. Otherwise imgItem is handed to ImageLoader
        // with a path built from "/payment/" and iap.image.
        if (null != iap.imgSlot)
        {
            imgItem.texture = iap.imgSlot;
            imgItem.enabled = true;
        }
        else
        {
            ImageLoader.LoadTextureWeb("/payment/" + iap.image, imgItem);
        }
    }
    public void End()
    {

    }

    /// <summary>
    /// Plays the click sound, then picks a confirmation message by type and opens a Decision popup
    /// with onConfirm. Every type except 4 formats the price with ConstMsg.getBuyMoney, while type
    /// 4 shows the raw money value.
    /// </summary>
    public void onClickBuy()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        StringBuilder msg = new StringBuilder();
        if (null != curIap)
        {
            if (curIap.type == 1 || curIap.type == 2)
            {
                msg.Append(L.get("ID_POPUP_PAYMENT_MSG_OK_POPUP_MSG_DIA",
                    new string[] { ConstMsg.getBuyMoney(curIap.money, curIap.ccode) }));
                GameView.loadPopupSimple("Decision", curIap.title, msg.ToString(), new Action(onConfirm) );
            }
            else if (curIap.type == 3)
            {
                msg.Append(L.get("ID_POPUP_PAYMENT_MSG_OK_POPUP_MSG_BUY_SILVER",
                    new string[] { ConstMsg.getBuyMoney(curIap.money, curIap.ccode) }));
                GameView.loadPopupSimple("Decision", curIap.title, msg.ToString(), new Action(onConfirm) );
            }
            else if (curIap.type == 4 || curIap.type == 6 || curIap.type == 7)
            {
                if (curIap.type == 4)
                {
                    // Type 4 is refused before any popup when ap is at or above max_ap. For
                    // example, ap 30 with max_ap 30 shows the AP-full notice and returns.
                    if (PlayerData.player.ap >= PlayerData.player.max_ap)
                    {
                        GameView.loadNotice(L.get("ID_COMMON_ERROR_MSG_AP_FULL"));
                        return;
                    }

                    msg.Append(L.get("ID_POPUP_PAYMENT_MSG_OK_POPUP_MSG_AP",
                        new string[] { curIap.money.ToString() }));
                }
                else
                {
                    msg.Append(L.get("ID_POPUP_PAYMENT_MSG_OK_POPUP_MSG_DIA",
                        new string[] { ConstMsg.getBuyMoney(curIap.money, curIap.ccode) }));
                }

                GameView.loadPopupSimple("Decision", curIap.title, msg.ToString(), new Action(onConfirm));
            }
            else 
            {
                msg.Append(L.get("ID_POPUP_PAYMENT_MSG_OK_POPUP_MSG_DIA",
                    new string[] { ConstMsg.getBuyMoney(curIap.money, curIap.ccode) }));
                GameView.loadPopupSimple("Decision", curIap.title, msg.ToString(), new Action(onConfirm));
            }
        }
    }

    /// <summary>
    /// Routes types 1 and 2 to IapLogic.purchase and every other type to IapLogic.purchaseItem,
    /// using the offer stored by the last Build.
    /// </summary>
    public void onConfirm()
    {
        if (null != curIap)
        {
            if (curIap.type == 1 || curIap.type == 2)
            {
                IapLogic.purchase(curIap);
            }
            else
            {
                IapLogic.purchaseItem(curIap);
            }
        }
    }
}
