/*
 * Loads sprite sheets from Resources and looks sprites up by atlas key and sprite name. The tables
 * map a small integer, such as a grade, army type or level digit, to a sprite name. The helper
 * getters turn that integer into a name and then call getAtlasSprite. init must run before any
 * lookup, since the sprite cache starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

internal class AtlasMgr
{
	// 데이터 테이블
	static public readonly Dictionary<string, string> _atlas_data = new Dictionary<string, string>() 
	{
	 		{"card_main", "UI/atlas/card_syn"},
			{"main", "UI/atlas/main"},
			{"popup1", "UI/atlas/popup1"},
			{"popup2", "UI/atlas/popup2"},
			{"tip1", "UI/atlas/tip1"},
			{"tip2", "UI/atlas/tip2"},
			{"tip3", "UI/atlas/tip3"},
			{"tip4", "UI/atlas/tip4"},
			{"tip5", "UI/atlas/tip5"}
	 };
	
		static public readonly Dictionary<int, string> _grade_bg_name = new Dictionary<int, string>() 
		{
	 		{0, "1"},
			{1, "2"},
			{2, "3"},
			{3, "4"},
			{4, "5"}
	 	};
		
		static public readonly Dictionary<int, string> _out_frame_name = new Dictionary<int, string>() 
		{
	 		{0, "info_1"},
			{1, "info_2"},
			{2, "info_3"},
			{3, "info_4"},
			{4, "info_5"}
	 	};		
				
		static public readonly Dictionary<int, string> _army_icon_name = new Dictionary<int, string> ()
		{
			{0, "skill"},
			{1, "sword"},
			{2, "horse"},
			{3, "spear"},
			{4, "bow"},
			{5, "magic"},
			{6, "shield"},
			{7, "car"}			 	
		};
		
		static public readonly Dictionary<int, string> _out_frame_deploy_name = new Dictionary<int, string>() 
		{
	 		{0, "deploy1"},
			{1, "deploy2"},
			{2, "deploy3"},
			{3, "deploy4"},
			{4, "deploy5"}
	 	};
		
		static public readonly Dictionary<int, string> _main_level_num = new Dictionary<int, string>() 
		{
				{0, "Main-Level-0"},
				{1, "Main-Level-1"},			
				{2, "Main-Level-2"},
				{3, "Main-Level-3"},
				{4, "Main-Level-4"},
				{5, "Main-Level-5"},
				{6, "Main-Level-6"},
				{7, "Main-Level-7"},
				{8, "Main-Level-8"},
				{9, "Main-Level-9"}
		};
	
	/// <summary>
	/// Maps each atlas key to its sprite-name-to-Sprite map; init fills it.
	/// </summary>
	static private Dictionary<string, Dictionary<string, Sprite>> _sprite_dic = new Dictionary<string, Dictionary<string, Sprite>>();
	
	public static void init() {
		
		// Clearing first lets init run again without duplicate-key errors on _sprite_dic.
		_sprite_dic.Clear ();
		
		//counting
		int _cnt = _atlas_data.Count;
		int _i = 0, _b = 0;
		
		foreach (string s in _atlas_data.Keys) {
			string _detail_res_path = _atlas_data[s];	
			
			//add dic
			Dictionary<string, Sprite> _temp = new Dictionary<string, Sprite> ();
			// Loads every Sprite under the path, so a missing path leaves an empty map for that
			// key. Two sprites with the same name in one path make Add throw.
			Sprite[] _texs = Resources.LoadAll<Sprite>(_detail_res_path);
			_b = _texs.Length;
			for (int i = 0; i<_b; ++i) {
				_temp.Add (_texs[i].name, _texs[i]);
			}

			_sprite_dic.Add (s, _temp);
		}		
	}
	
	public static Sprite getAtlasSprite(string key, string name) {
		
		// An unknown atlas key gives null, but an unknown sprite name in a known atlas makes the
		// dictionary indexer throw.
		if (! _sprite_dic.ContainsKey (key))
			return null;
		
		return _sprite_dic [key] [name];
	}
	
	/// <summary>
	/// For example, grade 2 maps to sprite "3" in the given atlas; grades outside 0-4 give null.
	/// </summary>
	public static Sprite getSpriteGradeBg(string key, int grade) {
		
		if (! _grade_bg_name.ContainsKey (grade))
			return null;
				
		return getAtlasSprite (key, _grade_bg_name [grade]);
	}
	
	public static Sprite getSpriteFrame(string key, int grade) {
		if (! _out_frame_name.ContainsKey (grade))
			return null;
		
		return getAtlasSprite (key, _out_frame_name [grade]);
	}
	
	/// <summary>
	/// Indexes 0-7 map to army icon names; any other index gives null.
	/// </summary>
	public static Sprite getSpriteArmyIcon(string key, int idx) {
		if (! _army_icon_name.ContainsKey (idx))
		    return null;
			
		return getAtlasSprite (key, _army_icon_name [idx]);
	}
	
	public static Sprite getSpriteFrameDeploy(string key, int grade) {
		if (! _out_frame_deploy_name.ContainsKey (grade))
			return null;
		
		return getAtlasSprite (key, _out_frame_deploy_name [grade]);	
	}
	
	/// <summary>
	/// Accepts single digits 0-9 only.
	/// </summary>
	public static Sprite getSpriteLevelNum(string key, int num) {
		if(! _main_level_num.ContainsKey (num))
			return null;
		
		return getAtlasSprite (key, _main_level_num [num]);
	}	
}
