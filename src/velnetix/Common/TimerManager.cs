/*
 * Makes the shop timer call ShopLogic.reqShopList when it completes.
 */
using UnityEngine;

public class TimerManager {
	
	// init
	public static void init () {
		ShopData.shopTimer.setCompleteCallback (ShopLogic.reqShopList);
	}	
}
