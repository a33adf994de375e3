/*
 * Keeps the puzzle and collection master tables together with the player's own puzzle and
 * collection records in static dictionaries, and derives progress figures from them. The table
 * setters (setCollectionModel, setPuzzleModel) clear and refill the model dictionaries, while the
 * list setters merge player records by key and then raise onPuzzleUpdater. The counting methods
 * walk the model tables and look up the matching player record, so they give meaningful results
 * only after both the tables and the player records are loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class CollectionData{
	//----------------------------------------------------------------------
	// 도감정보
	private static Dictionary<int, PuzzleModel> puzzleDict = new Dictionary<int, PuzzleModel>();
	/// <summary>
	/// Player puzzle records keyed by puzzle_id; a later record with the same id replaces the
	/// earlier one.
	/// </summary>
	private static Dictionary<int, Puzzle> havePuzzleDict = new Dictionary<int, Puzzle>();
	/// <summary>
	/// Collection table grouped first by type string, then by idx within that type.
	/// </summary>
	private static Dictionary<string, Dictionary<int, CollectionModel>> collectionDict = new Dictionary<string, Dictionary<int, CollectionModel>>();
	/// <summary>
	/// Player collection records with the same type/idx nesting as collectionDict, so the two can
	/// be looked up with the same keys.
	/// </summary>
	private static Dictionary<string, Dictionary<int, Collection>> haveCollectionDict = new Dictionary<string, Dictionary<int, Collection>>();
	// ----------------------------------------------------------------------
	public static Action callback = null;

	public static event Action onPuzzleUpdater = null;
	public static event Action onCollectionCardUpdater = null;

	/// <summary>
	/// Rebuilds the table from scratch, creating the inner dictionary the first time a type
	/// appears; a repeated idx within one type throws from Dictionary.Add.
	/// </summary>
	public static void setCollectionModel(ArrayList data){
		collectionDict.Clear();

		foreach(var item in data)
		{
			CollectionModel tModel = item as CollectionModel;
			string tType = tModel.type;
			if(collectionDict.ContainsKey(tType)){
				collectionDict[tType].Add(tModel.idx, tModel);
			}else{
				Dictionary<int, CollectionModel> tTypeDict = new Dictionary<int, CollectionModel>();
				tTypeDict.Add(tModel.idx, tModel);
				collectionDict.Add(tType, tTypeDict);
			}
		}
	}

	/// <summary>
	/// Returns null rather than an empty list when the type was never loaded.
	/// </summary>
	public static List<CollectionModel> cardCollectionModelList(string type){
		if( !collectionDict.ContainsKey(type) )
		{
			return null;
		}

		var vo = from model in collectionDict[type].Values
		         					select model;

		return vo.ToList();
	}

	/// <summary>
	/// Only the type is checked; an idx missing from a loaded type throws KeyNotFoundException.
	/// </summary>
	public static CollectionModel getCollectionModel(string type, int idx){
		if( !collectionDict.ContainsKey(type) )
		{
			return null;
		}
		return collectionDict[type][idx];
	}

	/// <summary>
	/// With isFirst the old records are cleared before the null check, so a null list on first load
	/// leaves the dictionary empty and raises no update.
	/// </summary>
	public static void setCollectionList(ArrayList data, bool isFirst = false)
	{
		if(isFirst){
			haveCollectionDict.Clear();
		}

		if(data == null)
			return;

		foreach(var item in data)
		{
			Collection tModel = item as Collection;
			setCollectionOne(tModel);
		}

		puzzleUpdate();
	}

	/// <summary>
	/// Inserts or replaces by type and idx; pass update only for a single change, since the list
	/// setters raise the event once after the whole batch.
	/// </summary>
	public static void setCollectionOne(Collection collection, bool update = false)
	{
		if(haveCollectionDict.ContainsKey(collection.type)){
			Dictionary<int, Collection> tDict = haveCollectionDict[collection.type];
			if(tDict.ContainsKey(collection.idx)){
				tDict[collection.idx] = collection;
			}else{
				tDict.Add(collection.idx, collection);
			}
		}else{
			Dictionary<int, Collection> tDict = new Dictionary<int, Collection>();
			tDict.Add(collection.idx, collection);
			haveCollectionDict.Add(collection.type, tDict);
		}
		if(update){
			puzzleUpdate();
		}
	}

	public static Collection getCollection(string type, int idx){
		if( !haveCollectionDict.ContainsKey(type) ){
			return null;
		}
		if( !haveCollectionDict[type].ContainsKey(idx) ){
			return null;
		}
		return haveCollectionDict[type][idx];
	}

	public static void setPuzzleModel(ArrayList data){
		puzzleDict.Clear();

		foreach(var item in data)
		{
			PuzzleModel pModel = item as PuzzleModel;
			puzzleDict.Add(pModel.id, pModel);
		}
	}

	public static List<PuzzleModel> puzzleModelList(){
		var vo = from model in puzzleDict.Values
		         					select model;

		return vo.ToList();
	}

	/// <summary>
	/// Type 1 keeps chapters up to and including 1000, type 2 keeps chapters of 1000 and above, and
	/// any other type keeps every puzzle.
	/// </summary>
	public static List<PuzzleModel> puzzleModelListType(int type = 1){
		List<PuzzleModel> retVo = new List<PuzzleModel>();

		foreach(PuzzleModel pz in puzzleDict.Values){
			if(type == 1){
				if(pz.chapter > 1000)
					continue;
			}else if(type == 2){
				if(pz.chapter < 1000)
					continue;
			}
			retVo.Add(pz);
		}

		return retVo;
	}


	/// <summary>
	/// Throws KeyNotFoundException for an id missing from the table.
	/// </summary>
	public static PuzzleModel getPuzzle(int puzzleId){
		return puzzleDict[puzzleId];
	}

	public static void setPuzzleList(ArrayList data, bool isFirst = false)
	{
		if(isFirst){
			havePuzzleDict.Clear();
		}
		if(data == null)
			return;

		foreach(var item in data)
		{
			Puzzle tModel = item as Puzzle;
			setPuzzleOne(tModel);
		}

		puzzleUpdate();
	}

	public static void setPuzzleOne(Puzzle puzzle, bool update = false){
		if(havePuzzleDict.ContainsKey(puzzle.puzzle_id))
			havePuzzleDict[puzzle.puzzle_id] = puzzle;
		else
			havePuzzleDict.Add(puzzle.puzzle_id, puzzle);
		if(update){
			puzzleUpdate();
		}
	}

	public static void puzzleUpdate(){
		if(onPuzzleUpdater != null){
			onPuzzleUpdater();
		}
	}

	public static Puzzle getPlayerPuzzle(int puzzleId){
		if(havePuzzleDict.ContainsKey(puzzleId))
			return havePuzzleDict[puzzleId];
		else
			return null;
	}


	/// <summary>
	/// Counts table puzzles whose player record has new_chk above zero; player records with no
	/// table entry are not counted.
	/// </summary>
	public static int getPuzzleTotalCount(){
		int count = 0;

		foreach(PuzzleModel pz in puzzleModelList()){
			Puzzle tP = getPlayerPuzzle(pz.id);
			if(tP != null && tP.new_chk > 0){
				count ++;
			}
		}

		return count;
	}


	public static bool getPuzzleCompleteChk(int id){
		Puzzle tP = getPlayerPuzzle(id);
		if(tP != null && tP.new_chk > 0){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Here type 1 skips chapters of 1000 and above, so chapter 1000 counts only under type 2; the
	/// result is "completed/total", e.g. 3 of 12 gives "3/12".
	/// </summary>
	public static string getPuzzleTotalPer(int type = 1){
		int count = 0;
		int totalCount = 0;

		foreach(PuzzleModel pz in puzzleModelList()){
			if(type == 1){
				if(pz.chapter >= 1000)
					continue;
			}else if(type == 2){
				if(pz.chapter < 1000)
					continue;
			}
			totalCount++;
			Puzzle tP = getPlayerPuzzle(pz.id);
			if(tP != null && tP.new_chk > 0){
				count ++;
			}
		}


		return (new StringBuilder()).Append(count).Append("/").Append(totalCount).ToString();
	}

	/// <summary>
	/// Needs the "card" type loaded, because a null list from cardCollectionModelList would throw
	/// in the foreach.
	/// </summary>
	public static int getCollectionCardTotalPer(){
		int count = 0;
		int totalCount = 0;
		int totalCount2 = 0;

		// Each model is weighted by getMaxCount, and only records with chk_reward of 2 or more add
		// to the completed sum.
		foreach(CollectionModel cdm in cardCollectionModelList("card")){
			totalCount += cdm.getMaxCount();
			Collection tC = getCollection("card", cdm.idx);
			if( tC != null && tC.chk_reward >= 2){
				totalCount2 += cdm.getMaxCount();
			}
		}
		Debug.Log("curCount = " + totalCount2 + ", totalCountMax = " + totalCount);

		// Percentage truncated toward zero, e.g. 13 completed out of 40 gives 0.325 * 100, stored
		// as 32.
		count = (int)(((totalCount2 * 1.0f) / totalCount)*100);

		return count;
	}

	/// <summary>
	/// Returns the first record with new_chk exactly 1 in dictionary enumeration order, which is
	/// not a defined order.
	/// </summary>
	public static Puzzle getCompletePuzzle(){
		if(havePuzzleDict.Count <= 0)
			return null;


		foreach(Puzzle p in havePuzzleDict.Values){
			if(p.new_chk == 1){
				return p;
			}
		}

		return null;
	}

	/// <summary>
	/// Unlike getCollectionCardTotalPer, this counts entries rather than weighting them, and the
	/// threshold is chk_reward of 1 or more.
	/// </summary>
	public static int getCollectionCardCompleteCount(){
		int count = 0;

		foreach(CollectionModel cdm in cardCollectionModelList("card")){
			Collection tC = getCollection("card", cdm.idx);
			if(tC != null && tC.chk_reward >= 1){
				count++;
			}
		}

		return count;
	}
		
}
