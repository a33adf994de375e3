/*
 * Sends player, research, guild banquet, buff and account requests to the server and writes each
 * reply into the shared data stores. Background reloads pass an extra 0 to Comm.request, show no
 * loading indicator and call chkErrorMsg with extra arguments. The other requests show the
 * indicator, and their handlers remove it first. Callbacks and the test resource type wait in
 * static fields between request and reply. Several handlers end by firing an update on the store
 * they changed.
 */
using UnityEngine;
using System;
using System.Collections;

public class PlayerLogic
{
	/// <summary>
	/// Resource type from the latest doPlusResource call. loadPlusResourcce uses it to pick the
	/// popup text, and it is reset to 0 after a successful reply.
	/// </summary>
	static int testType = 0;
	/// <summary>
	/// Completion action for reqBanqOpen, run once and then cleared.
	/// </summary>
	public static Action callback;
	/// <summary>
	/// Action for doMakeName. It runs on both the error and the success path and is never cleared
	/// here.
	/// </summary>
	public static Action callback_name;
	
	public static void reloadPlayerInfo()
	{
		Comm.request("player/PlayerInfo", string. Empty, loadPlayerInfo, 0);
	}
	static void loadPlayerInfo(Response res)
	{
		if(GameData.chkErrorMsg(res, null, true)) return;
		
		//load player
		if (res.data.ContainsKey("player")) PlayerData.set(res.data["player"] as Player);
	}
	
	public static void reloadPlayerTowerInfo()
	{
		Comm.request("player/PlayerTowerInfo", string. Empty, loadPlayerTowerInfo, 0);
	}
	static void loadPlayerTowerInfo(Response res)
	{
		if(GameData.chkErrorMsg(res, null, true)) return;
		
		//load player tower
		TowerLogic.setPlayerTower(res.data["player_tower"] as PlayerTower, false);
	}

	public static void doResearch(int researchId)
	{
		Comm.request ("player/doResearch", "id=" + researchId, loadResearch);
		GameView.addLoading();
	}
	static void loadResearch(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		//load player
		PlayerData.set(res.data["player"] as Player);
		
		//load research
		Research re = res.data["research"] as Research;
		// The research is stored and views are refreshed. The completion callback then learns
		// which research finished, and quest progress is rechecked last.
		ResearchData.setResearchOne(re, false);
		ResearchData.researchUpdate();
		
		//callback
		ResearchData.researchCompleteCallback(re.research_id);
		
		//quest
		Quest2Data.checkReachQuest2List();
	}	

