/*
 * Bean holding a tower's id, money, name, reward fields, req_key, intro, notice and last; init
 * registers all nine under "towerModel", listing reward_name last although it is declared fifth.
 */
using UnityEngine;
using System.Collections.Generic;

class TowerModel : Bean
{
	public int id;				//	1,
	public int money;			//	20,
	public string name;			//	0,
	public string reward;		//	0,
	public string reward_name;

	public int req_key;			//	10,
	public string intro;			//	0,
	public string notice;			//	0,
	public int last;				//	1
	
	public TowerModel () { }
	
	public static void init()
	{
		Bean.setBeanFieldData("towerModel", typeof(TowerModel), new System.Collections.Generic.List<string>() {
			"id", "money", "name", "reward", "req_key", "intro", "notice", "last", "reward_name"
		});
	}
}
