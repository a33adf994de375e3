/*
 * Bean for a tip row whose getTipSprite picks one of ten numbered sprites at random from five
 * atlases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class TipModel : Bean
{
	public int id;
	public int level;
	public string detail;
	public int img;
	
	public TipModel () {}
	
	public static void init()
	{
		Bean.setBeanFieldData("tipModel", typeof(TipModel), new List<string>()
		                      {
			"id", "level", "detail", "img"
		});
	}

	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so idx runs from 1 to 10; idx 7 looks up
	/// atlas "tip4" and sprite "7". The tip's own fields play no part in the choice.
	/// </summary>
	public Sprite getTipSprite()
	{
		int idx = UnityEngine.Random.Range(0, 10) + 1;

		return AtlasMgr.getAtlasSprite( _tip_atlas[idx], idx.ToString());
	}

	/// <summary>
	/// Keys 1 to 10 map in pairs onto five atlas names, so every value getTipSprite can draw has an
	/// entry.
	/// </summary>
	static readonly Dictionary<int, string> _tip_atlas = new Dictionary<int, string>()
	{
		{1, "tip1"},
		{2, "tip1"},
		{3, "tip2"},
		{4, "tip2"},
		{5, "tip3"},
		{6, "tip3"},
		{7, "tip4"},
		{8, "tip4"},
		{9, "tip5"},
		{10, "tip5"},
	};
}
