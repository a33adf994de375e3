/*
 * Keeps the notice table and a tip table. initNotice stores notices by id and remembers the one
 * with the highest order, while getNoticeList sorts a copy by descending order. callViewNotice
 * forwards a notice to callbackViewNotice, and getTipOne picks a random tip the player's level
 * allows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

class NoticeData
{
	static Dictionary<int,NoticeModel> noticeDic = new Dictionary<int, NoticeModel>();
	static NoticeModel lastNotice;

	public static Action<NoticeModel> callbackViewNotice;

	public static void initNotice(ArrayList data)
	{
		noticeDic.Clear();
		
		int chkMax = 0;
		
		foreach (var obj in data) {
			NoticeModel model = (NoticeModel)obj;
			noticeDic.Add(model.id,model);
			
			// While chkMax is still 0, the current model is taken unconditionally. Example: orders
			// 3, 7 and 5 leave the order-7 notice; on a tie the earlier notice stays.
			if(chkMax == 0)
			{
				chkMax = model.order;
				lastNotice = model;
			}
			else
			{
				if(model.order > chkMax)
				{
					chkMax = model.order;
					lastNotice = model;
				}
			}
		}
	}
	
	public static List<NoticeModel> getNoticeList()
	{
		List<NoticeModel> list = new List<NoticeModel>(noticeDic.Values);
		
		if(list != null && list.Count > 0)
		{
			list.Sort(compareOrder);
		}
		
		
		return list;
	}
	
	private static int compareOrder(NoticeModel one,NoticeModel two)
	{
		// Negating the comparison gives descending order.
		return one.order.CompareTo(two.order) * -1;
	}

	public static NoticeModel getLastNotice()
	{
		return lastNotice;
	}
	
	public static void callViewNotice(NoticeModel model)
	{
		if(callbackViewNotice != null)
		{
			callbackViewNotice(model);
		}
	}
	
	static List<TipModel> tipList = null;
	public static void setTipList(ArrayList data)
	{
		tipList = new List<TipModel>();
		
		foreach (var obj in data) {
			TipModel model = (TipModel)obj;
			int index = model.level;
			
			tipList.Add(model);
		}
	}
	
	public static TipModel getTipOne()
	{
		Player model = PlayerData.player;
		// Level defaults to 1 when no player is loaded; only tips with a level at or below it are
		// candidates.
		int level = 1;
		if(model != null)
		{
			level = model.level;
		}
		
		
		if(tipList == null || tipList.Count <= 0)
			return null;
		
		int length = tipList.Count;
		List<TipModel> chkList = new List<TipModel>();
		
		for(int i=0;i<length;i++)
		{
			TipModel tm = tipList[i];
			if(tm.level <= level)
			{
				chkList.Add(tm);
			}
		}
		
		if(chkList.Count <= 0)
			return null;
		
		int count = chkList.Count;
		// Range with int arguments excludes the upper bound, so num is a valid index from 0 to
		// count-1.
		int num = UnityEngine.Random.Range(0,count);
		
		
		return chkList[num];
	}
	
}
