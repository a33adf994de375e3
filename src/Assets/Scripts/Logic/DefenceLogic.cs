/*
 * Runs the client side of a battle in four modes: story defence, PvP, tower and tutorial. For each
 * mode it sends a start request, fills the shared static InterDefence state (map, bases, card
 * lists, crypt key) from the reply, and switches to the defence scene. At the end it reports the
 * result and applies the server's player, reward, play-point and quest updates before showing the
 * game-over popup. defenceStart stores the mode in InterDefence.type and defenceEnd reads it back,
 * so an end call is handled by the mode that was last started. Each request adds a loading
 * indicator, and its reply handler removes it first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

class DefenceLogic
{
	/// <summary>
	/// Called at the end of doInstantLoaded, after a successful instant-battle reply has been
	/// applied; if it is null, nothing is called.
	/// </summary>
	public static Action callbackInstant;
	/// <summary>
	/// When true, defenceStartLoaded unloads and reloads the defence scene instead of moving from
	/// the main scene into it.
	/// </summary>
	public static bool isRetry = false;

	//======================================================================
	public static void defenceStart(InterDefence.DefenceType type, int instantUse = 0)
	{
		// The mode is stored before dispatch because defenceEnd later branches on
		// InterDefence.type. instantUse reaches only the story-defence request. A type matching no
		// branch is stored and nothing else happens.
		InterDefence.type = type;
		if (type == InterDefence.DefenceType.DEFENCE)			doDefence(instantUse);
		else if (type == InterDefence.DefenceType.PVP)			doWar();
		else if (InterDefence.type == InterDefence.DefenceType.TOWER)	doTowerStart();
		else if (InterDefence.type == InterDefence.DefenceType.TUTORIAL)	doTutorialDefence();
	}

	public static void defenceEnd(int result)
	{
		// TUTORIAL has no branch here, so ending a tutorial through this method does nothing;
		// doTutorialDefenceEnd handles that case.
		if (InterDefence.type == InterDefence.DefenceType.DEFENCE)			doDefenceEnd(result);
		else if (InterDefence.type == InterDefence.DefenceType.PVP)			doWarEnd(result);
		else if (InterDefence.type == InterDefence.DefenceType.TOWER)		doTowerEnd(result);
	}

	//======================================================================
	// 튜토리얼 데피스
	//======================================================================

	public static void doTutorialDefence()
	{
		// No server request is made: the map is fixed at length 4500, the player's base is on the
		// left, and both card lists start empty.
		InterDefence.type = InterDefence.DefenceType.TUTORIAL;

		InterDefence.map = new DMMap();
		InterDefence.map.isTest = false;
		InterDefence.map.length = 4500;
		InterDefence.map.mapImageKey = "3";
		InterDefence.stageName = "連合軍 VS 黄巾賊";

		InterDefence.base1 = new DMBase();
		InterDefence.base1.isLeft =  true;
		InterDefence.base2 = new DMBase();
		InterDefence.base2.isLeft =  false;

		InterDefence.playerCardList = new List<Card>();
		InterDefence.oppoCardList = new List<Card>();

		// Both dialogue names are cleared before the scene switch, as the PvP and tower start
		// paths also do.
		InterDialogue.textName = null;
		InterDialogue.textName2 = null;
		SceneControl.mainToDefence();
	}

	public static void doTutorialDefenceEnd()
	{
		// Requires PlayerData.player to be set, because its name is passed to the dialogue before
		// the scene loads.
		InterDialogue.playerName = PlayerData.player.name;
		InterDialogue.textName = "OP";
		InterDialogue.textName2 = null;
		SceneControl.sampleDialogueSingleLoad();
	}

	//======================================================================
	// 소탕 싱글 모드
	//======================================================================

	public static void doDefence(int instantUse = 0)
	{
		// The stage comes from InterDefence.sectionId, stageType and stageIdx, so these must be
		// set before this call. The reply goes to defenceStartLoaded.
		Comm.request("defence/doDefence",
			"section_id="+ InterDefence.sectionId +
			"&type="+ InterDefence.stageType +
			"&idx="+ InterDefence.stageIdx + "&instant="+instantUse,
			defenceStartLoaded, 1);
		GameView.addLoading();
	}

	private static void defenceStartLoaded(Response res)
	{
		GameView.removeLoading();
		// On an error reply, the loading title is closed and the method returns before any
		// InterDefence field or scene changes.
		if (GameData.chkErrorMsg(res))
		{
			SceneControl.closeCurLoadTitle();
			return;
		}

		if(res.data.ContainsKey("player"))
		{
			PlayerData.set(res.data["player"] as Player);
		}

		// This runs before the crypt, map and card fields below are assigned, so whatever it
		// resets does not undo them.
		InterDefence.initInterDefence();

		if (res.data.ContainsKey("defenceCrypt"))
		{
			InterDefence.defenceCrypt = res.data["defenceCrypt"] as DefenceCrypt;
		}

		// A section sent in the reply is stored and the map refreshed before the stage lookup
		// below, so the lookup uses the server's data.
		if (res.data.ContainsKey("section"))
		{
			MapData.setSectionOne(res.data["section"] as Section);
			MapData.onMapUpdate();
		}

		// The stage model supplies the map length, tile and spawn script. The name joins the
		// section idx and stage idx, so section 2, stage 5 named X gives "2-5 X".
		StageModel stageModel = MapData.getStageModel(InterDefence.stageType, InterDefence.sectionId, InterDefence.stageIdx);
		InterDefence.stageModel = stageModel;
		SectionModel sectionModel = MapData.getSectionModel(stageModel.section_id);

		InterDefence.map = new DMMap();
		InterDefence.map.isTest = false;
		InterDefence.map.length = stageModel.map_length;
		InterDefence.map.mapImageKey = ""+stageModel.map_tile;
		InterDefence.map.genScript = stageModel.gen_script;
		InterDefence.stageName = sectionModel.idx+"-"+stageModel.idx + " " + stageModel.name;

		InterDefence.base1 = new DMBase();
		InterDefence.base1.isLeft =  true;
		InterDefence.base2 = new DMBase();
		InterDefence.base2.isLeft =  false;

		InterDefence.playerCardList = new List<Card>();
		// card_list is cast without a key check, so the reply must contain it. Only the player's
		// list is rebuilt on this path.
		foreach (object o in (ArrayList)res.data["card_list"])
		{
			Card card = o as Card;
			InterDefence.playerCardList.Add(card);
		}

		// A retry happens while the defence scene is already running, so that scene is unloaded
		// and loaded again rather than entered from the main scene.
		if(!isRetry)
		{
			SceneControl.mainToDefence();
		}
		else if(isRetry)
		{
			UnityEngine.SceneManagement.SceneManager.UnloadScene("scDefence");
			SceneControl.loadDefence();
		}
		else
		{

		}
	}

	public static void showApBuyPopup()
	{
		GameView.loadPopupSimple("pay", new object[]{5});
	}

	public static void doDefenceEnd(int result)
	{
		// last_key needs defenceCrypt to have been set by a start reply. The quest parameter is
		// built from five dungeon quest keys.
		Comm.request("defence/doDefenceEnd",
			"section_id="+ InterDefence.sectionId +
			"&type="+ InterDefence.stageType +
			"&idx="+ InterDefence.stageIdx + 
			"&result="+ result + "&last_key="+ InterDefence.defenceCrypt.getKey() + 
			"&quest=" + Quest2Data.makeReqQuest2("do_dungeon_story","do_dungeon_dow","do_dungeon_normal" , "do_dungeon_elite","do_dungeon_fix"),	// 의뢰 체크 요청
			defenceEndLoaded, 1);
		GameView.addLoading();
	}

	private static void defenceEndLoaded(Response res)
	{
		GameView.removeLoading();
		// The play point is read before the error check, so prev_playpoint keeps the pre-battle
		// value. cur_playpoint is set after the server's player_gacha is stored, so the two can be
		// compared.
		var play_gacha = GachaData.getPlayerGacha();
		InterDefence.prev_playpoint = play_gacha.point1;
		if (GameData.chkErrorMsg(res))
		{
			SceneControl.closeCurLoadTitle();
			return;
		}

		if (res.data.ContainsKey("guild"))
		{
			GuildData.setGuild(res.data["guild"] as Guild);
		}

		// The branch follows DefenceMain.result, not the result value sent in the request. Only a
		// win updates sections, rewards and quest reach checks.
		if (DefenceMain.result == DefenceMain.DefenceResult.Win)
		{
			if (res.data.ContainsKey("section_list"))
			{
				MapData.setSectionList((ArrayList)res.data["section_list"], false);
				MapData.onMapUpdate();
			}

			List<RewardItem> list = new List<RewardItem>();
			// On a win, reward_item_list and player are read without key checks, so a winning
			// reply must contain both.
			foreach (object o in (ArrayList)res.data["reward_item_list"])
			{
				RewardItem reward_item = o as RewardItem;
				list.Add(reward_item);
			}

			PlayerData.set(res.data["player"] as Player);
			PopupDefenceOver.InitGameOver();
			PopupDefenceOver.setReward(list);
			RewardManager.procRewardManager(res.data);
			Quest2Data.checkReachQuest2List();
		}
		else
		{
			PlayerData.set(res.data["player"] as Player);
		}

		// 플레이 포인트 수정
		GachaData.setPlayerGacha(res.data["player_gacha"] as PlayerGacha);
		// player_gacha is cast without a key check on this path, so every successful reply must
		// carry it.
		InterDefence.cur_playpoint = GachaData.getPlayerGacha().point1;

		// The popup opens after both play-point values are set and, on a win, after the reward
		// list has been given to it.
		PopupDefenceOver.showGameOver(DefenceMain.result);
		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List((ArrayList)res.data["quest2_list"]);
		}
	}
	
	//======================================================================
	// PvP 데피스
	//======================================================================

	public static void doWar()
	{
		// The opponent is InterDefence.targetId, which must be set beforehand. The reply goes to
		// warStartLoaded.
		Comm.request("war/doWar", 
			"target_id="+ InterDefence.targetId,
			warStartLoaded, 1);
		GameView.addLoading();
	}

	public static void warStartLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res))
		{
			SceneControl.closeCurLoadTitle();
			return;
		}

		InterDefence.initInterDefence();

		if (res.data.ContainsKey("defenceCrypt"))
		{
			InterDefence.defenceCrypt = res.data["defenceCrypt"] as DefenceCrypt;
		}

		// The opponent info is needed later: the stage name below and doWarEnd read its name,
		// war_key and type.
		WarOppo oppo = res.data["warOppo"] as WarOppo;
		InterDefence.oppoInfo = oppo;


		InterDefence.map = new DMMap();
		InterDefence.map.isTest = false;
		// PvP always uses a map of length 4500 with tile key "4", whatever the opponent.
		InterDefence.map.length = 4500;
		InterDefence.map.mapImageKey = ""+4;
		InterDefence.stageName = PlayerData.player.name + " VS " + InterDefence.oppoInfo.name;

		InterDefence.base1 = new DMBase();
		InterDefence.base1.isLeft =  true;
		InterDefence.base2 = new DMBase();
		InterDefence.base2.isLeft =  false;

		InterDefence.playerCardList = new List<Card>();
		InterDefence.oppoCardList = new List<Card>();

		InterDefence.oppoResearchList = new List<Research>();

		// card_list carries both sides in one list: the first 12 entries go to the player and the
		// rest to the opponent. For example, 20 cards split into 12 and 8.
		int cnt = 0;
		foreach (object o in (ArrayList)res.data["card_list"])
		{
			Card card = o as Card;
			if(cnt<12)
				InterDefence.playerCardList.Add(card);
			else
				InterDefence.oppoCardList.Add(card);
			cnt++;
		}



		// Every research entry in the reply goes into the opponent's research list.
		foreach (object o in (ArrayList) res.data["research_list"])
		{
			Research research = o as Research;
			InterDefence.oppoResearchList.Add(research);
		}

		InterDialogue.textName = null;
		InterDialogue.textName2 = null;
		SceneControl.mainToDefence();
	}

	public static void doWarEnd(int result)
	{
		// war_key and type come from the opponent info stored at start. The quest keys cover
		// battles fought and battles won.
		Comm.request("war/doWarEnd",
			"target_id="+ InterDefence.targetId +
			"&war_key="+ InterDefence.oppoInfo.war_key + 
			"&type="+ InterDefence.oppoInfo.type +
			"&result="+ result + 
			"&last_key="+ InterDefence.defenceCrypt.getKey() + 
			"&quest=" + Quest2Data.makeReqQuest2("do_battle","do_battle_win","none3" , "none4","none5"),	// 의뢰 체크 요청
			warEndLoaded, 1);
		GameView.addLoading();
	}

	public static void warEndLoaded(Response res)
	{
		GameView.removeLoading();
		var play_gacha = GachaData.getPlayerGacha();
		InterDefence.prev_playpoint = play_gacha.point1;
		if (GameData.chkErrorMsg(res, null, false))
		{
			SceneControl.closeCurLoadTitle();
			return;
		}
		if (res.data.ContainsKey("guild"))
		{
			GuildData.setGuild(res.data["guild"] as Guild);
		}

		if (res.data.ContainsKey("player"))
		{
			PlayerData.set(res.data["player"] as Player);
		}

		// player_war and reward_item are read without key checks, while player and player_gacha
		// are applied only when present.
		WarData.setPlayerWar(res.data["player_war"] as PlayerWar);
		RewardItem r_item = res.data["reward_item"] as RewardItem;
		if (res.data.ContainsKey("player_gacha"))
		{
			GachaData.setPlayerGacha(res.data["player_gacha"] as PlayerGacha);
		}
		InterDefence.cur_playpoint = GachaData.getPlayerGacha().point1;

		PopupDefenceOver.setWarReward(r_item);
		PopupDefenceOver.InitGameOver();
		PopupDefenceOver.showGameOver(DefenceMain.result);
		// Without a stat list in the reply, the stored PvP stats are cleared instead of kept.
		if (res.data.ContainsKey("player_war_stat_list"))
			WarData.setPlayerWarStatList((ArrayList)res.data["player_war_stat_list"]);
		else
			WarData.ClearWarStatList();
		WarData.updateWaeMain();
		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List((ArrayList)res.data["quest2_list"]);
		}
	}

	//======================================================================
	// 탑 데피스
	//======================================================================

	public static void doTowerStart()
	{
		// The tower floor comes from TowerLogic.getSeqNum(), and the reply goes to
		// towerStartLoaded.
		Comm.request("tower/doTowerStart",
				"seq="+ TowerLogic.getSeqNum(),
				towerStartLoaded, 1);
		GameView.addLoading();
	}

	private static void towerStartLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res))
		{
			SceneControl.closeCurLoadTitle();
			return;
		}

		InterDefence.initInterDefence();

		if (res.data.ContainsKey("defenceCrypt"))
		{
			InterDefence.defenceCrypt = res.data["defenceCrypt"] as DefenceCrypt;
		}

		// The floor model is fetched before setPlayerTower stores the reply's tower state, so it
		// uses the sequence number as it was when the request was sent.
		TowerInfoModel towerInfoModel = TowerLogic.getTowerInfoModel(1, TowerLogic.getSeqNum());
		TowerLogic.setPlayerTower(res.data["player_tower"] as PlayerTower);

		InterDefence.map = new DMMap();
		InterDefence.map.isTest = false;
		InterDefence.map.length = towerInfoModel.map_length;
		InterDefence.map.mapImageKey = ""+towerInfoModel.map_tile;
		InterDefence.map.genScript = towerInfoModel.gen_script;
		// The stage name is a localised message with the floor's seq filled in.
		InterDefence.stageName = L.get("ID_DEFENCE_TOWER_MSG_TOWER_START",new string[]{towerInfoModel.seq.ToString()});

		InterDefence.base1 = new DMBase();
		InterDefence.base1.isLeft =  true;
		InterDefence.base2 = new DMBase();
		InterDefence.base2.isLeft =  false;

		InterDefence.playerCardList = new List<Card>();
		foreach (object o in (ArrayList)res.data["card_list"])
		{
			Card card = o as Card;
			InterDefence.playerCardList.Add(card);
		}

		InterDialogue.textName = null;
		InterDialogue.textName2 = null;
		SceneControl.mainToDefence();
	}

	public static void doTowerEnd(int result)
	{
		// A win reports the clear together with the left base's remaining money. A loss sends
		// doTowerInit with no parameters. Any other DefenceMain.result sends nothing.
		if (DefenceMain.result == DefenceMain.DefenceResult.Win)
		{
			Comm.request("tower/doTowerEnd",
					"seq="+ TowerLogic.getSeqNum() + 
					"&result="+ result +
					"&money="+ DefenceMain.base1.money +
					"&last_key="+ InterDefence.defenceCrypt.getKey() +
					"&quest=" + Quest2Data.makeReqQuest2("do_tower","none2","none3" , "none4","none5"),	// 의뢰 체크 요청
					towerClearLoaded, 1);
			GameView.addLoading();
		}
		else if (DefenceMain.result == DefenceMain.DefenceResult.Lose)
		{
			Comm.request("tower/doTowerInit",
					string.Empty,
					towerEndLoaded, 1);
			GameView.addLoading();
		}
	}

	public static void towerClearLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res))
		{
			SceneControl.closeCurLoadTitle();
			return;
		}

		// player_tower is read without a key check, so a clear reply must include it.
		TowerLogic.setPlayerTower(res.data["player_tower"] as PlayerTower);
		if (res.data.ContainsKey("guild"))
		{
			GuildData.setGuild(res.data["guild"] as Guild);
		}

		// On a win, the reward list and player are required and tower views are refreshed.
		// Otherwise, player is applied only if the reply has one.
		if (DefenceMain.result == DefenceMain.DefenceResult.Win)
		{
			List<RewardItem> list = new List<RewardItem>();
			foreach (object o in (ArrayList)res.data["reward_item_list"])
			{
				RewardItem reward_item = o as RewardItem;
				list.Add(reward_item);
			}

			PlayerData.set(res.data["player"] as Player);
			PopupDefenceOver.InitGameOver();
			PopupDefenceOver.setTowerReward(list);
			RewardManager.procRewardManager(res.data);
			TowerLogic.onUpdate();
		}
		else if (res.data.ContainsKey("player"))
		{
			PlayerData.set(res.data["player"] as Player);
		}

		// 플레이 포인트 수정
		if (res.data.ContainsKey("player_gacha"))
		{
			GachaData.setPlayerGacha(res.data["player_gacha"] as PlayerGacha);
		}
		InterDefence.cur_playpoint = GachaData.getPlayerGacha().point1;

		PopupDefenceOver.showGameOver(DefenceMain.result);
		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List((ArrayList)res.data["quest2_list"]);
		}
		Quest2Data.checkReachQuest2List();
	}

	public static void towerEndLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res))
		{
			SceneControl.closeCurLoadTitle();
			return;
		}

		// After a loss reply, the play point is recorded before the reset tower state and player
		// are applied and the popup opens.
		var play_gacha = GachaData.getPlayerGacha();
		InterDefence.prev_playpoint = play_gacha.point1;

		TowerLogic.setPlayerTower(res.data["player_tower"] as PlayerTower);
		PlayerData.set(res.data["player"] as Player);
		TowerLogic.onUpdate();

		PopupDefenceOver.showGameOver(DefenceMain.result);
	}

	//======================================================================
	// 즉시전투
	//======================================================================

	public static void doInstant(int sectionId, int stageType, int stageIdx)
	{
		// Instant battle takes the stage from its arguments rather than from InterDefence. It
		// sends no result or last_key, and uses the same dungeon quest keys as doDefenceEnd.
		Comm.request("defence/doDefenceInstant",
			"section_id="+ sectionId +
			"&type="+ stageType +
			"&idx="+ stageIdx +
			"&quest=" + Quest2Data.makeReqQuest2("do_dungeon_story","do_dungeon_dow","do_dungeon_normal" , "do_dungeon_elite","do_dungeon_fix"),	// 의뢰 체크 요청
			doInstantLoaded, 1);
		GameView.addLoading();
	}

	private static void doInstantLoaded(Response res)
	{
		GameView.removeLoading();
		// On an error reply, no title is closed and callbackInstant is not called.
		if (GameData.chkErrorMsg(res))
		{
			return;
		}

		if (res.data.ContainsKey("guild"))
		{
			GuildData.setGuild(res.data["guild"] as Guild);
		}

		RewardManager.procRewardManager(res.data);

		PlayerData.set(res.data["player"] as Player);
		Quest2Data.checkReachQuest2List();
		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List((ArrayList)res.data["quest2_list"]);
		}
		// levelupEffectCallback is cleared after rewards have been processed and before
		// callbackInstant runs.
		RewardManager.levelupEffectCallback = null;
		if (callbackInstant != null)  callbackInstant();
	}
}
