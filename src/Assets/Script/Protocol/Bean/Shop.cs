using System.Xml;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 상점 정보
/// </summary>
public class Shop : Bean
{
	public int id;			// Shop ID
	public int idx;			// 상점 인덱스
	public string name;		// 상점 이름
	public string type;		// 상점 타입
	public int type_id;		// 상점 타입 ID (상점별 개별 ID)
	public int level;		// 레벨
	public int exp;			// 경험치
	public int prev_exp;	// 이전 경험치
	public int next_exp;	// 다음 경험치
	public string detail_link; //딥링크

	public int levelChk;	// 레벨 체크 (상점 데이터 변경시 0으로, 레벨 변화시 1로 들어옴)

	public long refresh_at;	// 구매 갱신 시간(초)
	public string new_item;	// 오늘 추가된 아이템 정보

	public int buy_count;	// 구매 가능 횟수

	public Shop() { }

	// 기본 필드 정보 세팅
	public static void init()
	{
		// levelChk is not in this list; only setData(Shop) assigns it.
		setBeanFieldData("shop", typeof(Shop), new List<string>() {
			"id", "idx", "name", "type", "type_id", "level", "exp", "prev_exp", "next_exp", "refresh_at", "new_item", "buy_count", "detail_link"
		});
	}

	// 전체 데이터 세팅
	public override void setData(XmlNode xml)
	{
		base.setData (xml);

		// Items are replaced only when the XML yields at least one ShopItem. A null or empty list
		// keeps the previous items.
		ArrayList list = GameData.makeBeanListFromXML<ShopItem>(xml);
		if (list != null && list.Count > 0)
		{
			setItemList(list);
		}
	}

	// _id 를 제외한 나머지 데이터 세팅
	public void setData(Shop newShop)
	{
		// levelChk is reset on every call and becomes 1 only when the incoming level differs.
		// Name, type, refresh_at and the items are not copied.
		levelChk = 0;
		if (level != newShop.level)
			levelChk = 1;
		
		level = newShop.level;
		exp = newShop.exp;
		prev_exp = newShop.prev_exp;
		next_exp = newShop.next_exp;
	}

	/// <summary>
	/// Keyed by ShopItem.idx, so a later item with the same idx replaces the earlier one.
	/// </summary>
	Dictionary<int, ShopItem> listItemDict = new Dictionary<int, ShopItem>();

	// ShopItem 리스트
	public void setItemList(ArrayList data)
	{
		// Cleared first so that items missing from the new list do not survive.
		listItemDict.Clear();

		foreach (var one in data)
		{
			// Every entry must be a ShopItem, because a null from this cast reaches item.idx in
			// setOne.
			ShopItem item = one as ShopItem;
			setOne(item);
		}
	}

	public void setOne(ShopItem item)
	{
		if (listItemDict.ContainsKey(item.idx))
		{
			listItemDict[item.idx] = item;
		}
		else
		{
			listItemDict.Add(item.idx, item);
		}
	}

	/// <summary>
	/// Returns null when no item has this idx.
	/// </summary>
	public ShopItem getItemOne(int idx)
	{
		if (listItemDict.ContainsKey(idx))
		{
			return listItemDict[idx];
		}

		return null;
	}

	public List<ShopItem> getItemList()
	{
		// Dictionary order is not defined, so the copy is sorted by ascending idx.
		List<ShopItem> list = new List<ShopItem>(listItemDict.Values);
		if (list != null)
		{
			list.Sort(compareIdx);
		}
		return list;
	}

	static System.Comparison<ShopItem> adm;
	static int compareIdx(ShopItem one, ShopItem two)
	{
		return one.idx.CompareTo(two.idx);
	}
}
