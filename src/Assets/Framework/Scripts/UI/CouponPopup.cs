/*
 * Popup with a coupon code field. Clicking the coupon button rejects an empty field with a
 * localized notice. Closing runs the optional callback before the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CouponPopup : MonoBehaviour
{
    private Popup basePopup;
    private System.Action callback;

    public InputField inputCoupon;

    void onStart()
    {
        if (basePopup == null)
        {
            basePopup = GetComponent<Popup>();
        }
    }

    void Clear()
    {
        
    }

    void OnEnable()
    {
        onStart();

        object[] datas = basePopup.getData().data;
        Build();
    }

    void Build()
    {
        Clear();

        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        if (callback != null)
        {
            callback();
        }
        basePopup.closePopup();
    }

    public void onClickCoupon()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        // Covers a null text, an empty string and zero length; any single character passes.
        if (inputCoupon.text == null || inputCoupon.text.Equals(string.Empty) || inputCoupon.text.Length < 1)
        {
            GameView.loadNotice(L.get("ID_POPUP_COUPON_MSG_ALERT_NO_COUPON_NUM"));
            return;
        }
    }

    private void onEnd()
    {
    }
}
