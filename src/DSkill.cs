/*
 * Plays one skill use for a base. The constructor fires UseSkill traits on the user's units and
 * picks the opposing base when skill.target is one of the Oppo values, or the user's own base
 * otherwise. skillPlay then creates DSkillEff instances: random live targets for target_sub rand,
 * staggered summons, blizzard or acid rain area effects, or a single untargeted effect.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;

internal class DSkill
{
    private GameObject spineObject;
    public SkeletonAnimation sa;
    private SkillModel skill;
    private DefenceCard card;
    private DMBase ally;
    private DMBase oppo;
    private DMBase targetBase;
    private DUnit targetUnit;
    Vector3 skillPos;

    private float maxY;
    private float minY;
    
    public DSkill(DMBase useBase, SkillModel skill, DefenceCard card)
    {
        useBase.checkAllTrait(DTrait.CheckType.UseSkill);
        maxY = 3.5f;
        minY = 2.0f;
        ally = useBase;
        oppo = useBase.oppo;
        this.skill = skill;
        this.card = card;

        if (skill.target == "OppoHead" || skill.target == "OppoMid" || skill.target == "OppoTail" || skill.target == "OppoBase" || skill.target == "OppoUnit" || skill.target == "OppoAll")
        {
            targetBase = oppo;
        }
        else
        {
            targetBase = ally;
        }

        skillPlay();
    }

    //skill play
    private void skillPlay()
    {
        //rand 점사
        if (skill.target_sub == "rand")
        {
            DUnit unit = targetBase.headUnit;
            int unitcount = targetBase.getUnitCount();
            for (int i = 0; i < skill.target_num; i++)
            {
                // Picks a random list index below the current unit count, buildings and castle
                // included. If the pick is dead and nothing is alive, the loop stops; otherwise it
                // rerolls while the pick is dead, and hasLiveUnit has shown there is a live unit
                // to find.
                DUnit tempTargetUnit = targetBase.getUnitByNum(UnityEngine.Random.Range(0, unitcount));
                if (tempTargetUnit != null && tempTargetUnit.hp <= 0 && !hasLiveUnit(unitcount))
                {
                    break;
                }

                while(tempTargetUnit != null && tempTargetUnit.hp <= 0)
                {
                    tempTargetUnit = targetBase.getUnitByNum(UnityEngine.Random.Range(0, unitcount));
                }

                DSkillEff eff = new DSkillEff(ally, skill, card, tempTargetUnit);
                // Hits are staggered 0.1 s apart: target_num 3 gives delays of 0, 0.1 and 0.2.
                eff.playSkillWithDelay(i * 0.1f);
                if (i > unitcount)
                {
                    break;
                }
            }
        }
        else if (skill.effect == "SummonUnit")
        {
            if (skill.effect_range >= 1)
            {
                // effect_range serves as the number of summons, spaced 0.2 s apart; below 1
                // nothing is summoned.
                for (int i = 0; i < skill.effect_range; i++)
                {
                    DSkillEff eff = new DSkillEff(ally, skill, card);
                    eff.playSkillWithDelay(i * 0.2f);
                }
            }
        }
        else if (skill.effect == "AttackAll")
        {
            if (skill.image == "blizzard")
            {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "icestorm");
                float allyPos = ally.genPoint;
                float oppoPos = oppo.genPoint;
                float adjustPos = (oppoPos - allyPos) / 2;
                int targetNum = skill.target_num;
                // First pass: target_num effects built from their index.
                for (int i = 0; i < targetNum; i++)
                {
                    Vector3 pos = Vector3.zero;
                    DSkillEff eff = new DSkillEff(ally, skill, card, i);
                    eff.playSkillWithDelay(i*0.1f);
                }
                for (int i = 0; i < targetNum; i++)
                {
                    Vector3 pos = Vector3.zero;
                    // The second pass spreads effects from ally.genPoint toward the opponent in
                    // steps of (oppo - ally) / target_num: genPoints -10 and 10 with 4 targets
                    // give x = -10, -5, 0, 5.
                    pos.x = allyPos + (adjustPos * 2 / targetNum * i);
                    DSkillEff eff = new DSkillEff(ally, skill, card, pos);
                    eff.playSkillWithDelay(i * 0.1f);
                }
            }
            else if(skill.image == "acid_rain")
            {
                float allyPos = ally.genPoint;
                float oppoPos = oppo.genPoint;
                Vector3 pos = Vector3.zero;
                // Acid rain plays once at the midpoint between both spawn points: -10 and 10 give
                // 0.
                pos.x = (allyPos + oppoPos)/2;
                DSkillEff eff = new DSkillEff(ally, skill, card, pos);
                eff.playSkill();
            }
        }
        else
        {
            DSkillEff eff = new DSkillEff(ally, skill, card);
            eff.playSkill();
        }

        
    }

    private bool hasLiveUnit(int unitcount)
    {
        // True if any index below unitcount holds a unit with hp above 0; each lookup walks the
        // list from the head.
        for (int n = 0; n < unitcount; n++)
        {
            DUnit u = targetBase.getUnitByNum(n);
            if (u != null && u.hp > 0)
            {
                return true;
            }
        }
        return false;
    }
}
