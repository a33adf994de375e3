/*
 * Fetches ranking lists from the server with Comm.request on "ranking/RankList", where the type
 * argument picks tower (2) or war (1) rankings. Each request shows the loading indicator, and its
 * callback hides it and stops on an error response. Otherwise the callback copies
 * "rank_player_list" into a new static list and sorts it by rank. The tower and plain war loads
 * then invoke onCallbackRankingPopup if it is set, while the "open" war variant loads the
 * "ranking" popup instead.
 */
using System;
using System.Collections.Generic;

class RankLogic
{
	public static List<RankPlayer> warRankList;
	public static List<RankPlayer> towerRankList = null;
	public static Action onCallbackRankingPopup;

	public static void requestTowerRank()
	{
		Comm.request("ranking/RankList", "type=2", rankTowerLoaded, 1);
		GameView.addLoading();
	}

	private static void rankTowerLoaded(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		if (res.data.ContainsKey("rank_player_list") == true)
		{
			// A new list replaces the old one, so code still holding the previous list keeps the
			// old entries. If the key is absent, the previous list stays as it was.
			towerRankList = new List<RankPlayer>();

			var rankPlayerList = res.data["rank_player_list"] as System.Collections.ArrayList;
			foreach (RankPlayer rp in rankPlayerList)
			{
				towerRankList.Add(rp);
			}

			towerRankList.Sort(compareRank);

			if (onCallbackRankingPopup != null)
			{
				onCallbackRankingPopup();
			}
		}
	}

	public static void requestWarRank()
	{
		Comm.request("ranking/RankList", "type=1", rankWarLoaded, 1);
		GameView.addLoading();
	}
	
	private static void rankWarLoaded(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		if (res.data.ContainsKey("rank_player_list") == true)
		{
			warRankList = new List<RankPlayer>();

			var rankPlayerList = res.data["rank_player_list"] as System.Collections.ArrayList;
			foreach (RankPlayer rp in rankPlayerList)
			{
				warRankList.Add(rp);
			}

			warRankList.Sort(compareRank);

			if (onCallbackRankingPopup != null)
			{
				onCallbackRankingPopup();
			}
		}
	}

	public static void requestWarRankOpen()
	{
		Comm.request("ranking/RankList", "type=1", rankWarOpenLoaded, 1);
		GameView.addLoading();
	}

	private static void rankWarOpenLoaded(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		if (res.data.ContainsKey("rank_player_list") == true)
		{
			warRankList = new List<RankPlayer>();

			var rankPlayerList = res.data["rank_player_list"] as System.Collections.ArrayList;
			foreach (RankPlayer rp in rankPlayerList)
			{
				warRankList.Add(rp);
			}

			warRankList.Sort(compareRank);

			GameView.loadPopup("ranking", null);
		}
	}

	/// <summary>
	/// Ascending by rank, so a player with rank 1 sorts before one with rank 2.
	/// </summary>
	private static int compareRank(RankPlayer one, RankPlayer two)
	{
		return one.rank.CompareTo(two.rank);
	}
}
