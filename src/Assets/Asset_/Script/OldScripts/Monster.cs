/*
 * Fills one monster card slot from a TowerInfoModel.MonsterInfo. The grade background and hero
 * image are requested through TextureLoader, and the count, level and grade-dependent name go into
 * text fields. A null entry blanks the slot instead.
 */
using UnityEngine;
using UnityEngine.UI;

internal class Monster : MonoBehaviour
{
    public RawImage imgBg;
    public RawImage imgHero;
    public RawImage imgFrame;

    public Text textCount;
    public Text textLevel;
    public Text textName;

    public void Clear()
    {
        imgBg.enabled = false;
        imgHero.enabled = false;
        imgFrame.enabled = false;

        textCount.text = string.Empty;
        textLevel.text = string.Empty;
        textName.text = string.Empty;
    }

    public void Build(TowerInfoModel.MonsterInfo monsterInfo)
    {

        // Non-null data does not call Clear first, but every text field is overwritten below.
        if (monsterInfo == null)
        {
            Clear();
            return;
        }

        // reqCount is raised once before each request, so each Build adds two.
        TextureLoader.reqCount += 1;
        TextureLoader.request("CardGradeBG", monsterInfo.model.grade.ToString(), ImageLoader.procImgMain, imgBg, "jpg");

        TextureLoader.reqCount += 1;
        TextureLoader.request("CardBase", monsterInfo.model.getImage(0), ImageLoader.procImgMain, imgHero, "png");

        imgFrame.enabled = true;
        
        System.Text.StringBuilder strCount = new System.Text.StringBuilder();
        System.Text.StringBuilder strLevel = new System.Text.StringBuilder();

        // A count of 3 shows as "X3" and a level of 5 as "LV 5".
        strCount.Append("X").Append(monsterInfo.count);
        textCount.text = strCount.ToString();

        strLevel.Append("LV ").Append(monsterInfo.level);
        textLevel.text = strLevel.ToString();

        textName.text = ConstMsg.getCardNameByGrade(monsterInfo.model.name1, monsterInfo.model.grade);
    }
}
