/*
 * Bean pairing a synthesis_id with a point value; init registers both names with setBeanFieldData
 * under "synthesis".
 */
using UnityEngine;

class Synthesis : Bean
{
	public int synthesis_id;
	public int point;
	
	public Synthesis () { }

	// 기본 필드 정보 세팅
	public static void init()
	{
		Bean.setBeanFieldData("synthesis", typeof(Synthesis), new System.Collections.Generic.List<string>() {
			"synthesis_id", "point"
		});
	}
}
