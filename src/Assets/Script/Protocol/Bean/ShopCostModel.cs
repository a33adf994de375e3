using UnityEngine;
using System.Collections.Generic;

class ShopCostModel : Bean
{
	public int id;
	public int count;		// 구매 몇개부터 
	public int type;		// 10001 AP  회복. 10002 World map key
	public int cost;		// 가격

	public ShopCostModel () {}

	/// <summary>
	/// These match the type codes noted on the type field.
	/// </summary>
	public static int COST_TYPE_AP = 10001;
	public static int COST_TYPE_KEY = 10002;

	// 기본 필드 정보 세팅
	public static void init()
	{
		setBeanFieldData("shopCostModel", typeof(ShopCostModel), new List<string>()
		{
			"id", "count", "type", "cost"
		});
	}
}
