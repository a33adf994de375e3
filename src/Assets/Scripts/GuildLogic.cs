/*
 * Sends guild requests to the server and applies the replies to PlayerData and GuildData. Each
 * public req or do method starts a Comm.request with its own handler and shows a loading overlay.
 * The handler removes the overlay, stops if GameData.chkErrorMsg reports an error, and otherwise
 * stores the reply and refreshes the guild views. Caller callbacks wait in shared static fields
 * until the reply arrives, so only one request per field can be pending. The three permission
 * handlers chain into a profile request, and the exit and disband handlers chain into a list
 * reload. Chat polling runs without the overlay and restarts a ten-count timer after each reply.
 */
using System;
using System.Collections;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

public class GuildLogic 
{
	/// <summary>
	/// Holds the callback of the pending reqPlayerProfile. It is cleared after one use, so a second
	/// profile request made before the first reply overwrites it.
	/// </summary>
	public static Action<Player> guildProfileCallback = null;

	/// <summary>
	/// One slot shared by make, join, join request, settings and both transfer requests. Starting
	/// any of them while another is pending replaces the earlier callback.
	/// </summary>
	public static Action guildMakeCallback = null;

	/// <summary>
	/// paramTid and privCallback carry the target member and caller callback from reqPrivUp,
	/// reqPrivDown or reqPrivAuth to their handler, which passes them on to reqPlayerProfile.
	/// </summary>
	private static int paramTid;
	private static Action<Player> privCallback = null;
	/// <summary>
	/// Shared by exile, exit and disband. Only the latest pending callback survives.
	/// </summary>
	private static Action closeCallback = null;

	//======================================================
	// 길드 리스트
	//======================================================
	public static void reqGuildList (int type)
	{
		Comm.request("guild/GuildList", "type=" + type, loadGuildList, 1);
		GameView.addLoading();
	}
	private static void loadGuildList(Response res)
	{
		GameView.removeLoading();
		// chkErrorMsg returning true ends the handler. This check comes before any data is read,
		// and any stored callback stays set until the next request replaces it.
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);

