/*
 * Popup that shows the text passed as its first data item in a scroll view, scrolled to the top,
 * and closes with a back sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaDetail : MonoBehaviour
{

    public Text textDetail;
    public RectTransform trContent;
    public ScrollRect scrollRectT;
    public Button btnOk;

    private Popup basePopup;
    private System.Action callback;

    // Use this for initialization
    void Awake()
    {
        basePopup = GetComponent<Popup>();
    }

    void Start()
    {

    }

    void OnEnable()
    {
        object[] datas = basePopup.getData().data;
        string strdata = datas[0] as string;
        textDetail.text = strdata;
        // Layout is rebuilt first so that position 1, the top, applies to content sized for the
        // new text.
        Canvas.ForceUpdateCanvases();
        scrollRectT.verticalNormalizedPosition = 1;

        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }
}
