/*
 * Bean describing an opponent by id, name, level, char_main, war_key and type; init registers
 * these six names under "warOppo".
 */
using System.Collections.Generic;

public class WarOppo : Bean
{
	public int id;
	public int level;
	public int char_main;
	public string name;
	public string war_key;
	public int type;
	
	public WarOppo () { }

	// 기본 필드 정보 세팅
	public static void init()
	{
		Bean.setBeanFieldData("warOppo", typeof(WarOppo), new System.Collections.Generic.List<string>() {
			"id", "name", "level", "char_main", "war_key", "type"
		});
	}
}
