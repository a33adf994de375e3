/*
 * Creates Spine-animated objects for the defence stage from one shared prefab and attaches spawn
 * effects. prepare must run first to store the stage and the unit layer and to load the prefab.
 * make, produceUnit and makeObject each instantiate the prefab, load a skeleton from
 * DefenceMain.SpineDict through procArmySpine, flip it when the base's isLeft is false, and parent
 * it under the unit layer. produceUnit also plays the summon effect through showEffect.
 */
using UnityEngine;
using Spine.Unity;
using System;

public class DefenceObject
{
    public static GameObject spineObject;

    public static GameObject stage;

    public static GameObject unitLayer;

    /// <summary>
    /// Refers to the SkeletonAnimation of the object most recently passed to procArmySpine, so the
    /// flip right after each such call applies to the object just made.
    /// </summary>
    public static SkeletonAnimation skelAnim;

	public static float unitLayerY;

    /// <summary>
    /// Units take a y between 2.0 and 3.5; the car, horse and other bands split that range from top
    /// to bottom.
    /// </summary>
    public const float castleRangeY = 3.5f;
    public const float maxUnitY  = 3.5f;
    public const float minUnitY = 2.0f;

    public const float carMaxY = 3.5f;
    public const float carMinY = 3.2f;

    public const float horseMaxY = 3.19f;
    public const float horseMinY = 2.75f;

    public const float etcMaxY = 2.74f;
    public const float etcMinY = 2.0f;

    public const float CASTLE_Y = 1.7f;

    public static void prepare( GameObject stage, GameObject layer ){
        DefenceObject.stage = stage;
        unitLayer = layer;
		unitLayerY = unitLayer.transform.position.y;
        spineObject = Resources.Load<GameObject>("Defence/SpineObject");
    }

    public static GameObject getStage()
    {
        return stage;
    }

    public static GameObject make( DMBase targetBase, string skeletonKey, bool isCastle = false )
    {
        GameObject obj = GameObject.Instantiate(spineObject);
        procArmySpine(DefenceMain.SpineDict[skeletonKey], obj);

        obj.transform.localScale /= 2.0f;
        // z follows y as -(3.5 - y) / 1.5, which is 0 at y 3.5 and -1 at y 2.0; for example, y
        // 2.75 gives -0.5, so lower units get a smaller z.
        float posY = UnityEngine.Random.Range(minUnitY, maxUnitY);
        obj.transform.SetParent(unitLayer.transform);
        // Castles ignore the random y and sit at castlePoint and CASTLE_Y at full prefab scale,
        // since the earlier halving is undone here.
        if (isCastle)
        {
            obj.transform.localPosition = new Vector3(targetBase.castlePoint, CASTLE_Y, -0.0001f);
            obj.transform.localScale *= 2.0f;
        }
        else
        {
            obj.transform.localPosition = new Vector3(targetBase.genPoint + UnityEngine.Random.Range(-0.25f, 0.25f), posY
                , -(maxUnitY - posY) / (maxUnitY - minUnitY));
        }

        if (!targetBase.isLeft)
        {
            skelAnim.skeleton.FlipX = true;
        }
        return obj;
    }

    public static GameObject produceUnit( DMBase targetBase, string skeletonKey, float posX )
    {
		GameObject obj = GameObject.Instantiate(spineObject);
        procArmySpine(DefenceMain.SpineDict[skeletonKey], obj);

        obj.transform.localScale /= 2.0f;
        float posY = UnityEngine.Random.Range(minUnitY, maxUnitY);
        // The world position is set before parenting, and SetParent keeps world position by
        // default, so posX is a world x here, unlike make, which sets a local position under the
        // layer.
        obj.transform.position = new Vector3(posX + UnityEngine.Random.Range(-0.25f, 0.25f), posY, -(maxUnitY - posY) / (maxUnitY - minUnitY));

        if (!targetBase.isLeft)
        {
            skelAnim.skeleton.FlipX = true;
        }

        obj.transform.SetParent(unitLayer.transform);
        showEffect(obj, "summon_unit");
        return obj;
    }

    public static GameObject makeObject( DMBase targetBase, string skeletonKey ){
        //이펙트 스파인 오브젝트 생성
        GameObject obj = GameObject.Instantiate(spineObject);
        procArmySpine(DefenceMain.SpineDict[skeletonKey], obj);

        DSkillEff eff = new DSkillEff(targetBase, 0);
        if (!targetBase.isLeft)
        {
            skelAnim.skeleton.FlipX = true;
        }

        obj.transform.SetParent(unitLayer.transform);
        return obj;
    }

	/// <summary>
	/// Falls back to the debuff effect when no prefab exists under the given name. The ground child
	/// is shifted back by the owner's z, cancelling its depth offset. Curve-animated effects get
	/// 0.5 s and then destroy themselves, while particle effects stop scaling with their transform.
	/// </summary>
	public static void showEffect( GameObject go, string effName, bool isLeft = true )
	{
        GameObject eff;
        if (Resources.Load<GameObject>("Defence/Effect/" + effName) == null)
        {
            eff = GameObject.Instantiate(Resources.Load<GameObject>("Defence/Effect/debuff"));
        }
        else
        {
            eff = GameObject.Instantiate(Resources.Load<GameObject>("Defence/Effect/" + effName));
        }

		eff.transform.SetParent(go.transform);
		eff.transform.localPosition = Vector3.zero;
        if (eff.transform.Find("ground") != null)
        {
            eff.transform.Find("ground").transform.position -= new Vector3(0, 0, go.transform.position.z);
        }
        if (eff.GetComponentInChildren<NcCurveAnimation>() != null)
        {
            eff.GetComponentInChildren<NcCurveAnimation>().m_fDurationTime = 0.5f;
            eff.GetComponentInChildren<NcCurveAnimation>().m_bAutoDestruct = true;
        }
        else if (eff.GetComponentInChildren<NcParticleSystem>() != null)
        {
            eff.GetComponentInChildren<NcParticleSystem>().m_bScaleWithTransform = false;
        }
	}

	#region Assistant Function
    /// <summary>
    /// Must run before skelAnim is read, since it points skelAnim at the new object, assigns the
    /// skeleton asset and reinitializes with overwrite set to true.
    /// </summary>
    private static void procArmySpine(SkeletonDataAsset objSpine, object objTarget)
    {
        GameObject tmpTarget = objTarget as GameObject;
        skelAnim = tmpTarget.GetComponent<SkeletonAnimation>();
        skelAnim.skeletonDataAsset = objSpine;
        skelAnim.Initialize(true);
    }
    #endregion
}
