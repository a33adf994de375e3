/*
 * Holds one trait attached to a unit and decides when it fires and what it does. The constructor
 * turns the trait model's check string into a CheckType and its category number into a TraitType.
 * checkTraitCond tests the model's cond string against the owning unit and an optional attack
 * result. When that test passes, it counts the use, runs doTraitEffect with the model's type
 * string and may show the trait's text on the unit. Some effects change the shared DAtkResult in
 * place; others reach units through each side's headUnit/nextUnit list, the base, money, or static
 * DefenceMain, DefenceUI and DSkillEff helpers.
 */
using UnityEngine;

using System;


using System.Collections.Generic;

public class DTrait
{
  public enum CheckType
  {
    OnAtk,
    OnHit,
    AfterAtk,
    AfterHit,
    AfterDmgCalc,
    EndAtk,
    TimeCheck,
    AllyDead,
    UseSkill,
    SummonObj,
    OnInit,
    OnDie,
    OnBuff,
    OnHeal,
    OnDebuff,
    OnAlive
  }

  /// <summary>
  /// Broad role of the trait, set from the model's category by setTraitType; NONE remains when
  /// neither the category nor the id checks match.
  /// </summary>
  public enum TraitType
  {
    NONE,
    ATTACK,
    DEFENCE,
    SUPPORT
  }

  /// <summary>
  /// Owner of the trait, set once in the constructor; checkTraitCond ignores calls naming any other
  /// unit.
  /// </summary>
  private DUnit unit;

  private TraitModel trait;

  public float initTime;

  public float remainTime;

  public DTrait.CheckType checkType;

  /// <summary>
  /// Starts true and is cleared only by the "none" condition; while false, a firing trait skips
  /// setTraitTextObject.
  /// </summary>
  public bool isActive = true;

  public float duration;

  public int curNest;

  /// <summary>
  /// Counts how many times checkTraitCond found its condition met and ran the effect.
  /// </summary>
  public int curApply;

  public DTrait.TraitType traitType;

  /// <summary>
  /// setTraitType runs after this.trait is assigned because its fallback reads this.trait.id. A
  /// check string that is null or matches no name leaves checkType at its default, which is OnAtk
  /// because that is the enum's first member.
  /// </summary>
  public DTrait(DUnit unit, TraitModel trait, float time)
  {
    this.unit = unit;
    this.trait = trait;
    this.initTime = time;
    this.curNest = 0;
    this.curApply = 0;
    string check = trait.check;
    this.setTraitType(trait.category);
    if (check != null)
    {
      if (!(check == "OnAtk"))
      {
        if (!(check == "OnHit"))
        {
          if (!(check == "AfterAtk"))
          {
            if (!(check == "EndAtk"))
            {
              if (!(check == "AfterHit"))
              {
                if (!(check == "AfterDmgCalc"))
                {
                  if (!(check == "TimeCheck"))
                  {
                    if (!(check == "AllyDead"))
                    {
                      if (!(check == "UseSkill"))
                      {
                        if (!(check == "SummonObj"))
                        {
                          if (!(check == "OnHeal"))
                          {
                            if (!(check == "OnBuff"))
                            {
                              if (!(check == "OnDebuff"))
                              {
                                if (!(check == "OnAlive"))
                                {
                                  if (!(check == "OnInit"))
                                  {
                                    if (check == "OnDie")
                                    {
                                      this.checkType = DTrait.CheckType.OnDie;
                                    }
                                  }
                                  else
                                  {
                                    this.checkType = DTrait.CheckType.OnInit;
                                  }
                                }
                                else
                                {
                                  this.checkType = DTrait.CheckType.OnAlive;
                                }
                              }
                              else
                              {
                                this.checkType = DTrait.CheckType.OnDebuff;
                              }
                            }
                            else
                            {
                              this.checkType = DTrait.CheckType.OnBuff;
                            }
                          }
                          else
                          {
                            this.checkType = DTrait.CheckType.OnHeal;
                          }
                        }
                        else
                        {
                          this.checkType = DTrait.CheckType.SummonObj;
                        }
                      }
                      else
                      {
                        this.checkType = DTrait.CheckType.UseSkill;
                      }
                    }
                    else
                    {
                      this.checkType = DTrait.CheckType.AllyDead;
                    }
                  }
                  else
                  {
                    this.checkType = DTrait.CheckType.TimeCheck;
                  }
                }
                else
                {
                  this.checkType = DTrait.CheckType.AfterDmgCalc;
                }
              }
              else
              {
                this.checkType = DTrait.CheckType.AfterHit;
              }
            }
            else
            {
              this.checkType = DTrait.CheckType.EndAtk;
            }
          }
          else
          {
            this.checkType = DTrait.CheckType.AfterAtk;
          }
        }
        else
        {
          this.checkType = DTrait.CheckType.OnHit;
        }
      }
      else
      {
        this.checkType = DTrait.CheckType.OnAtk;
      }
    }
  }

