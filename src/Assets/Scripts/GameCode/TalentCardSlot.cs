/*
 * Shows one talent entry as a background, a talent icon and a description, with colours that
 * depend on whether the entry is selected. A null model shows an empty slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalentCardSlot : MonoBehaviour
{
    public Image imgBgNormal;
    public Image imgBgSelect;

    public TalentSlot slotTalnet;
    public Text textDetail;

    public void Clear()
    {
        imgBgNormal.enabled = false;
        imgBgSelect.enabled = false;

        slotTalnet.Clear();
        slotTalnet.status = -1;

        textDetail.text = string.Empty;
    }

    /// <summary>
    /// Only one background is enabled here and neither is disabled, so Clear must come first to
    /// keep both from showing. The talent slot's status is reset to -1, as Clear also does.
    /// </summary>
    public void Build(TraitModel model, bool selected)
    {
        if (model == null)
        {
            if (selected == true)
            {
                imgBgSelect.enabled = true;
            }
            else
            {
                imgBgNormal.enabled = true;
            }

            slotTalnet.Build(null);
            slotTalnet.onEmptyColor();

            textDetail.text = string.Empty;

            return;
        }

        if (selected == true)
        {
            imgBgSelect.enabled = true;

            textDetail.color = Number.hexToColor("ffffffff");
        }
        else
        {
            imgBgNormal.enabled = true;

            textDetail.color = Number.hexToColor("ede2c3ff");
        }

        slotTalnet.Build(model);
        slotTalnet.status = -1;

        textDetail.text = model.desc;
    }
}
