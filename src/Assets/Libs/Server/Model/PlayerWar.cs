/*
 * Holds a player's war mode state. status picks which of two grade tracks is current, and
 * makeRemainTime derives a countdown for the next bp refill from bp_update_at. bp_update_remain is
 * computed here and is not among the names passed in init.
 */
using System.Collections.Generic;

class PlayerWar : Bean {
	public int status;
	public int grade1;
	public int grade2;
	public int point1;
	public int prev_point1;
	public int prev_grade_point1;
	public int next_grade_point1;
	public int point2;
	public int prev_point2;
	public int prev_grade_point2;
	public int next_grade_point2;
	public int oppo1;
	public int oppo2;
	public int prev_grade;
	public int status_changed;
	public int bp;
	/// <summary>
	/// Defaults to 10, and is also among the names passed in init.
	/// </summary>
	public int max_bp = 10;
	public int bp_update_remain;
	public long bp_update_at;
	public long refresh_at;
	public int refresh_remain;

	public static void init() {
		setBeanFieldData("player_war", typeof(PlayerWar), new List<string>() {
			"status",
			"grade1",
			"grade2",
			"point1",
			"prev_point1",
			"prev_grade_point1",
			"next_grade_point1",
			"point2",
			"prev_point2",
			"prev_grade_point2",
			"next_grade_point2",
			"oppo1",
			"oppo2",
			"prev_grade",
			"status_changed",
			"bp", "max_bp", "bp_update_at", "refresh_at"
		});
	}

	/// <summary>
	/// Status 1 uses grade1, status 2 uses grade2, and any other status falls back to grade model
	/// 1.
	/// </summary>
	public WarGrade getCurWarGrade() {
		WarGrade model = null;
		
		if (status == 1) {
			model = WarData.getWarGradeModel(grade1);
		} else if (status == 2) {
			model = WarData.getWarGradeModel(grade2);
		} else {
			model = WarData.getWarGradeModel(1);
		}
		return model;
	}

	public void makeRemainTime() {
		// -1 marks that no countdown applies, both here when bp is full and below when no update
		// time is known.
		if (bp >= max_bp) {
			bp_update_remain = -1;
			return;
		}
		
		if (bp_update_at > 0) {
			
			bp_update_remain = ClientTime.getRemainTime(bp_update_at);
			
			// Adds 1800 to what getRemainTime returns, so a result of -600 gives 1200; a sum of
			// zero or less becomes -1.
			int totalRemainTime = 1800 + bp_update_remain;
			
			if (totalRemainTime <= 0) {
				bp_update_remain = -1;
			} else {
				bp_update_remain = totalRemainTime;
			}
		} else {
			bp_update_remain = -1;
		}
	}
}
