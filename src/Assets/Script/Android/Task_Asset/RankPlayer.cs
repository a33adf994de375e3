/*
 * Holds one ranking entry and, through init, registers its field names in a fixed order with Bean
 * under the key rank_player.
 */
using UnityEngine;
using System.Collections.Generic;

internal class RankPlayer : Bean
{
	public int id = 0;

	public int level = 0;

	public string name;

	public string guild_name;

	public int rank = 0;

	public long ladder = 0;

	public int img_main = 0;

	public static void init()
	{
		setBeanFieldData("rank_player", typeof(RankPlayer), new List<string>()
		{
			"id",
			"name",
			"level",
			"guild_name",
			"rank",
			"ladder",
			"img_main"
		});
	}
}
