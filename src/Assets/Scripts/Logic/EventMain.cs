/*
 * Holds the client's game events and several filtered views of them, rebuilt from the server's
 * event list. chkEvent compares a hash with the last one seen and, on the first call or a change,
 * requests the list and, if a player is loaded, a connection check. setEventList clears and
 * rebuilds every view, then fires eventUpdater once. After loading, it may also request the quest
 * list so that event quests are present.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class EventMain
{
	public static List<GameEvent> eventList = new List<GameEvent>();
	public static List<GameEvent> bannerEventList = new List<GameEvent>();
	public static List<GameEvent> validList = new List<GameEvent>();    // type 가 none, reward 가 아닌것
	public static List<GameEvent> questList = new List<GameEvent>();
	public static List<GameEvent> questHeroList = new List<GameEvent>();
	public static List<GameEvent> dungeonExpList = new List<GameEvent>();
	public static List<GameEvent> dungeonSilverList = new List<GameEvent>();
	public static List<GameEvent> dungeonPlayPointList = new List<GameEvent>();
	/// <summary>
	/// The last hash given to chkEvent. It is null until the first call, and that first call always
	/// triggers a refresh.
	/// </summary>
	public static String eventHash;

	public static void Clear()
	{
		// Empties every list but leaves eventHash, so a later chkEvent with the same hash still
		// skips the request.
		eventList.Clear();
		bannerEventList.Clear();
		validList.Clear();
		questList.Clear();
		dungeonExpList.Clear();
		dungeonSilverList.Clear();
		questHeroList.Clear();
		dungeonPlayPointList.Clear();
	}

	public static void setEventList(ArrayList data)
	{
		Clear();
		foreach (object o in data)
		{
			GameEvent ge = o as GameEvent;

			eventList.Add(ge);
			// One event can land in several lists. For example, a quest_hero event goes into
			// eventList, validList, questList and questHeroList.
			if (ge.banner1 != null && ge.banner1.Length > 0)
			{
				bannerEventList.Add(ge);
			}
			// type 이 none, reward 아닌것만 추가
			if (!ge.type.Equals("none") && !ge.type.Equals("reward"))
			{
				validList.Add(ge);
			}
			if (ge.type.Equals("quest_event") || ge.type.Equals("quest_hero"))
			{
				questList.Add(ge);
			}
			if (ge.type.Equals("quest_hero"))
			{
				questHeroList.Add(ge);
			}
			if (ge.type.Equals("dungeon_exp"))
			{
				Debug.Log("dungeon_exp ="+ge.name+", "+ge.type);
				dungeonExpList.Add(ge);
			}
			if (ge.type.Equals("dungeon_silver"))
			{
				dungeonSilverList.Add(ge);
			}
			if (ge.type.Equals("dungeon_play"))
			{
				dungeonPlayPointList.Add(ge);
			}
		}

		// Subscribers are notified once, after all lists have been rebuilt.
		if (eventUpdater != null)  eventUpdater();
	}

	public static event Action eventUpdater;

	public static void chkEvent(String hashValue)
	{
		// A repeated hash is ignored, so calling twice with the same value sends requests only
		// once.
		if (eventHash == null)
		{
			eventHash = hashValue;
			updateEvent();
		}
		else
		{
			if (!eventHash.Equals(hashValue))
			{
				eventHash = hashValue;
				updateEvent();
			}
		}
	}
	public static void onUpdateCall()
	{
		if (eventUpdater != null)  eventUpdater();
	}
	public static void updateEvent()
	{
		reqEventList();
		// The connection check is sent only once PlayerData.player is set.
		if (PlayerData.player != null)
		{
			reqEventConnChk();
		}
	}

	public static void reqEventList()
	{
		Comm.request("event/EventList",
				string.Empty,
				eventInfoLoaded, 1);
	}

	private static void eventInfoLoaded(Response res)
	{
		if (GameData.chkErrorMsg(res, null, false))
		{
			return;
		}

		if (res.data.ContainsKey("event_list"))
		{
			setEventList((ArrayList)res.data["event_list"]);

			// 에브는 로드가 완전 끝나고 난다음 체크하도록 해야한다.
			if (questList.Count > 0 && Quest2Data.firstQuestChk)
			{
				// When there are quest events, the first quest check has happened and no event
				// quests are loaded, the quest list is requested again.
				List<Quest2> l = Quest2Data.getEventQuestList();
				if (l == null || l.Count <= 0)
				{
					QuestLogic2.doGetQuest2ListOnly();
				}
			}
		}
	}

	public static void reqEventConnChk()
	{
		Comm.request("event/EventConnCheck",
				string.Empty,
				eventConnChkLoaded, 1);
	}

	private static void eventConnChkLoaded(Response res)
	{
		if (GameData.chkErrorMsg(res, null, false))
		{
			return;
		}
	}

	public static List<GameEvent> getBannerEvents()
	{
		// The live list is returned, so its contents change whenever setEventList runs.
		return bannerEventList;
	}

	public static List<GameEvent> getValidEvents()
	{
		return validList;
	}
}
