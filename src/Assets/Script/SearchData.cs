/*
 * Holds search definitions by id and the player's current search state with its countdown timer.
 * set swaps in a new search record and keeps the previously computed rewards when the old record
 * had any. It then recomputes the remaining time, resets the timer and notifies listeners unless
 * told not to.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

class SearchData {
	private static Dictionary<int, SearchModel> searchDic = new Dictionary<int, SearchModel>();
	public static PlayerSearch playerSearch;
	public static RemainTimer remainTimer = new RemainTimer();

	public static event System.Action onCallBack = null;

	public static void updateCallback(){
		if(onCallBack != null){
			onCallBack();
		}
	}

	public static void initSearchModel(ArrayList data){
		searchDic.Clear();
		foreach(object obj in data){
			SearchModel sm = obj as SearchModel;
			searchDic.Add(sm.id, sm);
		}
	}

	public static SearchModel getSearchModel(int sid){
		if(searchDic.ContainsKey(sid)){
			return searchDic[sid];
		}
		return null;
	}


	public static void set(PlayerSearch pSearch, bool noCallback = false) {
		// The completion handler is attached only while no record is stored, that is on the first
		// set or after a set with null.
		if (playerSearch == null) {
			remainTimer.setCompleteCallback(SearchLogic.completeSearch);
		}
		// The old dictReward is carried onto the new record only when both records exist and the
		// old one has entries.
		if(pSearch != null && playerSearch != null && playerSearch.dictReward.Count > 0){
			// 기존 계산값 보존
			Dictionary<int, string> dictReward = playerSearch.dictReward;
			playerSearch = pSearch;
			playerSearch.dictReward = dictReward;
		}else{
			playerSearch = pSearch;
		}
		if(playerSearch != null){
			playerSearch.makeRemainTime();
		}

		// The timer is set only for a positive update_remain; otherwise it keeps its previous
		// count.
		if(playerSearch != null && playerSearch.update_remain > 0){
			remainTimer.setCount(playerSearch.update_remain);
		}

		if(onCallBack != null && !noCallback){
			onCallBack();
		}

	}
}
