/*
 * Bean with id, idx and data fields; init hands those three names to setBeanFieldData under
 * "storyModel".
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryModel : Bean
{
	public int id;
	public int idx;
	public string data;
	
	public StoryModel () {}
	
	public static void init()
	{
		setBeanFieldData("storyModel", typeof(StoryModel), new List<string>()
		{
			"id", "idx", "data"
		});
	}
}