		if (res.data.ContainsKey("guild_list"))
		{
			GuildData.setGuildList(res.data["guild_list"] as ArrayList);
			GuildData.guildListUpdate();
		}
	}

	// 검색
	public static void reqGuildListSearch (int type, string searchName)
	{
		// The search text is URL-escaped so that '&' or '=' in a name cannot break the query
		// string.
		Comm.request("guild/GuildList", "type=" + type+"&search="+WWW.EscapeURL(searchName), loadGuildListSearch, 1);
		GameView.addLoading();
	}
	private static void loadGuildListSearch(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		
		if (res.data.ContainsKey("guild_list"))
		{
			GuildData.setGuildList(res.data["guild_list"] as ArrayList);
			GuildData.guildListUpdate();
		}
	}

	// 추천 길드 리스트
	public static void reqGuildListOther (int type)
	{
		// Uses the recommendation endpoint, but the reply is stored into the same guild list as a
		// normal search.
		Comm.request("guild/GuildListRec", "type="+type, loadGuildListOther, 1);
		GameView.addLoading();
	}
	private static void loadGuildListOther(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
			
		if (res.data.ContainsKey("guild_list"))
		{
			GuildData.setGuildList(res.data["guild_list"] as ArrayList);
			GuildData.guildListUpdate();
		}
	}

	//======================================================
	// 길드 생성
	//======================================================
	public static void reqGuildMake (int type, int isPublic, string title, string intro, Action callback)
	{
		guildMakeCallback = callback;
		StringBuilder sb = new StringBuilder();
		// Builds type=..&public=..&name=..&intro=.. with only the two free-text fields escaped.
		// The numeric fields go in as they are.
		sb.Append("type=").Append(type).Append("&public=").Append(isPublic).Append("&name=").Append(WWW.EscapeURL(title)).Append("&intro=").Append(WWW.EscapeURL(intro));
		Comm.request("guild/doGuildMake", sb.ToString(), loadGuildMake, 1);
		GameView.addLoading();
	}
	private static void loadGuildMake(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		GuildData.setGuild(res.data["guild"] as Guild);
		GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);
		GuildData.guildListUpdate();

		// The callback runs after guild data and list views are updated, so it sees the new guild.
		// It is then cleared for the next request.
		if (null != guildMakeCallback) guildMakeCallback();
		guildMakeCallback = null;

		// Creating or joining a guild can complete reach-type quests, so they are checked after
		// the data update.
		Quest2Data.checkReachQuest2List();
	}

	//======================================================
	// 길드 가입
	//======================================================
	public static void reqGuildJoin (int guildId, Action callback)
	{
		guildMakeCallback = callback;
		Comm.request("guild/doGuildJoin", "guild_id=" + guildId, loadGuildJoin, 1);
		GameView.addLoading();
	}
	private static void loadGuildJoin(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		GuildData.setGuild(res.data["guild"] as Guild);
		GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);
		GuildData.guildListUpdate();
		
		if (null != guildMakeCallback) guildMakeCallback();
		guildMakeCallback = null;
		
		Quest2Data.checkReachQuest2List();
	}

	//======================================================
	// 길드 가입 신청
	//======================================================
	public static void reqGuildReqMsg (int guildId, Action callback)
	{
		guildMakeCallback = callback;
		Comm.request("guild/doGuildReqMsg", "guild_id=" + guildId, loadGuildReqMsg, 1);
		GameView.addLoading();
	}
	private static void loadGuildReqMsg(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);

		// The callback is not called here. It is handed to the simple popup, which receives it as
		// the third argument; the field is then cleared.
		GameView.loadPopupSimple("Base", new object[] {L.get("ID_COMMON_CONST_MSG_POST_NORMAL_EXIST"), L.get("ID_COMMON_CONST_MSG_GUILD_SEND_REQ_MSG"), guildMakeCallback});
		guildMakeCallback = null;
	}

	//======================================================
	// 길드 가입 신청자 리스트
	//======================================================
	public static void reqGuildReqList (int guildId)
	{
		Comm.request("guild/GuildReqList", "guild_id=" + guildId, loadGuildReqList, 1);
		GameView.addLoading();
	}
	private static void loadGuildReqList(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
			
		if (res.data.ContainsKey("guild_req_list"))
		{
			GuildData.setGuildReqList(res.data["guild_req_list"] as ArrayList);
			GuildData.guildListUpdate();
		}
	}

	//======================================================
	// 플레이어 길드 정보
	//======================================================
	public static void reqPlayerProfile (int playerId, Action<Player> callback)
	{
		// Records the callback, and loadGuildProfile hands it the profile player from the reply.
		guildProfileCallback = callback;
		Comm.request("guild/GuildProfile", "tid=" + playerId, loadGuildProfile, 1);
		GameView.addLoading();
	}
	private static void loadGuildProfile(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;

		// This player is the profile that was looked up, not the current player, so it goes only
		// to the callback and not to PlayerData.set.
		Player player = res.data["player"] as Player;

		if (null != guildProfileCallback) guildProfileCallback(player);
		guildProfileCallback = null;
	}
	
	//======================================================
	// 길드 가입 신청 승인
	//======================================================
	public static void reqGuildReqOk (int guildId, int tid, int msgId)
	{
		// The approve, reject and reject-all replies each return the refreshed request list, so
		// the panel redraws from server data rather than removing one entry locally.
		Comm.request("guild/doGuildReqOk", ("guild_id=" + guildId + "&tid=" + tid + "&msg_id=" + msgId), loadGuildReqOk, 1);
		GameView.addLoading();
	}
	private static void loadGuildReqOk(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
			
		if (res.data.ContainsKey("guild_req_list"))
		{
			GuildData.setGuildReqList(res.data["guild_req_list"] as ArrayList);
			GuildData.guildListUpdate();
		}
		
		GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_GUILD_REQ_OK"));
	}
	
	//======================================================
	// 길드 가입 신청 거절
	//======================================================
	public static void reqGuildReqCancel (int guildId, int tid, int msgId)
	{
		Comm.request("guild/doGuildReqCancel", ("guild_id=" + guildId + "&tid=" + tid + "&msg_id=" + msgId), loadGuildReqCancel, 1);
		GameView.addLoading();
	}
	private static void loadGuildReqCancel(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
			
		if (res.data.ContainsKey("guild_req_list"))
		{
			GuildData.setGuildReqList(res.data["guild_req_list"] as ArrayList);
			GuildData.guildListUpdate();
		}
		
		GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_GUILD_REQ_CANCEL"));
	}
	
	//======================================================
	// 길드 가입 신청 전체 거절
	//======================================================
	public static void reqGuildReqAllCancel (int guildId)
	{
		Comm.request("guild/doGuildReqAllCancel", "guild_id=" + guildId, loadGuildReqAllCancel, 1);
		GameView.addLoading();
	}
	private static void loadGuildReqAllCancel(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
			
		if (res.data.ContainsKey("guild_req_list"))
		{
			GuildData.setGuildReqList(res.data["guild_req_list"] as ArrayList);
			GuildData.guildListUpdate();
		}
		
		GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_GUILD_REQ_CANCEL"));
	}
	
	//======================================================
	// 길드 멤버 리스트
	//======================================================
	public static void reqGuildMemberList ()
	{
		Comm.request("guild/doGuildMemberList", string.Empty, loadGuildMemberList, 1);
		GameView.addLoading();
	}
	private static void loadGuildMemberList(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		
		if (res.data.ContainsKey("player_guild_list"))
		{
			// The second argument is true in every member-list update in this class.
			GuildData.setMemberList(res.data["player_guild_list"] as ArrayList, true);
			GuildData.guildListUpdate();
		}
	}
	
	//======================================================
	// 권한 UP
	//======================================================
	public static void reqPrivUp (int tid, Action<Player> callback)
	{
		paramTid = tid;
		privCallback = callback;
		Comm.request("guild/doPrivUp", "tid=" + tid, loadGuildPriv, 1);
		GameView.addLoading();
	}
	private static void loadGuildPriv(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		
		if (res.data.ContainsKey("player_guild_list"))
		{
			GuildData.setMemberList(res.data["player_guild_list"] as ArrayList, true);
			GuildData.guildListUpdate();
			
			// The profile is refetched only when the reply holds a member list. Without one,
			// paramTid and privCallback keep their values until the next permission request
			// overwrites them.
			if (null != privCallback)
			{
				// This chains a second request, so the caller's callback ends up with the updated
				// profile and not this reply. reqPlayerProfile stores privCallback into
				// guildProfileCallback before the fields are reset.
				GuildLogic.reqPlayerProfile(paramTid, privCallback);
				paramTid = 0;
				privCallback = null;
			}
		}
	}
	
	//======================================================
	// 권한 DOWN
	//======================================================
	public static void reqPrivDown (int tid, Action<Player> callback)
	{
		paramTid = tid;
		privCallback = callback;
		// Shares loadGuildPriv with reqPrivUp, because both replies have the same shape.
		Comm.request("guild/doPrivDown", "tid=" + tid, loadGuildPriv, 1);
		GameView.addLoading();
	}
	
	//======================================================
	// 길드 인증
	//======================================================
	public static void reqPrivAuth (int tid, Action<Player> callback)
	{
		paramTid = tid;
		privCallback = callback;
		Comm.request("guild/doAuth", "tid=" + tid, loadGuildPrivAuth, 1);
		GameView.addLoading();
	}
	private static void loadGuildPrivAuth(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		// Unlike the up and down handler, this one also replaces the current player's own guild
		// record before the member list.
		GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);
		
		if (res.data.ContainsKey("player_guild_list"))
		{
			GuildData.setMemberList(res.data["player_guild_list"] as ArrayList, true);
			GuildData.guildListUpdate();
			
			if (null != privCallback)
			{
				GuildLogic.reqPlayerProfile(paramTid, privCallback);
				paramTid = 0;
				privCallback = null;
			}
		}
	}
	
	//======================================================
	// 멤버 추방
	//======================================================
	public static void doExile (int tid, Action callback)
	{
		paramTid = tid;
		closeCallback = callback;
		// The guild record is refreshed in the reply handler, since removing a member changes it.
		Comm.request("guild/doSec", ("tid=" + tid), loadGuildExile, 1);
		GameView.addLoading();
	}
	private static void loadGuildExile(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		GuildData.setGuild(res.data["guild"] as Guild);
		
		if (res.data.ContainsKey("player_guild_list"))
		{
			GuildData.setMemberList(res.data["player_guild_list"] as ArrayList, true);
			GuildData.guildListUpdate();
			
			// closeCallback fires only if the reply holds a member list. Otherwise it stays set.
			if (null != closeCallback) 
			{
				closeCallback();
				paramTid = 0;
				closeCallback = null;
			}
		}
	}
	
	//======================================================
	// 길드 탈퇴
	//======================================================
	public static void doExit (Action callback)
	{
		closeCallback = callback;
		Comm.request("guild/doExit", string.Empty, loadGuildExit, 1);
		GameView.addLoading();
	}
	private static void loadGuildExit(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		GuildData.setGuild(res.data["guild"] as Guild);
		GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);
		// After leaving, the guild list (type 1) is requested again. That adds a new loading
		// overlay before closeCallback runs, and the list arrives later through loadGuildList.
		reqGuildList(1);
		
		if (null != closeCallback)
		{
			closeCallback();
			closeCallback = null;
		}
	}

	//======================================================
	// 길드 해산
	//======================================================
	public static void doBreak (Action callback)
	{
		closeCallback = callback;
		Comm.request("guild/doGuildBreak", string.Empty, loadGuildBreak, 1);
		GameView.addLoading();
	}
	private static void loadGuildBreak(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		// Disbanding replaces only the player's guild record, not the guild record, and then
		// reloads list type 1 in the same way as exit.
		GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);
		reqGuildList(1);
		
		if (null != closeCallback)
		{
			closeCallback();
			closeCallback = null;
		}
	}

	//======================================================
	// 길드 설정
	//======================================================
	public static void reqGuildMod (int type, int isPublic, string notice, string intro, int imgIdx, Action callback)
	{
		guildMakeCallback = callback;
		StringBuilder sb = new StringBuilder();
		// The notice and intro text are escaped; type, public and img_idx are numbers appended as
		// they are.
		sb.Append("type=").Append(type).Append("&public=").Append(isPublic).Append("&notice=").Append(WWW.EscapeURL(notice)).Append("&intro=").Append(WWW.EscapeURL(intro)).Append("&img_idx=").Append(imgIdx);
		Comm.request("guild/doGuildMod", sb.ToString(), loadGuildMod, 1);
		GameView.addLoading();
	}
	private static void loadGuildMod(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		GuildData.setGuild(res.data["guild"] as Guild);
		GuildData.guildListUpdate();

		if (null != guildMakeCallback) guildMakeCallback();
		guildMakeCallback = null;
	}
	
	//======================================================
	// 길드 마스터 양도
	//======================================================
	public static void reqAuthMaster (Action callback)
	{
		guildMakeCallback = callback;
		Comm.request("guild/doAuthMaster", string.Empty, loadGuildAuthMaster, 1);
		GameView.addLoading();
	}
	private static void loadGuildAuthMaster(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		GuildData.setGuild(res.data["guild"] as Guild);
		GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);

		if (res.data.ContainsKey("player_guild_list"))
		{
			GuildData.setMemberList(res.data["player_guild_list"] as ArrayList, true);
			GuildData.guildListUpdate();
			
			// The transfer callback runs only when a member list came back, because the caller
			// expects the roles to be redrawn.
			if (null != guildMakeCallback) 
			{
				guildMakeCallback();
				guildMakeCallback = null;
			}
		}
	}
	
	//======================================================
	// 길드 부 마스터 양도
	//======================================================
	public static void reqAuthMasterSe (Action callback)
	{
		guildMakeCallback = callback;
		Comm.request("guild/doAuthMasterSe", string.Empty, loadGuildAuthMasterSe, 1);
		GameView.addLoading();
	}
	private static void loadGuildAuthMasterSe(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		GuildData.setGuild(res.data["guild"] as Guild);
		GuildData.setPlayerGuild(res.data["player_guild"] as PlayerGuild);
		
		if (res.data.ContainsKey("player_guild_list"))
		{
			GuildData.setMemberList(res.data["player_guild_list"] as ArrayList, true);
			GuildData.guildListUpdate();
			
			if (null != guildMakeCallback)
			{
				guildMakeCallback();
				guildMakeCallback = null;
			}
		}
	}
	
	//======================================================
	// 채팅 보내기
	//======================================================
	public static void reqSendMsg (string msg)
	{
		// No loading overlay is shown and none is removed in loadAddMsg, so sending chat does not
		// block the screen.
		Comm.request("guild/doAddChat", "msg=" + WWW.EscapeURL(msg), loadAddMsg, 1);
	}
	private static void loadAddMsg(Response res)
	{
		if (GameData.chkErrorMsg(res)) return;
		PlayerData.set(res.data["player"] as Player);
		
		if (res.data.ContainsKey("chat_list"))
		{
			GuildData.setChatList(res.data["chat_list"] as ArrayList);
			
			GuildData.updateChat();
			// The chat timer is set to 10 on both branches, so polling keeps running even when the
			// reply has no chat list.
			GuildData.chatTimer.setCount(10);
		}
		else
		{
			GuildData.chatTimer.setCount(10);
		}
	}
	
	//======================================================
	// 채팅 리스트
	//======================================================
	public static void reqSendList ()
	{
		// Without a guild (guild_id zero or below) there is nothing to poll. The method returns
		// without a request, so loadChatList does not run and the timer is not restarted from
		// here.
		int guildId = PlayerData.get().guild_id;

		if (guildId <= 0)
		{
			return;
		}

		// The last argument is 0 here, where most requests in this class pass 1, and no overlay is
		// added.
		Comm.request("guild/ChatList", "id=" + guildId, loadChatList, 0);
	}
	private static void loadChatList(Response res)
	{
		// The extra arguments to chkErrorMsg differ from the interactive handlers. A failed poll
		// returns before the timer reset.
		if (GameData.chkErrorMsg(res, null, false)) return;

		if (res.data.ContainsKey("chat_list"))
		{
			GuildData.setChatList(res.data["chat_list"] as ArrayList);
			
			GuildData.updateChat();
			GuildData.chatTimer.setCount(10);
		}
		else
		{
			GuildData.chatTimer.setCount(10);
		}
	}

	//======================================================
	// 카드 획득 리스트
	//======================================================
	public static void reqCardGetList ()
	{
		// The same ChatList endpoint is called with id=-1, and the reply is read as the
		// card-acquisition feed rather than guild chat.
		Comm.request("guild/ChatList", "id=-1", loadCardGetList, 0);
	}
	private static void loadCardGetList(Response res)
	{
		if (GameData.chkErrorMsg(res, null, false)) return;
		
		if (res.data.ContainsKey("chat_list"))
		{
			// Stored as the card list, but the same updateChat refresh runs; the feed has its own
			// mainCardTimer, which is reset to 10 on both branches.
			GuildData.setCardGetList(res.data["chat_list"] as ArrayList);
			
			GuildData.updateChat();
			GuildData.mainCardTimer.setCount(10);
		}
		else
		{
			GuildData.mainCardTimer.setCount(10);
		}
	}
}
