/*
 * Keeps research definitions and the player's research progress. setModel builds three views of
 * the same rows: the first model per research id, models by id and level, and the highest level
 * per id. The player side is merged by research_id and announced through onResearchUpdater. The
 * level queries over player research feed other checks, such as the quest reach_research_level
 * condition.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class ResearchData {
    
    // static id, index(==level), model
    // researchLevelDict[id][index(level)] = model
    static public Dictionary<int, ResearchModel> researchDict = new Dictionary<int, ResearchModel>();
    static private Dictionary<int, Dictionary<int, ResearchModel>> researchLevelDict = new Dictionary<int, Dictionary<int, ResearchModel>>();
    /// <summary>
    /// Highest level seen per research id; rows at levels 1, 2 and 3 for id 5 give 5 -&gt; 3.
    /// </summary>
    static public Dictionary<int, int> researchMaxLevelDict = new Dictionary<int, int>();
    // researchDict[id] = model
    // researchMaxLevelDict[id] = maxLevel;
    
    static private Dictionary<int, Research> playerResearchDict = new Dictionary<int, Research>();
    // playerResearchDict[id]
    
    public static event System.Action onResearchUpdater = null;
    public static System.Action callback = null;
    public static System.Action<int> researchCompleteCallback = null;

    /// <summary>
    /// Every row must be a ResearchModel, and a repeated level for one id throws from
    /// Dictionary.Add. researchDict keeps the first row of each id, which is not necessarily the
    /// lowest level.
    /// </summary>
    public static void setModel(ArrayList data){
        researchDict.Clear();
        researchLevelDict.Clear();
        researchMaxLevelDict.Clear();
        foreach(object obj in data){
            ResearchModel rm = obj as ResearchModel;
            int level = rm.level;
            int id = rm.research_id;
            
            
            // kind map
            if(!researchDict.ContainsKey(id)){
                researchDict.Add(id, rm);
            }
            // id, level, model
            if(researchLevelDict.ContainsKey(id)){
                Dictionary<int, ResearchModel> d = researchLevelDict[id];
                d.Add(level, rm);
            }else {
                Dictionary<int, ResearchModel> d = new Dictionary<int, ResearchModel>();
                d.Add(level, rm);
                researchLevelDict.Add(id, d);
            }
            
            // kind map max level
            if(researchMaxLevelDict.ContainsKey(id)){
                if(researchMaxLevelDict[id] < level){
                    researchMaxLevelDict[id] = level;
                }
            }else{
                researchMaxLevelDict.Add(id, level);
            }
        }
        
    }
    
    public static ResearchModel getResearchModel(int researchId, int level) {
        if(researchLevelDict.ContainsKey(researchId) && researchLevelDict[researchId].ContainsKey(level)){
            return researchLevelDict[researchId][level];
        }
        return null;
    }
    
    /// <summary>
    /// Throws KeyNotFoundException for an id that setModel did not load.
    /// </summary>
    public static int getMaxLevel(int researchId){
        return researchMaxLevelDict[researchId];
    }

    /// <summary>
    /// One model per research id, the first row loaded for it.
    /// </summary>
    public static List<ResearchModel> researchMainModelList() {

        return researchDict.Values.ToList();

    }

    public static List<ResearchModel> researchMainModelListByType(int type) {
        List<ResearchModel> list = new List<ResearchModel>();
        foreach(ResearchModel model in researchDict.Values) {
            if (type == model.type) {
                    list.Add(model);
            }
        }
       
        return list;
    }
    
    /// <summary>
    /// isFirst clears player research before merging; null data returns without firing
    /// onResearchUpdater.
    /// </summary>
    public static void setResearchList(ArrayList data, bool isFirst = false){
        if(isFirst){
            playerResearchDict.Clear();
        }
        
        if(data == null){
            return;
        }
        
        foreach(object obj in data){
            Research research = obj as Research;
            setResearchOne(research);
        }
        researchUpdate();
    }
        
    /// <summary>
    /// A later record for the same research_id replaces the stored one, and listeners run only when
    /// update is true.
    /// </summary>
    public static void setResearchOne(Research research, bool update = false){
        
        if(playerResearchDict.ContainsKey(research.research_id)){
            playerResearchDict[research.research_id] = research;
        }else{
            playerResearchDict.Add(research.research_id, research);
        }
        if(update){
            researchUpdate();
        }
    }
    
    
    
    public static void researchUpdate(){
        if(onResearchUpdater != null){
            onResearchUpdater();
        }
    }
    
    
    public static Research getPlayerResearch(int researchId){
        if(playerResearchDict.ContainsKey(researchId)){
            return playerResearchDict[researchId];
        }
        return null;
    }
    
    /// <summary>
    /// Highest level among the player's research, or 0 when none is stored.
    /// </summary>
    public static int getMaxLevelAllResearch(){
        if(playerResearchDict.Count <= 0){
            return 0;
        }
        int level = 0;
        foreach(Research research in playerResearchDict.Values){
            if(level < research.level ){
                level = research.level;
            }
        }
        return level;
    }

	// 몇 개 연구소가 모두 지정 레벨 이상인지
	public static int getChkLevelResearch(int chkLevel){
		if(playerResearchDict == null || playerResearchDict.Count <= 0){
			return 0;
		}
		// Example: chkLevel 3 with player levels 2, 3 and 5 gives a count of 2.
		int cnt = 0;
		foreach(Research e in playerResearchDict.Values){
			if(e.level >= chkLevel){
				cnt++;
			}
		}

		return cnt;
	}
}
