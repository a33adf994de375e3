/*
 * Holds synthesis recipes grouped by tab and by id, the player's synthesis records by
 * synthesis_id, and two hooks: synthesisUpdater for list refreshes and synthesisResultCallback for
 * the result popup. setModel must run before recipe lookups, and records are merged through
 * setList and setOne.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

class SynthesisData {
	// 합성 탭 (무기, 방어구, 서적, 반지, 목걸이, 지팡이, 망토)
	public enum CAT { WEAPON = 1, ARMOR, BOOK, RING, NECKLACE, WAND, CLOAK }

	private static Dictionary<int, List<SynthesisModel>> synthesisListDict = new Dictionary<int, List<SynthesisModel>>();
	private static Dictionary<int, SynthesisModel> synthesisDict = new Dictionary<int, SynthesisModel>();
	/// <summary>
	/// Keeps the very ArrayList passed to setModel, not a copy.
	/// </summary>
	private static ArrayList synthesisModelList;
	private static Dictionary<int, Synthesis> synthesisBeanDict = new Dictionary<int, Synthesis>();

	public static System.Action<Synthesis, List<Card>> synthesisResultCallback = null;
	
	/// <summary>
	/// Recipes keep input order within each tab; a repeated recipe id throws from Dictionary.Add.
	/// </summary>
	public static void setModel(ArrayList data){
		synthesisModelList = data;
		synthesisListDict.Clear();
		synthesisDict.Clear();
		foreach(object obj in data){
			SynthesisModel sm = obj as SynthesisModel;
			int tab = sm.tab;
			List<SynthesisModel> synthList = null;
			if(synthesisListDict.ContainsKey(tab)){
				synthList = synthesisListDict[tab];
			}else{
				synthList = new List<SynthesisModel>();
				synthesisListDict.Add(tab, synthList);
			}
			synthList.Add(sm);

			synthesisDict.Add(sm.id, sm);
		}
	}

	/// <summary>
	/// Returns a copy of the tab's recipes so callers can reorder it, or null for a tab with no
	/// recipes.
	/// </summary>
	public static List<SynthesisModel> getSynthesisList(int tab){
		List<SynthesisModel> rList = new List<SynthesisModel>();
        if(synthesisListDict.ContainsKey(tab) == false){
            return null;
        }
		foreach(SynthesisModel sm in synthesisListDict[tab]){
			rList.Add(sm);
		}
		return rList;
	}
	
	public static event System.Action synthesisUpdater = null;
	
	
	
	
	/// <summary>
	/// isFirst clears the stored records; otherwise records merge by synthesis_id. No update event
	/// is raised here, so callers use updateSynthesis.
	/// </summary>
	public static void setList(ArrayList data, bool isFirst = false){
		if(isFirst){
			synthesisBeanDict.Clear();
		}
		foreach(object obj in data){
			Synthesis syn = obj as Synthesis;
			setOne(syn);
		}
	}
	
	public static void setOne(Synthesis synthesis){
		if(synthesisBeanDict.ContainsKey(synthesis.synthesis_id)){
			synthesisBeanDict[synthesis.synthesis_id] = synthesis;
		}else{
			synthesisBeanDict.Add(synthesis.synthesis_id, synthesis);
		}
	}
	
	public static void updateSynthesis(){
		if(synthesisUpdater != null){
			synthesisUpdater();
		}
	}

	public static Synthesis getSynthesis(int id){
		if(synthesisBeanDict.ContainsKey(id)){
			return synthesisBeanDict[id];
		}
		return null;
	}

    /// <summary>
    /// Throws KeyNotFoundException for an unknown id, unlike the other getters here.
    /// </summary>
    public static SynthesisModel getModel(int id){
        return synthesisDict[id];
    }

	// 합성 완료후 결과 팝업 호출
	public static void callCompleteSynthesis(Synthesis synBean, List<Card> resultList){

		// Nothing happens when no result handler is registered.
		if(synthesisResultCallback != null){
			synthesisResultCallback(synBean, resultList);
		}
	}

}
