/*
 * Shows a trait's name and description on one of three backgrounds chosen by category, with
 * matching text colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalentSimple : MonoBehaviour
{
    public Image imgBgGreen;
    public Image imgBgBlue;
    public Image imgBgRed;

    public Text textTalentName;
    public Text textTalentDesc;

    public void Clear()
    {
        imgBgGreen.enabled = false;
        imgBgBlue.enabled = false;
        imgBgRed.enabled = false;

        textTalentName.text = string.Empty;
        textTalentDesc.text = string.Empty;
    }

    /// <summary>
    /// Build enables one background and never disables the others, so Clear should run before a
    /// slot is rebuilt. A null model leaves everything as it was.
    /// </summary>
    public void Build(TraitModel model)
    {
        if (model == null)
        {
            return;
        }

        // Categories 1 and 2 use the red background, 3 and 4 the blue one, and any other value the
        // green one.
        if (model.category == 1 || model.category == 2)
        {
            imgBgRed.enabled = true;
            textTalentName.color = Number.hexToColor("430202ff");
            textTalentDesc.color = Number.hexToColor("863030ff");
        }
        else if (model.category == 3 || model.category == 4)
        {
            imgBgBlue.enabled = true;
            textTalentName.color = Number.hexToColor("001d7bff");
            textTalentDesc.color = Number.hexToColor("3d5788ff");

        }
        else
        {
            imgBgGreen.enabled = true;
            textTalentName.color = Number.hexToColor("0b4302ff");
            textTalentDesc.color = Number.hexToColor("564f05ff");
        }

        textTalentName.text = model.name;
        textTalentDesc.text = model.desc;
    }

}
