/*
 * Drives the search feature through server calls, each sending a "search/..." request and handling
 * the Response in a matching private callback. Callbacks stop on an error response, then store the
 * returned player and player_search objects in PlayerData and SearchData. Three requests take a
 * one-shot Action that is held in a static field; the callback invokes it and then clears it, so a
 * second request sent before the first answers replaces the pending Action. procRewardSearch turns
 * a response's reward data into a RewardItem list while pushing each part into its own data store.
 */
using System;
using System.Collections;
using System.Collections.Generic;

class SearchLogic 
{
	private static Action callbackSelectIn;
	private static Action callbackCompleteIn;
	private static Action<List<RewardItem>> callbackGetRewardIn;

	public static void completeSearch()
	{
		// Unlike most requests here, this one adds no loading indicator, and its callback removes
		// none.
		Comm.request("search/doCompleteSearch", string.Empty, new Action<Response>(loadCompleteSearch), 0);
	}

	private static void loadCompleteSearch(Response res)
	{
		if (GameData.chkErrorMsg(res) == true)
			return;

		PlayerData.set(res.data["player"] as Player);
		SearchData.set(res.data["player_search"] as PlayerSearch);
	}

	public static void refreshSearchArea()
	{		
		Comm.request("search/doRefreshArea", string.Empty, new Action<Response>(loadSearchMap), 1);
		GameView.addLoading();
	}

	private static void loadSearchMap(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		PlayerData.set(res.data["player"] as Player);
		SearchData.set(res.data["player_search"] as PlayerSearch);
	}

	public static void doReqSelectArmy(int sid, Action callbackSelect)
	{
		callbackSelectIn = callbackSelect;

		Comm.request("search/doSelectArmy", "sid=" + sid.ToString(), new Action<Response>(loadedSelectArmy), 1);
		GameView.addLoading();
	}

	private static void loadedSelectArmy(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		SearchData.set(res.data["player_search"] as PlayerSearch, true);
		
		if (callbackSelectIn != null) {
			callbackSelectIn();
			callbackSelectIn = null;
		}
	}

	public static void doReqStart(int sid, string armyData)
	{
		// Null, empty or one-character army data counts as no members, so a notice is shown and no
		// request is sent.
		if (armyData == null || armyData.Length <= 1)
		{
			GameView.loadNotice(L.get("ID_PAGE_SEARCH_MSG_GUIDE_MSG_NO_MEMBER"));
			return;
		}
		// The quest parameter comes from Quest2Data.makeReqQuest2, called with the action name
		// "do_search" and fixed string arguments.
		Comm.request("search/doStartSearch", "sid=" + sid + "&data=" + armyData
			+ "&quest=" + Quest2Data.makeReqQuest2("do_search", "none2", "none3", "none4", "none5"), new Action<Response>(startLoaded), 1);
		GameView.addLoading();
	}

