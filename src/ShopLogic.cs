/*
 * Loads shop lists and sends buy and refresh requests, storing the results in ShopData and
 * PlayerData. Buy and refresh keep the caller's Action in a static field until the response
 * callback runs it and clears it.
 */
using System;
using System.Collections;

public class ShopLogic
{
	public static Action<ShopItem, int> callbackShopBuy = null;
	private static Action callbackRefresh;

	public static void reqShopList()
	{
		Comm.request("shop/ShopList", string.Empty, new Action<Response>(loadShopList), 0);
		GameView.addLoading();
	}

	private static void loadShopList(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		if(res.data.ContainsKey("shop_list") == true)
		{
			ShopData.setShopList(res.data["shop_list"] as ArrayList);
			ShopData.updateShop();
		}
	}

	public static void reqShopBuy(Shop shop, ShopItem item, Action<ShopItem, int> callback)
	{
		callbackShopBuy = callback;

		Comm.request("shop/doBuy", "shop_id=" + shop.id + "&idx=" + item.idx + "&shop_item_id=" + item.shop_item_id
		             , new Action<Response>(loadShopBuyLoaded), 1);
		GameView.addLoading();
	}

	private static void loadShopBuyLoaded(Response res)
	{
		GameView.removeLoading();

		if (GameData.chkErrorMsg(res) == true)
			return;

		Player player = res.data["player"] as Player;
		PlayerData.set(player);
		Shop updataShop = res.data["shop"] as Shop;
		Shop shop = ShopData.getShop(updataShop.id);
		// When the shop is not cached, preLevel equals postLevel, so no level-up is reported. For
		// example, a cached level of 2 and a response level of 3 pass the shop id to the callback,
		// while equal levels pass 0.
		int preLevel = (shop != null) ? shop.level : updataShop.level;
		int postLevel = updataShop.level;
		ShopItem boughtItem = res.data["item"] as ShopItem;
		if (shop != null)
		{
			shop.setData(updataShop);
			shop.setOne(boughtItem);
		}


		// Reward processing runs before the buy callback, and before the shop list is replaced.
		RewardManager.procRewardManager(res.data, 12);

		if (callbackShopBuy != null)
		{
			if(preLevel < postLevel)
			{
				callbackShopBuy(boughtItem, updataShop.id);
			}
			else
			{
				callbackShopBuy(boughtItem, 0);
			}
		}

		if(res.data.ContainsKey("shop_list") == true)
		{
			ShopData.setShopList(res.data["shop_list"] as ArrayList);
			ShopData.updateShop();
		}

		// A message is considered only when cardGetList has entries. A first card of type "army"
		// with is_new 10 and old_exp 0 gets no message; any other first card shows the bought
		// item's name.
		if(null != RewardManager.cardGetList && 0 < RewardManager.cardGetList.Count)
		{
			if("army" == RewardManager.cardGetList[0].model.type && 10 == RewardManager.cardGetList[0].is_new && 0 == RewardManager.cardGetList[0].old_exp)
			{
			}
			else
			{
				System.Text.StringBuilder NameStr = new System.Text.StringBuilder();
			
				GameView.showVolatile(L.get("ID_POPUP_SHOP_MSG_VOLATILE_BUY", boughtItem.name));
			}
		}

		// This is reached only after a successful response. An error return leaves callbackShopBuy
		// set until the next reqShopBuy replaces it.
		callbackShopBuy = null;
	}


	public static void reqShopRefresh(Shop shop, Action callback)
	{
		callbackRefresh = callback;

		Comm.request("shop/doRefresh", "shop_id=" + shop.id
			, new Action<Response>(loadShopRefreshLoaded), 1);
		GameView.addLoading();
	}
	
	private static void loadShopRefreshLoaded(Response res)
	{
		GameView.removeLoading();
		
		if (GameData.chkErrorMsg(res) == true)
			return;
		
		Shop shop = res.data["shop"] as Shop;
		ShopData.setOne(shop);
		Player player = res.data["player"] as Player;
		PlayerData.set(player);

		
		if (callbackRefresh != null) {
			callbackRefresh();
		}

		// As with buying, an error return skips this, so the refresh callback stays set until the
		// next reqShopRefresh.
		callbackRefresh = null;
	}
}
