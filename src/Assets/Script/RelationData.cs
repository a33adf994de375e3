/*
 * Keeps gift definitions, relation definitions and the player's gifts in static tables, and
 * attaches script lines to card models. Relation models are stored by type and level, with a
 * separate record of the last model loaded per type. procRelation and procScript are second passes
 * that must follow setRelationModel and setScriptModel, and procScript also needs the card models
 * loaded. Player gifts are merged by gift_id, and giftUpdater lets screens refresh when
 * runGiftUpdater is called.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


class RelationData {
    private static Dictionary<int, GiftModel> giftModelDict = new Dictionary<int, GiftModel>();

    private static Dictionary<string, Dictionary<int, RelationModel>> relationModelDict = new Dictionary<string, Dictionary<int, RelationModel>>();
    private static Dictionary<int, Gift> giftDict = new Dictionary<int, Gift>();
    
    // 최종 relationModel
    private static Dictionary<string, RelationModel> relationLastModelDict = new Dictionary<string, RelationModel>();
    private static List<RelationModel> relationList = null;
    private static List<ScriptModel> scriptList = null;

    public static event System.Action giftUpdater = null;

    /// <summary>
    /// A repeated gift id throws from Dictionary.Add.
    /// </summary>
    public static void setGiftModel(ArrayList data){
        giftModelDict.Clear();
        foreach(object obj in data){
            GiftModel gm = obj as GiftModel;
            giftModelDict.Add(gm.id, gm);
        }
    }

    public static GiftModel getGift(int id){
        if(giftModelDict.ContainsKey(id)){
            return giftModelDict[id];
        }
        return null;
    }
    
    public static void setScriptModel(ArrayList data){
        scriptList = new List<ScriptModel>();
        foreach(object obj in data){
            ScriptModel sm = obj as ScriptModel;
            scriptList.Add(sm);
        }
    }

    /// <summary>
    /// Each script goes to the ScriptManager of its card model, which is created on first use;
    /// scripts whose card_id has no model are skipped.
    /// </summary>
    public static void procScript(){
        if(scriptList == null || scriptList.Count <= 0){
            return;
        }
        foreach(ScriptModel sm in scriptList){
            int cardId = sm.card_id;
            CardModel cm = CardData.getModel(cardId);
            if(cm != null){
                if(cm.scriptMan == null){
                    cm.scriptMan = new ScriptManager();
                }
                cm.scriptMan.addScript(sm);
            }
        }
    }

    /// <summary>
    /// A repeated level within one type throws. The last-model entry is overwritten on every row,
    /// so it holds the last row of each type in input order, which is the highest level only if the
    /// data comes sorted that way.
    /// </summary>
    public static void setRelationModel(ArrayList data){
        relationModelDict.Clear();
        relationLastModelDict.Clear();
        relationList = new List<RelationModel>();
        foreach(object obj in data){
            RelationModel rm = obj as RelationModel;
            relationList.Add(rm);
            string type = rm.type;
			int level = rm.level;
			if(relationModelDict.ContainsKey(type)){
				Dictionary<int, RelationModel> rInDic = relationModelDict[type];
				rInDic.Add(level, rm);
			}else{
				Dictionary<int, RelationModel> rInDic = new Dictionary<int, RelationModel>();
				rInDic.Add(level, rm);
				relationModelDict.Add(type, rInDic);
			}
            if(relationLastModelDict.ContainsKey(type)){
                relationLastModelDict[type] = rm;
            }else{
                relationLastModelDict.Add(type, rm);
            }
		}
    }

    /// <summary>
    /// Runs procReqData on every relation model in load order; before setRelationModel it does
    /// nothing.
    /// </summary>
    public static void procRelation(){
        if(relationList == null || relationList.Count <= 0){
            return;
        }

        foreach(RelationModel rm in relationList){
            rm.procReqData();
        }
    }

	public static RelationModel getRelationModel(string type, int level){
		if(relationModelDict.ContainsKey(type)){
			if(relationModelDict[type].ContainsKey(level)){
				return relationModelDict[type][level];
			}
		}
		return null;
	}

	public static RelationModel getRelationModelLast(string type){
        if(relationLastModelDict.ContainsKey(type)){
            return relationLastModelDict[type];
        }
        return null;
	}

    /// <summary>
    /// isFirst clears the stored gifts; otherwise entries merge by gift_id, later ones replacing
    /// earlier ones.
    /// </summary>
    public static void setGiftList(ArrayList data, bool isFirst = false){
        if(isFirst){
            giftDict.Clear();
        }
        foreach(object obj in data){
            Gift gift = obj as Gift;
            setGiftOne(gift);
        }
    }

    public static void setGiftOne(Gift gift){
        if(giftDict.ContainsKey(gift.gift_id)){
            giftDict[gift.gift_id] = gift;
        }else{
            giftDict.Add(gift.gift_id, gift);
        }
    }

    public static Gift getGiftOne(int id){
        if(giftDict.ContainsKey(id)){
            return giftDict[id];
        }
        return null;
    }

	public static void runGiftUpdater(){
		if(giftUpdater != null){
			giftUpdater();
		}
	}
}