	private static void startLoaded(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		PlayerData.set(res.data["player"] as Player);
		SearchData.set(res.data["player_search"] as PlayerSearch);

		// The quest list is replaced only when the response carries one.
		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List(res.data["quest2_list"] as ArrayList);
		}
	}


	public static void cancelSearch()
	{
		Comm.request("search/doCancelSearch", string.Empty, new Action<Response>(loadCancelSearch), 1);
		GameView.addLoading();
	}

	private static void loadCancelSearch(Response res) 
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		SearchData.set(res.data["player_search"] as PlayerSearch);
	}


	public static void completeCashSearch(Action callbackComplete)
	{
		callbackCompleteIn = callbackComplete;

		// Uses the same endpoint as completeSearch, with a cash parameter added.
		Comm.request("search/doCompleteSearch", "cash=10", new Action<Response>(loadCashCompleteSearch), 1);
		GameView.addLoading();
	}

	private static void loadCashCompleteSearch(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		PlayerData.set(res.data["player"] as Player);
		SearchData.set(res.data["player_search"] as PlayerSearch);

		if (callbackCompleteIn != null) {
			callbackCompleteIn();
			callbackCompleteIn = null;
		}
	}


	public static void getSearchReward(Action<List<RewardItem>> callbackReward)
	{
		callbackGetRewardIn = callbackReward;

		// No loading indicator is added for this request, and its callback removes none.
		Comm.request("search/doGetSearchReward", string.Empty, new Action<Response>(loadGetSearchReward), 1);
	}

	private static void loadGetSearchReward(Response res)
	{
		if (GameData.chkErrorMsg(res) == true)
			return;

		PlayerData.set(res.data["player"] as Player);
		SearchData.set(res.data["player_search"] as PlayerSearch, true);

		// procRewardSearch sets PlayerData again from the same "player" entry before it reads the
		// reward fields.
		List<RewardItem> getRewardList = procRewardSearch(res.data);

		// The reward effect is shown before the list is handed to the caller's callback.
		GameView.showItemEffectList(getRewardList);
		
		if (callbackGetRewardIn != null) {
			callbackGetRewardIn(getRewardList); 
			callbackGetRewardIn = null;
		}
	}

	public static List<RewardItem> procRewardSearch (Dictionary<string, object> data)
	{
		// Null data returns null rather than an empty list, so callers must check for it.
		if (data == null)
			return null;

		// 得到したリストを取得
		List<RewardItem> rewardList = new List<RewardItem>();

		// Silver and cash come from the reward fields of the stored player, and only positive
		// amounts make an item. For example, reward_silver 0 with reward_cash 5 adds one cash
		// item.
		if (data.ContainsKey("player") == true)
		{
			PlayerData.set(data["player"] as Player);

			if (PlayerData.player.reward_silver > 0)
			{
				RewardItem ri = new RewardItem();
				ri.setSilver(PlayerData.player.reward_silver);
				rewardList.Add(ri);
			}
			if (PlayerData.player.reward_cash > 0)
			{
				RewardItem ri = new RewardItem();
				ri.setCash(PlayerData.player.reward_cash);
				rewardList.Add(ri);
			}
		}

		if (data.ContainsKey("card_list") == true)
		{
			var cardList = data["card_list"] as ArrayList;
			// Each card adds its own reward item, then the whole list is stored and CardData is
			// updated.
			foreach (Card item in cardList)
			{
				rewardList.Add(item.getRewardItem());
			}
			CardData.setList(cardList);
			CardData.update();
		}

		if (data.ContainsKey("gift_list") == true)
		{
			var giftList = data["gift_list"] as ArrayList;
			foreach (Gift item in giftList)
			{
				RewardItem ri = new RewardItem();
				ri.type = "Gift";
				ri.id = item.gift_id;
				// The amount is the gain in the count: count 7 with org_count 4 gives amount 3.
				int amount = item.count - item.org_count;
				ri.amount = amount;
				rewardList.Add(ri);
			}
			RelationData.setGiftList(giftList);
			RelationData.runGiftUpdater();
		}

		if (data.ContainsKey("player_gacha") == true)
		{
			PlayerGacha pg = data["player_gacha"] as PlayerGacha;
			if (pg.reward_point > 0)
			{
				RewardItem ri = new RewardItem();
				ri.setPoint(pg.reward_point);
				rewardList.Add(ri);
			}
			GachaData.setPlayerGacha(pg);
		}

		if (data.ContainsKey("puzzle_list") == true)
		{
			var puzzleList = data["puzzle_list"] as ArrayList;
			foreach (Puzzle item in puzzleList)
			{
				var list = item.getRewardItemList();
				// A puzzle that returns null for its reward list adds nothing.
				if (list != null)
				{
					foreach (RewardItem ri in list)
					{
						rewardList.Add(ri);
					}
				}
			}
			CollectionData.setPuzzleList(puzzleList);
			CollectionData.puzzleUpdate();
		}

		if(data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List(data["quest2_list"] as ArrayList);
		}

		// The sound plays whenever data is non-null, even if the list ends up empty.
		SoundManager.playSound(SoundManager.Ch.UI, "good1");

		return rewardList;
	}

}
