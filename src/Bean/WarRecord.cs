/*
 * Bean for one record against an opponent, holding the opponent's names, grades, attack and win
 * flags and record_at; getGuildName supplies a fallback guild label.
 */
using System.Collections.Generic;

class WarRecord : Bean
{
	public int id;
	public int oppo_id;
	public string oppo_player_name;
	public string oppo_player_image;
	public string oppo_guild_name;
	public int oppo_grade;
	public int oppo_best_grade;
	public int is_attack;
	public int is_win;
	public long record_at;

	public WarRecord() { }

	// 기본 필드 정보 세팅
	public static void init()
	{
		Bean.setBeanFieldData("war_record", typeof(WarRecord), new System.Collections.Generic.List<string>() {
			"id", "oppo_id", "oppo_player_name", "oppo_player_image", "oppo_guild_name", "oppo_grade", "oppo_best_grade", "is_attack", "is_win", "record_at"
		});
	}

	/// <summary>
	/// Returns oppo_guild_name unless it is null or empty, in which case it returns what L.get
	/// gives for the no-guild message key.
	/// </summary>
	public string getGuildName()
	{
		if (oppo_guild_name == null || oppo_guild_name.Length <= 0)
		{
			return L.get("ID_COMMON_CONST_MSG_BATTLE_NO_GUILD");
		}
		return oppo_guild_name;
	}
}
