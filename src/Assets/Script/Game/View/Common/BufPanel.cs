/*
 * Shows the remaining time for the player's attack and exp buffs. Build hides everything, scans
 * PlayerData's buff list, and keeps the last buff whose model type is 1 as attack and the last
 * with type 2 as exp, ignoring other types. viewRemain then shows the text and background for each
 * kept buff that has time left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BufPanel : MonoBehaviour
{
    public Image imgExp;
    public Image imgAtk;
    public Text textExpRemain;
    public Text textAtkRemain;

    public void init()
    {
        this.imgExp.enabled = false;
        this.imgAtk.enabled = false;
        this.textExpRemain.enabled = false;
        this.textAtkRemain.enabled = false;
    }

    void Awake()
    {

    }

    public void view()
    {
        this.imgExp.enabled = true;
        this.imgAtk.enabled = true;
        this.textExpRemain.enabled = true;
        this.textAtkRemain.enabled = true;
    }

    public void hide()
    {
        this.imgExp.enabled = false;
        this.imgAtk.enabled = false;
        this.textExpRemain.enabled = false;
        this.textAtkRemain.enabled = false;
    }

    public void Build()
    {
        this.init();

        List<Buf> list = PlayerData.getBufList();
        // A null or empty list leaves the panel hidden.
        if (list == null || list.Count <= 0)
            return;

        Buf atk = null;
        Buf exp = null;
        foreach (Buf buf in list)
        {
            int id = buf.buf_id;

            BufModel bm = PlayerData.getBufModel(id);
            if (bm.type == 1)
            {
                atk = buf;
            }
            else if (bm.type == 2)
            {
                exp = buf;
            }
        }

        if (atk != null)
        {
            this.viewRemain(atk, this.textAtkRemain, this.imgAtk);
        }

        if (exp != null)
        {
            this.viewRemain(exp, this.textExpRemain, this.imgExp);
        }
    }


    /// <summary>
    /// Splits the timer's seconds into hours, minutes and seconds, each passed to
    /// Number.TwoDigitInt, so 3725 gives 1, 2 and 5. A count of zero or less leaves the text and
    /// background hidden.
    /// </summary>
    void viewRemain(Buf buf, Text textRemain, Image imgBg)
    {
        if (buf.timer.count > 0)
        {
            int second = buf.timer.count;
            int hour = second / 3600;
            int temp = second % 3600;
            int min = temp / 60;

            int last = temp % 60;

            textRemain.text = Number.TwoDigitInt(hour) + ":" + Number.TwoDigitInt(min) + ":" + Number.TwoDigitInt(last);
            textRemain.enabled = true;
            imgBg.enabled = true;
        }
        else
        {
            return;
        }   
    }

    public void OnEnd()
    {

    }


}
