/*
 * Keeps the guild level table and the player's guild state: guild lists, requests, members, chat,
 * banquets and several countdown timers. setModel also wires each timer so that finishing it
 * requests fresh data through GuildLogic or PlayerLogic. The list setters either replace a whole
 * list or merge records by id, and the updater events are raised only when guildListUpdate or
 * updateChat is called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

internal class GuildData 
{
	// ----------------------------------------------------------------------
	// 테이블
	private static Dictionary<int, GuildModel> guildDict= new Dictionary<int, GuildModel>();	
	public static int maxGuildLevel;
	// ----------------------------------------------------------------------
	// 그외
	public static event Action guildListUpdater = null;
	public static event Action chatUpdater = null;
	private static List<Guild> guildList = null;
	private static List<GuildReq> guildReqList = null;
	public static Guild guild;
	public static PlayerGuild player_guild;
	private static List<Chat> chatList = null;
	private static List<Chat> cardGetList = null;
	public static RemainTimer chatTimer = new RemainTimer();
	public static RemainTimer banqTimer = new RemainTimer();
	public static RemainTimer mainCardTimer = new RemainTimer();
	public static RemainTimer playerBanqMakeTimer = new RemainTimer();
	private static Dictionary<int, PlayerGuild> memberDict = new Dictionary<int, PlayerGuild>();
	private static Dictionary<int, Banq> banqDict = new Dictionary<int, Banq>();
	
	public static void setModel(ArrayList data){
		
		// Callbacks are re-set on every table load, so each timer keeps a single completion
		// handler rather than piling them up.
		chatTimer.setCompleteCallback(GuildLogic.reqSendList);
		mainCardTimer.setCompleteCallback(GuildLogic.reqCardGetList);
		banqTimer.setCompleteCallback(PlayerLogic.reqBanqList);
		
		guildDict.Clear();
		maxGuildLevel = 0;
		
		foreach(var item in data)
		{
			GuildModel tModel = item as GuildModel;
			// maxGuildLevel ends as the highest level seen, e.g. levels 1 to 10 give 10; the table
			// is keyed by level, so a repeated level throws.
			if(maxGuildLevel < tModel.level)
				maxGuildLevel = tModel.level;
			guildDict.Add(tModel.level, tModel);
		}
	}

	public static void setGuildList(ArrayList data)
	{
		guildList = new List<Guild>();

		if(data != null){
			// The foreach casts each item to Guild, so any other element type throws
			// InvalidCastException.
			foreach(Guild tModel in data)
			{
					guildList.Add(tModel);
			}
		}
		
	}

	public static void setGuildReqList(ArrayList data)
	{
		guildReqList = new List<GuildReq>();

		if(data != null){
			foreach(GuildReq tModel in data)
			{
					guildReqList.Add(tModel);
			}
		}
		
	}

	public static GuildModel getModel(int id){
		return guildDict[id];
	}

	public static List<Guild> getGuildList()
	{
		return guildList;
	}
	public static List<GuildReq> getGuildReqList()
	{
		return guildReqList;
	}
	
	public static void guildListUpdate(){
		if(guildListUpdater != null){
			guildListUpdater();
		}
	}
	
	public static void setPlayerGuild(PlayerGuild playerGuild){
		player_guild = playerGuild;


		
		// A positive remaining time until open_banquet_at starts the countdown; zero or below sets
		// the timer to -1.
		int tCount = ClientTime.getRemainTime(player_guild.open_banquet_at);
		if(tCount > 0){
			playerBanqMakeTimer.setCount(tCount);
		}else{
			playerBanqMakeTimer.setCount(-1);
		}
	}
	public static void setGuild(Guild guild){
		GuildData.guild = guild;
	}

	/// <summary>
	/// Requires non-null data; with isFirst the old members are dropped first, otherwise records
	/// are merged by player_id.
	/// </summary>
	public static void setMemberList(ArrayList data, bool isFirst = false)
	{
		if(isFirst){
			memberDict.Clear();
		}

		foreach(var item in data)
		{
			PlayerGuild tModel = item as PlayerGuild;
			setOne(tModel);
		}
	}

	public static void setOne(PlayerGuild oneMember){
		if(memberDict.ContainsKey(oneMember.player_id))
			memberDict[oneMember.player_id] = oneMember;
		else
			memberDict.Add(oneMember.player_id, oneMember);
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown player id.
	/// </summary>
	public static PlayerGuild getMember(int tid){
		return memberDict[tid];
	}

	public static List<PlayerGuild> getGuildMemberList(){
		List<PlayerGuild> retvo = new List<PlayerGuild>(memberDict.Values);
		return retvo;
	}

	public static PlayerGuild getMasterMember(){
		foreach(PlayerGuild p in memberDict.Values)
		{
			// Grade 3 marks the member returned as master; the first one found is used.
			if(p.grade == 3)
				return p;
		}

		return null;
	}

	/// <summary>
	/// Among grade 2 members, returns the one with the smallest last_login_at, e.g. 500 is chosen
	/// over 900; null if there is none.
	/// </summary>
	public static PlayerGuild getSubMasterMember(){
		PlayerGuild firstMember = null;
		foreach(PlayerGuild p in memberDict.Values) 
		{
			if(p.grade == 2){
				if(firstMember == null){
					firstMember = p;
				}else{
					if(firstMember.last_login_at > p.last_login_at)
						firstMember = p;
				}
			}
		}

		return firstMember;
	}
	/// <summary>
	/// Maps an image name to the level of the first table row using it, and falls back to 1 when no
	/// row matches.
	/// </summary>
	public static int getImageIdx(string image){
		foreach(GuildModel gm in guildDict.Values){
			if(gm.image == image){
				return gm.level;
			}
		}
		return 1;
	}

	public static void setChatList(ArrayList data)
	{
		chatList = new List<Chat>();

		foreach(var item in data)
		{
			Chat tModel = item as Chat;
				chatList.Add(tModel);
		}
	}

	public static List<Chat> getChatList()
	{
		return chatList;
	}

	public static void updateChat()
	{
		if(chatUpdater != null){
			chatUpdater();
		}
	}

	public static void banqClear(){
		banqDict.Clear();
	}

	/// <summary>
	/// Merges banquets by id through the Banq overload of setOne; isFirst clears the old entries
	/// first.
	/// </summary>
	public static void setBanqList(ArrayList data, bool isFirst = false)
	{
		if(isFirst)
			banqDict.Clear();

		foreach(var item in data)
		{
			Banq tModel = item as Banq;
			setOne(tModel);
		}
	}

	public static void setOne(Banq banq){
		if(banqDict.ContainsKey(banq.id))
			banqDict[banq.id] = banq;
		else
			banqDict.Add(banq.id, banq);
	}

	public static Banq getBanq(int id)
	{
		if(banqDict.ContainsKey(id))
			return banqDict[id];
		else
			return null;
	}

	/// <summary>
	/// Returns whichever banquet enumerates first, which is not a defined choice when several are
	/// held.
	/// </summary>
	public static Banq getBanqOne(){
		if(banqDict.Count <= 0)
			return null;

		foreach(Banq b in banqDict.Values){
			return b;
		}

		return null;
	}

	public static void setCardGetList(ArrayList data)
	{
		cardGetList = new List<Chat>();

		foreach(var item in data)
		{
			Chat tModel = item as Chat;
			cardGetList.Add(tModel);
		}
	}

	public static List<Chat> getCardGetList()
	{
		return cardGetList;
	}
}
