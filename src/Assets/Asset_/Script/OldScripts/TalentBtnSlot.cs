/*
 * Button for choosing a trait. Build shows the trait's title, scroll cost and silver cost, with a
 * sprite picked by category. A click hands the model and the isRetry flag to
 * CardData.onSelectMainModelCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalentBtnSlot : MonoBehaviour
{
    public Sprite[] imgScroll;

    public Button btnThis;
    public Image btnImage;

    public Text textName;

    public Text textUseScroll;
    public Text textUseSilver;

    public bool isRetry = false;

    private TraitMainModel model;

    public void Clear()
    {
        textName.text = string.Empty;

        textUseScroll.text = string.Empty;
        textUseSilver.text = string.Empty;

        this.model = null;
        this.isRetry = false;
    }

    public void Build(TraitMainModel traitMainModel)
    {
        // A null model returns early without clearing, so the previous model and texts stay in
        // place.
        if (traitMainModel == null)
        {
            return;
        }
        this.model = traitMainModel;

        int scroll = 0;

        // Categories 1–2 use sprite 0 and atk_scroll, 3–4 use sprite 1 and def_scroll, and any
        // other value uses sprite 2 and support_scroll, so imgScroll needs at least three entries.
        if (model.category == 1 || model.category == 2)
        {
            btnImage.sprite = imgScroll[0];
            scroll = model.atk_scroll;
        }
        else if (model.category == 3 || model.category == 4)
        {
            btnImage.sprite = imgScroll[1];
            scroll = model.def_scroll;
        }
        else
        {
            btnImage.sprite = imgScroll[2];
            scroll = model.support_scroll;
        }

        textName.text = model.title;

        textUseScroll.text = scroll.ToString();
        textUseSilver.text = model.silver.ToString();
    }

    public void onClickThis()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (CardData.onSelectMainModelCallback != null && model != null)
        {
            CardData.onSelectMainModelCallback(model, this.isRetry);
        }
    }
}
