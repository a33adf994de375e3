/*
 * A timed unit condition that keeps an absolute end time and, when tied to a trait, counts itself
 * in that trait's nest count until it ends.
 */
using UnityEngine;

public class DUnitCond
{
    public DUnit.UnitCond cond;
    public float duration;
    public float effNum;
    public DTrait trait;
    public DUnitCond() { }
    public DUnitCond(DUnit.UnitCond cond, float duration, float eff, DTrait trait = null)
    {
        // A None condition leaves every field at its default.
        if (cond == DUnit.UnitCond.None) return;
        this.cond = cond;
        // Stores the end time on DefenceStage.t's clock: with t=10 and duration 3, the value kept
        // is 13.
        this.duration = DefenceStage.t + duration;
        effNum = eff;
        if(trait != null)
        {
            trait.curNest++;
            this.trait = trait;
        }
    }
    public bool isCondEnd()
    {
        bool result = DefenceStage.t >= duration ? true : false;
        if (result && trait != null) trait.curNest--;
        return result;
    }
}
