/*
 * A projectile fired by a unit toward the opposing side. The constructor sets speed and travel
 * limit from the unit's class and range, loads a prefab by action type, places it at the unit's
 * effect_pos bone or in front of the unit, and mirrors it for right-side units. DMBase.updateShot
 * calls update each frame: the shot moves, and once it crosses the bound of the opponent's head
 * unit it applies the attack and removes itself from its base's shotList. It also removes itself
 * when its owner dies or its travel limit is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class DShot
{
    public GameObject shotObj;
    public DMBase shotBase;
    public DUnit shotUnit;
    public bool isLeft;
    public float objSpeed;
    public float moveLimit;
    public float moveDistance;

    private const float DISTANCE_RATIO = 3.0f;
    private const float BOW_SPEED = 20f;
    private const float MAGIC_SPEED = 12f;

    public DShot(DUnit unit)
    {
        shotBase = unit.getBase();
        shotUnit = unit;
        isLeft = unit.isLeft;
        // The travel limit is three times the range: range 4 allows 12 units of travel.
        moveLimit = Mathf.Abs(unit.getStat(DUnit.Stat.Range)) * DISTANCE_RATIO;
        moveDistance = 0f;

        if (unit.unitClass == DUnit.UnitClass.Bow)
        {
            objSpeed = BOW_SPEED;
        }
        else if (unit.unitClass == DUnit.UnitClass.Magic)
        {
            objSpeed = MAGIC_SPEED;
        }
        else
        {
            objSpeed = 6f;
        }
        if (!isLeft)
        {
            // Right-side shots get a negative speed, so Translate moves them toward smaller x.
            objSpeed *= -1;
        }

        GameObject originObj;
        if (unit.unitClass == DUnit.UnitClass.Magic)
        {
            // Only the listed action types have their own prefab; other Magic units use
            // magic_normal, while other Bow units and all remaining classes use longbow.
            if(unit.model.action_type == "magic_normal" || unit.model.action_type == "magic_electric" || unit.model.action_type == "magic_ice")
            {
                originObj = Resources.Load<GameObject>("Defence/Object/" + unit.model.action_type);
            }
            else
            {
                originObj = Resources.Load<GameObject>("Defence/Object/" + "magic_normal");
            }
        }
        else if (unit.unitClass == DUnit.UnitClass.Bow)
        {
            if (unit.model.action_type == "longbow" || unit.model.action_type == "crossbow")
            {
                originObj = Resources.Load<GameObject>("Defence/Object/" + unit.model.action_type);
            }
            else
            {
                originObj = Resources.Load<GameObject>("Defence/Object/" + "longbow");
            }
        }
        else
        {
            originObj = Resources.Load<GameObject>("Defence/Object/" + "longbow");
        }
        shotObj = GameObject.Instantiate<GameObject>(originObj);
        shotObj.transform.SetParent(DefenceObject.getStage().transform);

        // heavy effect
        if (unit.sa.skeleton.FindBone("effect_pos") != null)
        {
            
            Vector3 tempEff;
            tempEff = unit.getEffectPos();
            // Scales the bone offset by the unit's local scale, so a skeleton with a negative
            // scale also mirrors the offset.
            tempEff.x *= unit.spineObject.transform.localScale.x;
            tempEff.y *= unit.spineObject.transform.localScale.y;

            shotObj.transform.localPosition = tempEff + unit.spineObject.transform.position;
        }
        else
        {
            // Without the bone, the shot starts one width ahead of the unit and one height up.
            shotObj.transform.localPosition = unit.spineObject.transform.position + new Vector3(isLeft ? unit.width : -unit.width, unit.height, 0);
        }

        if (!isLeft)
        {
            // Sprite prefabs flip with flipX; effect prefabs rotate their effect child instead.
            if(shotObj.GetComponent<SpriteRenderer>() != null)
            {
                shotObj.GetComponent<SpriteRenderer>().flipX = true;
            }
            else if(shotObj.transform.Find("effect") != null)
            {
                Quaternion rot = shotObj.transform.Find("effect").localRotation;
                rot.y = -180;
                shotObj.transform.Find("effect").localRotation = rot;
            }
            
        }

    }
    
    public void update(float time)
    {
        // If the owner is dead or dying, the shot is destroyed and dropped from the list.
        if (shotUnit.hp <= 0 || shotUnit == null || shotUnit.getState() == DUnit.UnitState.Die)
        {
            GameObject.Destroy(shotObj);
            shotBase.shotList.Remove(this);
            return;
        }

        if(moveDistance >= moveLimit)
        {
            GameObject.Destroy(shotObj);
            shotBase.shotList.Remove(this);
            return;
        }
        //get targetUnit
        DUnit targetUnit = shotBase.oppo.headUnit;
        // With no opponent unit, the shot holds still and its travelled distance doesn't grow.
        if(targetUnit == null)
        {
            return;
        }

        shotObj.transform.Translate(new Vector3(objSpeed * time, 0, 0));
        moveDistance += Mathf.Abs(objSpeed * time);
        if (isLeft)
        {
            // A left shot hits once its x reaches the target's bound; the result goes back to the
            // shooter before the shot is removed.
            if (shotObj.transform.position.x >= targetUnit.getBound())
            {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "attack1");
                DAtkResult atkInfo = targetUnit.attackBy(shotUnit, this);
                shotUnit.shotAttackResult(atkInfo);
                GameObject.Destroy(shotObj);
                shotBase.shotList.Remove(this);
            }
        }
        else
        {
            if(shotObj.transform.position.x <= targetUnit.getBound())
            {
                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "attack1");
                DAtkResult atkInfo = targetUnit.attackBy(shotUnit, this);
                shotUnit.shotAttackResult(atkInfo);
                GameObject.Destroy(shotObj);
                shotBase.shotList.Remove(this);
            }
        }
    }

    public void deleteShotObj()
    {
        // Destroys only the GameObject; the DShot stays in shotList.
        GameObject.Destroy(shotObj);
    }
    
}
