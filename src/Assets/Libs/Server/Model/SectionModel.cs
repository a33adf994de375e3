/*
 * Describes a map section. makeRegion fills region_x and region_y from map_info; neither is among
 * the names passed in init.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class SectionModel : Bean {
	public int id;
	public int type;
	public string name;
	public string desc;
	public string image;
	public string map_info;
	public int map_id;
	public int region_x;
	public int region_y;
	public int map_x;
	public int map_y;
	public int idx;
	public int puzzle_id;
	public int req_section;

	public static void init() {
		setBeanFieldData("sectionModel", typeof(SectionModel), new List<string>() {
			"id",
			"type",
			"name",
			"desc",
			"image",
			"map_info",
			"map_id",
			"map_x",
			"map_y",
			"idx",
			"puzzle_id",
			"req_section"
		});
	}

	/// <summary>
	/// "3 7" gives region_x 3 and region_y 7. map_info must be non-null and hold at least two
	/// space-separated integers, or splitting or parsing throws.
	/// </summary>
	public void makeRegion() {
		string[] map_infos = Regex.Split(map_info, "[ ]");
		region_x = int.Parse(map_infos[0]);
		region_y = int.Parse(map_infos[1]);
	}
}
