/*
 * Holds a player's tower state and turns its raw fields into display data. Besides the names
 * passed in init, setData collects rank entries from the same XML into a dictionary keyed by rank,
 * and getItemList hands them back sorted. makeBufStr must run before getBufListToQueue, which
 * otherwise returns null. makeSelectNpc rebuilds towerSelectDic from the comma-separated
 * select_npc string. Both makeBufStr and makeSelectNpc look up descriptions through
 * TowerLogic.getTowerNpcModel.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

class PlayerTower : Bean {
	public enum TowerStatus {
		NONE = 0,
		IN,
		DEFEAT,
		WIN
	};
	
	public int status;
	public int start;
	public int last_seq;
	public int cur_seq;
	public int key_point;
	public int reward_chk;
	public int money;
	public int org_money;
	public long init_at;
	public long ladder;
	public int npc_count;
	public string select_npc;

	/// <summary>
	/// Keyed by RankItem.rank, so there is at most one entry per rank, and a later item with the
	/// same rank replaces the earlier one.
	/// </summary>
	private Dictionary<int, RankItem> listRankItemDict = new Dictionary<int, RankItem>();
	/// <summary>
	/// Filled by makeSelectNpc with keys 1, 2, 3 and so on, in the order the entries appear in
	/// select_npc.
	/// </summary>
	public Dictionary<int, TowerNpcModel> towerSelectDic = new Dictionary<int, TowerNpcModel>();

	public int buf1_type;
	public float buf1_value;
	public int buf2_type;
	public float buf2_value;
	public int buf3_type;
	public float buf3_value;
	public int buf4_type;
	public float buf4_value;
	public int buf5_type;
	public float buf5_value;
	public int buf6_type;
	public float buf6_value;
	public int result_type;
	public float result_value;
	
	/// <summary>
	/// Null until makeBufStr runs.
	/// </summary>
	private List<string> bufList;
		
	public static void init() {
		setBeanFieldData("player_tower", typeof(PlayerTower), new List<string>() {
			"status",
			"start",
			"last_seq",
			"cur_seq",
			"key_point",
			"reward_chk",
			"money",
			"org_money",
			"init_at",
			"ladder",
			"npc_count",
			"select_npc",
			"buf1_type", "buf1_value",
			"buf2_type", "buf2_value",
			"buf3_type", "buf3_value",
			"buf4_type", "buf4_value",
			"buf5_type", "buf5_value",
			"buf6_type", "buf6_value",
			"result_type", "result_value"});
	}
	
	public override void setData(XmlNode xml) {
		base.setData(xml);

		ArrayList list = GameData.makeBeanListFromXML<RankItem>(xml);
		// An empty or missing list leaves the ranks from an earlier call in place; only a
		// non-empty list clears the dictionary and refills it.
		if (list != null && list.Count > 0) {
			setItemList(list);
		}
	}
	
	public void setItemList(ArrayList data) {
		listRankItemDict.Clear();
		
		foreach (object one in data) {
			RankItem rank = one as RankItem;
			
			setOne(rank);
		}
	}
	
	public void setOne(RankItem item) {
		if (listRankItemDict.ContainsKey(item.rank)) {
			listRankItemDict[item.rank] = item;
		} else {
			listRankItemDict.Add(item.rank, item);
		}
	}
	
	public RankItem getItemOne(int rank) {
		if (listRankItemDict == null) {
			return null;
		}
		
		if (listRankItemDict.ContainsKey(rank)) {
			return listRankItemDict[rank];
		} else {
			return null;
		}
	}
	
	public List<RankItem> getItemList() {
		List<RankItem> list = new List<RankItem>(listRankItemDict.Values);
		
		if (list != null) {
			// Dictionary values have no defined order, so the list is sorted ascending by rank,
			// with rank 1 first.
			list.Sort(compareRank);
		}
		return list;
	}
	
	private static int compareRank(RankItem one, RankItem two) {
		return one.rank.CompareTo(two.rank);
	}

	/// <summary>
	/// Lists only buffs whose value is above zero, in slot order 1 to 6. Slots 1 to 6 are described
	/// by the tower NPC models with ids 2 to 7, and the bufN_type fields are not consulted. Each
	/// call replaces the previous list.
	/// </summary>
	public void makeBufStr() {
		bufList = new List<string>();
		
		if (buf1_value > 0) {
			bufList.Add(getBufStrDetail(2, buf1_value));
		}
		
		if (buf2_value > 0) {
			bufList.Add(getBufStrDetail(3, buf2_value));
		}
		
		if (buf3_value > 0) {
			bufList.Add(getBufStrDetail(4, buf3_value));
		}
		
		if (buf4_value > 0) {
			bufList.Add(getBufStrDetail(5, buf4_value));
		}
		
		if (buf5_value > 0) {
			bufList.Add(getBufStrDetail(6, buf5_value));
		}
		
		if (buf6_value > 0) {
			bufList.Add(getBufStrDetail(7, buf6_value));
		}
	}
	
	public Queue<string> getBufListToQueue() {
		// Builds a new queue in bufList order on each call, or returns null when makeBufStr has
		// not run or produced no lines.
		if (bufList != null && bufList.Count > 0) {
			Queue<string> queue = new Queue<string>();
			
			foreach (string str in bufList) {
				queue.Enqueue(str);
			}
			
			return queue;
		}
		return null;
	}
	
	public string getBufStrDetail(int bufId, float bValue) {
		StringBuilder buf = new StringBuilder();
		
		TowerNpcModel model = TowerLogic.getTowerNpcModel(bufId);

		// Scales by 100 and truncates toward zero, so 0.25 becomes 25, which then replaces every
		// "$0" in the model's desc.
		int value = (int) (bValue * 100.0f);
		buf.Append(model.desc.Replace("$0", value.ToString()));
		
		return buf.ToString();
	}
	
	public void makeSelectNpc() {
		// Cleared first, so a null or empty select_npc leaves the dictionary empty.
		towerSelectDic.Clear();
		Debug.Log("select_npc = " + select_npc);
		
		if (select_npc == null || select_npc.Length <= 0) {
			return;
		}
		
		// Each entry must hold an integer id and a number separated by '*', or parsing throws.
		string[] npcs = Regex.Split(select_npc, "[,]");
		
		int inputCount = 1;
		
		foreach (string prog in npcs) {
			string[] prog2 = Regex.Split(prog, "[*]");
			
			int idx = int.Parse(prog2[0]);
			// Invariant culture makes '.' the decimal separator whatever the device locale is.
			float value = float.Parse(prog2[1], System.Globalization.CultureInfo.InvariantCulture);
			
			TowerNpcModel model = TowerLogic.getTowerNpcModel(idx);
			
			// Example: "3*0.2,5*0.1" puts model 3 with tempValue 0.2 under key 1 and model 5 with
			// tempValue 0.1 under key 2.
			model.tempValue = value;
			
			Debug.Log("inputCount = " + inputCount);
			towerSelectDic.Add(inputCount, model);
			inputCount++;
		}
	}
}
