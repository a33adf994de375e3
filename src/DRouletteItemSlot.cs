/*
 * Fills one roulette reward slot from a RewardItem. onBuild first clears every element, then turns
 * on only the background, frame, icon, amount text or loaded image that the item type uses. When
 * gray is set, each enabled element gets ImageLoader.grayMaterial; otherwise its material is set
 * back to null. The special flag selects the alternate background and frame pair.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DRouletteItemSlot : MonoBehaviour 
{
    /// <summary>
    /// Fields initialised to null are optional in the prefab. Clear and onBuild check them for null
    /// before use.
    /// </summary>
    public Image imgBgOnly = null;
    public Image imgBg;
    public Image imgSpecialBg;
    public Image imgSpecialBgOnly = null;
    /// <summary>
    /// curBg and curFrame hold whichever background and frame onBuild picked, normal or special.
    /// </summary>
    private Image curBg;
    private Image curBgOnly;
    private RawImage curFrame;
    public RawImage imgItem;
    public Image imgIconGold;
    public Image imgIconSilver;
    public Image imgIconPOint;
    public Image imgIconAp = null;
    public Image imgIconTowerMedal = null;
    public Image imgIconMoney = null;
    public Text textAmount;
    public RawImage imgFrame;
    public RawImage imgSpecialFrame;
    public RawImage imgCardBg;
    public RawImage imgComplete = null;
	
    private RewardItem ownItem = null;
	
    /// <summary>
    /// Hides every element and drops ownItem. The four optional fields at the end only get their
    /// enabled flag reset, not their material.
    /// </summary>
    public void Clear()
    {
        imgBg.enabled = false; imgBg.material = null;
        imgSpecialBg.enabled = false; imgSpecialBg.material = null;
        imgItem.enabled = false; imgItem.material = null;
        imgIconGold.enabled = false; imgIconGold.material = null;
        imgIconSilver.enabled = false; imgIconSilver.material = null;
        imgIconPOint.enabled = false; imgIconPOint.material = null;
        textAmount.enabled = false;
        imgFrame.enabled = false; imgFrame.material = null;
        imgSpecialFrame.enabled = false; imgSpecialFrame.material = null;
        imgCardBg.enabled = false; imgCardBg.material = null;
        if (imgIconAp != null) { imgIconAp.enabled = false; imgIconAp.material = null; }
        if (imgComplete != null) { imgComplete.enabled = false; imgComplete.material = null; }

        ownItem = null;

        if (imgBgOnly != null) imgBgOnly.enabled = false;
        if (imgSpecialBgOnly != null) imgSpecialBgOnly.enabled = false;
        if (imgIconTowerMedal != null) imgIconTowerMedal.enabled = false;
        if (imgIconMoney != null) imgIconMoney.enabled = false;
    }
    
    /// <summary>
    /// Because of the Clear call first, rebuilding a slot with a different item leaves nothing from
    /// the previous one visible. A null item leaves the slot empty.
    /// </summary>
    public void onBuild(RewardItem item, bool isSpecial = false, bool gray = false)
    {
        Clear();
		
		if(item == null) return;
		
		ownItem = item;
		
		StringBuilder sb = new StringBuilder();
        Material grayMaterial = null;

        // With gray off this stays null, so assigning it below puts back the default UI material.
        if (gray) grayMaterial = ImageLoader.grayMaterial;

        if (isSpecial)
        {
            curBg = imgSpecialBg;
            curFrame = imgSpecialFrame;
        }
        else
        {
            curBg = imgBg;
            curFrame = imgFrame;
        }

        switch (item.type)
        {
            // The currency types (Silver, TowerMedal, Money, Point, AP, Cash) share one layout:
            // background, frame, an icon and a comma-formatted amount. For example, 12500 is shown
            // through Number.commaInt.
            case "Silver":
            {
                curBg.enabled = true;curBg.material = grayMaterial;
                imgIconSilver.enabled = true;imgIconSilver.material = grayMaterial;
                textAmount.enabled = true;
                textAmount.text = Number.commaInt(item.amount);
                curFrame.enabled = true;curFrame.material = grayMaterial;
            }
            break;
            case "TowerMedal":
            {
                curBg.enabled = true;curBg.material = grayMaterial;
                curFrame.enabled = true;curFrame.material = grayMaterial;
                if (imgIconTowerMedal != null)
                { imgIconTowerMedal.enabled = true;imgIconTowerMedal.material = grayMaterial; }
                textAmount.enabled = true;
                textAmount.text = Number.commaInt(item.amount);
            }
            break;
            case "Money":
            {
                curBg.enabled = true; curBg.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;
                if (imgIconMoney != null)
                { imgIconMoney.enabled = true; imgIconMoney.material = grayMaterial; }
                textAmount.enabled = true;
                textAmount.text = Number.commaInt(item.amount);
            }
            break;
            case "Point":
            {
                curBg.enabled = true;curBg.material = grayMaterial;
                curFrame.enabled = true;curFrame.material = grayMaterial;
                imgIconPOint.enabled = true;imgIconPOint.material = grayMaterial;
                textAmount.enabled = true;
                textAmount.text = Number.commaInt(item.amount);
            }
            break;
            case "AP":
            {
                curBg.enabled = true;curBg.material = grayMaterial;
                curFrame.enabled = true;curFrame.material = grayMaterial;
                if (imgIconAp != null)
                {
                    imgIconAp.enabled = true;imgIconAp.material = grayMaterial;
                    // Resizes the AP icon to its sprite's own pixel size.
                    imgIconAp.SetNativeSize();
                }
                textAmount.enabled = true;
                textAmount.text = Number.commaInt(item.amount);
            }
            break;
            case "Puzzle":
            {
                // The image-based types show imgBgOnly and imgItem instead of curBg, and load the
                // picture asynchronously into imgItem. Every request is paired with a reqCount
                // increment.
                if (imgBgOnly != null) imgBgOnly.enabled = true;
                imgItem.enabled = true;imgItem.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;
                PuzzleModel puzzle = CollectionData.getPuzzle(item.id);
                // The puzzle texture name is the puzzle's image plus the amount. For example, an
                // image "pz" with amount 3 requests "pz_3".
                sb.Append(puzzle.image).Append("_").Append(item.amount.ToString());
                TextureLoader.reqCount++;
                TextureLoader.request("Puzzle", sb.ToString(), ImageLoader.procImgMain, imgItem, "jpg");
            }
            break;
            case "Card":
            {
                if (imgBgOnly != null) imgBgOnly.enabled = true;
                imgItem.enabled = true; imgItem.material = grayMaterial;
                CardModel card = CardData.getModel(item.id);
                TextureLoader.reqCount++;
                TextureLoader.request("CardBase", card.getImage(0), ImageLoader.procImgMain, imgItem, "png");
                curFrame.enabled = true;curFrame.material = grayMaterial;
                imgCardBg.enabled = true;imgCardBg.material = grayMaterial;
                int curGrade = CardData.getCardGrade(item.id);
                TextureLoader.reqCount++;
                // Requests a second texture named by the grade number into imgCardBg, so grade 4
                // loads "4".
                TextureLoader.request("CardGradeBG", curGrade.ToString(), ImageLoader.procImgMain, imgCardBg, "png");
            }
            break;
            case "Gift":
            {
                if (imgBgOnly != null) imgBgOnly.enabled = true;
                imgItem.enabled = true; imgItem.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;
                GiftModel gift = RelationData.getGift(item.id);
                TextureLoader.reqCount++;
                TextureLoader.request("Gift", gift.image, ImageLoader.procImgMain, imgItem, "png");
            }
            break;
            case "Scroll":
            {
                if (imgBgOnly != null) imgBgOnly.enabled = true;
                imgItem.enabled = true; imgItem.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;

                string name = null;
                // Only ids 1, 2 and 3 get a scroll image name; any other id leaves name null.
                if (item.id == 1) name = "atk_scroll";
                else if (item.id == 2) name = "def_scroll";
                else if (item.id == 3) name = "support_scroll";
                TextureLoader.reqCount++;
                TextureLoader.request("COMMON", name, ImageLoader.procImgMain, imgItem, "jpg");
            }
            break;
            case "MagicPowder":
            {
                if (imgBgOnly != null) imgBgOnly.enabled = true;
                imgItem.enabled = true; imgItem.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;
                TextureLoader.reqCount++;
                TextureLoader.request("COMMON", "powder", ImageLoader.procImgMain, imgItem, "jpg");
            }
            break;
            case "InstantTicket":
            {
                if (imgBgOnly != null) imgBgOnly.enabled = true;
                imgItem.enabled = true; imgItem.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;
                TextureLoader.reqCount++;
                TextureLoader.request("COMMON", "instant", ImageLoader.procImgMain, imgItem, "jpg");
            }
            break;
            case "Medal":
            {
                if (imgBgOnly != null) imgBgOnly.enabled = true;
                imgItem.enabled = true; imgItem.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;
                TextureLoader.reqCount++;
                TextureLoader.request("COMMON", "medal", ImageLoader.procImgMain, imgItem, "jpg");
            }
            break;
            case "GachaPoint":
            {
                if (imgBgOnly != null) imgBgOnly.enabled = true;
                imgItem.enabled = true; imgItem.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;
                TextureLoader.reqCount++;
                TextureLoader.request("COMMON", "gacha_point", ImageLoader.procImgMain, imgItem, "jpg");
            }
            break;
            // Exp shows nothing past what Clear left, but ownItem stays set.
            case "Exp":
            {
            }
            break;
            case "Cash":
            {
                curBg.enabled = true; curBg.material = grayMaterial;
                curFrame.enabled = true; curFrame.material = grayMaterial;
                imgIconGold.enabled = true; imgIconGold.material = grayMaterial;
                textAmount.enabled = true;
                textAmount.text = Number.commaInt(item.amount);
            }
            break;
            default:
            {
                // An unknown type clears the slot again. This second Clear also sets ownItem back
                // to null.
                Clear();
                return;
            }
        }
    }
    
    /// <summary>
    /// Adds the completed overlay on top of whatever onBuild shows; onStart or the next onBuild
    /// hides it again.
    /// </summary>
    public void onComplete()
    {
        if (imgComplete != null)
        {
            imgComplete.enabled = true;
        }
    }
    
    public void onStart()
    {
        Clear();
    }
    
    public void onEnd()
    {
    }
}
