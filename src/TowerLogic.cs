/*
 * Holds tower state: static lookup tables of tower models, NPC models and info models keyed by
 * tower id and seq, plus the current PlayerTower with its countdown timer. It also sends the
 * server calls to join, reset, claim rewards and pick NPCs. Each response callback hides the
 * loading indicator, stops on an error, stores the new PlayerTower through setPlayerTower and
 * fires onCallBack so listeners can redraw. Joining also writes per-seq flags to PlayerPrefs and
 * may show reward popups before the start message. doTowerStart only records the chosen seq and
 * hands control to DefenceLogic.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class TowerLogic
{
	public static readonly int STATUS_NONE = 0;
	public static readonly int STATUS_PREFARE = 1;
	public static readonly int STATUS_IN = 2;
	public static readonly int STATUS_DEFEAT = 3;
	public static readonly int STATUS_WIN = 4;
	public static readonly int STATUS_DELAY = 5;

	private static Dictionary<int, TowerModel> towerDic = new Dictionary<int, TowerModel>();
	private static Dictionary<int, Dictionary<int, TowerInfoModel>> towerInfoDic = new Dictionary<int, Dictionary<int, TowerInfoModel>>();
	private static Dictionary<int, TowerNpcModel> towerNpcDic = new Dictionary<int, TowerNpcModel>();
	public static RemainTimer towerTimer = new RemainTimer();
	public static Action<int> onSlotCallBack;
	public static PlayerTower playerTower;

	/// <summary>
	/// A copy of playerTower.init_at, from which the timer's remaining time is measured.
	/// </summary>
	public static long initAt;
	
	public static event Action onCallBack;
	public static Action<bool> updateCallBack;

	private static List<RewardItem> rewardListParam;

	private static int seqNum;

	public static void setPlayerTower(PlayerTower newData, bool noCallback = false)
	{
		// The timer's completion callback is registered only on the first call, while playerTower
		// is still null.
		if(playerTower == null)
		{
			towerTimer.setCompleteCallback(PlayerLogic.reloadPlayerTowerInfo);
		}
		playerTower = newData;
		initAt = playerTower.init_at;
		int remain = ClientTime.getRemainTime(initAt);
		// A remaining time of zero or less leaves the timer count unchanged.
		if (remain > 0)
		{
			towerTimer.setCount(remain);
		}

		// Passing noCallback true stores the data without notifying listeners.
		if (onCallBack != null && noCallback == false)
		{
			onCallBack();
		}
	}

	public static void onUpdate()
	{
		if(onCallBack != null)
		{
			onCallBack();
		}
	}

	public static void initTowerModel(ArrayList data)
	{
		// Clearing first means a repeated init replaces the table. A duplicate id throws from
		// Dictionary.Add.
		towerDic.Clear();
		foreach(TowerModel TM in data)
		{
			towerDic.Add(TM.id, TM);
		}
    }
    public static void initTowerNpcModel(ArrayList data)
    {
	    towerNpcDic.Clear();
	    foreach (TowerNpcModel TM in data)
	    {
		    towerNpcDic.Add(TM.id, TM);
	    }
    }

	/// <summary>
	/// Groups models by tower_id, then by seq. A duplicate (tower_id, seq) pair throws from
	/// Dictionary.Add.
	/// </summary>
	public static void initTowerInfo(ArrayList data)
	{
		towerInfoDic.Clear();

		int id = 0;
		int seq = 0;
		foreach(TowerInfoModel TIM in data)
		{
			id = TIM.tower_id;
			seq = TIM.seq;
			if (towerInfoDic.ContainsKey(id))
			{
				Dictionary<int, TowerInfoModel> seqDic = towerInfoDic[id];
				seqDic.Add(seq, TIM);
			}
			else
			{
				Dictionary<int, TowerInfoModel> seqDic = new Dictionary<int, TowerInfoModel>();
				seqDic.Add(seq, TIM);
				towerInfoDic.Add(id, seqDic);
			}
		}
	}

	public static void procMonster()
	{
		// Only tower id 1 is processed, and indexing throws KeyNotFoundException if it was never
		// loaded.
		Dictionary<int, TowerInfoModel> towerInfoData = towerInfoDic[1];

		foreach (TowerInfoModel tid in towerInfoData.Values)
		{
			tid.procMonster();
		}
	}

	public static TowerModel getTowerModel(int id)
	{
		if (towerDic.ContainsKey(id))
		{
			return towerDic[id];
		}
		return null;
	}
	
	public static TowerNpcModel getTowerNpcModel(int id)
	{
		if (towerNpcDic.ContainsKey(id))
		{
			return towerNpcDic[id];
		}
		return null;
	}
	
	public static TowerInfoModel getTowerInfoModel(int id, int seq)
	{
		if(towerInfoDic.ContainsKey(id) && towerInfoDic[id].ContainsKey(seq))
		{
			return towerInfoDic[id][seq];
		}
		return null;
	}
	
	public static List<TowerInfoModel> getTowerInfoList(int id)
	{
		// Unlike the other getters, an unknown id throws KeyNotFoundException instead of returning
		// null.
		List<TowerInfoModel> list = new List<TowerInfoModel>(towerInfoDic[id].Values);
		list.Sort(compareSeq);
		
		return list;
	}

	private static int compareSeq(TowerInfoModel one, TowerInfoModel two)
	{
		// Negating the comparison sorts by descending seq, so seqs 3, 1, 2 come out as 3, 2, 1.
		return one.seq.CompareTo(two.seq)*(-1);
	}

	public static void doTowerJoin()
	{
		Comm.request("tower/doTowerJoin", string.Empty, new Action<Response>(joinLoaded), 1);
		GameView.addLoading();
	}

	private static void joinLoaded(Response res)
	{
		GameView.removeLoading();
		
		if (GameData.chkErrorMsg(res) == true)
			return;
		
			
		// Silver and medals are read before and after PlayerData.set, so each difference is the
		// gain from joining; silver going from 100 to 150 gives 50.
		int preSilver = PlayerData.player.silver;
		int preMedal = PlayerData.player.tower_medal;
		PlayerData.set(res.data["player"] as Player, true);

		setPlayerTower(res.data["player_tower"] as PlayerTower);
		int postSilver = PlayerData.player.silver;
		int postMedal = PlayerData.player.tower_medal;
		int towerMedalGain = postMedal - preMedal;
		int silverGain = postSilver - preSilver;
		int money = playerTower.money;
		// curSeq is one past cur_seq. With cur_seq 4, keys tower_new_1 through tower_new_5 are set
		// to 10, and tower_new_6 through tower_new_20 are set to 0.
		int curSeq = playerTower.cur_seq+1;
		for(int i=1; i<=20;i++)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("tower_new_").Append(i);

			if(i <= curSeq)
			{
				PlayerPrefs.SetInt(sb.ToString(), 10);
			}
			else
			{
				PlayerPrefs.SetInt(sb.ToString(), 0);
			}
		}

		List<RewardItem> logList = new List<RewardItem>();


		if (silverGain > 0)
		{
			RewardItem towerSilver = new RewardItem();
			towerSilver.setSilver(silverGain);
			logList.Add(towerSilver);
		}

		if (towerMedalGain > 0)
		{
			RewardItem towerMedal = new RewardItem();
			towerMedal.setTowerMedal(towerMedalGain);
			logList.Add(towerMedal);
		}

		if (money > 0)
		{
			RewardItem towerMoney = new RewardItem();
			towerMoney.setMoney(money);
			logList.Add(towerMoney);
		}

		if (logList.Count > 0)
		{
			rewardListParam = logList;
			// A last_seq of 10 or less goes straight to the start message. A higher value, such as
			// 12, shows the skip popup, whose action SkipPopup shows the rewards and then the
			// start message.
			if(playerTower.last_seq - 10 <= 0)
			{
				alertTowerStart();
			}
			else
			{
				GameView.loadPopupSimple("Base", new object[]{L.get("ID_PAGE_TOWER_SKIP_TITLE_NAME"), L.get("ID_PAGE_TOWER_SKIP_DETAIL_NOTICE"), (Action)SkipPopup});
			}
		}
		else
		{
			alertTowerStart();
		}

		// This runs in every successful path, right after any popup is opened.
		Quest2Data.checkReachQuest2List();
	}

	/// <summary>
	/// Relies on rewardListParam, which joinLoaded set before opening the skip popup.
	/// </summary>
	public static void SkipPopup()
	{
		GameView.loadPopupSimple("reward", new object[]{rewardListParam, (Action)alertTowerStart});
	}

	public static void alertTowerStart()
	{
		GameView.showVolatile(L.get("ID_PAGE_TOWER_MSG_TOWER_START"));
		if (updateCallBack != null)
		{
			updateCallBack(true);
		}
        onUpdate();
	}

	public static int getSeqNum()
	{
		return seqNum;
	}

	public static void doTowerStart(int seq)
	{
		// Stored so getSeqNum can return it while the defence runs.
		seqNum = seq;
		InterDefence.onDefence = true;
		
		DefenceLogic.defenceStart(InterDefence.DefenceType.TOWER);
	}

	public static void doTowerInit()
	{
		Comm.request("tower/doTowerInit", string.Empty, new Action<Response>(initLoaded), 1);
		GameView.addLoading();
	}

	private static void initLoaded(Response res)
	{
		GameView.removeLoading();
		
		if (GameData.chkErrorMsg(res) == true)
			return;
		
		// setPlayerTower already fires onCallBack before the player is updated, and onUpdate below
		// fires it again, so listeners run twice.
		setPlayerTower(res.data["player_tower"] as PlayerTower);
        PlayerData.set(res.data["player"] as Player);
        onUpdate();
	}

	public static void doTowerReward()
	{
		Comm.request("tower/doTowerReward", string.Empty, new Action<Response>(rewardLoaded), 1);
		GameView.addLoading();
	}
	
	private static void rewardLoaded(Response res)
	{
		GameView.removeLoading();
		
		if (GameData.chkErrorMsg(res) == true)
			return;

        setPlayerTower(res.data["player_tower"] as PlayerTower);
		PlayerData.set(res.data["player"] as Player);
		RewardManager.procRewardManager(res.data, 1);
        onUpdate();
	}

	public static void doTowerNpc(int id)
	{
		Comm.request("tower/doTowerNpc", "sid=" + id, new Action<Response>(npcLoaded), 1);
		GameView.addLoading();
	}

	private static void npcLoaded(Response res)
	{
		GameView.removeLoading();
		
		if (GameData.chkErrorMsg(res) == true)
			return;
		
		setPlayerTower(res.data["player_tower"] as PlayerTower);
		
		// Tower side's tower Npc type, tower type
		if (playerTower.result_type > 0)
		{
			TowerNpcModel towerNpc = getTowerNpcModel(playerTower.result_type);
			float choiceValue = playerTower.result_value;
			StringBuilder strBuf = new StringBuilder();
			strBuf.Append(towerNpc.name).Append(" ");
			// NPC type 1 shows the value as a whole number. Other types show it as a truncated
			// percentage, so 0.257 becomes "25%".
			if (towerNpc.type == 1)
			{
				strBuf.Append((int)choiceValue);
			}
			else
			{
				strBuf.Append((int)(choiceValue * 100)).Append("%");
			}
			GameView.showVolatile(L.get("ID_PAGE_TOWER_MSG_SELECT_NPC_VOL_MSG", strBuf.ToString()));
		}
		
		onUpdate();
	}
}
