/*
 * Describes one search entry with its difficulty, use time, silver value and four pairs of slot
 * conditions and descriptions, registered under "searchModel".
 */
using System.Collections.Generic;

internal class SearchModel : Bean {
	public int id;
	public string name;
	public string image;
	public int difficult;
	public int use_time;
	public string slot_cond1;
	public string slot_cond2;
	public string slot_cond3;
	public string slot_cond4;
	public string slot_desc1;
	public string slot_desc2;
	public string slot_desc3;
	public string slot_desc4;
	public int silver;

	public static void init() {
		setBeanFieldData("searchModel", typeof(SearchModel), new List<string>() {
			"id",
			"name",
			"image",
			"difficult",
			"use_time",
			"slot_cond1",
			"slot_cond2",
			"slot_cond3",
			"slot_cond4",
			"slot_desc1",
			"slot_desc2",
			"slot_desc3",
			"slot_desc4",
			"silver"
		});
	}
}
