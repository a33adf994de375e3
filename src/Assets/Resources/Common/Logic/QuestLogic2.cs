/*
 * Drives the quest request cycle: checking readiness, completing single quests, groups and events,
 * and fetching the quest list. procRewardManager and procRewardManagerEvent read a completion
 * reply section by section, update each data store and collect one RewardItem per gained reward.
 * Static state links the steps. The send* fields carry the completed quest's code into
 * procRewardManager, and ccompleteCallback holds the caller's action until the quests are
 * refreshed. rewardChkList and chkUpdate let onAfterItemEffect and onAfterQuestUpdate finish the
 * work after the effects play.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

class QuestLogic2
{
	/// <summary>
	/// Group, index and code of the quest being completed. procRewardManager uses the code to find
	/// the sent quest, and all three are zeroed there after rewards are collected.
	/// </summary>
	static int sendQuestGroupId = 0;
	static int sendQuestIdx = 0;
	static int sendQuestCode = 0;
	
	/// <summary>
	/// The caller's action for the current request. Wherever it is invoked directly, it is cleared
	/// straight after.
	/// </summary>
	public static Action ccompleteCallback;
	/// <summary>
	/// Reward list from the last procRewardManager call, kept for onAfterItemEffect to replay. It
	/// is null once used.
	/// </summary>
	static List<RewardItem> rewardChkList = null;
	/// <summary>
	/// Set when the quest refresh and the callback are deferred to onAfterQuestUpdate.
	/// </summary>
	static bool chkUpdate = false;

	public static void doChkReachQuest2(Quest2 quest2)
	{
		Comm.request("quest2/checkReady", "qcode="+quest2.qcode, loadedChkReachQuest2);
	}
	
	static void loadedChkReachQuest2(Response res)
	{
		if(GameData.chkErrorMsg(res, null, false)) return;

		Quest2 q = res.data["quest2"] as Quest2;
		Quest2Data.setQuest2One(q, true);
		
		//상단 퀘스트 갱신
		if(PlayerData.player.tutorial <= 0)
		{
			// Card and research views are refreshed only when tutorial is 0 or below.
			CardData.update();
		 	ResearchData.researchUpdate();
		}
	}

	public static void doCompleteQuest2(Quest2 quest2, Action callback=null)
	{
		// Only quests in state 2 can be completed. Any other state returns without a request.
		if(quest2.state != 2) return;
		ccompleteCallback = callback;
		
		sendQuestGroupId = quest2.group_id;
		sendQuestIdx = quest2.idx;
		sendQuestCode = quest2.qcode;
		Comm.request("quest2/doComplete", "qcode="+quest2.qcode, loadedChkComplete2);
		GameView.addLoading();
	}
	
	static void loadedChkComplete2(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;

		//퀘스트갱신
		if(res.data.ContainsKey("player_quest2"))
			Quest2Data.setPlayerQuest2 (res.data["player_quest2"] as PlayerQuest2);
		
		//보상관리자 업데이트
		procRewardManager(res.data);
		
		//퀘스트
		Quest2Data.checkReachQuest2List();
	}

	public static void procRewardManager(Dictionary<string, object> data)
	{
		if(data == null) return;
		
		chkUpdate = false;
		// The level is read before and after the player update so that a level-up can be detected.
		// For example, 4 before and 5 after takes the level-up branch.
		int prevLevel = PlayerData.player.level;
		List<RewardItem> lst = new List<RewardItem>();
		if(data.ContainsKey("player"))
		{
			// Each positive reward_* field on the updated player becomes one RewardItem. Scrolls
			// use kind 1, 2 and 3 for atk, def and support.
			PlayerData.set(data["player"] as Player);
			
			//처음 레벨업을 확인
			if(PlayerData.player.reward_silver > 0) { RewardItem ri = new RewardItem(); ri.setSilver(PlayerData.player.reward_silver); lst.Add(ri); }
			if(PlayerData.player.reward_cash > 0) { RewardItem ri = new RewardItem(); ri.setCash(PlayerData.player.reward_cash); lst.Add(ri); }
			if(PlayerData.player.reward_atk_scroll > 0) { RewardItem ri = new RewardItem(); ri.setScroll(1, PlayerData.player.reward_atk_scroll); lst.Add(ri); }
			if(PlayerData.player.reward_def_scroll > 0) { RewardItem ri = new RewardItem(); ri.setScroll(2, PlayerData.player.reward_def_scroll); lst.Add(ri); }
			if(PlayerData.player.reward_support_scroll > 0) { RewardItem ri = new RewardItem(); ri.setScroll(3, PlayerData.player.reward_support_scroll); lst.Add(ri); }
			if(PlayerData.player.reward_powder > 0) { RewardItem ri = new RewardItem(); ri.setPowder(PlayerData.player.reward_powder); lst.Add(ri); }
			if(PlayerData.player.reward_instant_ticket > 0) { RewardItem ri = new RewardItem(); ri.setInstantTicket(PlayerData.player.reward_instant_ticket); lst.Add(ri); }
			if(PlayerData.player.reward_medal > 0) { RewardItem ri = new RewardItem(); ri.setMedal(PlayerData.player.reward_medal); lst.Add(ri); }
			if(PlayerData.player.reward_tower_medal > 0) { RewardItem ri = new RewardItem(); ri.setTowerMedal(PlayerData.player.reward_tower_medal); lst.Add(ri); }
			if(PlayerData.player.reward_ap > 0) { RewardItem ri = new RewardItem(); ri.setAp(PlayerData.player.reward_ap); lst.Add(ri); }
		}
		int nextLevel = PlayerData.player.level;
		
		//퀘스트
		Quest2 quest2 = data["quest2"] as Quest2;
		// Unlike the other sections, quest2 is read without a ContainsKey check, so the reply must
		// contain it.
		Quest2Data.setQuest2One (quest2);
		Quest2 sendQuest = Quest2Data.getQuest2(sendQuestCode);
		// A sent quest whose end_type is next is removed from the local list once the returned
		// quest is stored.
		if(sendQuest != null && sendQuest.end_type == "next") Quest2Data.delQuest2One(sendQuest, false);
		
		//카드
		if(data.ContainsKey("card_list"))
		{
			ArrayList cardList = data["card_list"] as ArrayList;
			foreach(Card c in cardList)
			{
				lst.Add(c.getRewardItem());
			}
			CardData.setList (cardList);
			CardData.update ();
		}
		
		//travel gift
		if(data.ContainsKey("gift_list"))
		{
			ArrayList list = data["gift_list"] as ArrayList;
			foreach(Gift gift in list)
			{
				RewardItem ri = new RewardItem(); ri.type = "Gift"; ri.id = gift.gift_id;
				// Only the gain is reported, as count minus org_count. For example, 7 now and 4
				// before gives an amount of 3.
				int count = gift.count - gift.org_count;
				ri.amount = count; lst.Add(ri);
			}
			RelationData.setGiftList (list);
			RelationData.runGiftUpdater();
		}
		
		//player_gacha
		if(data.ContainsKey("player_gacha"))
		{
			PlayerGacha playerGacha = data["player_gacha"] as PlayerGacha;
			//포인트 보상
			if(playerGacha.reward_point > 0) { RewardItem ri = new RewardItem(); ri.setPoint(playerGacha.reward_point); lst.Add(ri); }
			if(playerGacha.reward_gacha_point > 0) { RewardItem ri = new RewardItem(); ri.setGachaPoint(playerGacha.reward_gacha_point); lst.Add(ri); }
			GachaData.setPlayerGacha(playerGacha);
		}
		
		//puzzle_list
		if(data.ContainsKey("puzzle_list"))
		{
			ArrayList puzzleList = data["puzzle_list"] as ArrayList;
			foreach(Puzzle p in puzzleList)
			{
				List<RewardItem> l = p.getRewardItemList();
				if(l != null)
				{
					foreach(RewardItem re in l)
					{
						lst.Add(re);
					}
				}
			}
			CollectionData.setPuzzleList(puzzleList);
			CollectionData.puzzleUpdate();
		}

		// Cleared before the reward display, so the next completion starts from zero.
		sendQuestGroupId = 0;
		sendQuestIdx = 0;
		sendQuestCode = 0;
		
		//완료 효과음
		SoundManager.playSound(SoundManager.Ch.UI, "good1");
		
		//보상, 업데이트 연출, 퀘스트 업데이트
		if(prevLevel < nextLevel)
		{
			// On level-up with a levelup listener, the listener runs, and the list is kept for
			// onAfterItemEffect with chkUpdate set. Without a listener, the rewards wait in
			// rewardChkList, and only two or more items open the reward popup.
			if(Quest2Data.onLevelupUpdater != null)
			{
				Quest2Data.onLevelupUpdate();
				chkUpdate = true;
				rewardChkList = lst;
			}
			else
			{
				rewardChkList = lst;
				if(lst.Count==1) {}
				else if(lst.Count>1)
				{
					GameView.loadPopupSimple("reward", lst, ccompleteCallback);
				}
			}
		}
		else
		{
			// Without a level-up, rewards defer the quest refresh through chkUpdate. With no
			// rewards, the quest list is refreshed and the callback fires at once.
			if(lst != null && lst.Count > 0)
			{
				chkUpdate = true;
			}
			else
			{
				Quest2Data.onQuestChangeUpdate();
				//퀘스트 목록 새로 받아야하면 콜백
				if(ccompleteCallback != null)
				{
					ccompleteCallback();
					ccompleteCallback = null;
				}
			}
			
			//보상 이펙트
			GameView.showItemEffectList(lst);
			// Effects play for every item, but the popup opens only for more than one item.
			// rewardChkList keeps the list for onAfterItemEffect.
			rewardChkList = lst;
			if(lst.Count==1) {}
			else if(lst.Count>1)
			{
				GameView.loadPopupSimple("reward", lst, ccompleteCallback);
			}
		}
	}
	
	//보상 아이템 이펙트가 끝나면 콜
	public static void onAfterItemEffect()
	{
		// Does nothing unless a reward list is waiting. Otherwise it replays the effects, opens
		// the popup for more than one item, clears the list, and then runs the deferred quest
		// refresh.
		if(rewardChkList != null)
		{
			GameView.showItemEffectList(rewardChkList);
			if(rewardChkList.Count>1)
			{
				GameView.loadPopupSimple("reward", rewardChkList, null);
			}
			rewardChkList = null;
			
			onAfterQuestUpdate();
		}
	}
	
	//퀘스트 전체 업데이트
	public static void onAfterQuestUpdate()
	{
		// Runs the refresh and the callback at most once for each time the flag is set.
		if(chkUpdate)
		{
			Quest2Data.onQuestChangeUpdate();
			chkUpdate = false;
			//퀘스트 목록 새로 받아야하면 콜백
			if(ccompleteCallback != null)
			{
				ccompleteCallback();
				ccompleteCallback = null;
			}
		}
	}

	//퀘스트 완료제출
	public static void doCompleteQuestGroup2(Quest2 quest2, Action callback=null)
	{
		// Event quests pass whatever their state. Other quests must be in state 3.
		if(!quest2.type.Equals("event") && quest2.state != 3) return;
		
		ccompleteCallback = callback;
		sendQuestGroupId = quest2.group_id;
		sendQuestIdx = quest2.idx;
		sendQuestCode = quest2.qcode;
		Comm.request("quest2/doCompleteGroup", "group_id="+quest2.group_id, loadedGroupChkComplete2);
		GameView.addLoading();
	}
	
	static void loadedGroupChkComplete2(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;

		//퀘스트갱신
		if(res.data.ContainsKey("player_quest2"))
			Quest2Data.setPlayerQuest2 (res.data["player_quest2"] as PlayerQuest2);
		
		//보상관리자 업데이트
		procRewardManager(res.data);
		
		//퀘스트
		Quest2Data.checkReachQuest2List();
	}
	
	public static void doGetQuest2List(Action callback=null)
	{
		// The callback waits for the list reply and runs after the remaining counts are rebuilt.
		ccompleteCallback = callback;
		Comm.request("quest2/Quest2List", string.Empty, loadedQuestList2);
	}
	
	static void loadedQuestList2(Response res)
	{
		if(GameData.chkErrorMsg(res, null, false)) return;

		//퀘스트갱신
		if(res.data.ContainsKey("player_quest2"))
			Quest2Data.setPlayerQuest2 (res.data["player_quest2"] as PlayerQuest2);
		
		if(res.data.ContainsKey("quest2_list"))
			Quest2Data.setQuest2List (res.data["quest2_list"] as ArrayList, true);

		Quest2Data.makeQuest2RemainCount();

		if(ccompleteCallback != null)
		{
			ccompleteCallback();
			ccompleteCallback = null;
		}
	}

	//퀘스트 목록만 가져오기 - 기존것을 그대로 사용함
	public static void doGetQuest2ListOnly()
	{
		// Same request and handling as doGetQuest2List, but ccompleteCallback is neither set nor
		// run.
		Comm.request("quest2/Quest2List", string.Empty, loadedQuestList2Only);
	}
	static void loadedQuestList2Only(Response res)
	{
		if(GameData.chkErrorMsg(res, null, false)) return;

		//퀘스트갱신
		if(res.data.ContainsKey("player_quest2"))
			Quest2Data.setPlayerQuest2 (res.data["player_quest2"] as PlayerQuest2);
		
		if(res.data.ContainsKey("quest2_list"))
			Quest2Data.setQuest2List (res.data["quest2_list"] as ArrayList, true);

		Quest2Data.makeQuest2RemainCount();
	}


	//이벤트 퀘스트 완료제출
	public static void doCompleteQuestGroup2Event(Quest2 quest2, Action callback=null)
	{
		// No state check is made here, unlike doCompleteQuestGroup2.
		ccompleteCallback = callback;
		Comm.request("quest2/doCompleteEvent", "group_id="+quest2.group_id, loadedGroupChkComplete2Event);
		GameView.addLoading();
	}
	static void loadedGroupChkComplete2Event(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;

		//퀘스트갱신
		if(res.data.ContainsKey("player_quest2"))
			Quest2Data.setPlayerQuest2 (res.data["player_quest2"] as PlayerQuest2);
		
		//보상관리자 업데이트
		procRewardManagerEvent(res.data);
	}
	
	/// <summary>
	/// Event version of procRewardManager. It reads fewer player reward fields and no
	/// reward_gacha_point, and it takes quest2_list instead of a single quest2. It makes no
	/// level-up check and runs ccompleteCallback before the reward display.
	/// </summary>
	public static void procRewardManagerEvent(Dictionary<string, object> data)
	{
		if(data == null) return;
		
		chkUpdate = false;
		int prevLevel = PlayerData.player.level;
		List<RewardItem> lst = new List<RewardItem>();
		if(data.ContainsKey("player"))
		{
			PlayerData.set(data["player"] as Player);
			
			//처음 레벨업을 확인
			if(PlayerData.player.reward_silver > 0) { RewardItem ri = new RewardItem(); ri.setSilver(PlayerData.player.reward_silver); lst.Add(ri); }
			if(PlayerData.player.reward_cash > 0) { RewardItem ri = new RewardItem(); ri.setCash(PlayerData.player.reward_cash); lst.Add(ri); }
			if(PlayerData.player.reward_atk_scroll > 0) { RewardItem ri = new RewardItem(); ri.setScroll(1, PlayerData.player.reward_atk_scroll); lst.Add(ri); }
			if(PlayerData.player.reward_def_scroll > 0) { RewardItem ri = new RewardItem(); ri.setScroll(2, PlayerData.player.reward_def_scroll); lst.Add(ri); }
			if(PlayerData.player.reward_support_scroll > 0) { RewardItem ri = new RewardItem(); ri.setScroll(3, PlayerData.player.reward_support_scroll); lst.Add(ri); }
			if(PlayerData.player.reward_powder > 0) { RewardItem ri = new RewardItem(); ri.setPowder(PlayerData.player.reward_powder); lst.Add(ri); }
			if(PlayerData.player.reward_instant_ticket > 0) { RewardItem ri = new RewardItem(); ri.setInstantTicket(PlayerData.player.reward_instant_ticket); lst.Add(ri); }
		}
		
		//카드
		if(data.ContainsKey("card_list"))
		{
			ArrayList cardList = data["card_list"] as ArrayList;
			foreach(Card c in cardList)
			{
				lst.Add(c.getRewardItem());
			}
			CardData.setList (cardList);
			CardData.update ();
		}
		
		//travel gift
		if(data.ContainsKey("gift_list"))
		{
			ArrayList list = data["gift_list"] as ArrayList;
			foreach(Gift gift in list)
			{
				RewardItem ri = new RewardItem(); ri.type = "Gift"; ri.id = gift.gift_id;
				int count = gift.count - gift.org_count;
				ri.amount = count; lst.Add(ri);
			}
			RelationData.setGiftList (list);
			RelationData.runGiftUpdater();
		}
		
		//player_gacha
		if(data.ContainsKey("player_gacha"))
		{
			PlayerGacha playerGacha = data["player_gacha"] as PlayerGacha;
			//포인트 보상
			if(playerGacha.reward_point > 0) { RewardItem ri = new RewardItem(); ri.setPoint(playerGacha.reward_point); lst.Add(ri); }
			GachaData.setPlayerGacha(playerGacha);
		}
		
		//puzzle_list
		if(data.ContainsKey("puzzle_list"))
		{
			ArrayList puzzleList = data["puzzle_list"] as ArrayList;
			foreach(Puzzle p in puzzleList)
			{
				List<RewardItem> l = p.getRewardItemList();
				if(l != null)
				{
					foreach(RewardItem re in l)
					{
						lst.Add(re);
					}
				}
			}
			CollectionData.setPuzzleList(puzzleList);
			CollectionData.puzzleUpdate();
		}
		
		//퀘스트
		if(data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List (data["quest2_list"] as ArrayList, false);
		}
		
		//완료 효과음
		SoundManager.playSound(SoundManager.Ch.UI, "good1");
		
		// The callback is run and cleared before the effects and the popup are shown.
		if(ccompleteCallback != null)
		{
			ccompleteCallback();
			ccompleteCallback = null;
		}
		//보상
		GameView.showItemEffectList(lst);
		rewardChkList = lst;
		if(lst.Count==1) {}
		else if(lst.Count>1)
		{
			GameView.loadPopupSimple("reward", lst, ccompleteCallback);
		}
	}
}
