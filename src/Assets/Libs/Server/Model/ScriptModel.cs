/*
 * One line of a card's dialog script, with its dialog text, state, position and imo fields,
 * registered under "scriptModel".
 */
using System.Collections.Generic;

public class ScriptModel : Bean {
	public int card_id;
	public int type;
	public int idx; //카드스크립트에서 순서
	public int req_level; //요구레벨
	public string dialog;
	public string state; //L C D
	public string pos;
	public int imo;

	public static void init() {
		setBeanFieldData("scriptModel", typeof(ScriptModel), new List<string>() {
			"card_id",
			"type",
			"idx",
			"req_level",
			"dialog",
			"state",
			"pos",
			"imo"
		});
	}
}
