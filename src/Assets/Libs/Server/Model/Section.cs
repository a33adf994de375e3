/*
 * Holds a player's progress in one map section. stage_reward holds one digit per stage, and
 * view_new is a digit string read the same way. The model property looks up the SectionModel for
 * section_id on each access.
 */
using System.Collections.Generic;

public class Section : Bean {
	public int section_id;
	public string stage_reward;
	public int is_new;
	public string view_new;
	
	/// <summary>
	/// Defaults to 10 and is not among the names passed in init.
	/// </summary>
	public int totalCount = 10;

	public static void init() {
		setBeanFieldData("section", typeof(Section), new List<string>() {
			"section_id",
			"stage_reward",
			"is_new",
			"view_new"
		});
	}

	public SectionModel model {
		get { return MapData.getSectionModel(section_id); }
	}

	public int getClearTotal() {
		if (stage_reward == null || stage_reward.Length <= 0) {
			return 0;
		}
		
		int n = 0;

		// "3210000000" totals 6, and a non-digit character counts as -1.
		foreach (char c in stage_reward.ToCharArray()) {
			n += (int)char.GetNumericValue(c);
		}

		return n;
	}

	/// <summary>
	/// idx must be within stage_reward's length, or indexing throws; a null or empty string gives
	/// 0.
	/// </summary>
	public int getSatgeInfo(int idx) {
		if (stage_reward == null || stage_reward.Length <= 0) {
			return 0;
		}
		
		char[] array = stage_reward.ToCharArray();
		
		char v = array[idx];
		int n = (int)char.GetNumericValue(v);
		
		return n;
	}
	
	/// <summary>
	/// Same reading as getSatgeInfo, applied to view_new.
	/// </summary>
	public int getViewInfo(int idx) {
		if (view_new == null || view_new.Length <= 0) {
			return 0;
		}
		
		char[] array = view_new.ToCharArray();
		
		char v = array[idx];
		int n = (int)char.GetNumericValue(v);
		
		return n;
	}
}
