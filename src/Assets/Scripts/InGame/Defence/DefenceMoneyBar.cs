/*
 * Drives the segmented resource gauge at the bottom of the defence screen. init finds the 16 bar
 * parts, effects and divider lines, styles the last part as the tail and the rest as middles, and
 * sets the gauge width from current over maximum money. updateMoneyBar then rescales the gauge on
 * each change. The full-money effect is shown by updateMoneyBar in defence mode and hidden again
 * by setNextEffectBlock or init.
 */
using UnityEngine;
using UnityEngine.UI;

class DefenceMoneyBar : MonoBehaviour
{
    /// <summary>
    /// The cap for the gauge's x scale stays 0 until init sets it for a handled mode.
    /// </summary>
    float maxMoney = 0;
    float curMoney = 0;

    float maxRatio = 0;
    float curRatio = 0;

    /// <summary>
    /// Whole-money target computed by setNextEffectBlock and kept below maxMoney.
    /// </summary>
    int nextEffect;

    GameObject[] barPart;
    GameObject[] linePart;
    GameObject[] partEffect;

    GameObject fullEffect;

    GameObject moneyBar;
    
    /// <summary>
    /// All three handled modes set maxRatio to 1. Defence and tower also hide every divider line,
    /// while PVP keeps them. Any other mode leaves the part arrays empty and maxRatio at 0, so the
    /// gauge is drawn with zero width.
    /// </summary>
    public void init(InterDefence.DefenceType type, float curMoney, float maxMoney)
    {
        barPart = new GameObject[16];
        linePart = new GameObject[16];
        partEffect = new GameObject[16];

        for (int i = 0; i < linePart.Length; i++)
        {
            linePart[i] = GameObject.Find("캔버스/하단/자원바/구분선-정렬/구분라인" + i);
        }

        if (type == InterDefence.DefenceType.DEFENCE)
        {
            maxRatio = 1.0f;

            for (int i = 0; i < barPart.Length; i++)
            {
                barPart[i] = GameObject.Find("캔버스/하단/자원바/자원바-정렬/자원바" + i);
                partEffect[i] = GameObject.Find("캔버스/하단/자원바/자원바-효과/효과" + i);

                if (i == barPart.Length - 1)
                {
                    setBarPartTail(barPart[i]);
                }
                else
                {
                    setBarPartMid(barPart[i]);
                }

                linePart[i].SetActive(false);
            }
            
            // Defence mode only: centres the money display horizontally between the first and last
            // bar parts.
            float barCenterPos = (barPart[0].transform.position.x + barPart[barPart.Length - 1].transform.position.x) / 2;

            Vector3 defMoneyObjectPos = DefenceUI.defMoneyObject.transform.position;
            defMoneyObjectPos.x = barCenterPos;
            DefenceUI.defMoneyObject.transform.position = defMoneyObjectPos;
        }
        else if (type == InterDefence.DefenceType.PVP)
        {
            maxRatio = 1.0f;

            for (int i = 0; i < barPart.Length; i++)
            {
                barPart[i] = GameObject.Find("캔버스/하단/자원바/자원바-정렬/자원바" + i);
                partEffect[i] = GameObject.Find("캔버스/하단/자원바/자원바-효과/효과" + i);

                if (i == barPart.Length - 1)
                {
                    setBarPartTail(barPart[i]);
                }
                else
                {
                    setBarPartMid(barPart[i]);
                }
            }
        }
        else if (type == InterDefence.DefenceType.TOWER)
        {
            maxRatio = 1.0f;

            for (int i = 0; i < barPart.Length; i++)
            {
                barPart[i] = GameObject.Find("캔버스/하단/자원바/자원바-정렬/자원바" + i);
                partEffect[i] = GameObject.Find("캔버스/하단/자원바/자원바-효과/효과" + i);

                if (i == barPart.Length - 1)
                {
                    setBarPartTail(barPart[i]);
                }
                else
                {
                    setBarPartMid(barPart[i]);
                }

                linePart[i].SetActive(false);
            }
        }


        fullEffect = GameObject.Find("캔버스/하단/자원바/자원바 효과_풀");
        fullEffect.transform.localScale = new Vector3(maxRatio, 1, 1);
        hideFullEffect();

        moneyBar = GameObject.Find("캔버스/하단/자원바/자원바 게이지");

        this.maxMoney = maxMoney;
        this.curMoney = curMoney;

        setNextEffectBlock(curMoney);

        curRatio = getCurRatio();
        // The x scale is capped at maxRatio, so 12 of 10 money gives a ratio of 1.2 but is drawn
        // as 1.
        moneyBar.transform.localScale = new Vector3(curRatio > maxRatio ? maxRatio : curRatio, 1, 1);
    }

    /// <summary>
    /// For example, 7 of 10 money scales the gauge to 0.7. The full effect appears only when
    /// curMoney equals maxMoney exactly and stays on until setNextEffectBlock hides it.
    /// </summary>
    public void updateMoneyBar(float curMoney, float maxMoney)
    {
        this.curMoney = curMoney;
        this.maxMoney = maxMoney;

        curRatio = getCurRatio();
        moneyBar.transform.localScale = new Vector3(curRatio > maxRatio ? maxRatio : curRatio, 1, 1);

        if (InterDefence.type == InterDefence.DefenceType.DEFENCE && curMoney == maxMoney)
        {
            showFullEffect();
        }
    }

    /// <summary>
    /// Rounds up to the next whole amount and caps it at maxMoney - 1, so 3.2 gives 4, and 10 with
    /// a max of 10 gives 9.
    /// </summary>
    public void setNextEffectBlock(float curMoney)
    {
        hideFullEffect();

        nextEffect = Mathf.CeilToInt(curMoney);

        if (nextEffect > maxMoney)
        {
            nextEffect = (int)(maxMoney - 1);
        }
    }

    #region 편의 메소드

    /// <summary>
    /// Both branches compute curMoney / maxMoney, so the mode does not change the result.
    /// </summary>
    public float getCurRatio()
    {
        if (InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            return curMoney / maxMoney;
        }
        else
        {
            return curMoney / maxMoney;
        }
    }

    /// <summary>
    /// Fires the play trigger on the flash and starlight child animators of the given part effect.
    /// </summary>
    public void playPartEffect(GameObject go)
    {
        go.transform.Find("flash").GetComponent<Animator>().SetTrigger("play");
        go.transform.Find("starlight").GetComponent<Animator>().SetTrigger("play");
    }

    public void showFullEffect()
    {
        fullEffect.SetActive(true);
    }

    public void hideFullEffect()
    {
        fullEffect.SetActive(false);
    }

    /// <summary>
    /// Each part shows either its tail or its middle sprite, never both; init gives the tail to the
    /// last part only.
    /// </summary>
    public void setBarPartTail(GameObject barPart)
    {
        barPart.transform.Find("꼬리").gameObject.SetActive(true);
        barPart.transform.Find("중간").gameObject.SetActive(false);
    }

    public void setBarPartMid(GameObject barPart)
    {
        barPart.transform.Find("꼬리").gameObject.SetActive(false);
        barPart.transform.Find("중간").gameObject.SetActive(true);
    }
    
    #endregion
}
