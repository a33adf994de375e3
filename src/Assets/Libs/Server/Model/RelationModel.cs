/*
 * Holds one level of a relation type, with its stat increases and the gifts it requires.
 * procReqData first builds the display strings through procEffectStr and then parses req_data into
 * gift models and required counts, so a single call to procReqData prepares both. getReqCount
 * reads the counts it stored.
 */
using System.Collections.Generic;
using System;
using System.Text;
using System.Text.RegularExpressions;

public class RelationModel : Bean {
	public string type;
	public int level;
	public int buf_id;
	public string req_data;
	public string effect_str;
	public int inc_atk;
	public int inc_def;
	public int inc_hp;
	public string gift;
	public string gift_name;

	/// <summary>
	/// Null until procReqData sees a non-empty req_data, and kept from an earlier call when
	/// req_data is empty.
	/// </summary>
	public List<GiftModel> reqGiftList;
	/// <summary>
	/// Maps a gift id to its required count.
	/// </summary>
	public Dictionary<int, int> reqGiftCountDict = new Dictionary<int, int>();
	
	public string effectStr1;
	public string effectStr2;
	public string effectNextStr1;
	public string effectNextStr2;
	
	public static void init() {
		setBeanFieldData("relationModel", typeof(RelationModel), new List<string>() {
			"type",
			"level",
			"buf_id",
			"req_data",
			"effect_str",
			"inc_atk",
			"inc_def",
			"inc_hp",
			"gift",
			"gift_name"
		});
	}
	
	public void procReqData() {
		procEffectStr();
		
		// The effect strings are already built at this point, so an empty req_data only skips the
		// gift parsing.
		if (req_data == null || req_data.Length <= 0) {
			return;
		}
		
		reqGiftList = new List<GiftModel>();
		reqGiftCountDict.Clear();
		
		// "12*3,15*1" yields gifts 12 and 15 with counts 3 and 1.
		string[] prog = Regex.Split(req_data, "[,]");
		
		foreach (string prog1 in prog) {
			string[] prog2 = Regex.Split(prog1, "[*]");
			
			int idx = int.Parse(prog2[0]);
			int reqCount = int.Parse(prog2[1]);
			
			GiftModel gift = RelationData.getGift(idx);
			
			reqGiftList.Add(gift);
			
			// A gift id that appears twice in req_data makes Dictionary.Add throw.
			reqGiftCountDict.Add(idx, reqCount);
		}
	}
	
	/// <summary>
	/// Returns 0 for any gift this level does not require.
	/// </summary>
	public int getReqCount(int giftId) {
		if (reqGiftCountDict.ContainsKey(giftId)) {
			return reqGiftCountDict[giftId];
		}

		return 0;
	}
	
	/// <summary>
	/// Builds up to three stat lines in attack, defence, hp order. Each stat gets one line with the
	/// number wrapped in a rich text color tag for effectStr1 and effectStr2, and one plain line
	/// for effectNextStr1 and effectNextStr2. Only the first two lines are kept, so when all three
	/// increases are positive the hp line is dropped.
	/// </summary>
	public void procEffectStr() {
		List<string> strList = new List<string>();
		List<string> nextStrList = new List<string>();

		bool hasEffect = false;
		
		if (inc_atk > 0) {
			StringBuilder buf = new StringBuilder();
			buf.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_ATK"));
			buf.Append("<color=#b61717>+").Append(inc_atk).Append("</color>");
			
			StringBuilder buf2 = new StringBuilder();
			buf2.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_ATK"));
			buf2.Append("+").Append(inc_atk);
						
			strList.Add(buf.ToString());
			nextStrList.Add(buf2.ToString());
			hasEffect = true;
		}

		if (inc_def > 0) {
			StringBuilder buf = new StringBuilder();
			buf.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_DEF"));
			buf.Append("<color=#b61717>+").Append(inc_def).Append("</color>");

			StringBuilder buf2 = new StringBuilder();
			buf2.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_DEF"));
			buf2.Append("+").Append(inc_def);

			strList.Add(buf.ToString());
			nextStrList.Add(buf2.ToString());
			hasEffect = true;
		}
		
		if (inc_hp > 0) {
			StringBuilder buf = new StringBuilder();
			buf.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_HP"));
			buf.Append("<color=#b61717>+").Append(inc_hp).Append("</color>");

			StringBuilder buf2 = new StringBuilder();
			buf2.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_HP"));
			buf2.Append("+").Append(inc_hp);

			strList.Add(buf.ToString());
			nextStrList.Add(buf2.ToString());
			hasEffect = true;
		}
		
		// When this level raises nothing, the stats that the type's last level raises are shown as
		// "+0", taken from RelationData.getRelationModelLast(type). Only the colored list gets
		// these lines, so the effectNext strings are not set in this case.
		if (!hasEffect) {
			int lastAtk = 0;
			int lastDef = 0;
			int lastHp = 0;
			
			RelationModel lastModel = RelationData.getRelationModelLast(type);
			
			lastAtk = lastModel.inc_atk;
			lastDef = lastModel.inc_def;
			lastHp = lastModel.inc_hp;
			
			if (lastAtk > 0) {
				StringBuilder buf = new StringBuilder();
				buf.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_ATK"));
				buf.Append("<color=#b61717>+").Append(0).Append("</color>");
				strList.Add(buf.ToString());
			}
			
			if (lastDef > 0) {
				StringBuilder buf = new StringBuilder();
				buf.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_DEF"));
				buf.Append("<color=#b61717>+").Append(0).Append("</color>");
				strList.Add(buf.ToString());			
			}
			
			if (lastHp > 0) {
				StringBuilder buf = new StringBuilder();
				buf.Append(L.get("ID_PAGE_RELATION_MSG_RELATION_STAT_NAME_HP"));
				buf.Append("<color=#b61717>+").Append(0).Append("</color>");
				strList.Add(buf.ToString());
			}
		}
		
		// Fields are assigned only when a line exists, so fewer lines leave effectStr2 and
		// effectNextStr2 as they were. Example: inc_atk 0, inc_def 5 and inc_hp 10 give effectStr1
		// for defence +5 and effectStr2 for hp +10.
		if (strList.Count > 0) {
			effectStr1 = strList[0];
		}
		
		if (nextStrList.Count > 0) {
			effectNextStr1 = nextStrList[0];
		}
		
		if (strList.Count > 1) {
			effectStr2 = strList[1];
		}
		
		if (nextStrList.Count > 1) {
			effectNextStr2 = nextStrList[1];
		}
	}
}
