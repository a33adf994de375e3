/*
 * Computes one attack's damage from the fields set on it, letting the traits of both units adjust
 * finalDamage between steps.
 */
using UnityEngine;

public class DAtkResult {

	public DUnit atkUnit;
	public DUnit targetUnit;
	public float atk;
	public float def;
	public float hitProb;
	public float criProb;
	public float criPower;
	public float beforeHpRatio;
	public float afterHpRatio;
	public float finalDamage;
	public bool isValid;
	public bool isHit;
	public bool isCrit;
	public bool isTargetDeath;
	
	public void calcDamage()
	{
		finalDamage = atk - def;
		
		atkUnit.checkTrait (DTrait.CheckType.AfterAtk, this);
		targetUnit.checkTrait (DTrait.CheckType.AfterHit, this);
		
		// 0.3 상수
		if (finalDamage < atk*0.3f) {
			// For example, atk 100 and def 90 give 10, which is raised to 30.
			finalDamage = atk*0.3f;
		}
		
		//유닛 차감 데미지
		targetUnit.checkTrait (DTrait.CheckType.AfterDmgCalc, this);
		
		// 크리틱 계산 (공격자 크리티컬 파워만큼 데미지 증가)
		if (isCrit) {
			// A criPower of 0.5 multiplies the damage by 1.5.
			finalDamage *= 1+criPower;
		}
	}
}
