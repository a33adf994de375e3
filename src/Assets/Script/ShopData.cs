/*
 * Keeps the player's shops by id, a list sorted for tabs, and purchase costs by item id and
 * purchase count. getShopLevel returns 0 for an unknown shop, so the quest reach_shop_level check
 * sees level zero. makeTabList must run after the shops are loaded for getShopList to return
 * anything.
 */
using System.Collections;
using System.Collections.Generic;
using System;


class ShopData {
	private static Dictionary<int, Shop> shopDict = new Dictionary<int, Shop>();
	private static Dictionary<int, Dictionary<int, ShopCostModel>> shopCostModelDict = new Dictionary<int, Dictionary<int, ShopCostModel>>();
	private static Dictionary<int, ShopCostModel> shopCostModelMaxDict = new Dictionary<int, ShopCostModel>();
	/// <summary>
	/// Null until makeTabList runs, and null again when it runs with no shops.
	/// </summary>
	private static List<Shop> sortedList;

	public static RemainTimer shopTimer = new RemainTimer();
	public static event System.Action shopUpdater = null;

	public static int getShopLevel(int shopId){
		if(shopDict.ContainsKey(shopId)){
			return shopDict[shopId].level;
		}
		return 0;
	}

	public static void setShopList(ArrayList data, bool isFirst = false){
		if(isFirst){
			shopDict.Clear();
		}
		foreach(object obj in data){
			Shop shop = obj as Shop;
			setOne(shop);
		}
	}

	public static void setOne(Shop shop){
		if(shopDict.ContainsKey(shop.id)){
			shopDict[shop.id] = shop;
		}else{
			shopDict.Add(shop.id, shop);
		}
	}

	public static Shop getShop(int id){
		if(shopDict.ContainsKey(id)){
			return shopDict[id];
		}
		return null;
	}

	public static void makeTabList(){
		sortedList = new List<Shop>();
		if(shopDict.Count > 0){
			foreach(Shop shop in shopDict.Values){
				sortedList.Add(shop);
			}
			// Sorted ascending by idx; List.Sort is not stable, so shops with equal idx values may
			// come out in any order.
			sortedList.Sort(compareIdx);
		}else{
			sortedList = null;
		}

	}

	private static int compareIdx(Shop one, Shop two) {
		return one.idx.CompareTo(two.idx);
	}
	
	
	public static List<Shop> getShopList(){
		return sortedList;
	}
	
	public static void updateShop(){
		if(shopUpdater != null){
			shopUpdater();
		}
	}

	/// <summary>
	/// Builds an id -&gt; count -&gt; cost row table and, per id, keeps the row with the highest
	/// cost; a repeated count for one id throws.
	/// </summary>
	public static void setShopCostList(ArrayList data){
        shopCostModelDict.Clear();
		shopCostModelMaxDict.Clear();
        foreach(object obj in data){
            ShopCostModel scm = obj as ShopCostModel;
			if(shopCostModelDict.ContainsKey(scm.id) == false){
				shopCostModelDict.Add(scm.id, new Dictionary<int, ShopCostModel>());
			}
			shopCostModelDict[scm.id].Add(scm.count, scm);
			if(shopCostModelMaxDict.ContainsKey(scm.id)){
				if(shopCostModelMaxDict[scm.id].cost < scm.cost){
					shopCostModelMaxDict[scm.id] = scm; 
				}
			}else{
				shopCostModelMaxDict.Add(scm.id, scm);
			}
		}
	}

	/// <summary>
	/// Falls back to the highest-cost row when the count has no exact row. Example: rows for id 7
	/// at counts 1, 2 and 3 costing 10, 20 and 40 return the cost 40 row for count 5.
	/// </summary>
	public static ShopCostModel getShopCostModel(int id, int count){
		if(shopCostModelDict.ContainsKey(id) && shopCostModelDict[id].ContainsKey(count)){
			return shopCostModelDict[id][count];
		}
		if(shopCostModelMaxDict.ContainsKey(id)){
			return shopCostModelMaxDict[id];
		}
		return null;
	}
}
