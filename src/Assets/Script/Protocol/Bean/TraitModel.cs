/*
 * Bean for a trait's condition, type, target, two effects with values, duration and nest and apply
 * limits; init passes seventeen field names to setBeanFieldData under "traitModel".
 */
using System.Collections.Generic;

public class TraitModel : Bean 
{
	public int id;
	public string name;
	public string image;
	public string desc;
	public string check;
	public string cond;
	public float cond_value;
	public string type;
	public string target;
	public string effect1;
	public float value1;
	public string effect2;
	public float value2;
	public float duration;
	public int max_nest;
	public int max_apply;
	public int category;

	/// <summary>
	/// lockIdx is the only declared field not among the names init registers.
	/// </summary>
	public int lockIdx; // -1 잠금해제, -2 잠금, >=0 잠금

	public TraitModel() { }
	
	 // 기본 필드 정보 세팅
	public static void init()
	{
		setBeanFieldData("traitModel", typeof(TraitModel), new List<string>() 
		{ 
			"id", "name", "image", "desc", "check", "cond", "cond_value", "type", "target", "effect1", "value1", "effect2", "value2", "duration", "max_nest", "max_apply", "category"
		});
	}
}
