/*
 * Describes one puzzle's static data, and getBuffValue picks its completion effect from how many
 * pieces are held.
 */
using System.Collections.Generic;

public class PuzzleModel : Bean {
	public int id;
	public int chapter;
	public string name;
	public string effect_desc;
	public string image;
	public int count; //필요 조각 수
	public float effect; //조각완료시 효과
	public string effect_desc2;
	public int count2; //필요 조각 수
	public float effect2; //조각완료시 효과
	
	public string title;
	public int buf_type;

	public static void init() {
		setBeanFieldData("puzzleModel", typeof(PuzzleModel), new List<string>() {
			"id",
			"chapter",
			"name",
			"effect_desc",
			"image",
			"count",
			"effect",
			"effect2",
			"count2",
			"effect_desc2",
			"title",
			"buf_type"
		});
	}
	
	/// <summary>
	/// Only count2 and effect2 are consulted. With count2 at 8, totals 0 to 7 give 0, and 8 or more
	/// give effect2.
	/// </summary>
	public float getBuffValue(int total) {
		float value = 0.0f;
		if (total < count2) {
			value = 0.0f;
		} else if (total >= count2) {
			value = effect2;
		}
		
		return value;
	}
}
