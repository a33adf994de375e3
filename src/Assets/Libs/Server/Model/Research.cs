/*
 * Holds the level a player has reached in one research, identified by research_id.
 */
using System.Collections.Generic;

public class Research : Bean {
	public int research_id;
	public int level;

	public static void init() {
		setBeanFieldData("research", typeof(Research), new List<string>() {
			"research_id",
			"level"
		});
	}
}
