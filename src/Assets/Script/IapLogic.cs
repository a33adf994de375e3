/*
 * Wraps in-app purchases and premium rewards around server requests. init groups the product
 * records into per-tab lists, sorted where needed, and registers the store-sold codes with
 * IapControl. A store purchase runs in three steps: purchase, then clientPurchased once the store
 * replies, then iapLoaded once the server replies. Premium claims and in-game item buys
 * (doPremium, purchaseItem) go straight to the server. Each server reply replaces the player data,
 * reports the amount gained and runs the shared popup callback. The static fields hold the state
 * for one pending purchase at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

class IapLogic
{
	public static Action<int> callbackTab;
	/// <summary>
	/// Keyed by seq. Dictionary.Add throws on a duplicate seq, which would abort init partway
	/// through the loop.
	/// </summary>
	private static Dictionary<int, Iap>	iapDict = new Dictionary<int, Iap>();

	private static List<Iap> premiumList1;
	private static List<Iap> premiumList2;
	private static List<Iap> diaList;
	private static List<Iap> silverList;
	/// <summary>
	/// Receives products of types 4, 6 and 7, so one tab shows all three kinds.
	/// </summary>
	private static List<Iap> apList;
	private static List<Iap> eventList;

	/// <summary>
	/// Set by purchase before the store is called, because clientPurchased gets only the store's
	/// data string and needs the product code for the "none" and "dev" providers.
	/// </summary>
	public static Iap lastPurchaseIap;

	public static bool isPayPopup = false;
	public static Action popupCallback;
	/// <summary>
	/// Remembers the item bought through purchaseItem so that iapItemLoaded can pick a completion
	/// message by its type.
	/// </summary>
	private static Iap prevIap;

	public static void init (ArrayList data)
	{
		// Each call replaces every list with a new instance, so a list fetched earlier from
		// getIapList keeps its old contents.
		iapDict.Clear();
		premiumList1 = new List<Iap>();
		premiumList2 = new List<Iap>();
		diaList = new List<Iap>();
		silverList = new List<Iap>();
		apList = new List<Iap>();
		eventList = new List<Iap>();
		List<string> arrCode = new List<string>();
		foreach (object o in data)
		{
			// Every element of data must be an Iap. Any other object makes iap null and the next
			// line throws.
			Iap iap = o as Iap;
			iapDict.Add(iap.seq, iap);
			// A type-1 product whose key is neither "premium1" nor "premium2" is stored only in
			// iapDict and appears in no list.
			if (iap.type == 1)
			{
				if (iap.key.Equals("premium1"))
					premiumList1.Add(iap);
				else if (iap.key.Equals("premium2"))
					premiumList2.Add(iap);
			}
			else if (iap.type == 2) diaList.Add(iap);
			else if (iap.type == 3) silverList.Add(iap);
			else if (iap.type == 4) apList.Add(iap);
			else if (iap.type == 5) eventList.Add(iap);
			else if (iap.type == 6) apList.Add(iap);
			else if (iap.type == 7) apList.Add(iap);
			iap.procImageLoad();

			// Products priced in "CASH" are left out of the store registration. Only the other
			// codes reach IapControl.init.
			if (!iap.ccode.Equals("CASH"))
			{
				arrCode.Add(iap.code);
			}
		}
		// The two premium lists are not sorted and keep the order of data. The other four lists
		// are sorted by ascending order.
		diaList.Sort(new Comparison<Iap>(compareOrder));
		silverList.Sort(new Comparison<Iap>(compareOrder));
		apList.Sort(new Comparison<Iap>(compareOrder));
		eventList.Sort(new Comparison<Iap>(compareOrder));

		// Registers clientPurchased as the function that receives the result of every later store
		// purchase.
		IapControl.init(arrCode, clientPurchased);
	}
	
	private static int compareOrder(Iap one, Iap two)
	{
		// Sorts ascending: orders 3, 1, 2 become 1, 2, 3. List.Sort is not stable, so products
		// with equal order may swap places.
		return one.order.CompareTo(two.order);
	}

	public static List<Iap> getIapList(int idx)
	{
		// Tab index to list: 1 is premium1, 2 is premium2, 3 is silver, 4 is diamond, 5 is AP, and
		// any other value is the event list. Every list is null until init has run.
		if (idx == 1) return premiumList1;
		else if (idx == 2) return premiumList2;
		else if (idx == 3) return silverList;
		else if (idx == 4) return diaList;
		else if (idx == 5) return apList;
		else return eventList;
	}

	//======================================================
	// 프리미엄 정보 불러오기
	//======================================================
	public static void reqPremium ()
	{
		Comm.request("iap/PremiumList", string.Empty, premenumListLoaded, 1);
		GameView.addLoading();
	}
	private static void premenumListLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;

		if (res.data.ContainsKey("premium_list"))
		{
			PlayerData.player.updatePremium(res.data["premium_list"] as ArrayList);
		}
	}

	//======================================================
	// 팝업 콜백
	//======================================================
	private static void runPopupCallback()
	{
		// popupCallback is never cleared here, so it runs again after every later successful
		// purchase until a caller replaces it.
		if (popupCallback != null) popupCallback();
		
		ConstMsg.chkAndViewConn();
	}

	//======================================================
	// 인앱 결제
	//======================================================
	public static void purchase (Iap iap)
	{
		lastPurchaseIap = iap;
		IapControl.purchase(iap.code);
		GameView.addLoading();
	}
	private static void clientPurchased (bool isSuccess, string data)
	{
		GameView.removeLoading();
		// On a store failure, data holds the text that is shown to the player, and no server
		// request is made.
		if (!isSuccess)
		{
			GameView.loadNotice(data);
			return;
		}
		// For the "none" and "dev" providers the product code is sent as extra_data taken from
		// lastPurchaseIap. Other providers send only the escaped store data.
		if (Setting.provider == "none" || Setting.provider == "dev")
		{
			Comm.request("iap/doIap", string.Empty, iapLoaded, 1, "provider=" + Setting.provider + "&data=" + WWW.EscapeURL(data) + "&extra_data=" + lastPurchaseIap.code);
		}
		else
		{
			Comm.request("iap/doIap", string.Empty, iapLoaded, 1, "provider=" + Setting.provider + "&data=" + WWW.EscapeURL(data));
		}
		
		GameView.addLoading();
	}
	private static void iapLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;

		// consume 먼저 처리
		IapResult iapRs = null;
		// The consume call comes first, before any player data is updated, so the store purchase
		// is closed even if the code further down throws.
		if (res.data.ContainsKey("iap_result"))
		{
			IapResult iapResult = (IapResult)res.data["iap_result"];
			IapControl.consume(iapResult.code);
			iapRs = (IapResult)res.data["iap_result"];
		}
			

		// 구매 내역 등록
		if (iapRs != null && iapRs.code != null)
		{
			Iap buyIap = null;
			// Linear scan over all products that stops at the first code match. If no product
			// matches, no analytics are logged.
			foreach (KeyValuePair<int, Iap> kv in iapDict)
			{
				if (kv.Value.code == iapRs.code)
				{
					buyIap = kv.Value;
					break;
				}
			}

			if (buyIap != null)
			{
				// A result with is_test equal to 1 skips the transaction and item analytics. The
				// player update still happens.
				if (iapRs.is_test != 1)
				{
					GoogleAnalyticsV4.instance.LogTransaction(new TransactionHitBuilder().SetTransactionID(iapRs.order_id)
					                                          .SetAffiliation(Setting.provider)
					                                          .SetRevenue(buyIap.money)
					                                          .SetTax(0)
					                                          .SetCurrencyCode(buyIap.ccode)
					                                          .SetShipping(0));

					GoogleAnalyticsV4.instance.LogItem(new ItemHitBuilder().SetTransactionID(iapRs.order_id)
					                                   .SetName(buyIap.title)
					                                   .SetSKU(buyIap.code)
					                                   .SetPrice(buyIap.money)
					                                   .SetQuantity(1)
					                                   .SetCurrencyCode(buyIap.ccode));
				}
			}
		}

		// The cash gain is read around PlayerData.set: with 100 before and 600 after, the message
		// shows 500.
		int prevCash = PlayerData.player.cash;
		PlayerData.set(res.data["player"] as Player, true);
		if (res.data.ContainsKey("premium_list"))
		{
			PlayerData.player.updatePremium(res.data["premium_list"] as ArrayList);
		}
		int afterCash = PlayerData.player.cash;

		int diffCash = afterCash - prevCash;
		PlayerData.callBack();
		runPopupCallback();

		GameView.showVolatile(L.get("ID_POPUP_PAYMENT_MSG_PREMIUM_GET_CASH", diffCash.ToString()));
	}

	//======================================================
	// 프리미엄 획득
	//======================================================
	public static void doPremium (string key)
	{
		Comm.request("iap/doPremium", "key=" + key, doPremiumLoaded, 1);
		GameView.addLoading();
	}
	private static void doPremiumLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;

		int prevCash = PlayerData.player.cash;
		PlayerData.set(res.data["player"] as Player, true);
		if (res.data.ContainsKey("premium_list"))
		{
			PlayerData.player.updatePremium(res.data["premium_list"] as ArrayList);
		}
		int afterCash = PlayerData.player.cash;

		int diffCash = afterCash - prevCash;
		GameView.showVolatile(L.get("ID_POPUP_PAYMENT_MSG_PREMIUM_GET_CASH2", diffCash.ToString()));
		PlayerData.callBack();
		runPopupCallback();
	}

	//======================================================
	// 인앱 아이템 획득
	//======================================================
	public static void purchaseItem (Iap iap)
	{
		prevIap = iap;
		// Always sent with provider=dev and the product code as data, without going through the
		// store.
		Comm.request("iap/doBuy", "provider=dev&data=" + iap.code, iapItemLoaded, 1);
		GameView.addLoading();
	}
	private static void iapItemLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;

		int prevSilver = PlayerData.player.silver;

		PlayerData.set(res.data["player"] as Player, true);

		if (res.data.ContainsKey("player_tower"))
		{
			PlayerTower playerTower = res.data["player_tower"] as PlayerTower;
			TowerLogic.setPlayerTower(playerTower, false);
		}

		if (res.data.ContainsKey("premium_list"))
		{
			PlayerData.player.updatePremium(res.data["premium_list"] as ArrayList);
		}

		int afterSilver = PlayerData.player.silver;

		// Silver gain taken the same way as the cash gain in iapLoaded. Only the type-3 message
		// shows this number.
		int diffSilver = afterSilver - prevSilver;
		PlayerData.callBack();
		runPopupCallback();

		// Types 2 and 6 have no branch here, so they complete without any message.
		if (prevIap.type == 3)
		{
			GameView.showVolatile(L.get("ID_POPUP_PAYMENT_MSG_SILVER_BUY_COM", diffSilver.ToString()));
		}
		else if (prevIap.type == 4)
		{
			GameView.showVolatile(L.get("ID_POPUP_PAYMENT_MSG_AP_BUY_COM"));
		}
		else if (prevIap.type == 5)
		{
			GameView.showVolatile(L.get("ID_POPUP_PAYMENT_MSG_EVENT_BUY_COM"));
		}
		else if (prevIap.type == 7)
		{
			GameView.showVolatile(L.get("ID_POPUP_PAYMENT_MSG_TOWER_DO_BUY"));
		}
	}
}
