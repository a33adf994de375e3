/*
 * Runs the two login sequences as chains of Comm requests, where each callback starts the next
 * step. startLoginProcess loads the model list, then logs in, stores client info, server time,
 * values and purchase items, and compares versions before calling the stored callback.
 * startUserLogin fetches the user's data, rebuilds derived data, loads every player list into its
 * data class and then calls the callback. Both sequences store their callback in the shared
 * callback field, so starting one while the other is pending replaces the earlier callback.
 */
using System.Collections;
using UnityEngine;

public class GameServer {
    
    private static System.Action callback;
    /// <summary>
    /// Set from the login reply, then read for the version check and the download link.
    /// </summary>
    private static Client clientInfo;

    public static Client getClientInfo() {
        return clientInfo;
    }
    
    public static void startLoginProcess(System.Action cb) {
        callback = cb;
        Comm.request("model/List", null, modelListLoaded);
    }
    
    private static void modelListLoaded(Response res) {
        // The model list reply must carry "v_list". ModelLoader receives it before the login
        // request is sent.
        ModelLoader.load((ArrayList)res.data["v_list"]);
        Comm.request("auth/Login", Setting.getLoginParam() + Setting.getUserInfoParam(), loginLoaded);
    }
    
    private static void loginLoaded(Response res) {
        if (res.data.ContainsKey("client")) {
            clientInfo = res.data["client"] as Client;
            ClientTime.setServerTime(clientInfo.time);
        }
        
        if(res.data.ContainsKey("v_list")) {
            Value.setValueModel((ArrayList)(res.data["v_list"]));
        }
        
        if(res.data.ContainsKey("iap_list")) {
            IapLogic.init((ArrayList)(res.data["iap_list"]));
        }
        
        // clientInfo comes from this login or an earlier one, since the "client" key is only
        // checked above. An older client shows an update popup in Korean or Japanese and stops
        // here, so callback never runs.
        if (! checkVersion (Setting.version, clientInfo.version)) {
          if(Setting.locale.Equals("KO"))
          {
            GameView.loadPopupSimple("Decision", "알림", "새로운 버전이 나왔습니다.\n다운로드 페이지로 이동합니다.", new System.Action(newVersionGet));
          }
          else
          {
            GameView.loadPopupSimple("Decision", "お知らせ", "新しいバージョンが出ました。\nダウンロードページに移動します。", new System.Action(newVersionGet));
          }
            return;
        }

        callback ();
    }
    
    public static void startUserLogin(System.Action cb) {
        callback = cb;
        Comm.request("auth/UserData", null, userDataLoaded);
    }
    
    /// <summary>
    /// Compares the first three dot-separated numbers in order and returns true when the client
    /// version is equal or newer. For example, client "1.2.10" against server "1.3.0": 1 equals 1,
    /// then 2 &lt; 3 gives false. Both strings need at least three numeric parts.
    /// </summary>
    private static bool checkVersion(string clientVersion, string serverVersion) {
        string[] client = clientVersion.Split ('.');
        string[] server = serverVersion.Split ('.');

        for (int i = 0; i < 3; i++) {
            int c = int.Parse (client [i]);
            int s = int.Parse (server [i]);
            if (c > s) {
                return true;
            } else if (c < s) {
                return false;
            }
        }
        
        return true;
    }
    
    private static void newVersionGet() {
        // Opens the download link given in the login reply.
        Application.OpenURL(clientInfo.link);
    }
    
    private static void userDataLoaded(Response res) {
        // Derived tables are built from the loaded models before any player data is set.
        RelationData.procRelation();
        RelationData.procScript();
        MixData.procMakeMixModel();
        TowerLogic.procMonster();
        MapData.procMonster();

        // These keys are required, and a missing one makes the dictionary lookup throw. The keys
        // after ConstMsg are optional and checked before use.
        PlayerData.set((Player)res.data["player"], false);
        CardData.setList((ArrayList)res.data["card_list"], true);
        CardData.setDeployList((ArrayList)res.data["deploy_list"], true);
		GachaData.setPlayerGacha (res.data ["player_gacha"] as PlayerGacha);
		MapData.setSectionList ((ArrayList)res.data ["section_list"], true);
		CollectionData.setPuzzleList ((ArrayList)res.data ["puzzle_list"], true);
		ResearchData.setResearchList ((ArrayList)res.data ["research_list"], true);
		CollectionData.setCollectionList ((ArrayList)res.data["collection_list"], true);
		ConstMsg.setConstStrArray ();

		if(res.data.ContainsKey ("player_quest2")) {
			Quest2Data.setPlayerQuest2 (res.data["player_quest2"] as PlayerQuest2);
		}

		if(res.data.ContainsKey ("player_tower")) {
			TowerLogic.setPlayerTower(res.data["player_tower"] as PlayerTower, false);
		}

		if(res.data.ContainsKey ("player_search")) {
			SearchData.set(res.data["player_search"] as PlayerSearch, false);
		}

		if (res.data.ContainsKey ("gift_list")) {
			RelationData.setGiftList((ArrayList)res.data["gift_list"], true);
		}
		if (res.data.ContainsKey ("guild")) {
			GuildData.setGuild ((Guild)res.data ["guild"]);
		}
		if (res.data.ContainsKey ("player_guild")) {
			GuildData.setPlayerGuild ((PlayerGuild)res.data ["player_guild"]);
		}
		if (res.data.ContainsKey ("banq_list")) {
			GuildData.setBanqList ((ArrayList)res.data ["banq_list"], true);
		}
		if (res.data.ContainsKey ("buf_list")) {
			PlayerData.setBufList ((ArrayList)res.data ["buf_list"], true);
		}
		if (res.data.ContainsKey ("buf_card_list")) {
			PlayerData.setCardBufList ((ArrayList)res.data ["buf_card_list"], true);
		}
        if (res.data.ContainsKey ("premium_list")) {
            PlayerData.player.updatePremium ((ArrayList)res.data ["premium_list"]);
        }
        if (res.data.ContainsKey ("attendance_list")) {
        	AttendanceLogic.setAttendanceList ((ArrayList)res.data["attendance_list"], true);
        }
        if (res.data.ContainsKey ("synthesis_list")) {
            SynthesisData.setList ((ArrayList)res.data ["synthesis_list"], true);
        }

		CardData.chkCollectionCard ();
        
        // The callback runs before the tower flags and card-map saves below are written.
        callback();
        
        
        //Tower UI - 신규 몬스터 체크
        int tmp_curSeq = System.Convert.ToInt32 (TowerLogic.playerTower.cur_seq) + 1;
        for(int i = 1; i<=20; i++){
          System.Text.StringBuilder sb = new System.Text.StringBuilder ();
          sb.Append ("tower_new_").Append (i);
          
          if(TowerLogic.playerTower.status == TowerLogic.STATUS_NONE)
            PlayerPrefs.SetInt (sb.ToString(), 10);
          else
          {
            if(i <= tmp_curSeq)
              PlayerPrefs.SetInt (sb.ToString(), 10);
            else
              PlayerPrefs.SetInt (sb.ToString(), 0);
          }
        };
        
        CardData.saveMainCurCardMap();
        CardData.saveRelationCurCardMap();
        
        EventMain.reqEventConnChk();
    }
    
}
