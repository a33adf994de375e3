/*
 * Shows a card flag: hides the flag image, requests the CardFlag texture for the grade into it,
 * and sets the grade-styled name text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardFlag : MonoBehaviour
{
    public RawImage imgFlag;
    public Text textName;

    void Clear()
    {
        this.imgFlag.enabled = false;
        this.textName.text = string.Empty;
    }

    public void Build(int grade, string name)
    {
        this.Clear();

        TextureLoader.request("CardFlag", grade.ToString(), ImageLoader.procImgMain, this.imgFlag);

        this.textName.text = ConstMsg.getFlagCardNameByGrade(name, grade);
    }
}
