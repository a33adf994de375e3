using UnityEngine;

public class DBuff {

	public string type;
	public DUnit.Stat stat;
	public float duration;
	public float eff;
	public DTrait trait;

	public DBuff(){}
	
	public DBuff(string type, DUnit.Stat stat, float duration, float eff, DTrait trait = null)
	{
		this.type = type;
		this.stat = stat; // 연관 스탯 (hp, atk, crit, hit, dodge, def, speed)

		if (duration > 0){
			// Stored as an absolute end time: t 12 plus duration 5 ends at 17.
			this.duration = DefenceStage.t+duration;
		}// 러닝타임 + 지속시간
		else{
			// A zero or negative duration never ends.
			this.duration = -1;
		}
		this.eff = eff;

		if (trait != null){
			trait.curNest ++; // 현재 발동 중첩 수
			this.trait = trait;
		}
	}

	public bool isBuffEnd()
	{
		if (duration == -1) {
			return false;
		}
		
		bool result = (DefenceStage.t >= duration) ? true:false;
		
		if (result && trait != null){
			// This runs on every call that returns true, so check an ended buff only once.
			trait.curNest --; // 시간 종료시 중첩수 감소
		}
		
		return result;
	}
	
	public bool isBaseBuffEnd()
	{
		// Needs a non-null trait.
		DUnit u = trait.getUnit ();
		if (u == null || u.getState() == DUnit.UnitState.Die)
			return true;

		// 기반 유닛이 살아있는가?
		//    YES ==> 계속 원상복구를 유지한다
		//    NO ==> 중첩이 유지되지 않는 버프들을 해제
		return false;
	}
}
