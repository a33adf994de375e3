/*
 * Shows a battle grade as a grade icon plus digit images. Build splits the grade into tens and
 * ones, using two digit images from 10 up and one image below that. Every texture is requested
 * through TextureLoader, and reqCount is raised by one per request.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleGradeIcon : MonoBehaviour
{
    public RawImage imgGradeIcon;
    public RawImage imgNum1;
    public RawImage imgNum2;
    public RawImage imgNum;

    void OnClear()
    {
        this.imgGradeIcon.enabled = false;
        this.imgNum1.enabled = false;
        this.imgNum2.enabled = false;
        this.imgNum.enabled = false;
    }

    void OnStart()
    {
        this.OnClear();
    }

    public void Build(int grade)
    {
        this.OnClear();

        // For example, grade 23 gives first 2 and last 3, requesting LevelNum 2 and 3; grade 7
        // uses only last, giving 7.
        int first = grade / 10;
        int last = grade % 10;

        if (grade >= 10)
        {
            this.imgNum1.enabled = true;
            this.imgNum2.enabled = true;
            this.imgNum.enabled = false;

            TextureLoader.reqCount += 2;
            TextureLoader.request("LevelNum", System.Convert.ToString(first), ImageLoader.procImgMain, this.imgNum1);
            TextureLoader.request("LevelNum", System.Convert.ToString(last), ImageLoader.procImgMain, this.imgNum2);
        }
        else
        {
            this.imgNum.enabled = true;
            this.imgNum1.enabled = false;
            this.imgNum2.enabled = false;

            TextureLoader.reqCount++;
            TextureLoader.request("LevelNum", System.Convert.ToString(last), ImageLoader.procImgMain, this.imgNum);
        }
        this.imgGradeIcon.enabled = true;
        // The grade icon is requested in both branches, so Build issues three requests for
        // two-digit grades and two otherwise.
        TextureLoader.reqCount++;
        TextureLoader.request("BattleGrade", System.Convert.ToString(grade), ImageLoader.procImgMain, this.imgGradeIcon);
    }

    public void OnEnd()
    {
        this.OnClear();
    }

    
}
