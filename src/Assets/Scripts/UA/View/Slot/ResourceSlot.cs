/*
 * Shows one resource as an icon, a count out of its maximum, and a name. Build clears the slot
 * first, then enables only the icon whose type string matches item.type; a null item leaves the
 * slot cleared.
 */
using UnityEngine;
using UnityEngine.UI;

class ResourceSlot : MonoBehaviour {

    new public Text textCount;
    new public Text textName;
    public Image imgIcon;   // 골드
    public Image imgMedal;  // 메달
    public Image imgPoint;  // 포인트
    public Image imgTower;  // 타워점령메달
    public RawImage imgAtk;    // 공격소탕권
    public RawImage imgDef;    // 방어소탕권
    public RawImage imgSupport;    // 지원소탕권
    public RawImage imgPowder; // 분말
    public Image imgGachaPoint;// 뽑기포인트
    public Image imgInstant;   // 인스턴트티켓

    private ResourceItem curItem;

    public void Clear() {
        textCount.text = string.Empty;
        imgIcon.enabled = false;
        imgMedal.enabled = false;
        textName.text = string.Empty;
        imgPoint.enabled = false;
        imgTower.enabled = false;
        imgAtk.enabled = false;
        imgDef.enabled = false;
        imgSupport.enabled = false;
        imgPowder.enabled = false;
        imgGachaPoint.enabled = false;
        imgInstant.enabled = false;

        curItem = null;
    }

    public void Build(ResourceItem item) {

        if (item != null) {
            Clear();

            curItem = item;

            // Type strings are matched exactly and are case-sensitive. An unmatched type leaves
            // every icon hidden, while the count and name are still shown.
            switch (item.type) {
                case "gold":     imgIcon.enabled = true; break;
                case "medal":    imgMedal.enabled = true; break;
                case "point":    imgPoint.enabled = true; break;
                case "tower_medal": imgTower.enabled = true; break;
                case "atk_scroll": imgAtk.enabled = true; break;
                case "def_scroll": imgDef.enabled = true; break;
                case "support_scroll": imgSupport.enabled = true; break;
                case "powder":  imgPowder.enabled = true; break;
                case "GachaPoint":     imgGachaPoint.enabled = true; break;
                case "InstantTicket":  imgInstant.enabled = true; break;
            }

            // A count at or above max_count is wrapped in a green color tag. Both numbers go
            // through Number.commaInt, so 5 of 5 colours the 5 before the slash, while 3 of 5
            // shows plain 3/5.
            if (curItem.count >= curItem.max_count)
                textCount.text = "<color=#98ff34>" + Number.commaInt(curItem.count) + "</color>" + "/" + Number.commaInt(curItem.max_count);
            else
                textCount.text = Number.commaInt(curItem.count) + "/" + Number.commaInt(curItem.max_count);

            textName.text = curItem.name;
        }
        else {
            Clear();
        }
    }

    /// <summary>
    /// onStart only clears the slot; onEnd does nothing.
    /// </summary>
    public void onStart() {
        Clear();
    }

    public void onEnd() {
    
    }
}
