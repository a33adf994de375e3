/*
 * One ranking entry; PlayerTower keys these by rank.
 */
using System.Collections.Generic;

internal class RankItem : Bean {
	public int id;
	public int rank;
	public string name;
	public long value;

	public static void init() {
		setBeanFieldData("rank_item", typeof(RankItem), new List<string>() {
			"id",
			"rank",
			"name",
			"value"
		});
	}
}
