/*
 * Fills one gacha result slot from a Card. Build looks up the CardModel and sets the grade badge,
 * the grade-indexed background and frame sprites, the character texture, the army icon, the cost
 * digits, the name, the exp text and gauge, the count and the new marker. ownCard keeps the card
 * so that startAniGauge can later compute the current exp width and have growGauge animate the bar
 * up to it. Clear resets the texts and hides images; objGaugeFull and imgNew may be unassigned, so
 * they are null-checked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GachaCardSlot : MonoBehaviour
{
    public Texture[] gradeImages;
    public GameObject imgRare;
    public GameObject imgSp;
    public Image imgGauge;

    public RawImage imgChar;
    public Image imgGrade;
    public Image imgFrame;
    public Image imgArmy;

    public GameObject objCost1;
    public GameObject objCost2;

    public Image imgCost1Num;
    public Image imgCost2NumF;
    public Image imgCost2NumL;

    public Text textExp;
    public Text textName;

    /// <summary>
    /// Set by Build and cleared by Clear; startAniGauge reads it, so Build must run first.
    /// </summary>
    private Card ownCard;

    public GameObject objRelation;
    public Text textRelationOne;
    public Text textRelationTwo;

    public Text textCount;
    public GameObject objGaugeFull;
    public Image imgNew;

    public void Clear()
    {
        this.objCost1.SetActive(false);
        this.objCost2.SetActive(false);
        this.textExp.text = string.Empty;
        this.textName.text = string.Empty;
        this.imgArmy.enabled = false;

        this.imgChar.enabled = false;

        this.ownCard = null;
        this.objRelation.SetActive(false);
        this.textCount.text = string.Empty;

        if (this.objGaugeFull != null)
        {
            this.objGaugeFull.SetActive(false);
        }

        if (this.imgNew != null)
        {
            this.imgNew.enabled = false;
        }
    }

    public void OnStart()
    {
        this.Clear();
    }

    public void OnEnd()
    {
        this.Clear();
    }
    

    public void Build(Card card, int count = 0, bool chkOrg = false)
    {
        this.Clear();
        this.ownCard = card;

        // With no model, the slot stays cleared except that ownCard is already set.
        CardModel cd = CardData.getModel(this.ownCard.card_id);
        if (cd == null)
            return;

        this.imgChar.enabled = false;
        this.imgFrame.enabled = false;
        this.imgArmy.enabled = false;

        int gradeNum = this.ownCard.getGrade();
        // Grade 4 shows the rare badge and grade 5 the sp badge; any other grade shows neither.
        if (gradeNum == 4)
        {
            this.imgRare.SetActive(true);
            this.imgSp.SetActive(false);
        }
        else if (gradeNum == 5)
        {
            this.imgRare.SetActive(false);
            this.imgSp.SetActive(true);            
        }
        else
        {
            this.imgRare.SetActive(false);
            this.imgSp.SetActive(false);
        }

        // Atlas indices are the grade minus one, so grade 1 maps to index 0.
        this.imgGrade.sprite = AtlasMgr.getSpriteGradeBg("card_main", gradeNum - 1);
        this.imgGrade.enabled = true;

        TextureLoader.request("CardBase", this.ownCard.getImage(), ImageLoader.procImgMain, this.imgChar);
        this.imgFrame.enabled = true;
        this.imgFrame.sprite = AtlasMgr.getSpriteFrame("card_main", gradeNum - 1);

        this.imgArmy.enabled = true;

        if (cd.getArmyType() == 0)
        {
            this.imgArmy.sprite = AtlasMgr.getSpriteArmyIcon("card_main", 0);
        }
        else
        {
            this.imgArmy.sprite = AtlasMgr.getSpriteArmyIcon("card_main", cd.getArmyType());
        }
        

        int cost = cd.getCost();
        // Two-digit costs are split into tens and ones sprites, so cost 12 uses r1 and r2; lower
        // costs use a single sprite such as r7.
        if (cost >= 10)
        {
            objCost1.SetActive(false);
            objCost2.SetActive(true);

            int fNum = cost / 10;
            int lNum = cost % 10;

            this.imgCost2NumF.sprite = AtlasMgr.getAtlasSprite("card_main", "r" + fNum);
            this.imgCost2NumL.sprite = AtlasMgr.getAtlasSprite("card_main", "r" + lNum);
        }
        else
        {
            objCost1.SetActive(true);
            objCost2.SetActive(false);
            this.imgCost1Num.sprite = AtlasMgr.getAtlasSprite("card_main", "r" + cost);
        }



        int ex = 0;

        // chkOrg shows the exp held before the gain (old_exp), so a later startAniGauge can grow
        // the bar up to the current exp.
        if (chkOrg)
        {
            ex = this.ownCard.old_exp - this.ownCard.prev_exp;
        }
        else
        {
            ex = this.ownCard.exp - this.ownCard.prev_exp;
        }
        // Both values are measured from the level's start: with prev_exp 100, next_exp 300 and exp
        // 250, the text reads 150/200.
        int max = this.ownCard.next_exp - this.ownCard.prev_exp;

        this.textExp.text = ex + "/" + max;

        string name = string.Empty;
        if (ownCard.level > 0)
        {
            name = "LV " + this.ownCard.level + " " + cd.name1;
        }
        else
        {
            name = cd.name1;
        }
        this.textName.text = ConstMsg.getCardNameByGrade(name, ownCard.getGrade());

        // The ratio is clamped to the range 0 to 1; a zero max with positive ex divides to
        // infinity in float and is capped at 1. The example above gives 0.75, which makes a bar
        // 105 wide out of 140.
        float percent = 0;
        if (ex <= 0)
        {
            percent = 0;
        }
        else
        {
            percent = (ex * 1f) / (max * 1f);
        }

        if (percent >= 1)
        {
            percent = 1f;
        }

        int width = (int)((140f) * percent);

        this.imgGauge.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 14);
        this.imgGauge.enabled = true;

        // Only positive counts are shown, as x followed by the number.
        if (count > 0)
        {
            this.textCount.text = "x" + count;
        }
        else
        {
            this.textCount.text = string.Empty;
        }

        if (this.imgNew != null)
        {
            if (card.is_new > 0)
            {
                this.imgNew.enabled = true;
            }
            else
            {
                this.imgNew.enabled = false;
            }
        }
    }

    /// <summary>
    /// Recomputes the bar width from the current exp exactly as Build does, then animates toward it
    /// over about one second.
    /// </summary>
    public void startAniGauge()
    {
        int ex = 0;
        
        ex = this.ownCard.exp - this.ownCard.prev_exp;
        
        int max = this.ownCard.next_exp - this.ownCard.prev_exp;

        this.textExp.text = ex + "/" + max;


        float percent = 0;
        if (ex <= 0)
        {
            percent = 0;
        }
        else
        {
            percent = (ex * 1f) / (max * 1f);
        }

        if (percent >= 1)
        {
            percent = 1f;
        }

        int width = (int)((140f) * percent);

        if (width >= 140)
            width = 140;


        StartCoroutine(this.growGauge(width, 1f));
    }

    /// <summary>
    /// The bar only grows: if the target is not wider than the current bar, nothing changes. tmpNum
    /// reaches 1 after about 1/time seconds while the width rises by incSize times time per second,
    /// then it snaps to lastSize. With time 1, growing from 35 to 105 takes about a second at 70
    /// per second.
    /// </summary>
    IEnumerator growGauge(float lastSize, float time)
    {
        RectTransform rectTr = this.imgGauge.gameObject.GetComponent<RectTransform>();
        float prevSizr = rectTr.sizeDelta.x;
        float incSize = lastSize - prevSizr;


        if (lastSize > prevSizr)
        {
            float incSizePer = prevSizr;
            float tmpNum = 0;
            while (tmpNum < 1f)
            {
                tmpNum += Time.deltaTime * time;
                incSizePer += Time.deltaTime * incSize * time;
                rectTr.sizeDelta = new Vector2(incSizePer, 14);
                yield return null;
            }
            rectTr.sizeDelta = new Vector2(lastSize, 14);
        }
    }
}
