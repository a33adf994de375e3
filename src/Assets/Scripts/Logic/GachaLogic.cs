/*
 * Sends gacha draw requests and applies each reply: the player, gacha state and card list are
 * stored, the drawn cards are handed to Gacha, and the effect callback is fired. lastId remembers
 * the last drawn id so reGacha can repeat that draw. For a type 2 model, the repeat opens a
 * confirmation popup first, and reGachaSe sends the request. Draw requests route their replies to
 * gachaLoaded2.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class GachaLogic
{
	/// <summary>
	/// Zero means no draw has been made yet, and reGacha checks for it.
	/// </summary>
	public static int lastId = 0;

	public static void gacha(int id)
	{
		lastId = id;
		Comm.request("gacha/doGacha",
			"id="+ id+ "&quest=" + Quest2Data.makeReqQuest2("do_gacha","none2","none3" , "none4","none5"),	// 의뢰 체크 요청
			gachaLoaded2, 1);
		GameView.addLoading();
	}

	public static void reGacha()
	{
		// With no earlier draw, only the effect init callback runs and no request is sent.
		if(lastId==0)
		{
			if (GachaData.gachaEffectInitCallback != null)
				GachaData.gachaEffectInitCallback();
			return;
		}
		var model = GachaData.get(lastId);

		// A type 2 model opens a decision popup whose confirm action is reGachaSe, so the repeat
		// is sent only after the player confirms.
		if (model.type == 2)	// 스텝
		{
			GameView.loadPopupSimple("Decision"
				, new object[]{L.get("ID_POPUP_DEFENCE_MSG_AP_POPUP_HEADER")
					,L.get("ID_PAGE_GACHA_MSG_RETRY_ALERT_NOTICE_DETAIL")
					,(Action)reGachaSe});
			return;
		}
		Comm.request("gacha/doGacha",
			"id="+ lastId+ "&quest=" + Quest2Data.makeReqQuest2("do_gacha","none2","none3" , "none4","none5"),	// 의뢰 체크 요청
			gachaLoaded2, 1);
		GameView.addLoading();
	}

	public static void reGachaSe()
	{
		Comm.request("gacha/doGacha",
			"id="+ lastId+ "&quest=" + Quest2Data.makeReqQuest2("do_gacha","none2","none3" , "none4","none5"),	// 의뢰 체크 요청
			gachaLoaded2, 1);
		GameView.addLoading();
	}


	/// <summary>
	/// Reports cards one by one through gachaCallback. Each card's space-separated gacha field is
	/// parsed, and the callback fires once per positive count with gacha_count set on the stored
	/// card. For example, "0 3 1" gives calls with 3 and 1, and an empty field gives one call with
	/// 0.
	/// </summary>
	private static void gachaLoaded(Response res)
    {
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res))
		{
			return;
		}
		PlayerData.set(res.data["player"] as Player);
		GachaData.setPlayerGacha(res.data["player_gacha"] as PlayerGacha);
		CardData.setList((ArrayList)res.data["card_list"]);

		StringBuilder sb = new StringBuilder();

		if (GachaData.gachaEffectInitCallback != null)
			GachaData.gachaEffectInitCallback();

		foreach (object o in (ArrayList)res.data["card_list"])
		{
			Card card = o as Card;
			if (GachaData.gachaCallback != null)
			{
				Card c = CardData.get(card.card_id);
				var gacha = card.gacha;
				if(gacha==null || gacha.Length<=0)
				{
					c.gacha_count = 0;
					GachaData.gachaCallback(c);
					continue;
				}
				string[] cList = System.Text.RegularExpressions.Regex.Split(gacha, @"[ ]");
				foreach(var c2 in cList)
				{
					int cc = int.Parse(c2);
					if(cc>0)
					{
						c.gacha_count = cc;
						GachaData.gachaCallback(c);
					}
				}
			}
		}
		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List((ArrayList)res.data["quest2_list"]);
		}		
		CardData.update();
		SoundManager.playSound(SoundManager.Ch.UI, "good1");

		if (GachaData.gachaEffectCallback != null)
			GachaData.gachaEffectCallback();

	}

	private static void gachaLoaded2(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res))
		{
			return;
		}
		 
		// The gacha scene is unloaded before the new data is stored and the result cards are
		// rebuilt.
		SceneControl.unloadGacha();

		PlayerData.set(res.data["player"] as Player);
		GachaData.setPlayerGacha(res.data["player_gacha"] as PlayerGacha);
		CardData.setList((ArrayList)res.data["card_list"]);

		StringBuilder sb = new StringBuilder();
		// Gacha's card list is reset first, so it holds only this draw's cards, in reply order.
		Gacha.initCardList();
		foreach (object o in (ArrayList)res.data["card_list"])
		{
			Card card = o as Card;
			Gacha.addGachaCard(card);
		}
		if (res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List((ArrayList)res.data["quest2_list"]);
		}
		CardData.update();


		// The sound and effect callback run only after all stored data has been updated.
		SoundManager.playSound(SoundManager.Ch.UI, "good1");

		if (GachaData.gachaEffectCallback != null)
			GachaData.gachaEffectCallback();
	}

	public static void reqPlayerGacha()
	{
	}
}
