/*
 * Bean for one grade row with its next_point, medal, next_grade and reward_grade; init registers
 * the five names under "war_grade".
 */
using System.Collections.Generic;

class WarGrade : Bean
{
	public int grade;
	public int next_point;
	public int medal;
	public int next_grade;
	public int reward_grade;
	
	public WarGrade () { }

	// 기본 필드 정보 세팅
	public static void init()
	{
		Bean.setBeanFieldData("war_grade", typeof(WarGrade), new System.Collections.Generic.List<string>() {
			"grade", "next_point", "medal", "next_grade", "reward_grade"
		});
	}
}
