/*
 * Displays a tower NPC with its icon, its name and a coloured value, and on click sends the NPC's
 * id to TowerLogic.doTowerNpc. Build clears the slot first and keeps the model, so a null model
 * leaves the slot blank and makes Click do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

internal class NpcSlot : MonoBehaviour
{
    public RawImage imgSlot;

    public Text textName;
    public Text textValue;

    private TowerNpcModel model;

    public void Clear()
    {
        this.imgSlot.enabled = false;

        textName.text = string.Empty;
        textValue.text = string.Empty;
    }

    public void Build(TowerNpcModel modelOne)
    {
        Clear();

        this.model = modelOne;

        if (this.model == null)
        {
            return;
        }

        TextureLoader.reqCount += 1;
        TextureLoader.request("TowerSkill", this.model.image, ImageLoader.procImgMain, imgSlot, "png");

        textName.text = this.model.name;
        System.Text.StringBuilder strValue = new System.Text.StringBuilder();

        // Type 1 shows a flat bonus, so a tempValue of 12.7 gives "+12". Any other type shows a
        // percentage, so 0.255 gives "25%". Both casts truncate.
        if (this.model.type == 1)
        {
            strValue.Append("<color=#f6ff00>+");
            strValue.Append((int)this.model.tempValue);
        } else
        {
            strValue.Append("<color=#8aff00>");
            strValue.Append(((int)(this.model.tempValue * 100))).Append("%");
        }

        strValue.Append("</color>");

        textValue.text = strValue.ToString();
    }

    public void Click()
    {
        if (this.model == null)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        TowerLogic.doTowerNpc(this.model.id);
    }
}
