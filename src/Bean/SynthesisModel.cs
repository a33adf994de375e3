/*
 * Bean describing a synthesis option by tab, order, card grade and type, required grade and needed
 * points; init registers its eight field names under "synthesisModel".
 */
using UnityEngine;

class SynthesisModel : Bean
{
	public int id;
	public int tab;
	public int order;
	public string name;
	public int card_grade;
	public string card_type;
	public int req_grade;
	public int need_point;
	
	public SynthesisModel () { }
	
	// 기본 필드 정보 세팅
	public static void init()
	{
		Bean.setBeanFieldData("synthesisModel", typeof(SynthesisModel), new System.Collections.Generic.List<string>() {
			"id", "tab", "order", "name", "card_grade", "card_type", "req_grade", "need_point"
		});
	}
}
