/*
 * Holds one unit's base data, registered under "armyModel" by init, and derives its attack,
 * defence and HP for a given level and reinforcement. Each stat is its base value times a level
 * weight from its table, times the grade's level rate and reinforcement rate from CardData. The
 * Plus variants subtract the unreinforced value to give only what reinforcement adds.
 */
using System.Collections.Generic;

public class ArmyModel : Bean
{
	public int id;
	public string type;
	public int grade;
	public string image;
	public string name1;
	public string name2;
	public string desc;
	public string desc2;
	public string npc_desc;
	public string player_desc;
	public string action_type;
	public int summon_unit;
	public float speed;
	public float attack_speed;
	public float range;
	public float scale;
	public float atk_base;
	public int atk_table;
	public float def_base;
	public int def_table;
	public float hp_base;
	public int hp_table;
	public int trait;
	public int trait2;
	public int trait3;

	public static void init()
	{
		setBeanFieldData("armyModel", typeof(ArmyModel), new List<string>() {
			"id", "type", "grade", "image", "name1", "name2", "desc", "desc2", "npc_desc", "player_desc", "action_type",
			"summon_unit", "speed", "attack_speed", "range", "scale", "atk_base", "atk_table", "def_base", "def_table",
			"hp_base", "hp_table", "trait", "trait2", "trait3"
		});
	}

	// base * weight(level) * card level rate * reinforce rate
	private float getStat(float baseValue, int table, int level, int reinforce)
	{
		// A table of 0 means no weight curve, so the factor is 1.
		float weight = (table == 0) ? 1 : CardData.getWeightValue(table, level);
		return baseValue * weight * CardData.getCardLevelData(grade, level) * CardData.getCardReinData(grade, reinforce);
	}

	public float getAttack(int level, int reinforce)
	{
		return getStat(atk_base, atk_table, level, reinforce);
	}

	public float getDefence(int level, int reinforce)
	{
		return getStat(def_base, def_table, level, reinforce);
	}

	public float getHp(int level, int reinforce)
	{
		return getStat(hp_base, hp_table, level, reinforce);
	}

	// what the reinforcement adds
	public float getAttackPlus(int level, int reinforce)
	{
		// Example: if getAttack(level, 3) is 120 and getAttack(level, 0) is 100, the result is 20.
		// With reinforce 0 it is always 0.
		return getAttack(level, reinforce) - getAttack(level, 0);
	}

	public float getDefencePlus(int level, int reinforce)
	{
		return getDefence(level, reinforce) - getDefence(level, 0);
	}

	public float getHpPlus(int level, int reinforce)
	{
		return getHp(level, reinforce) - getHp(level, 0);
	}
}
