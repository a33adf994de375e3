/*
 * Bean for a tower NPC's name, desc, type, buf_type, image and max_value; init registers seven
 * names under "towerNpcModel".
 */
using UnityEngine;
using System.Collections.Generic;

class TowerNpcModel : Bean
{
	public int id;
	public string name;
	public string desc;
	public int type;
	public int buf_type;
	public string image;
	public float max_value;

	/// <summary>
	/// Not among the names init registers.
	/// </summary>
	public float tempValue;

	public TowerNpcModel () { }

	public static void init()
	{
		setBeanFieldData("towerNpcModel", typeof(TowerNpcModel), new List<string>()
		{
			"id", "name", "desc", "type", "buf_type", "image", "max_value"
		});
	}
}