  public DUnit getUnit()
  {
    return this.unit;
  }

  /// <summary>
  /// Categories 1 and 2 map to ATTACK, 3 and 4 to DEFENCE, and 5 and 6 to SUPPORT. Any other
  /// category falls back to a fixed list of trait ids, and otherwise traitType stays NONE.
  /// </summary>
  private void setTraitType(int value)
  {
    if (value == 1 || value == 2)
    {
      this.traitType = DTrait.TraitType.ATTACK;
    }
    else if (value == 3 || value == 4)
    {
      this.traitType = DTrait.TraitType.DEFENCE;
    }
    else if (value == 5 || value == 6)
    {
      this.traitType = DTrait.TraitType.SUPPORT;
    }
    else if (this.trait.id == 10002 || this.trait.id == 10003 || this.trait.id == 10005 || this.trait.id == 10006 || this.trait.id == 10117 || this.trait.id == 10131)
    {
      this.traitType = DTrait.TraitType.ATTACK;
    }
    else if (this.trait.id == 10007)
    {
      this.traitType = DTrait.TraitType.DEFENCE;
    }

  }

  public TraitModel getTrait()
  {
    return this.trait;
  }

  /// <summary>
  /// Matches the model's cond string, sets flag when it holds, and then applies the effect. Only
  /// "none", "active", "isUnit", "probHit" and "checkHp" read no field of atkInfo, so every other
  /// cond needs a real attack result. A cond of null or an unknown name leaves flag false and does
  /// nothing.
  /// </summary>
  public void checkTraitCond(DUnit unit, DAtkResult atkInfo = null)
  {
    // Reference comparison, so a call about any other unit returns before any condition is tested.
    if (this.unit != unit)
    {
      return;
    }

    bool flag = false;
    string cond = this.trait.cond;
    if (cond != null)
    {
      // "firstAtk" fires when the attacker's atkCount exactly equals cond_value and the owner is
      // the attacker. For example, cond_value 1 fires only on the owner's first counted attack.
      if (!(cond == "firstAtk"))
      {
        if (!(cond == "isHit"))
        {
          // For "isCrit" the owner's required role depends on when the trait is checked. With an
          // AfterHit check the owner must be the target that took the crit; with any other check
          // it must be the attacker.
          if (!(cond == "isCrit"))
          {
            if (!(cond == "atkCount") && !(cond == "hitCount"))
            {
              // The five class conditions fire when the target's unitClass matches the named class
              // and the owner is the attacker; an unmatched class sets flag false.
              if (!(cond == "isSword") && !(cond == "isHorse") && !(cond == "isBow") && !(cond == "isMagic") && !(cond == "isShield"))
              {
                // "atkByShot" fires when a Bow or Magic unit attacked the owner. With no attacker
                // the method returns at once, so curApply is not counted.
                if (!(cond == "atkByShot"))
                {
                  // "isSiege" fires when the owner attacks a building-type or Car target.
                  if (!(cond == "isSiege"))
                  {
                    if (!(cond == "isTargetDead"))
                    {
                      // "isTargetDebuff" only needs the target to carry at least one buff typed
                      // "debuff" or "Debuff". It does not check whether the owner is the attacker
                      // or the target.
                      if (!(cond == "isTargetDebuff"))
                      {
                        // "isTargetUnit" and "isTargetNpcUnit" both require a non-building target,
                        // an owner on the left side, and the owner as attacker.
                        if (!(cond == "isTargetUnit"))
                        {
                          if (!(cond == "isTargetNpcUnit"))
                          {
                            if (!(cond == "isUnit"))
                            {
                              // "none" always fires but also clears isActive, so the effect runs
                              // without the trait text being shown.
                              if (!(cond == "none"))
                              {
                                if (!(cond == "active"))
                                {
                                  // "probHit" draws a float from 0 to 1 and fires when it falls
                                  // below cond_value. For example, cond_value 0.3 fires on roughly
                                  // three calls in ten.
                                  if (!(cond == "probHit"))
                                  {
                                    // "isDead" fires when the target died and that target is the
                                    // owner itself.
                                    if (!(cond == "isDead"))
                                    {
                                      if (cond == "checkHp")
                                      {
                                        // Fires at or below a health fraction. For example, hp 40
                                        // of maxHp 100 gives 0.4, which fires for cond_value 0.5
                                        // but not for 0.3.
                                        if ((double) (this.unit.hp / this.unit.maxHp) <= (double) this.trait.cond_value)
                                        {
                                          flag = true;
                                        }
                                      }
                                    }
                                    else if (atkInfo.isTargetDeath && this.unit == atkInfo.targetUnit)
                                    {
                                      flag = true;
                                    }
                                  }
                                  else
                                  {
                                    float num = UnityEngine.Random.Range(0.0f, 1f);
                                    if ((double) num < (double) this.trait.cond_value)
                                    {
                                      flag = true;
                                    }
                                  }
                                }
                                else
                                {
                                  flag = true;
                                }
                              }
                              else
                              {
                                this.isActive = false;
                                flag = true;
                              }
                            }
                            else
                            {
                              flag = true;
                            }
                          }
                          else if (!atkInfo.targetUnit.isBuildingType() && this.unit.isLeft && this.unit == atkInfo.atkUnit)
                          {
                            flag = true;
                          }
                        }
                        else if (!atkInfo.targetUnit.isBuildingType() && this.unit.isLeft && this.unit == atkInfo.atkUnit)
                        {
                          flag = true;
                        }
                      }
                      else
                      {
                        // The enumerator stops at the first debuff found, so one is enough.
                        using (List<DBuff>.Enumerator enumerator = atkInfo.targetUnit.buffList.GetEnumerator())
                        {
                          while (enumerator.MoveNext())
                          {
                            DBuff current = enumerator.Current;
                            if (current.type == "debuff" || current.type == "Debuff")
                            {
                              flag = true;
                              break;
                            }
                          }
                        }
                      }
                    }
                    else if (this.unit == atkInfo.atkUnit && atkInfo.isTargetDeath)
                    {
                      flag = true;
                    }
                  }
                  else if ((atkInfo.targetUnit.isBuildingType() || atkInfo.targetUnit.unitClass == DUnit.UnitClass.Car) && this.unit == atkInfo.atkUnit)
                  {
                    flag = true;
                  }
                }
                else
                {
                  if (atkInfo.atkUnit == null)
                  {
                    return;
                  }
                  if ((atkInfo.atkUnit.unitClass == DUnit.UnitClass.Bow || atkInfo.atkUnit.unitClass == DUnit.UnitClass.Magic) && this.unit == atkInfo.targetUnit)
                  {
                    flag = true;
                  }
                }
              }
              else if (cond == "isSword" && atkInfo.targetUnit.unitClass == DUnit.UnitClass.Sword && this.unit == atkInfo.atkUnit)
              {
                flag = true;
              }
              else if (cond == "isHorse" && atkInfo.targetUnit.unitClass == DUnit.UnitClass.Horse && this.unit == atkInfo.atkUnit)
              {
                flag = true;
              }
              else if (cond == "isBow" && atkInfo.targetUnit.unitClass == DUnit.UnitClass.Bow && this.unit == atkInfo.atkUnit)
              {
                flag = true;
              }
              else if (cond == "isMagic" && atkInfo.targetUnit.unitClass == DUnit.UnitClass.Magic && this.unit == atkInfo.atkUnit)
              {
                flag = true;
              }
              else if (cond == "isShield" && atkInfo.targetUnit.unitClass == DUnit.UnitClass.Shield && this.unit == atkInfo.atkUnit)
              {
                flag = true;
              }
              else
              {
                flag = false;
              }
            }
            else
            {
              // Fires on every positive multiple of cond_value. For example, cond_value 3 fires on
              // the owner's 3rd, 6th and 9th attack but not at count 0.
              if (cond == "atkCount" && this.unit == atkInfo.atkUnit && atkInfo.atkUnit.atkCount > 0 && (double) atkInfo.atkUnit.atkCount % (double) this.trait.cond_value == 0.0)
              {
                flag = true;
              }

              // This hit-count test runs whichever of "atkCount" or "hitCount" was given. It fires
              // when the owner is the target and its hitCount is a positive multiple of
              // cond_value.
              if (atkInfo.targetUnit.hitCount > 0 && (double) atkInfo.targetUnit.hitCount % (double) this.trait.cond_value == 0.0 && this.unit == atkInfo.targetUnit && (double) atkInfo.targetUnit.hitCount % (double) this.trait.cond_value == 0.0)
              {
                flag = true;
              }
            }
          }
          else if (this.checkType == DTrait.CheckType.AfterHit)
          {
            if (atkInfo.isCrit && this.unit == atkInfo.targetUnit)
            {
              flag = true;
            }
          }
          else if (atkInfo.isCrit && this.unit == atkInfo.atkUnit)
          {
            flag = true;
          }
        }
        else if (atkInfo.isHit && this.unit == atkInfo.atkUnit)
        {
          flag = true;
        }
      }
      else if (atkInfo.atkUnit.atkCount == this.trait.cond_value && this.unit == atkInfo.atkUnit)
      {
        flag = true;
      }
    }

    if (flag)
    {
      // The use is counted before the effect runs, so the effect and anything it calls already see
      // the new count.
      ++this.curApply;
      this.doTraitEffect(this.trait.type, atkInfo);
      if (this.isActive)
      {
        this.unit.setTraitTextObject(this);
      }
    }
  }

