/*
 * Holds the static map tables loaded as ArrayLists, namely section, story, stage and map models,
 * plus the player's Section progress records, and answers lookups against them. setSectionModel
 * sorts sections by type into normal, hard and weekly groups. setStageModel indexes stages by
 * section and idx into separate normal and hard tables, then rebuilds the per-section reward lists
 * through makeSectionReward. The stage list queries combine these tables with PlayerData and
 * Quest2Data to decide how many stages are open. setSectionOne and onMapUpdate fire
 * onMapEventCallBack so listeners can redraw, while the view fields track the shown section and
 * stage for setSelectState and setNextState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

class MapData
{
	static Dictionary<int,SectionModel> sectionModelDict = new Dictionary<int, SectionModel>();
	static Dictionary<int,StoryModel> storyModelDict = new Dictionary<int, StoryModel>();
	/// <summary>
	/// Stage tables keyed first by section_id and then by stage idx; model type 1 goes into the
	/// normal table and every other type into the hard one.
	/// </summary>
	static Dictionary<int, Dictionary<int, StageModel>> stageNormalModelDict = new Dictionary<int, Dictionary<int, StageModel>>();
	static Dictionary<int, Dictionary<int, StageModel>> stageHardModelDict = new Dictionary<int, Dictionary<int, StageModel>>();
	/// <summary>
	/// Player progress records keyed by section_id; unlike the model dictionaries, setSectionList
	/// can merge into this one without clearing it.
	/// </summary>
	static Dictionary<int,Section> sectionDict = new Dictionary<int, Section>();
	static Dictionary<int,Dictionary<int,MapModel>> mapInfoDict = new Dictionary<int, Dictionary<int,MapModel>>();

	/// <summary>
	/// Both lists stay null until setSectionModel runs, so the getters that iterate them depend on
	/// it having been called first.
	/// </summary>
	static List<SectionModel> sectionNoramlModelList = null;
	static List<SectionModel> sectionHardModelList = null;
	/// <summary>
	/// Every stage in load order, whatever its type; procMonster walks this list.
	/// </summary>
	static List<StageModel> stageList = null;
	public static int chkCompleteSurbey = 0;

	/// <summary>
	/// Type-3 sections keyed by their idx rather than their id; the section list getters pick one
	/// by the player's cur_week.
	/// </summary>
	static Dictionary<int,SectionModel> weekSectionModelDict = new Dictionary<int, SectionModel>();
	
	/// <summary>
	/// Per-section reward lists built by makeSectionReward; normal and hard sections share this one
	/// dictionary, keyed by section id.
	/// </summary>
	static Dictionary<int,List<RewardItem>> rewardListDic = new Dictionary<int, List<RewardItem>>();

	public static int pvp_mode = 0;

	public static  event Action onMapEventCallBack;

	public static Action callback = null;

	public static string prev_page_key = null;
	public static int hardMode= 0;

	/// <summary>
	/// A viewMode above zero enables setSelectState and setNextState; viewSection and viewStage
	/// name the section and stage those methods move through.
	/// </summary>
	public static int viewMode = 0;
	public static int viewSection = 0;
	public static int viewStage = 0;

	public static void setSectionModel(ArrayList data)
	{
		// Clearing first makes a reload replace the old data rather than merge into it. A repeated
		// id still throws from Add, as does a repeated idx among type-3 models. Types other than
		// 1, 2 and 3 go only into sectionModelDict.
		sectionModelDict.Clear();
		weekSectionModelDict.Clear();
		sectionNoramlModelList = new List<SectionModel>();
		sectionHardModelList = new List<SectionModel>();
		foreach (var obj in data) {
			SectionModel model = (SectionModel)obj;
			model.makeRegion();
			sectionModelDict.Add (model.id, model);
			if(model.type == 1)
			{
				sectionNoramlModelList.Add(model);
			}
			else if(model.type == 2)
			{
				sectionHardModelList.Add(model);
			}
			else if(model.type == 3)
			{
				weekSectionModelDict.Add(model.idx,model);
			}

		}
	}

	public static void setStoryModel(ArrayList data)
	{
		storyModelDict.Clear();
		foreach (var obj in data) {
			StoryModel model = (StoryModel)obj;
			storyModelDict.Add (model.id, model);
		}
	}

	public static void procMonster()
	{
		// Does nothing until setStageModel has filled stageList.
		if (stageList == null || stageList.Count <= 0) {
			return;		
		}

		foreach (StageModel model in stageList) {
			model.procMonster();
		}
	}

	/// <summary>
	/// procReward runs on every model before it is indexed, and makeSectionReward runs only after
	/// all stages are in both tables. A repeated idx within one section throws from Add.
	/// </summary>
	public static void setStageModel(ArrayList data)
	{
		stageNormalModelDict.Clear();
		stageHardModelDict.Clear();
		stageList = new List<StageModel> ();
		foreach (var obj in data) {
						StageModel model = (StageModel)obj;
						model.procReward ();
						stageList.Add (model);
						if (model.type == 1) {
								if (stageNormalModelDict.ContainsKey (model.section_id)) {
										Dictionary<int, StageModel> tmp = stageNormalModelDict [model.section_id];
										tmp.Add (model.idx, model);
								} else {
										Dictionary<int, StageModel> tmp = new Dictionary<int, StageModel> ();
										tmp.Add (model.idx, model);
										stageNormalModelDict.Add (model.section_id, tmp);
								}
						} else {
								if (stageHardModelDict.ContainsKey (model.section_id)) {
										Dictionary<int, StageModel> tmp = stageHardModelDict [model.section_id];
										tmp.Add (model.idx, model);
								} else {
										Dictionary<int, StageModel> tmp = new Dictionary<int, StageModel> ();
										tmp.Add (model.idx, model);
										stageHardModelDict.Add (model.section_id, tmp);
								}
						}
				}

		makeSectionReward ();
	}

	public static SectionModel getSectionModel(int id)
	{
		// Indexer lookup: an unknown id throws KeyNotFoundException instead of returning null.
		return sectionModelDict [id];
	}

	public static StoryModel getStoryModel(int id)
	{
		return storyModelDict [id];
	}
	
	/// <summary>
	/// Any type other than 1 searches the hard table; a missing section or idx yields null rather
	/// than an exception.
	/// </summary>
	public static StageModel getStageModel(int type,int sectionId, int idx)
	{
		if (type == 1) {
			if(stageNormalModelDict.ContainsKey(sectionId))
			{
				if(stageNormalModelDict[sectionId].ContainsKey(idx))
				{
					return stageNormalModelDict[sectionId][idx];
				}
			}
		} 
		else {
			if(stageHardModelDict.ContainsKey(sectionId))
			{
				if(stageHardModelDict[sectionId].ContainsKey(idx))
				{
					return stageHardModelDict[sectionId][idx];
				}
			}
		}
		
		return null;
	}

	public static List<SectionModel> getNormalSectionModellist()
	{
		List<SectionModel> list = new List<SectionModel> ();
		// With tutorial above zero, the weekly section for cur_week comes first, ahead of every
		// type-1 section; if no weekly section has that idx, the indexer throws.
		if(PlayerData.player.tutorial > 0)
		{
			list.Add(weekSectionModelDict[PlayerData.player.cur_week]);
		}
		foreach(SectionModel model in sectionNoramlModelList)
		{
			list.Add(model);
		}

		return list;
	}
	
	public static List<SectionModel> getHardSectionModellist()
	{
		List<SectionModel> list = new List<SectionModel> ();
		if(PlayerData.player.tutorial > 0)
		{
			list.Add(weekSectionModelDict[PlayerData.player.cur_week]);
		}

		// Hard entries come from the player's Section records, so only sections that have a record
		// and a type-2 model appear, in sectionDict order.
		foreach (Section sec in sectionDict.Values)
		{
			if(sec.model == null)
				continue;
			if(sec.model.type == 2)
			{
				list.Add(sec.model);
			}
		}

		return list;
	}

	public static List<SectionModel> getHardSectionOnlylist()
	{
		List<SectionModel> list = new List<SectionModel> ();
		
		// Same filter as getHardSectionModellist, without the weekly entry.
		foreach (Section sec in sectionDict.Values)
		{
			if(sec.model == null)
				continue;
			if(sec.model.type == 2)
			{
				list.Add(sec.model);
			}
		}
		
		return list;
	}

	public static List<SectionModel> sectionModellist()
	{
		return new List<SectionModel>(sectionModelDict.Values);
	}

	/// <summary>
	/// Counts normal-table stages only; a section with no normal stages throws
	/// KeyNotFoundException.
	/// </summary>
	public static int getStageCount(int sectionId)
	{
		int count = 0;
		
		foreach(StageModel model in stageNormalModelDict[sectionId].Values)
		{
			count++;
		}
		
		return count;
	}


	/// <summary>
	/// For each section, appends every stage's displayRewardList and then, when first_reward is
	/// non-empty, a RewardItem built from it, in stage order. Example: stage A has two display
	/// rewards and no first_reward, and stage B has one display reward and a first_reward, so the
	/// section gets four entries. A section id present in both the normal and hard tables makes the
	/// second Add throw.
	/// </summary>
	public static void makeSectionReward()
	{
		rewardListDic.Clear();
		foreach(int id in stageNormalModelDict.Keys)
		{
			List<RewardItem> rlist = new List<RewardItem>();
			foreach(StageModel model in stageNormalModelDict[id].Values)
			{
				if(model.displayRewardList != null)
				{
					rlist.AddRange(model.displayRewardList);
				}
				
				//기타 보상이 있으면 추가해줌
				if(model.first_reward != null && model.first_reward.Length > 0 )
				{
					rlist.Add(new RewardItem(model.first_reward));
					
				}
			}
			
			rewardListDic.Add(id,rlist);
		}
		
		foreach(int id in stageHardModelDict.Keys)
		{
			List<RewardItem> rlist = new List<RewardItem>();
			
			foreach(StageModel model in stageHardModelDict[id].Values)
			{
				if(model.displayRewardList != null)
				{
					rlist.AddRange(model.displayRewardList);
				}
				
				//기타 보상이 있으면 추가해줌
				if(model.first_reward != null && model.first_reward.Length > 0 )
				{
					rlist.Add(new RewardItem(model.first_reward));
					
				}
			}
			rewardListDic.Add(id,rlist);
		}
	}
	
	/// <summary>
	/// Normal rewards come first, then hard ones; an id with no entry adds nothing, and passing the
	/// same id twice duplicates its rewards.
	/// </summary>
	public static List<RewardItem> getSectionRewardList(int chkSectionId,int chkhardSectionId)
	{
		List<RewardItem> normal = new List<RewardItem>();
		
		if(rewardListDic.ContainsKey(chkSectionId))
		{
			normal.AddRange(rewardListDic[chkSectionId]);
		}
		if(rewardListDic.ContainsKey(chkhardSectionId))
		{
			normal.AddRange(rewardListDic[chkhardSectionId]);
		}
		
		return normal;
	}

	/// <summary>
	/// Opens stages up to the player's checkpoint. Mode 1 reads last_section and last_stage,
	/// defaulting each to 1; any other mode reads the hard pair, defaulting to 1001 and 1. Both
	/// modes then read stageNormalModelDict. A section below the checkpoint section returns all of
	/// its stages.
	/// </summary>
	public static List<StageModel> stageNormalList(int sectionId, int mode = 1)
	{
		List<StageModel> list = new List<StageModel> ();
		
		int chkSectionId = 0;
		int chkStageIdx = 0;
		
		if(mode == 1)
		{
			chkSectionId = PlayerData.player.last_section;
			chkStageIdx = PlayerData.player.last_stage;
			
			if(chkSectionId <= 0)
				chkSectionId = 1;
			if(chkStageIdx <= 0)
				chkStageIdx = 1;
		}
		else{
			chkSectionId = PlayerData.player.last_hard_section;
			chkStageIdx = PlayerData.player.last_hard_stage;
			
			if(chkSectionId <= 0)
				chkSectionId = 1001;
			if(chkStageIdx <= 0)
				chkStageIdx = 1;
		}
	
		
		if (sectionId < chkSectionId) {
			return stageNormalModelDict[sectionId].Values.ToList<StageModel>();		
		}
		
	// In the checkpoint section, stages above chkStageIdx are dropped. When tutorial is zero or
	// less and a main quest is found, its idx caps the stage idx further: quest idx up to 1 allows
	// stage 1, 2–3 allows stage 2, 4–5 allows stage 3, 6–8 allows stage 5, 9 allows stage 6, and
	// above 9 allows none. Example: last_stage 4 with quest idx 4 gives stages 1 to 3.
	foreach (StageModel model in stageNormalModelDict[sectionId].Values) {
				if(model.idx <= chkStageIdx)
				{
						if(PlayerData.player.tutorial <= 0)
						{
							Quest2 one = null;
							if(Quest2Data.mainQuestQcode > 0)
							{
								one = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
							}
							
							
							if(one != null)
							{
								if(one.idx <= 1)
								{
									if(model.idx <= 1)
										list.Add (model);
								}
								else if(one.idx <= 3)
								{
									if(model.idx <= 2)
										list.Add (model);
								}
								else if(one.idx <= 5)
								{
									if(model.idx <= 3)
									{	
										list.Add (model);
									}	
								}
								else if(one.idx <= 8)
								{
									if(model.idx <= 5)
										list.Add (model);
								}
								else if(one.idx <= 9)
								{
									if(model.idx <= 6)
										list.Add (model);
								}
							}
							else
							{
								list.Add (model);
							}
						}
						else{
								list.Add (model);
						}
				}			
		}
		
		return list;
	}
	
	public static List<StageModel> stageSpecialList(int sectionId)
	{
		List<StageModel> list = new List<StageModel> ();
		
		// Returns every normal stage of the section without any progress check.
		foreach (StageModel model in stageNormalModelDict[sectionId].Values) {
			list.Add (model);
		}
		
		return list;
	}
	
	public static List<StageModel> stageHardList(int sectionId)
	{
		return stageHardModelDict[sectionId].Values.ToList<StageModel>();
	}
	
	
	public static void setSectionList(ArrayList data,bool isFirst = false)
	{
		// Without isFirst, incoming records replace those with the same section_id and all others
		// are kept.
		if(isFirst)
		{
			sectionDict.Clear();
		}
		foreach (var obj in data) {
			Section model = (Section)obj;
			setSectionOne(model);
		}
	}

	public static void setSectionOne(Section section)
	{
		if (sectionDict.ContainsKey (section.section_id)) {
			sectionDict[section.section_id] = section;
		}
		else
		{
			sectionDict.Add (section.section_id, section);
		}

		// The event fires once per stored section, so setSectionList raises it once per element.
		if (onMapEventCallBack != null) {
						onMapEventCallBack ();
		}
	}
	
	public static Section getSection(int sectionId)
	{
		if (sectionDict.ContainsKey (sectionId)) {
						return sectionDict [sectionId];
				} else {
						return null;
				}
	}
	
	public static void setSelectState()
	{
		if(viewMode > 0)
		{
			viewMode = 2;
			viewStage = 0;
		}
	}
	
	public static void setNextState()
	{
		// Advances viewStage by one when a further stage exists. For type-2 sections it checks
		// next_stage of the stage looked up with type 1; otherwise it compares against the count
		// returned by stageNormalList in mode 1. Example: viewStage 2 with three open stages moves
		// to 3, and at 3 it stays.
		if(viewMode > 0)
		{
			int stage = viewStage;
			SectionModel model = getSectionModel(viewSection);
			
			if(model.type == 2)
			{
				
				StageModel smodel = getStageModel(1,viewSection,stage);
				
				if(smodel.next_stage != -1)
				{
					viewStage = stage + 1;
				}
			}
			else
			{
				List<StageModel> smlist = stageNormalList(viewSection);
				
				if(stage < smlist.Count)
				{
					viewStage = stage + 1;
				}
			}
			
			
		}
	}
	
	public static void onMapUpdate()
	{		
		if (onMapEventCallBack != null) {
			onMapEventCallBack();		
		}
	}

	public static void setMapModel(ArrayList data)
	{
		// Groups map entries by section_id and then idx; a repeated idx within one section throws.
		mapInfoDict.Clear();
		foreach (var obj in data) {
			MapModel model = (MapModel)obj;
			
			if(mapInfoDict.ContainsKey(model.section_id))
			{
				Dictionary<int, MapModel> dict = mapInfoDict[model.section_id];
				dict.Add(model.idx,model);
			}
			else{
				Dictionary<int, MapModel> dict = new Dictionary<int, MapModel>();
				dict.Add(model.idx,model);
				mapInfoDict.Add(model.section_id,dict);
			}
		}	
	}
	
	public static List<MapModel> getSectionMapInfo(int sectionId)
	{
		// Returns a new list on each call, or null when the section has no map data.
		if(mapInfoDict.ContainsKey(sectionId))
		{
			return new List<MapModel>(mapInfoDict[sectionId].Values);
		}
		return null;
	}
	
	
	//신규 하드 확인하기
	public static bool chkNewHardSection()
	{
		// Returns true as soon as one section record with a model id of 1000 or more has
		// getClearTotal() at or below zero; records without a model are skipped.
		foreach (Section sec in sectionDict.Values)
		{
			SectionModel sm = sec.model;
			if(sm == null)
				continue;
			
			if(sm.id >= 1000 && sec.getClearTotal() <= 0)
			{
				return true;
			}
		}
		
		return false;
	}
}
