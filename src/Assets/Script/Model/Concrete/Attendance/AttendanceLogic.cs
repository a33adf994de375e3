/*
 * Keeps attendance data in static dictionaries: model definitions by id, reward item lists by aid,
 * and claimed entries by aid then idx, plus the current PlayerAttendance. Server replies from
 * Comm.request land in the private *Loaded callbacks. Each callback hides the loading indicator,
 * stops on an error response, refreshes the dictionaries, then stores PlayerAttendance through
 * setPlayerAttendance, which raises onCallBack. doAttendance then picks a popup or falls through
 * to the main-page callback, while doAttendancePopup always opens the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class AttendanceLogic
{
	/// <summary>
	/// One model per id; initAttendanceModel uses Add, so a repeated id in one list throws.
	/// </summary>
	private static Dictionary<int, AttendanceModel>						attendanceModelDic	= new Dictionary<int, AttendanceModel>();
	/// <summary>
	/// Item lists grouped by aid, in the order the server sent them.
	/// </summary>
	private static Dictionary<int, List<AttendanceItem>>				attendanceItemDic	= new Dictionary<int, List<AttendanceItem>>();
	/// <summary>
	/// Outer key is aid, inner key is idx; getAttendance looks entries up through both levels.
	/// </summary>
	private static Dictionary<int, Dictionary<int, Attendance>>			attendanceChkDic	= new Dictionary<int, Dictionary<int, Attendance>>();
	private static PlayerAttendance										playerAttendance;

	/// <summary>
	/// Raised by setPlayerAttendance unless noCallback is true, so listeners can redraw after each
	/// server update.
	/// </summary>
	public static event Action 											onCallBack;

    public static 	PlayerAttendance										getPlayerAttendance()														{ return playerAttendance; }
	/// <summary>
	/// Pass noCallback = true to replace the state quietly, for example during a bulk load where no
	/// redraw is wanted yet.
	/// </summary>
	public static 	void 												setPlayerAttendance(PlayerAttendance pAtten, bool noCallback = false)		{ playerAttendance = pAtten; if(onCallBack != null && !noCallback) onCallBack(); }

	public 	static void													initAttendanceModel(ArrayList data)
	{
		// A full replace, not a merge: models missing from the new list are dropped.
		attendanceModelDic.Clear();
		foreach (System.Object obj in data)
		{
			AttendanceModel pTemp = obj as AttendanceModel;
			attendanceModelDic.Add(pTemp.id, pTemp);
		}
	}

	/// <summary>
	/// Groups items by aid, so items with aid 5, 7, 5 give two lists: 5 holds two items and 7 holds
	/// one.
	/// </summary>
	public static void													initAttendanceItem(ArrayList data)
	{
		attendanceItemDic.Clear();
		foreach (System.Object obj in data)
		{
			AttendanceItem pTemp = obj as AttendanceItem;
			if (attendanceItemDic.ContainsKey(pTemp.aid))
			{
				List<AttendanceItem> aTem = attendanceItemDic[pTemp.aid];
				aTem.Add(pTemp);
			}
			else
			{
				List<AttendanceItem> aTem = new List<AttendanceItem>();
				aTem.Add(pTemp);
				attendanceItemDic.Add(pTemp.aid, aTem);
			}
		}
	}
	//Result	data	가 들어옴 출석 보상VO			ArrayList	N	출석 데이터ArrayList(출석 보상VO)
	public 	static void													setAttendanceList(ArrayList data, bool isFirst = false)
	{
		// With isFirst false the entries are merged into the existing ones, and an idx already
		// stored under the same aid makes setOne throw.
		if (isFirst)
			attendanceChkDic.Clear();

		foreach (System.Object obj in data)
		{
			Attendance pTemp = obj as Attendance;
			setOne(pTemp);
		}
	}

	/// <summary>
	/// Creates the inner dictionary the first time an aid appears, so callers never have to set it
	/// up.
	/// </summary>
	public 	static void													setOne(Attendance attendance)
	{
		if (attendanceChkDic.ContainsKey(attendance.aid))
		{
			Dictionary<int, Attendance> attendDic = attendanceChkDic[attendance.aid];
			attendDic.Add(attendance.idx, attendance);
		}
		else
		{
			Dictionary<int, Attendance> attendDic = new Dictionary<int, Attendance>();
			attendDic.Add(attendance.idx, attendance);
			attendanceChkDic.Add(attendance.aid, attendDic);
		}
	}

	public 	static AttendanceModel										getModel(int id)
	{
		if (attendanceModelDic.ContainsKey(id))
			return attendanceModelDic[id];
		return null;
	}

	public	static List<AttendanceItem>									getAttendanceItemList(int id)
	{
		if (attendanceItemDic.ContainsKey(id))
			return attendanceItemDic[id];

		return null;
	}

	public 	static Attendance											getAttendance(int aid, int idx)
	{
		if (attendanceChkDic.ContainsKey(aid))
		{
			Dictionary<int, Attendance> attendDic = attendanceChkDic[aid];
			if (attendDic.ContainsKey(idx))
				return attendDic[idx];
		}

		return null;
	}

	/// <summary>
	/// The reply goes to attendanceLoaded, which may open the popup automatically.
	/// </summary>
	public	static void													doAttendance()
	{
		Comm.request("player/doAttendance", string.Empty, attendanceLoaded); GameView.addLoading();
	}

	private	static void													attendanceLoaded(Response res)
	{
		GameView.removeLoading();
		if		(GameData.chkErrorMsg(res))													return;
		if (res.data.ContainsKey("attendance_model_list"))  initAttendanceModel	((ArrayList)(res.data["attendance_model_list"])	);
		if (res.data.ContainsKey("attendance_item_list")) 	initAttendanceItem	((ArrayList)(res.data["attendance_item_list"])	);
		setPlayerAttendance(res.data["player_attendance"] as PlayerAttendance);

		// Type A is checked before type B, so when both can be claimed only popup mode 1 opens; B
		// (mode 2) shows only when A cannot.
		if (playerAttendance.atype_id > 0 && playerAttendance.atype_able > 0)
		{
			GameView.loadPopupSimple("attendance", new object[]{1});
		}
		else if (playerAttendance.btype_id > 0 && playerAttendance.btype_able > 0)
		{// 트위터.

			GameView.loadPopupSimple("attendance", new object[]{2});
		}
		else 
		{
			// With nothing to claim, control goes back to the main page flow instead of a popup.
			if (Quest2Data.mainPageCallback != null)
				Quest2Data.mainPageCallback();
		}
	}

	public static void doAttendanceGetReward(int type, int aid)
	{
		Comm.request("player/doAttendanceGet", "type=" + type + "&aid=" + aid, doAttendanceGetLoaded); GameView.addLoading();
	}

	private static void doAttendanceGetLoaded(Response res)
	{
		GameView.removeLoading();
		if (GameData.chkErrorMsg(res))														return;
		// The claimed entry is recorded before rewards are processed and before onCallBack fires,
		// so listeners see it when they run.
		if (res.data.ContainsKey("attendance")) 			setOne(res.data["attendance"]	as Attendance			);
												RewardManager.procRewardManager(res.data, 1	);
		setPlayerAttendance(res.data["player_attendance"] as PlayerAttendance);
	}

    public static void doAttendanceGetRewardLast(int type, int aid)
    {
        Comm.request("player/doAttendanceGetLast", "type=" + type + "&aid=" + aid, doAttendanceGetLastLoaded); GameView.addLoading();
    }

    private static void doAttendanceGetLastLoaded(Response res)
    {
        GameView.removeLoading();
        if (GameData.chkErrorMsg(res)) return;
        // Unlike the normal claim, this reply adds no attendance entry; only the rewards and
        // player state are updated.
        RewardManager.procRewardManager(res.data, 1);
        setPlayerAttendance(res.data["player_attendance"] as PlayerAttendance);
    }
	/// <summary>
	/// Uses the same endpoint as doAttendance, but its reply always opens the popup in mode 3
	/// whatever can be claimed.
	/// </summary>
	public	static void													doAttendancePopup()
	{
		Comm.request("player/doAttendance", string.Empty, attendanceOnlyLoaded); GameView.addLoading();
	}

	private	static void													attendanceOnlyLoaded(Response res)
	{
		GameView.removeLoading();
		if		(GameData.chkErrorMsg(res))														return;
		if (res.data.ContainsKey("attendance_model_list"))	initAttendanceModel	((ArrayList)(res.data["attendance_model_list"])	);
		if (res.data.ContainsKey("attendance_item_list")) 	initAttendanceItem	((ArrayList)(res.data["attendance_item_list"])	);
		setPlayerAttendance(res.data["player_attendance"] as PlayerAttendance);
		GameView.loadPopupSimple("attendance", new object[]{3});
	}
}
