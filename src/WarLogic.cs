/*
 * Requests war info, opponent refreshes and battle records from the server, and stores the results
 * in WarData and PlayerData. Both info callbacks replace the war, player war and stats when they
 * are present, and clear the stat list when it is absent. They also show battle_result popups for
 * a status change or a medal reward. warInfoLoaded additionally, when no defence is running, sends
 * the player to the main page with a notice chosen by whether player_war came back and by the war
 * state.
 */
using System;
using System.Collections;

class WarLogic
{
	public static void reqWarInfo()
	{
		Comm.request("war/WarInfo", string.Empty, new Action<Response>(warInfoLoaded), 0);
		GameView.addLoading();
	}

	private static void warInfoLoaded(Response res)
	{
		GameView.removeLoading();
		
		if (GameData.chkErrorMsg(res) == true)
			return;

		if (res.data.ContainsKey("war") == true)
		{
			WarData.setWar(res.data["war"] as War);
		}

		// isPre ends false only when the response has no player_war.
		bool isPre = true;
		if (res.data.ContainsKey("player_war") == true)
		{
			WarData.setPlayerWar(res.data["player_war"] as PlayerWar);
		}
		else
		{
			isPre = false;
		}

		if (res.data.ContainsKey("player_war_stat") == true)
		{
			WarData.setPlayerWarStat(res.data["player_war_stat"] as PlayerWarStat);
		}

		if (res.data.ContainsKey("player_war_stat_list") == true)
		{
			WarData.setPlayerWarStatList(res.data["player_war_stat_list"] as ArrayList);
		}
		else 
		{
			// An absent list clears the stored one instead of keeping old entries.
			WarData.ClearWarStatList();
		}

		PlayerData.set(res.data["player"] as Player);
        WarData.updateWaeMain();

		if (WarData.player_war != null && WarData.player_war.status_changed > 0)
		{
			GameView.loadPopupSimple("battle_result", new object[]{2, WarData.player_war.grade2});
		}

		// Here the medal popup also needs a player war, and it follows the status popup;
		// targetRefreshLoaded shows them in the reverse order.
		if(PlayerData.player.reward_medal > 0 && WarData.player_war != null)
		{
			GameView.loadPopupSimple("battle_result", new object[]{2, PlayerData.player.reward_medal});
		}

		// isOpenMainBattleState is reset to false, then set to true only when a notice is shown
		// and the main page is loaded. A missing player_war or war state 4 gives the "real" alert,
		// state 2 gives the "pre" alert, and any other state gives no notice.
		if (DefenceMain.state == DefenceMain.DefenceState.None)
		{
			GameView.isOpenMainBattleState = false;
			if (isPre == false)
			{
				GameView.loadNotice(Value.getValueString("ValueWarAlertReal"));
				GameView.isOpenMainBattleState = true;
				GameView.loadPage("main", true);
			}
			else
			{
				if (WarData.war.state == 2)
				{
					GameView.loadNotice(Value.getValueString("ValueWarAlertPre"));
					GameView.isOpenMainBattleState = true;
					GameView.loadPage("main", true);
				}
				else if (WarData.war.state == 4)
				{
					GameView.loadNotice(Value.getValueString("ValueWarAlertReal"));
					GameView.isOpenMainBattleState = true;
					GameView.loadPage("main", true);
				}
			}		
		}
	}
	
	public static void reqWarTargetRefresh()
	{
		Comm.request("war/doRefreshOppo", string.Empty, new Action<Response>(targetRefreshLoaded), 1);
		GameView.addLoading();
	}
	
	private static void targetRefreshLoaded(Response res)
	{
		GameView.removeLoading();
		
		if (GameData.chkErrorMsg(res) == true)
			return;
		
		if (res.data.ContainsKey("war") == true)
		{
			WarData.setWar(res.data["war"] as War);
		}
		if (res.data.ContainsKey("player_war") == true)
		{
			WarData.setPlayerWar(res.data["player_war"] as PlayerWar);
		}		
		if (res.data.ContainsKey("player_war_stat") == true)
		{
			WarData.setPlayerWarStat(res.data["player_war_stat"] as PlayerWarStat);
		}

		if (res.data.ContainsKey("player_war_stat_list") == true)
		{
			WarData.setPlayerWarStatList(res.data["player_war_stat_list"] as ArrayList);
		}
		else 
		{
			WarData.ClearWarStatList();
		}

		PlayerData.set(res.data["player"] as Player);
        WarData.updateWaeMain();

		if(PlayerData.player.reward_medal > 0)
		{
			GameView.loadPopupSimple("battle_result", new object[]{2, PlayerData.player.reward_medal});
		}

		if (WarData.player_war != null && WarData.player_war.status_changed > 0)
		{
			GameView.loadPopupSimple("battle_result", new object[]{2, WarData.player_war.grade2});
		}
	}

	public static void reqWarLog()
	{
		Comm.request("war/WarRecordList", string.Empty, new Action<Response>(warLogLoaded), 1);
		GameView.addLoading();
	}

	private static void warLogLoaded(Response res)
	{
		GameView.removeLoading();
		
		if (GameData.chkErrorMsg(res) == true)
			return;
		
		if (res.data.ContainsKey("war_record_list") == true)
		{
			WarData.setLogList(res.data["war_record_list"] as ArrayList);
		}
		
		// The popup opens even when the record list key is absent, using whatever log list WarData
		// already holds.
		GameView.loadPopupSimple("battle_log");
	}
}
