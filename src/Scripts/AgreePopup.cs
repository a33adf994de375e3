using System;
using UnityEngine;
using UnityEngine.UI;

// 이용약관 동의 팝업 (key : agree)
// data[0] : 동의 후 콜백, data[1] : 0 = 타이틀 (최초 동의), 1 = 설정에서 보기
public class AgreePopup : MonoBehaviour
{
    private Popup basePopup;
    private Action callback;
    private int mode;

    public Text textTerms1;     // 이용약관
    public Text textTerms2;     // 개인정보 취급방침
    public Button btnClose;     // 설정에서 볼 때만 닫기 가능

    /// <summary>
    /// The Popup is fetched lazily here because OnEnable runs before Start and needs it.
    /// </summary>
    private void onStart()
    {
        if (basePopup == null)
        {
            basePopup = GetComponent<Popup>();
        }
    }

    private void OnEnable()
    {
        onStart();
        // data[0] must be an Action or null, and data[1] must be a boxed int, or the cast throws.
        object[] data = basePopup.getData().data;
        callback = data[0] as Action;
        mode = (int)data[1];

        Build();
        TextureLoader.loadComplete();
    }

    private void Build()
    {
        textTerms1.text = L.get("ID_POPUP_AGREE_MSG_TERMS1_DETAIL");
        textTerms2.text = L.get("ID_POPUP_AGREE_MSG_TERMS2_DETAIL");

        btnClose.gameObject.SetActive(mode == 1);
    }

    // 동의 하기
    public void onClickAgree()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        // Both agreements are stored before the popup closes and the callback runs, so the
        // callback already sees them set.
        DataDic.setAgree1(true);
        DataDic.setAgree2(true);

        basePopup.closePopup();
        if (callback != null)
        {
            callback();
        }
    }

    // 닫기 (설정에서 볼 때)
    public void onClose()
    {
        // In mode 0, the first-time agreement, the popup can only be left by agreeing.
        if (mode != 1)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }
}
