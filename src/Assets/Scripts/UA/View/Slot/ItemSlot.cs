using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 보상 아이템 슬롯 (아이콘 / 이미지, 수량, 이름, 수령 완료 표시)
/// </summary>
public class ItemSlot : MonoBehaviour
{
    public Image imgBg;
    public RawImage imgItem;
    public Image imgIconGold;
    public Image imgIconSilver;
    public Image imgIconPoint;
    public Image imgIconAp = null;
    public Image imgIconTowerMedal = null;
    public Image imgIconMoney = null;
    public Text textAmount;
    public Text textName = null;
    public RawImage imgFrame;
    public RawImage imgCardBg;
    public RawImage imgComplete = null;
    public GameObject objNone = null;

    private RewardItem ownItem = null;

    public void Clear()
    {
        imgBg.enabled = false; imgBg.material = null;
        imgItem.enabled = false; imgItem.material = null;
        imgIconGold.enabled = false; imgIconGold.material = null;
        imgIconSilver.enabled = false; imgIconSilver.material = null;
        imgIconPoint.enabled = false; imgIconPoint.material = null;
        textAmount.text = string.Empty;
        textAmount.enabled = false;
        imgFrame.enabled = false; imgFrame.material = null;
        imgCardBg.enabled = false; imgCardBg.material = null;

        if (imgIconAp != null) { imgIconAp.enabled = false; imgIconAp.material = null; }
        if (imgIconTowerMedal != null) { imgIconTowerMedal.enabled = false; imgIconTowerMedal.material = null; }
        if (imgIconMoney != null) { imgIconMoney.enabled = false; imgIconMoney.material = null; }
        if (imgComplete != null) imgComplete.enabled = false;
        if (textName != null) textName.text = string.Empty;
        if (objNone != null && objNone.activeSelf) objNone.SetActive(false);

        ownItem = null;
    }

    /// <summary>
    /// 보상 아이템 표시. gray 이면 회색 처리 (잠긴 보상).
    /// </summary>
    public void onBuild(RewardItem item, bool gray)
    {
        Clear();

        if (item == null) return;

        ownItem = item;

        Material grayMaterial = null;
        if (gray) grayMaterial = ImageLoader.grayMaterial;

        StringBuilder sb = new StringBuilder();

        switch (item.type)
        {
            case "Silver":
                viewIcon(imgIconSilver, grayMaterial);
                viewAmount(item.amount);
                break;
            case "Cash":
                viewIcon(imgIconGold, grayMaterial);
                viewAmount(item.amount);
                break;
            case "Point":
                viewIcon(imgIconPoint, grayMaterial);
                viewAmount(item.amount);
                break;
            case "AP":
                viewIcon(imgIconAp, grayMaterial);
                viewAmount(item.amount);
                break;
            case "TowerMedal":
                viewIcon(imgIconTowerMedal, grayMaterial);
                viewAmount(item.amount);
                break;
            case "Money":
                viewIcon(imgIconMoney, grayMaterial);
                viewAmount(item.amount);
                break;
            case "Exp":
                viewIcon(null, grayMaterial);
                viewAmount(item.amount);
                break;
            case "Card":
            {
                CardModel card = CardData.getModel(item.id);
                viewImage("CardBase", card.getImage(0), "png", grayMaterial);
                imgCardBg.enabled = true; imgCardBg.material = grayMaterial;
                TextureLoader.reqCount++;
                TextureLoader.request("CardGradeBG", CardData.getCardGrade(item.id).ToString(), ImageLoader.procImgMain, imgCardBg, "png");
                if (textName != null) textName.text = ConstMsg.getCardNameByGrade(item.getName(), card.grade);
            }
            break;
            case "Gift":
            {
                GiftModel gift = RelationData.getGift(item.id);
                viewImage("Gift", gift.image, "png", grayMaterial);
                if (textName != null) textName.text = item.getName();
            }
            break;
            case "Puzzle":
            {
                PuzzleModel puzzle = CollectionData.getPuzzle(item.id);
                sb.Append(puzzle.image).Append("_").Append(item.amount.ToString());
                viewImage("Puzzle", sb.ToString(), "jpg", grayMaterial);
            }
            break;
            case "Scroll":
            {
                string name = null;
                if (item.id == 1) name = "atk_scroll";
                else if (item.id == 2) name = "def_scroll";
                else if (item.id == 3) name = "support_scroll";
                viewImage("COMMON", name, "jpg", grayMaterial);
                viewAmount(item.amount);
            }
            break;
            case "MagicPowder":
                viewImage("COMMON", "powder", "jpg", grayMaterial);
                viewAmount(item.amount);
                break;
            case "InstantTicket":
                viewImage("COMMON", "instant", "jpg", grayMaterial);
                viewAmount(item.amount);
                break;
            case "Medal":
                viewImage("COMMON", "medal", "jpg", grayMaterial);
                viewAmount(item.amount);
                break;
            case "GachaPoint":
                viewImage("COMMON", "gacha_point", "jpg", grayMaterial);
                viewAmount(item.amount);
                break;
            default:
                Clear();
                return;
        }
    }

    // 배경, 프레임과 아이콘
    void viewIcon(Image icon, Material mat)
    {
        imgBg.enabled = true; imgBg.material = mat;
        imgFrame.enabled = true; imgFrame.material = mat;
        if (icon != null)
        {
            icon.enabled = true; icon.material = mat;
        }
    }

    // 배경, 프레임과 텍스쳐 이미지
    void viewImage(string key1, string key2, string ext, Material mat)
    {
        imgBg.enabled = true; imgBg.material = mat;
        imgFrame.enabled = true; imgFrame.material = mat;
        imgItem.material = mat;
        TextureLoader.reqCount++;
        TextureLoader.request(key1, key2, ImageLoader.procImgMain, imgItem, ext);
    }

    void viewAmount(int amount)
    {
        textAmount.enabled = true;
        textAmount.text = Number.commaInt(amount);
    }

    /// <summary>
    /// 보상 없음 표시
    /// </summary>
    public void onNone()
    {
        Clear();
        imgBg.enabled = true;
        if (objNone != null) objNone.SetActive(true);
    }

    /// <summary>
    /// 수령 완료 표시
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
        ownItem = null;
    }
}