	//테스트로 ap, 실버, 캐쉬 얻기
	public static void doPlusResource(int type)
	{
		// Refused with a notice when tutorial is 0 or below, and nothing is sent.
		if(PlayerData.player.tutorial <= 0)
		{
			GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_TUTORIAL_NO_ACT"));
			return;
		}
		
		//run command
		testType = type;
		Comm.request("player/doPlusResource", "type="+type, loadPlusResourcce);
		GameView.addLoading();
	}
	static void loadPlusResourcce(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		//load player
		PlayerData.set(res.data["player"] as Player);
		// Types 1, 2 and 3 each pick their own message. Any other type updates the player without
		// a popup.
		if(testType == 1) GameView.loadBasePopupSimple(L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_IN_DEV"), L.get ("ID_COMMON_CONST_MSG_TEST_AP_GET_DESC"));
		else if(testType == 2) GameView.loadBasePopupSimple(L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_IN_DEV"), L.get ("ID_COMMON_CONST_MSG_TEST_SILVER_GET_DESC"));
		else if(testType == 3) GameView.loadBasePopupSimple(L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_IN_DEV"), L.get ("ID_COMMON_CONST_MSG_TEST_CASH_GET_DESC"));
		testType = 0;
	}
	
	//길드 강화하기
	public static void reqBanqOpen(int bufId, Action callback)
	{
		// The parameter has the same name as the field, so the class prefix is needed to store it.
		PlayerLogic.callback = callback;
		// The quest parameter comes from Quest2Data.makeReqQuest2 with do_banq and four fixed
		// strings, and it is sent with the buff id.
		Comm.request("guild/doOpenBanq", "id="+bufId+"&quest="+Quest2Data.makeReqQuest2("do_banq", "none2", "none3", "none4", "none5"), loadOpenBanq);
		GameView.addLoading();
	}
	static void loadOpenBanq(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;

		//load player
		PlayerData.set(res.data["player"] as Player);
		
		//reset guild
		GuildData.setOne(res.data["banq"] as Banq);
		
		//set player guild buff
		PlayerData.setBufOne(res.data["buf"] as Buf);
		
		//set player gacha
		GachaData.setPlayerGacha(res.data["player_gacha"] as PlayerGacha);
		
		//콜백
		if(callback != null)
		{
			// The callback runs before player_guild and the quest list are applied. It sees the
			// new player, banquet, buff and gacha, but the old guild data.
			callback();
			callback = null;
		}
		
		if(res.data.ContainsKey("player_guild")) GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);
		
		if(res.data.ContainsKey("quest2_list"))
			Quest2Data.setQuest2List (res.data["quest2_list"] as ArrayList);
		
		//길드정보 업데이트
		GuildData.guildListUpdate();
	}
	
	//금고목록 가져오기
	public static void reqBanqList()
	{
		int gid = PlayerData.get().guild_id;
		// Without a guild (id 0 or below), no request is made and the timer is not reset.
		if(gid <= 0) return;
		
		Comm.request("guild/BanqList", "id="+gid, loadBanqList, 0);
	}
	static void loadBanqList(Response res)
	{
		if(GameData.chkErrorMsg(res, null, false)) return;
		
		//load banqList
		if(res.data.ContainsKey("banq_list"))
		{
			GuildData.setBanqList(res.data["banq_list"] as ArrayList, true);
			GuildData.guildListUpdate();
			// Both branches set banqTimer's count to 10. An absent list clears the local banquet
			// data instead of keeping old entries.
			GuildData.banqTimer.setCount(10);
		}
		else
		{
			GuildData.banqClear();
			GuildData.banqTimer.setCount(10);
		}
	}

	//길드 가입하기
	public static void reqJoinBanq(int banqId)
	{
		Comm.request("guild/doJoinBanq", "bid="+banqId+"&quest="+Quest2Data.makeReqQuest2("do_banq", "none2", "none3", "none4", "none5"), loadBanqJoin);
		GameView.addLoading();
	}
	static void loadBanqJoin(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		//load player
		PlayerData.set(res.data["player"] as Player);
		
		PlayerData.setBufOne(res.data["buf"] as Buf);
		
		//banq_list
		if(res.data.ContainsKey("banq_list"))
			GuildData.setBanqList(res.data["banq_list"] as ArrayList, true);
		
		//load player guild
		if(res.data.ContainsKey("player_guild"))
		{
			GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);
			GuildData.guildListUpdate();
		}
		
		if(res.data.ContainsKey("quest2_list"))
			Quest2Data.setQuest2List (res.data["quest2_list"] as ArrayList);
	}
	
	//버프 정보
	public static void reqBufList()
	{
		Comm.request("player/BufList", string. Empty, loadBufList, 0);
	}
	static void loadBufList(Response res)
	{
		if(GameData.chkErrorMsg(res, null, false)) return;
		
		//load player buf list
		if(res.data.ContainsKey("buf_list"))
		{
			// A missing buf_list means no buffs, so the local list is cleared rather than left as
			// it is.
			PlayerData.setBufList(res.data["buf_list"] as ArrayList, true);
			PlayerData.updateBuf ();
		}
		else
		{
			PlayerData.bufClear();
		}
	}
	
	public static void reqBufCardList()
	{
		Comm.request("player/BufCardList", string. Empty, loadBufCardList, 0);
	}
	static void loadBufCardList(Response res)
	{
		if(GameData.chkErrorMsg(res, null, false)) return;
		
		//load player buf card list
		if(res.data.ContainsKey("buf_card_list"))
		{
			PlayerData.setCardBufList(res.data["buf_card_list"] as ArrayList, true);
			PlayerData.updateCardBuf ();
		}
		else
		{
			PlayerData.bufCardClear();
		}
	}
	
	public static void doMakeName(string name, Action callback)
	{
		callback_name = callback;
		Log.i("doMakeName name = " + name);
		// The name is URL-escaped so that characters such as & cannot add form fields.
		Comm.request("auth/doMake", "name=" + WWW.EscapeURL(name), loadMakeLoaded);
	}
	static void loadMakeLoaded(Response res)
	{
		if(GameData.chkErrorMsg(res))
		{
			// The callback is notified on error too. Only the success path goes on to the opening
			// dialogue.
			if(callback_name != null) callback_name();
			return;
		}
		
		//load player
		PlayerData.set(res.data["player"] as Player);
		
		if(callback_name != null) callback_name();

		// Story skip is set, and the dialogue reads its name from the player just stored. OP is
		// loaded with no second text.
		DataDic.setStorySkip(true);
		
		//start dialogue
		InterDialogue.playerName = PlayerData.player.name;
		InterDialogue.textName = "OP";
		InterDialogue.textName2 = null;
		SceneControl.dialogueSingleLoad();
	}

	//대표 캐릭터 변경
	public static void doChangeMain(int cardId)
	{
		Comm.request("player/doChangeMain", "card_id="+cardId, changeMainLoaded);
	}
	static void changeMainLoaded(Response res)
	{
		if(GameData.chkErrorMsg(res)) return;
		
		//load player
		PlayerData.set(res.data["player"] as Player, true);
	}

	public static void reqGameExit()
	{
		// Login parameters are sent with the exit request. The application quits only when the
		// reply has no error.
		Comm.request("auth/GameExit", Setting.getLoginParam(), loadExit);
	}
	static void loadExit(Response res)
	{
		if (GameData.chkErrorMsg(res)) return;

		Application.Quit();
	}
}
