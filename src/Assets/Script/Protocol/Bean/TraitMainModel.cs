/*
 * Bean for a trait entry with scroll and silver counts; init passes its nine field names to
 * setBeanFieldData under "traitMainModel".
 */
using UnityEngine;
using System.Collections.Generic;

public class TraitMainModel : Bean 
{
	public int id;
	public int category; 
	public string name;
	public string title;
	public int trait_id;
	public int atk_scroll;
	public int def_scroll;
	public int support_scroll;
	public int silver;

	public TraitMainModel() { }
	
	 // 기본 필드 정보 세팅
	public static void init()
	{
		// The list names title before name, unlike the declaration order, and every declared field
		// appears exactly once.
		setBeanFieldData("traitMainModel", typeof(TraitMainModel), new List<string>() 
		{ 
			"id", "category", "title", "name", "trait_id", "atk_scroll", "def_scroll", "support_scroll", "silver"
		});
	}
}
