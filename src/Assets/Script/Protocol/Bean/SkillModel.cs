/// <summary>
/// cardModel의 skill에 해당
/// </summary>
using System.Collections.Generic;

public class SkillModel : Bean	
{	
	public int id;
	public int awake;
	public string image;
	public string type;	
	public string type2;		// 200 스킬이면 하위타입 표시(200-출격지연)
	public string target;		// 스킬 타겟 ally, enemy, self, cell, lane, all
	public string target_sub;
	public int target_num;		// 스킬 타겟 수
	public string effect;		// ouch, heal, crit, avoid, sup, weak, def
	public string effect2;		// 효과 2
	public float effect_range;	// 스킬 변환치
	public string big_image;
	public string desc;
	public float duration;  	// 스킬 지속시간
	public int w_duration;  	// 스킬 지속시간 가중치
	public float base_num;		// 스킬 공격력, 힐, 치명타 확률 등 기본치
	public int w_base;      	// base_num 가중치
	public float base_num2;		// 스킬 가중치
	public int w_base2;         // base_num2 가중치
	public int summon_unit;		// 소환 카드 ID
	public string detail;
	public string next_detail;

	public SkillModel () { }

	// 기본 필드 정보 세팅 
	public static void init()
	{
		setBeanFieldData("skillModel", typeof(SkillModel), new List<string>() {
			"id", "awake", "image", "type","type2", "target", "target_sub", "target_num", "effect", "effect2", "effect_range", "big_image", "desc", "duration", "w_duration", "base_num" ,"w_base", "base_num2", "w_base2", "summon_unit", "detail", "next_detail" 
		});
	}

	// 가중치 계산 Function
	public float getDuration(int level)
	{
		// A weight id of 0 means no scaling. For example, a duration of 5 with a table weight of
		// 1.2 gives 6.
		float weight1 = (w_duration == 0) ? 1 : CardData.getWeightValue (w_duration, level);
		float ret1 = duration * weight1;

		return ret1;
	}

	public float getEffectNum(int level)
	{
		// Same rule as getDuration: w_base 0 returns base_num unscaled.
		float weight1 = (w_base == 0) ? 1 : CardData.getWeightValue (w_base, level);

		float ret1 = base_num * weight1;
		return ret1;
	}

	public float getEffectNum2(int level)
	{
		// Same rule for the second value: w_base2 0 returns base_num2 unscaled.
		float weight1 = (w_base2 == 0) ? 1 : CardData.getWeightValue (w_base2, level);
		
		float ret1 = base_num2 * weight1;
		return ret1;
	}

	// chkFloat : true 소수점 2자리까지, false - 정수로만 표시
	public int getEffectNumType(int level, bool chkFloat)
	{
		// What the result shows depends on awake. 0 scales base_num by w_base, 1 returns level
		// itself, 2 uses the summoned unit's attack. Any other value gives 0.
		float ret = 0;
		float weight1 = 0;

		if (awake == 0)
		{
			weight1 = (w_base == 0) ? 1 : CardData.getWeightValue(w_base, level);

			ret = (base_num *1) * weight1;
		}
		else if (awake == 1)
		{
			return level;
		}
		else if (awake == 2)
		{
			// Returns 0 when there is no summon unit or its army model is missing.
			if (summon_unit <= 0) return 0;

			ArmyModel model = CardData.getArmyModel(summon_unit);
			if (model == null)
				return 0;

			// For awake 2 the caller's chkFloat is overridden. Only an atk_base strictly between 0
			// and 1 is shown in hundredths.
			if (model.atk_base > 0.0f && model.atk_base < 1.0f)
			{
				chkFloat = true;
			}
			else
			{
				chkFloat = false;
			}

			weight1 = (model.atk_table == 0) ? 1 : CardData.getWeightValue(model.atk_table, level);

			ret = (model.atk_base *1) * weight1;
		}
			
		int num = 0;

		// Both casts truncate toward zero. For example, 1.234 becomes 123 here and 1 in the
		// integer branch.
		if (chkFloat)
		{
			//소수점 세번째가 반올림된 결과를 두번째 덧셈에 의미 있게 보여주기 위한 조치.
			num = (int)(ret * 100.0f);
		}
		else
		{
			num = (int)(ret);
		}


		return num;
	}
}