  /// <summary>
  /// Dispatches on the effect type string. The damage, attack, crit, defence and hit effects only
  /// change fields of atkInfo, so they matter only if the caller reads that result afterward. The
  /// remaining effects act on units, the base or money directly. An unknown type does nothing.
  /// </summary>
  public void doTraitEffect(string type, DAtkResult atkInfo)
  {
    if (type == "DmgAdd" || type == "DmgDec")
    {
      if (type == "DmgAdd")
      {
        // Scales damage by 1 + value1. For example, 100 damage with value1 0.2 becomes 120.
        atkInfo.finalDamage += atkInfo.finalDamage * this.trait.value1;
      }
      else if (type == "DmgDec")
      {
        // For example, 100 damage with value1 1.5 gives -50, which the clamp below raises to 0.
        atkInfo.finalDamage -= atkInfo.finalDamage * this.trait.value1;
        if ((double) atkInfo.finalDamage < 0.0)
        {
          atkInfo.finalDamage = 0.0f;
        }
      }
    }
    else if (type == "DmgUp" || type == "DmgDown")
    {
      if (type == "DmgUp")
      {
        if (this.trait.effect1 == "DmgAdd")
        {
          // Scales raw attack rather than final damage. By contrast, "CritAtkUp" adds value1 to
          // criPower as a flat amount.
          atkInfo.atk += atkInfo.atk * this.trait.value1;
        }
        else if (this.trait.effect1 == "CritAtkUp")
        {
          atkInfo.criPower += this.trait.value1;
        }
      }
      else if (type == "DmgDown")
      {
        // Like DmgDec but on atk, and also clamped so atk never goes below zero.
        atkInfo.atk -= atkInfo.atk * this.trait.value1;
        if ((double) atkInfo.atk < 0.0)
        {
          atkInfo.atk = 0.0f;
        }
      }
    }
    else if (type == "CriDmg")
    {
      atkInfo.isCrit = true;
    }
    else if (type == "SkipDef")
    {
      atkInfo.def = 0.0f;
    }
    else if (type == "Cond")
    {
      // Each target choice walks the chosen side's linked list from headUnit through nextUnit.
      // Every unit in it gets setUnitCond with effect1, duration and value1, and this trait is
      // passed as the source.
      if (this.trait.target == "AllyUnit")
      {
        for (DUnit unit = this.unit.getAlly().headUnit; unit != null; unit = unit.nextUnit)
        {
          unit.setUnitCond(this.trait.effect1, this.trait.duration, this.trait.value1, this);
        }
      }
      else if (this.trait.target == "OppoUnit")
      {
        for (DUnit unit = this.unit.getOppo().headUnit; unit != null; unit = unit.nextUnit)
        {
          unit.setUnitCond(this.trait.effect1, this.trait.duration, this.trait.value1, this);
        }
      }
      else if (this.trait.target == "atkTarget")
      {
        atkInfo.targetUnit.setUnitCond(this.trait.effect1, this.trait.duration, this.trait.value1, this);
      }
      else if (this.trait.target == "Self")
      {
        this.unit.setUnitCond(this.trait.effect1, this.trait.duration, this.trait.value1, this);
      }
    }
    else if (type == "Buff" || type == "Debuff")
    {
      // For the whole-side targets, building-type units are skipped and a buff effect is played on
      // each unit affected. Single atkTarget or Self targets get neither the building check nor
      // the effect.
      if (this.trait.target == "AllyUnit")
      {
        for (DUnit unit = this.unit.getAlly().headUnit; unit != null; unit = unit.nextUnit)
        {
          if (!unit.isBuildingType())
          {
            unit.setSkillStat(type, this.trait.effect1, this.trait.duration, this.trait.value1, this);
            DSkillEff.playBuffEffect(unit, this.trait.effect1, unit.isLeft);
          }
        }
      }
      else if (this.trait.target == "OppoUnit")
      {
        for (DUnit unit = this.unit.getOppo().headUnit; unit != null; unit = unit.nextUnit)
        {
          if (!unit.isBuildingType())
          {
            unit.setSkillStat(type, this.trait.effect1, this.trait.duration, this.trait.value1, this);
            DSkillEff.playBuffEffect(unit, this.trait.effect1, unit.isLeft);
          }
        }
      }
      else if (this.trait.target == "atkTarget")
      {
        atkInfo.targetUnit.setSkillStat(type, this.trait.effect1, this.trait.duration, this.trait.value1, this);
      }
      else if (this.trait.target == "Self")
      {
        this.unit.setSkillStat(type, this.trait.effect1, this.trait.duration, this.trait.value1, this);
        // The second effect, with value2, is applied only when effect2 is a non-empty string.
        if (this.trait.effect2.Length > 0)
        {
          this.unit.setSkillStat(type, this.trait.effect2, this.trait.duration, this.trait.value2, this);
        }
      }
    }
    else if (type == "BaseBuff")
    {
      // Buffs go to the owner's base instead of to individual units, with an optional second
      // effect as in the Self buff case.
      if (this.trait.target == "AllyUnit")
      {
        DMBase bas = this.unit.getBase();
        bas.setBaseBuffStat(type, this.trait.effect1, this.trait.duration, this.trait.value1, this);
        if (this.trait.effect2.Length > 0)
        {
          bas.setBaseBuffStat(type, this.trait.effect2, this.trait.duration, this.trait.value2, this);
        }
      }
      else if (this.trait.target == "OppoUnit")
      {
        DMBase oppo = this.unit.getBase().oppo;
      }
    }
    else if (type == "Evasion")
    {
      // The hit is cancelled only when the owner is the unit being attacked. Attacks the owner
      // makes are unaffected.
      if (this.unit == atkInfo.targetUnit)
      {
        atkInfo.isHit = false;
      }
    }
    else
    {
      if (type == "Immune")
      {
        return;
      }
      if (type == "Heal")
      {
        // "Heal" restores a share of the owner's own maxHp. For example, maxHp 200 with value1 0.1
        // heals 20. "Vamp" heals a share of this attack's finalDamage, so 50 damage with value1
        // 0.2 heals 10.
        if (this.trait.effect1 == "Heal")
        {
          if (this.trait.target == "Self")
          {
            float val = this.unit.maxHp * this.trait.value1;
            this.unit.healBySkill(val);
          }
        }
        else if (this.trait.effect1 == "Vamp")
        {
          float val = atkInfo.finalDamage * this.trait.value1;
          this.unit.healBySkill(val);
        }
      }
      else if (type == "Summon")
      {
        // Runs while index is below value1, so a fractional count rounds up. For example, value1
        // 2.5 makes three calls at indexes 0, 1 and 2. target and effect1 must be integer strings,
        // or int.Parse throws.
        for (int index = 0; (double) index < (double) this.trait.value1; ++index)
        {
          DMBase bas = this.unit.getBase();
          DefenceMain.makeUnit(bas, int.Parse(this.trait.target), int.Parse(this.trait.effect1));
        }
      }
      else if (type == "Knockback")
      {
        if (this.trait.target == "atkTarget")
        {
          DUnit targetUnit = atkInfo.targetUnit;
          float value1 = this.trait.value1;
          float value2 = this.trait.value2;
          // A single attack target gets a fixed duration of 1 and the model's value1 as strength.
          // Building-type targets are skipped on either side.
          float duration = 1f;
          if (this.unit.isLeft)
          {
            if (!targetUnit.isBuildingType())
            {
              targetUnit.checkKnockback(value1, duration, DUnit.knockbackType.Trait);
            }
          }
          else if (!targetUnit.isBuildingType())
          {
            targetUnit.checkKnockback(value1, duration, DUnit.knockbackType.Trait);
          }
        }
        else if (this.trait.target == "OppoUnit")
        {
          DUnit unit = this.unit.getBase().oppo.headUnit;
          float value1 = this.trait.value1;
          float value2 = this.trait.value2;
          float duration = this.trait.duration;
          // Only opposing units within value2 of the owner base's genPoint are pushed. A left-side
          // owner takes units whose bound is at most genPoint + value2, for example 15 when
          // genPoint is 10 and value2 is 5. A right-side owner takes units at or beyond genPoint -
          // value2.
          for (; unit != null; unit = unit.nextUnit)
          {
            if (this.unit.isLeft)
            {
              if (!unit.isBuildingType() && (double) unit.getBound() <= (double) this.unit.getBase().genPoint + (double) value2)
              {
                unit.checkKnockback(value1, duration, DUnit.knockbackType.Trait);
              }
            }
            else if (!unit.isBuildingType() && (double) unit.getBound() >= (double) this.unit.getBase().genPoint - (double) value2)
            {
              unit.checkKnockback(value1, duration, DUnit.knockbackType.Trait);
            }
          }
        }
      }
      else if (type == "SplashDmg")
      {
        // target must be an integer string. A positive count N limits the scan to the N units
        // after the attack target in the list, and units outside isEffPosIn still use up the
        // count. Zero or a negative count scans every following unit.
        int result = int.Parse(this.trait.target);
        if (result > 0)
        {
          DUnit unit = atkInfo.targetUnit.nextUnit;
          for (int index = 0; index < result && unit != null; ++index, unit = unit.nextUnit)
          {
            if (this.unit.isEffPosIn(unit))
            {
              unit.attackBySplash(this.unit, atkInfo, this.trait.value1);
            }
          }
        }
        else
        {
          for (DUnit unit = atkInfo.targetUnit.nextUnit; unit != null; unit = unit.nextUnit)
          {
            if (this.unit.isEffPosIn(unit))
            {
              unit.attackBySplash(this.unit, atkInfo, this.trait.value1);
            }
          }
        }
      }
      else if (type == "Kamikaze")
      {
        if (this.trait.target == "OppoUnit")
        {
          // Plays an attack particle at the owner's position and then hits opposing units within
          // value1 of its x position. Each hit unit loses its own maxHp times value2, so value2
          // 0.5 deals half of each victim's maximum health.
          DSkillEff dskillEff = new DSkillEff(this.unit.getBase(), 0);
          dskillEff.playAttackParticle(this.unit.spineObject.transform.position);
          for (DUnit unit = this.unit.getBase().oppo.headUnit; unit != null; unit = unit.nextUnit)
          {
            if (this.unit.isLeft)
            {
              if ((double) unit.getBound() <= (double) this.unit.spineObject.transform.position.x + (double) this.trait.value1)
              {
                unit.attackBySkill(unit.maxHp * this.trait.value2, null);
              }
            }
            else if ((double) unit.getBound() >= (double) this.unit.spineObject.transform.position.x - (double) this.trait.value1)
            {
              unit.attackBySkill(unit.maxHp * this.trait.value2, null);
            }
          }
        }
      }
      else if (type == "MoneyUp")
      {
        // Only a left-side owner gains money. The total is capped at getMaxMoney and the UI is
        // refreshed with the new values.
        if (this.unit.isLeft)
        {
          this.unit.getAlly().money += this.trait.value1;
          if (this.unit.getAlly().money > this.unit.getAlly().getMaxMoney())
          {
            this.unit.getAlly().money = this.unit.getAlly().getMaxMoney();
          }

          DefenceUI.updateMoney(this.unit.getAlly().money, this.unit.getAlly().getMaxMoney());
        }
      }
      else if (type == "Rebirth")
      {
        // Creates a new unit at the owner's base with the owner's model id and level.
        DefenceMain.makeUnit(this.unit.getBase(), this.unit.model.id, this.unit.level);
      }
      else if (type == "SetHp")
      {
        if (this.trait.target == "Self")
        {
          // Sets hp to value1 as an absolute amount rather than a fraction, and then redraws the
          // health bar.
          this.unit.hp = this.trait.value1;
          this.unit.updateHpBar();
        }
      }
      else if (type == "StatUp")
      {
        if (this.trait.target == "Self")
        {
          if (this.trait.effect1 == "HpUp")
          {
            // Raises maxHp by a fraction and refills hp to the new maximum. For example, maxHp 100
            // with value1 0.2 gives maxHp 120 and hp 120, whatever hp was before.
            this.unit.maxHp += this.unit.maxHp * this.trait.value1;
            this.unit.hp = this.unit.maxHp;
          }
          else if (this.trait.effect1 == "DefUp")
          {
            this.unit.stat[DUnit.Stat.Defence] += this.unit.stat[DUnit.Stat.Defence] * this.trait.value1;
          }
        }
      }
    }
  }
}
