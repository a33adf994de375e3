/*
 * Holds a quest's static text and reward strings together with its group name and two script
 * fields, registered under "quest2Model".
 */
using System.Collections.Generic;

internal class Quest2Model : Bean {
	public int group_id;
	public int idx;
	public string group_name;
	public string name;
	public string detail;
	public string reward;
	public string group_reward;
	public int script1;
	public int script2;
	

	public static void init() {
		setBeanFieldData("quest2Model", typeof(Quest2Model), new List<string>() {
			"group_id",
			"idx",
			"name",
			"group_name",
			"detail",
			"reward",
			"group_reward",
			"script1", "script2"
		});
	}
}
