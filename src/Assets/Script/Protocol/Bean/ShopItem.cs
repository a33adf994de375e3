using System.Collections.Generic;

/// <summary>
/// 상점 아이템 정보
/// </summary>
public class ShopItem : Bean
{
	public int shop_item_id;
	public int exp;
	/// <summary>
	/// idx must be unique within a shop, because Shop keys its items by idx and a duplicate
	/// replaces the earlier one.
	/// </summary>
	public int idx;
	public int count;
	public int is_permanent;	// 단 1회 구매 가능 (재료같은거)
	public string name;
	public string desc;
	public string reward;		// 아이템 보상 -> CardModel id 해당(카드, 부품, 재료, 파츠, 루비, 골드, 신비의무늬 등)
	public string cost;			// 구매 비용 -> CardModel id 해당(파츠, 신비의 무늬, 루비, 골드 등)

	public ShopItem() { }

	// 기본 필드 정보 세팅 
	public static void init()
	{
		setBeanFieldData("item", typeof(ShopItem), new List<string>() {
			"shop_item_id", "idx", "exp", "count", "is_permanent", "name", "desc", "reward", "cost"
		});
	}
}
