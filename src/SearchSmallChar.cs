/*
 * Shows a small card portrait. A zero id shows only the first background; otherwise the background
 * is chosen by card grade (grade 1 uses imgBgs[0]) and the card image is requested, with
 * procImgMain showing it and lowering the reqCount that Build raised.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class SearchSmallChar : MonoBehaviour
{
    public RawImage imgChar;
    public Sprite[] imgBgs;
    public Image imgBg;

    public void Clear()
    {
        this.imgChar.enabled = false;
    }

    public void Build(int cardId)
    {
        this.Clear();

        if (cardId == 0) {
            this.imgBg.sprite = imgBgs [0];
            return;
        }

        CardModel cardModel = CardData.getModel (cardId);
        this.imgBg.sprite = imgBgs [cardModel.grade - 1];

        TextureLoader.reqCount++;
        TextureLoader.request("CardBase", cardModel.image, this.procImgMain, this.imgChar, "png");
    }

    private void procImgMain(Texture2D texture, object imgCharMain)
    {
        RawImage imgUI = imgCharMain as RawImage;
        imgUI.texture = texture; 
        imgUI.enabled = true;

        TextureLoader.reqCount--;
    }
}
