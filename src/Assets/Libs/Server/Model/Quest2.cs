/*
 * Holds one quest's state and reads its progress. getCurValue returns max_count once state is 2 or
 * more, and the stored count when cond_type is "count". Otherwise it looks up the live value named
 * by cond in player, tower, collection, shop, guild, card or research data, using value1 and
 * value2 as parameters where needed, and caps the result at max_count.
 */
using System.Collections.Generic;

public class Quest2 : Bean {
	public int group_id;
	public string type;
	public int idx;
	public int state;
	public int count;
	public string name;
	public string detail;
	public string reward;
	public int silver;
	public int exp;
	public string cond;
	public string cond_type;
	public string end_type;
	public int value1;
	public int value2;
	public int max_count;
	public int group_req;
	public string group_reward;
	public int group_count;
	public int qcode;
	public int script1;
	public int script2;

	public static void init() {
		setBeanFieldData("quest2", typeof(Quest2), new List<string>() {
			"group_id",
			"type",
			"idx",
			"state",
			"count",
			"name",
			"detail",
			"reward",
			"silver",
			"exp",
			"cond",
			"cond_type",
			"end_type",
			"value1",
			"value2",
			"max_count",
			"group_req",
			"group_reward",
			"group_count",
			"qcode",
			"script1", "script2"
		});
	}

	public int getCurValue() {
		if (state >= 2) {
			return max_count;
		}

		// This path returns count without capping it at max_count.
		if (cond_type == "count") {
			return count;
		}

		// Stays 0 for an unrecognized cond, or when the source it reads is not loaded.
		int val = 0;
		
		if (cond == "reach_quest2_count") {
			if (Quest2Data.playerQuest2 != null) {
				val = Quest2Data.playerQuest2.daily_count;
			}
		} else if (cond == "reach_player_level") {
			val = PlayerData.player.level;
		} else if (cond == "reach_tower_level") {
			PlayerTower playerTower = TowerLogic.playerTower;
			
			if (playerTower != null) {
				val = playerTower.last_seq;
			}
		} else if (cond == "reach_puzzle_count") {
			
			// With value1 above zero, the value is 1 when that puzzle is complete and 0 if not;
			// otherwise it is CollectionData.getPuzzleTotalCount.
			if (value1 > 0) {
				if (CollectionData.getPuzzleCompleteChk(value1)) {
					val = 1;
				}
			} else {
				val = CollectionData.getPuzzleTotalCount();
			}
		} else if (cond == "reach_shop_level") {
			val = ShopData.getShopLevel(value1);
		} else if (cond == "reach_guild_level") {
			// Needs both a guild id and loaded guild data; otherwise the value stays 0.
			if (PlayerData.player.guild_id > 0 && GuildData.guild != null) {
				val = GuildData.guild.level;
			}
		} else if (cond == "reach_card_level") {
			val = CardData.getSelectGradeLevel(value1, value2);
		} else if (cond == "reach_card_level_max") {
			val = CardData.getSelectGradeMaxLevel(value1);
		} else if (cond == "reach_card_relation") {
			val = CardData.getSelectRelationLevel(value2);
		} else if (cond == "reach_research_level") {
			val = ResearchData.getChkLevelResearch(value1);
		} else if (cond == "reach_deploy") {
			val = CardData.getDeployByCount();
		} else if (cond == "reach_card_relation_max") {
			val = CardData.getSelectRelationLevelMax();
		} else if (cond == "reach_collection_count") {
			val = CollectionData.getCollectionCardCompleteCount();
		} else if (cond == "reach_card_reinforce") {
			val = CardData.getSelectGradeReinforce(value1, value2);
		} else if (cond == "reach_card_reinforce_max") {
			val = CardData.getSelectGradeMaxReinforce(value1);
		}

		// For example, player level 15 against max_count 10 gives 10.
		if (val >= max_count) {
			val = max_count;
		}
		return val;
	}
	
	public int getMaxValue() {
		return max_count;
	}
}
