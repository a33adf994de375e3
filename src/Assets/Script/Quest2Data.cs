/*
 * Keeps quest definitions, the player's quest instances and a "main quest" pointer in static
 * memory, and notifies UI listeners when they change. Definitions loaded by setModel go into
 * per-group lookups, and script entries go into their own table. Quest instances arrive through
 * setQuest2List or setQuest2One and are keyed by qcode. Each stored instance is checked against
 * its "reach" condition and may become the main quest. onQuestChangeUpdate recounts pending
 * rewards, then fires listeners. makeReqQuest2 builds comma-separated qcode lists of in-progress
 * quests for given condition names.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using System.Text;
using System.Linq;
using System;

class Quest2Data {
	// 전역 넘당겨오기 
    static private Dictionary<int, Quest2Model> modelDict = new Dictionary<int, Quest2Model>();
    /// <summary>
    /// Maps group id to (idx to model). Because of Dictionary.Add, a repeated idx within one group
    /// throws an ArgumentException during setModel.
    /// </summary>
    static private Dictionary<int, Dictionary<int, Quest2Model>> model2Dict = new Dictionary<int, Dictionary<int, Quest2Model>>();
    
    /// <summary>
    /// Quest instances keyed by qcode. Every lookup, count and main-quest scan below reads from
    /// this table.
    /// </summary>
    static private Dictionary<int, Quest2> quest2Dict = new Dictionary<int, Quest2>();
    /// <summary>
    /// Script entries keyed by id. Each entry has procMsg run before it is stored.
    /// </summary>
    static private Dictionary<int, ScriptQuestModel> scriptDic = new Dictionary<int, ScriptQuestModel>();

    /// <summary>
    /// Read by the reach_quest2_count check, which is skipped while this is null.
    /// </summary>
    public static PlayerQuest2 playerQuest2;

    public static System.Action onLevelupUpdater = null;
    public static System.Action tutoCloseCallback = null;
    public static System.Action tutoDoChkComplete = null;
    public static System.Action attendanceOpen = null;

    public static System.Action mainPageCallback = null;
    public static System.Action mainPageHideChar = null;
    public static System.Action mainPageShowChar = null;

    public static System.Action onChangeTutoCallback = null;
    public static System.Action onTutoNextAfterEffect = null;
    public static System.Action onTutoLastAfterEffect = null;

    public static bool firstQuestChk = false; 
    /// <summary>
    /// Counts of quests in state 2 per type, rebuilt by makeQuest2RemainCount on every
    /// onQuestChangeUpdate.
    /// </summary>
    public static int remainNormal = 0;
    public static int remainDaily = 0;
    public static int remainRepeat = 0;
    public static bool doTutoIng = false;
    public static bool stateTutoPopup = false;
    public static bool scriptOn = false;

    // 메인화면 처리 관련 글로벌 넘당겨오기 
    public static int mainQuestGroupId = 0; 
    /// <summary>
    /// Along with mainQuestGroupId, this is reset to 0 by setQuest2List and set by the main-quest
    /// scans. mainPageCallback only fires while the group id is above 0.
    /// </summary>
    public static int mainQuestQcode = 0;
    
    public static event System.Action onQuest2Updater = null;
    
    /// <summary>
    /// Assigning the player record recounts and notifies at once, so listeners see the new
    /// daily_count context.
    /// </summary>
    public static void setPlayerQuest2(PlayerQuest2 pQuest2){
        playerQuest2 = pQuest2;
        onQuestChangeUpdate();
    }

    /// <summary>
    /// Rebuilds model2Dict from scratch. Any item that is not a Quest2Model becomes null through
    /// "as" and then throws on qm.group_id.
    /// </summary>
    public static void setModel(ArrayList data){
        model2Dict.Clear();
        firstQuestChk = false;
        foreach(object obj in data){
            Quest2Model qm = obj as Quest2Model;
            
            if(model2Dict.ContainsKey(qm.group_id)){
                Dictionary<int, Quest2Model> inDic = model2Dict[qm.group_id];
                inDic.Add(qm.idx, qm);
            }else{
                Dictionary<int, Quest2Model> inDic = new Dictionary<int, Quest2Model>();
                inDic.Add(qm.idx, qm);
                model2Dict.Add(qm.group_id, inDic);
            }
            if(!modelDict.ContainsKey(qm.group_id)){
                modelDict.Add(qm.group_id, qm);
            }
        }
    }

    /// <summary>
    /// A duplicate id in data throws from Dictionary.Add, leaving scriptDic partly filled.
    /// </summary>
    public static void setScriptQuestModel(ArrayList data){
        scriptDic.Clear();
        foreach(object obj in data){
            ScriptQuestModel sqm = obj as ScriptQuestModel;
            sqm.procMsg();
            scriptDic.Add(sqm.id, sqm);
        }
    }

    public static ScriptQuestModel getScriptQuestModel(int id){
        if(scriptDic.ContainsKey(id)){
            return scriptDic[id];
        }
        return null;
    }

    public static Quest2Model getModelOne(int groupId){
        if(modelDict.ContainsKey(groupId)){
            return modelDict[groupId];
        }
        return null;
    }

    public static Quest2Model getModel2(int groupId, int idx){
        if(model2Dict.ContainsKey(groupId)){
            Dictionary<int, Quest2Model> d = model2Dict[groupId];
            if(d.ContainsKey(idx)){
                return d[idx];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching the lookup. An unknown group
    /// gives null, not an empty list.
    /// </summary>
    public static List<Quest2Model> getQuest2ModelList(int groupId){
        if(model2Dict.ContainsKey(groupId)){
            return new List<Quest2Model>(model2Dict[groupId].Values);
        }
        return null;
    }

    /// <summary>
    /// Only state 2 is counted. The state 4 test is covered by the state != 2 test as well. Types
    /// other than normal, daily and repeat are ignored. For example, two daily quests in state 2
    /// and one in state 1 give remainDaily = 2.
    /// </summary>
    public static void makeQuest2RemainCount(){
        remainNormal = 0;
        remainDaily = 0;
        remainRepeat = 0;
        foreach(Quest2 q2 in quest2Dict.Values){
            if(q2.state == 4){
                continue;
            }
            if(q2.state != 2){
                continue;
            }

            if(q2.type == "normal"){
                remainNormal++;
            }else if(q2.type == "daily"){
                remainDaily++;
            }else if(q2.type == "repeat"){
                remainRepeat++;
            }
        }
    }

    /// <summary>
    /// Counts are rebuilt before any listener runs, so handlers read fresh remain values.
    /// </summary>
    public static void onQuestChangeUpdate(){
        makeQuest2RemainCount();
        if(onQuest2Updater != null){
            onQuest2Updater();
        }

        // 메인화면 체크 처리
        if(mainPageCallback != null && mainQuestGroupId > 0){
            mainPageCallback();
        }
    }

    /// <summary>
    /// The main-quest pointer is zeroed before anything else. With null data it returns right away,
    /// so the pointer stays 0 and no listener fires. With isFirst the table is cleared and
    /// chkAndSetMainQuest is skipped. The main quest then comes only from procMainQuest inside each
    /// setQuest2One call.
    /// </summary>
    public static void setQuest2List(ArrayList data, bool isFirst = false){
        mainQuestGroupId = 0;
        mainQuestQcode = 0;
        if(isFirst){
            quest2Dict.Clear();
        }
        if(data == null){
            return;
        }
        foreach(object obj in data){
            Quest2 quest2 = obj as Quest2;
            setQuest2One(quest2);
        }
        if(!isFirst){
            chkAndSetMainQuest();
        }
        onQuestChangeUpdate();
    }

    /// <summary>
    /// Removing a quest does not clear mainQuestGroupId or mainQuestQcode, even when it is the main
    /// quest.
    /// </summary>
    public static void delQuest2One(Quest2 quest2, bool update = false){
        if(quest2Dict.ContainsKey(quest2.qcode)){
            quest2Dict.Remove(quest2.qcode);
        }
        if(update){
            onQuestChangeUpdate();
        }
    }


    /// <summary>
    /// Replaces or adds by qcode. The reach check and main-quest update then run on every call,
    /// whatever the update flag.
    /// </summary>
    public static void setQuest2One(Quest2 quest2, bool update = false){
        if(quest2Dict.ContainsKey(quest2.qcode)){
            quest2Dict[quest2.qcode] = quest2;
        }else{
            quest2Dict.Add(quest2.qcode, quest2);
        }
        chkReachQuest2(quest2);
        procMainQuest(quest2);
        
        // 메인화면 처리용으로만 사용됨
        if(update){
            onQuestChangeUpdate();
        }
    }

    

    /// <summary>
    /// Only quests below state 2 are checked. For a "reach" cond, a measured value is compared with
    /// max_count, and QuestLogic2.doChkReachQuest2 is called once it is reached. Any other
    /// cond_type or unknown cond does nothing. Example: reach_player_level with max_count 10 and a
    /// player at level 12 triggers the call.
    /// </summary>
    public static void chkReachQuest2(Quest2 quest2){
        if(quest2.state >= 2){
            return;
        }
        
        if(quest2.cond_type == "reach"){
            if(quest2.cond == "reach_quest2_count"){
                if(playerQuest2 != null){
                    if(playerQuest2.daily_count >= quest2.max_count){
                        QuestLogic2.doChkReachQuest2(quest2);
                    }
                }
            }else if(quest2.cond == "reach_player_level"){
				if(PlayerData.player.level >= quest2.max_count){
					QuestLogic2.doChkReachQuest2(quest2);
				}
            }else if(quest2.cond == "reach_tower_level"){
                // Tower progress is measured by last_seq. With no tower loaded the check is
                // skipped.
                PlayerTower pTower = TowerLogic.playerTower;
                if(pTower != null){
                    if(pTower.last_seq >= quest2.max_count){
                        QuestLogic2.doChkReachQuest2(quest2);
                    }
                }
			}else if(quest2.cond == "reach_puzzle_count"){
				// A positive value1 names one puzzle that must be complete, and max_count is
				// ignored. Otherwise the total number of puzzles is compared with max_count.
				if(quest2.value1 > 0){
					if(CollectionData.getPuzzleCompleteChk(quest2.value1)){
						QuestLogic2.doChkReachQuest2(quest2);
					}
				}else{
					if(CollectionData.getPuzzleTotalCount() >= quest2.max_count){
						QuestLogic2.doChkReachQuest2(quest2);
					}
				}
            }else if(quest2.cond == "reach_shop_level"){
                // value1 selects which shop's level is compared.
                if(ShopData.getShopLevel(quest2.value1) >= quest2.max_count){
                    QuestLogic2.doChkReachQuest2(quest2);
                }
			}else if(quest2.cond == "reach_guild_level"){
				// The check is skipped unless the player is in a guild and GuildData.guild is
				// loaded.
				if(PlayerData.player.guild_id > 0){
					if(GuildData.guild != null){
						if(GuildData.guild.level >= quest2.max_count){
							QuestLogic2.doChkReachQuest2(quest2);
						}
					}
				}
            }else if(quest2.cond == "reach_card_level"){
                // value1 and value2 are passed as the grade/level selection, and the result is
                // compared with max_count.
                if(CardData.getSelectGradeLevel(quest2.value1, quest2.value2) >= quest2.max_count){
                    QuestLogic2.doChkReachQuest2(quest2);
                }
            }else if(quest2.cond == "reach_card_level_max"){
				// value1 : 최대 레벨 수치를 찾는 grade
				if(CardData.getSelectGradeMaxLevel(quest2.value1) >= quest2.max_count){
					QuestLogic2.doChkReachQuest2(quest2);
				}
			}else if(quest2.cond == "reach_card_relation"){
				// Only value2 is passed here, unlike reach_card_level.
				if(CardData.getSelectRelationLevel(quest2.value2) >= quest2.max_count){
					QuestLogic2.doChkReachQuest2(quest2);
				}
			}else if(quest2.cond == "reach_research_level"){
				// 지정한 연구소 레벨 이상인 연구소의 개수
				if(ResearchData.getChkLevelResearch(quest2.value1) >= quest2.max_count){
					QuestLogic2.doChkReachQuest2(quest2);
				}
			}else if(quest2.cond == "reach_deploy"){
				// Unlike the other branches, max_count is passed as the argument, and any positive
				// result counts as reached.
				if(CardData.getDeployByCount(quest2.max_count) > 0){
					QuestLogic2.doChkReachQuest2(quest2);
				}
			}else if(quest2.cond == "reach_card_relation_max"){
				if(CardData.getSelectRelationLevelMax() >= quest2.max_count){
					QuestLogic2.doChkReachQuest2(quest2);
				}
            }else if(quest2.cond == "reach_collection_count"){
                if(CollectionData.getCollectionCardCompleteCount() >= quest2.max_count){
					QuestLogic2.doChkReachQuest2(quest2);
                }
            }else if(quest2.cond == "reach_card_reinforce"){
				if(CardData.getSelectGradeReinforce(quest2.value1, quest2.value2) >= quest2.max_count){
					QuestLogic2.doChkReachQuest2(quest2);
				}
			}else if(quest2.cond == "reach_card_reinforce_max"){
				if(CardData.getSelectGradeMaxReinforce(quest2.value1) >= quest2.max_count){
					QuestLogic2.doChkReachQuest2(quest2);
				}
			}
        }
	}

    public static Quest2 getQuest2(int qcode){
        if(quest2Dict.ContainsKey(qcode)){
            return quest2Dict[qcode];
        }
        return null;
    }

    /// <summary>
    /// Re-runs every reach check. For example, conditions skipped while playerQuest2 or the tower
    /// was null get checked again. It then rescans the main quest and fires onChangeTutoCallback.
    /// </summary>
    public static void checkReachQuest2List(){
        foreach(Quest2 q2 in quest2Dict.Values){
            chkReachQuest2(q2);
        }

        chkAndSetMainQuestAndCall();
    }

    /// <summary>
    /// Type 1 returns daily quests below state 3. Types 2 and 3 return repeat and normal quests in
    /// any state. Any other type gives an empty list.
    /// </summary>
    public static List<Quest2> getQuestList(int type){
        List<Quest2> rList = new List<Quest2>();
        
        if(type == 1){
            // 일일 퀘스트 
            foreach(Quest2 q2 in quest2Dict.Values){
                if(q2.type == "daily"){
                    if(q2.state < 3){
                        rList.Add(q2);
                    }
                }
            }
        }else if(type == 2){
            // 일상 퀘스트
            foreach(Quest2 q2 in quest2Dict.Values){
                if(q2.type == "repeat"){
                    rList.Add(q2);
                }
            }
        }else if(type == 3){
            // 과제 퀘스트 
            foreach(Quest2 q2 in quest2Dict.Values){
                if(q2.type == "normal"){
                    rList.Add(q2);
                }
            }
        }
        return rList;
    }

    /// <summary>
    /// Matches event quests with the given group id only. The overload below returns every event
    /// quest.
    /// </summary>
    public static List<Quest2> getEventQuestList(int groupId){
        List<Quest2> rList = new List<Quest2>();
        foreach(Quest2 q2 in quest2Dict.Values){
            if(q2.type == "event" && q2.group_id == groupId){
                rList.Add(q2);
            }
        }
        return rList;
    }

    public static List<Quest2> getEventQuestList(){
        List<Quest2> rList = new List<Quest2>();
        foreach(Quest2 q2 in quest2Dict.Values){
            if(q2.type == "event"){
                    rList.Add(q2);
            }
        }
        return rList;
    }

    public static List<Quest2> getHeroQuestList(){
        List<Quest2> rList = new List<Quest2>();
        foreach(Quest2 q2 in quest2Dict.Values){
            if(q2.type == "hero"){
                    rList.Add(q2);
            }
        }
        return rList;
    }

    public static void onLevelupUpdate(){
        if(onLevelupUpdater != null){
            onLevelupUpdater();
        }
    }

    /// <summary>
    /// Only quests in state 1 are included. A quest is taken if its cond equals any of the five
    /// arguments, and each quest is added at most once. Unused parameters keep their "noneN"
    /// defaults, which match only a quest whose cond is literally that text. Example: matching
    /// qcodes 101 and 205 give "101,205", in dictionary enumeration order. With no match the result
    /// is an empty string.
    /// </summary>
    public static string makeReqQuest2(string cond, string cond2 = "none2", string cond3 = "none3", string cond4 = "none4", string cond5 = "none5"){
        StringBuilder sb = null; 
        foreach(Quest2 quest2 in quest2Dict.Values){
            if(quest2.state != 1){
                continue;
            }
            if(quest2.cond == cond){
                if(sb == null){
                    sb = new StringBuilder();
                    sb.Append(quest2.qcode);
                }else{
                    sb.Append(",").Append(quest2.qcode);
                }
            }else if(quest2.cond == cond2){
                if(sb == null){
                    sb = new StringBuilder();
                    sb.Append(quest2.qcode);
                }else{
                    sb.Append(",").Append(quest2.qcode);
                }
            }else if(quest2.cond == cond3){
                if(sb == null){
                    sb = new StringBuilder();
                    sb.Append(quest2.qcode);
                }else{
                    sb.Append(",").Append(quest2.qcode);
                }
            }else if(quest2.cond == cond4){
                if(sb == null){
                    sb = new StringBuilder();
                    sb.Append(quest2.qcode);
                }else{
                    sb.Append(",").Append(quest2.qcode);
                }
            }else if(quest2.cond == cond5){
                if(sb == null){
                    sb = new StringBuilder();
                    sb.Append(quest2.qcode);
                }else{
                    sb.Append(",").Append(quest2.qcode);
                }
            }
        }

        if(sb == null){
            return string.Empty;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Hero quests only qualify once some quest in group 2 has reached state 4. The given quest
    /// becomes the main quest if it is not in state 4 and is a tutorial, or a hero quest when that
    /// holds. onChangeTutoCallback fires each time this happens, so a list load can fire it once
    /// per qualifying quest.
    /// </summary>
    public static void procMainQuest(Quest2 quest){
        int heroChkVal = 0;
        

		foreach(Quest2 quest2 in quest2Dict.Values){
			if(quest2.group_id == 2 && quest2.state == 4){
				heroChkVal = 1;
			}
		}
        if(quest.state != 4){
            if( quest.type == "tutorial" || quest.type == "hero"){
                if(quest.type == "hero" && heroChkVal == 0){}else{
                    mainQuestGroupId = quest.group_id;
                    mainQuestQcode = quest.qcode;
                    if(onChangeTutoCallback != null){
                        onChangeTutoCallback();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the same rule as procMainQuest to every stored quest. The last qualifying quest in
    /// enumeration order wins, and no callback fires. An empty table returns early, leaving the
    /// pointer unchanged.
    /// </summary>
    public static void chkAndSetMainQuest(){
        if(quest2Dict.Count <= 0){
            return;
        }
        int heroChkVal = 0;
        foreach(Quest2 quest2 in quest2Dict.Values){
			if(quest2.group_id == 2 && quest2.state == 4){
				heroChkVal = 1;
			}
		}

        foreach(Quest2 quest2 in quest2Dict.Values){
            if(quest2.state != 4){
                if( quest2.type == "tutorial" || quest2.type == "hero"){
                    if(quest2.type == "hero" && heroChkVal == 0){}else{
                        mainQuestGroupId = quest2.group_id;
                        mainQuestQcode = quest2.qcode;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Matches chkAndSetMainQuest, but onChangeTutoCallback fires after the scan whenever the table
    /// is non-empty, even if the pointer did not change.
    /// </summary>
    public static void chkAndSetMainQuestAndCall(){
        if(quest2Dict.Count <= 0){
            return;
        }
        int heroChkVal = 0;
        foreach(Quest2 quest2 in quest2Dict.Values){
            if(quest2.group_id == 2 && quest2.state == 4){
                heroChkVal = 1;
            }
        }

        foreach(Quest2 quest2 in quest2Dict.Values){
            if(quest2.state != 4){
                if( quest2.type == "tutorial" || quest2.type == "hero"){
                    if(quest2.type == "hero" && heroChkVal == 0){}else{
                        mainQuestGroupId = quest2.group_id;
                        mainQuestQcode = quest2.qcode;
                    }
                }
            }
        }

        if(onChangeTutoCallback != null){
            onChangeTutoCallback();
        }

    }
    
}
