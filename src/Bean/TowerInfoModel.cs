/*
 * Bean for one tower entry whose monster string procMonster turns into MonsterInfo records, each
 * carrying the CardModel looked up when it is built; StageModel builds the same records from its
 * own monster string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

class TowerInfoModel : Bean
{
	public class MonsterInfo
	{
		public int cardId;
		public int level;
		public int count;
		
		public CardModel model;
		
		public MonsterInfo(int cardId, int level, int count)
		{
			this.cardId = cardId;
			this.level = level;
			this.count = count;
			
			// Fetched once at construction; model holds whatever CardData.getModel returns for
			// cardId.
			model = CardData.getModel(cardId);
		}
	}
	

	public int tower_id; //TowerModel.id와 동일하게 세팅되어 있어 신경안써도 됨..... ㅜㅜ
	public int seq;
	public string name;
	public string monster;
	public int npc_type;
	public int npc_id;
	public int map_tile;
	public int map_length;
	public int enemy_castle;
	public string gen_script;
	public int money;
	public int medal;
	public int silver;

	public List<MonsterInfo>monsterList;

	public TowerInfoModel () { }
	
	public static void init()
	{
		Bean.setBeanFieldData("towerInfoModel", typeof(TowerInfoModel), new System.Collections.Generic.List<string>() {
			"tower_id", "seq", "name", "monster", "npc_type", "npc_id", "map_tile", "map_length", "enemy_castle", "gen_script", "money", "medal", "silver"
		});
	}

	/// <summary>
	/// Replaces monsterList on every call and leaves it empty when monster is null or empty.
	/// Entries are space-separated "cardId*level*count", so "1111*2*3 2222*1*0" yields (1111,2,3)
	/// and (2222,1,0).
	/// </summary>
	public void procMonster()
	{
		monsterList = new List<MonsterInfo>();
		if (monster == null ||
		    monster.Length <= 0) return;
		
		string[] split = Regex.Split(monster, "[ ]");
		
		foreach(string one in split)
		{
			string[] split2 = Regex.Split(one, "[*]");
			// Entries with fewer than three parts, including the blank entries that doubled spaces
			// produce, are skipped; any parts past the third are ignored.
			if (split2.Length < 3) continue;
			
			// Int32.Parse throws on non-numeric text, which ends the parse with only the entries
			// added so far in monsterList.
			int cardId = Int32.Parse (split2[0]);
			int level = Int32.Parse (split2[1]);
			int count = Int32.Parse (split2[2]);
			
			if (cardId == 0) continue;
			
			MonsterInfo info = new MonsterInfo(cardId, level, count);
			monsterList.Add(info);
		}
	}
}
