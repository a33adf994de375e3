/*
 * Stores the gacha table, the player's gacha state and two free-draw countdown timers. setModel
 * splits the table into the cash gacha (id 4) and the normal list, and list chooses between them
 * by tutorial progress. setPlayerGacha restarts the timers, which request fresh player gacha data
 * when they finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GachaData {
	private static Dictionary<int, GachaModel> dict = new Dictionary<int, GachaModel>();
	public static GachaModel cashModel;
	public static List<GachaModel> normalList;

	private static PlayerGacha playerGacha = null;
	public static RemainTimer gacha1FreeTimer = new RemainTimer();
	public static RemainTimer gacha2FreeTimer = new RemainTimer();
	
	public static Action<Card> gachaCallback = null;
	public static Action gachaEffectCallback = null;
	public static Action gachaEffectInitCallback = null;

	
	public static void setGachaCallback(Action<Card> callback1, Action callback2, Action callback3){
		gachaCallback = callback1;
		gachaEffectCallback = callback2;
		gachaEffectInitCallback = callback3;
	}

	public static void setModel(ArrayList data){
		dict.Clear();
		normalList = new List<GachaModel>();

		
		foreach(var item in data)
		{
			GachaModel tModel = item as GachaModel;
			// Every model still goes into dict, so get(4) also returns the cash model.
			if(tModel.id == 4)
				cashModel = tModel;
			else
				normalList.Add(tModel);
			// 뽑기 id 별로 분리됨 캐쉬 일반뽑기 각각 data가 넘어옴 단 캐쉬뽑기권 때문에 일반뽑기가 2개가 됨
			dict.Add(tModel.id, tModel);
		}
	}

	public static GachaModel get(int id){
		return dict[id];
	}

	public static List<GachaModel> list(){
		// While tutorial is zero or below, only the cash model is offered; this list holds null if
		// no id 4 was loaded.
		if( PlayerData.player.tutorial <= 0 )
			return new List<GachaModel>(){cashModel};

		return normalList;
	}

	public static void setPlayerGacha(PlayerGacha pGacha)
	{
		// Completion callbacks are wired only on the first call, while no state has been stored
		// yet.
		if(playerGacha == null){
			gacha1FreeTimer.setCompleteCallback(GachaLogic.reqPlayerGacha);
			gacha2FreeTimer.setCompleteCallback(GachaLogic.reqPlayerGacha);
		}

		playerGacha = pGacha;
		// makeRemainTime must run before refresh1_remain and refresh2_remain are read.
		playerGacha.makeRemainTime();
		// A timer is restarted only for a positive remaining time; otherwise it keeps its previous
		// count.
		if(playerGacha.refresh1_remain > 0){
			gacha1FreeTimer.setCount(playerGacha.refresh1_remain);
		}
		if(playerGacha.refresh2_remain > 0)
			gacha2FreeTimer.setCount(playerGacha.refresh2_remain);
	}

	public static PlayerGacha getPlayerGacha(){
		return playerGacha;
	}

	public static void initTickUpdater(){
		gacha1FreeTimer.setTickCallback(null);
		gacha2FreeTimer.setTickCallback(null);
	}
}
