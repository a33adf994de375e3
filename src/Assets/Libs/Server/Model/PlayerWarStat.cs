/*
 * Holds one player's war record summary, and getGuildName supplies a localized placeholder when
 * the player has no guild name.
 */
using System.Collections.Generic;

internal class PlayerWarStat : Bean {
	public int id;
	public string name;
	public string image;
	public string guild_name;
	public int best_grade;
	public string best_war_key;

	public static void init() {
		setBeanFieldData("player_war_stat", typeof(PlayerWarStat), new List<string>() {
			"id",
			"name",
			"image",
			"guild_name",
			"best_grade",
			"best_war_key"
		});
	}

	public string getGuildName() {
		// Both null and empty count as having no guild.
		if (guild_name == null || guild_name.Length <= 0) {
			return L.get("ID_COMMON_CONST_MSG_BATTLE_NO_GUILD");
		}
		
		return guild_name;
	}
}
