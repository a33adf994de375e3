/*
 * Shows one reward as a detail line beside a child ItemSlot. The ItemSlot is fetched from itemSlot
 * on every use, so that object must carry an ItemSlot component.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardListItem : MonoBehaviour {

    public Text textDetail;
    public GameObject itemSlot;

    private RewardItem curItem;

    #region member-function
    public void Clear() {
        textDetail.enabled = false;
        itemSlot.GetComponent<ItemSlot>().Clear();

        curItem = null;
    }

    /// <summary>
    /// A null item clears the row instead. Otherwise the text is shown and the item is passed to
    /// ItemSlot.onBuild with false.
    /// </summary>
    public void Build(RewardItem item, string detail) {
        if (item != null) {
            curItem = item;
            textDetail.text = detail;
            textDetail.enabled = true;

            if (curItem != null)     // 값을 찾아서 빌드 시킬때
                itemSlot.GetComponent<ItemSlot>().onBuild(curItem,false);
            else    // 빈값
                itemSlot.GetComponent<ItemSlot>().onBuild(null,false);
        }
        else {
            Clear();
        }
    }
    #endregion

    #region event-handler
    /// <summary>
    /// Clears this row before starting the child slot.
    /// </summary>
    public void onStart() {
        Clear();
        itemSlot.GetComponent<ItemSlot>().onStart();
    }

    public void onEnd() {
        itemSlot.GetComponent<ItemSlot>().onEnd();
    }
    #endregion

}
