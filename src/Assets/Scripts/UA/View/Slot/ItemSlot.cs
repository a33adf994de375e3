using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 보상 아이템 슬롯 : 룰렛 보상 슬롯(DRouletteItemSlot)의 표시에 회색 처리(잠긴 보상), 빈 슬롯, 카드/선물 이름을 더한 것
/// </summary>
public class ItemSlot : DRouletteItemSlot
{
    public Text textName = null;
    public GameObject objNone = null;

    public new void Clear()
    {
        base.Clear();
        if (textName != null) textName.text = string.Empty;
        if (objNone != null && objNone.activeSelf) objNone.SetActive(false);
    }

    /// <summary>
    /// 보상 아이템 표시. gray 이면 회색 처리 (잠긴 보상).
    /// </summary>
    public void onBuild(RewardItem item, bool gray)
    {
        Clear();
        onBuild(item, false, gray);

        if (item == null || textName == null) return;

        if (item.type == "Card")
        {
            textName.text = ConstMsg.getCardNameByGrade(item.getName(), CardData.getModel(item.id).grade);
        }
        else if (item.type == "Gift")
        {
            textName.text = item.getName();
        }
    }

    /// <summary>
    /// 빈 슬롯
    /// </summary>
    public void onNone()
    {
        Clear();
        imgBg.enabled = true;
        if (objNone != null) objNone.SetActive(true);
    }
}
