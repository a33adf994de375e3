/*
 * Keeps server-defined model tables in sync with the client, using PlayerPrefs as a cache. For
 * each key and checksum pair given to load, a matching stored checksum means the cached XML is
 * parsed at once. Otherwise a coroutine downloads the model, parses it and stores both the text
 * and the checksum. procModel turns the XML into a Response through GameData.xmlToData and passes
 * response.data to a per-key handler, which hands named lists to the matching data class. init
 * must supply the MonoBehaviour that runs the downloads before load is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.Diagnostics;

public class ModelLoader {
	private static MonoBehaviour mb;
	private static Dictionary<string, int> keyMap;

	public ModelLoader () {
	}

	/// <summary>
	/// Stores the host whose StartCoroutine runs downloads; without it, any key whose stored
	/// checksum differs has no coroutine host in loadModel.
	/// </summary>
	public static void init(MonoBehaviour mb){
		ModelLoader.mb = mb;
	}

	/// <summary>
	/// Every element of vList must be a V, whose value is the checksum reported for that model key.
	/// Downloads run as coroutines, so load can return before they finish, and downloaded models
	/// are applied in whatever order their requests complete.
	/// </summary>
	public static void load(ArrayList vList){
		foreach (V v in vList) {
			loadModel (v.key, v.value);
		}
	}

	private static void loadModel(string key, string checksum){
		// The checksum is cached beside the data under the key plus a _c suffix; for example, key
		// card uses card_c. On a match the cached XML is parsed synchronously, otherwise the model
		// is fetched.
		string ckey = key + "_c";
		if (PlayerPrefs.GetString (ckey).Equals (checksum)) {
			procModel (key, PlayerPrefs.GetString (key));
		} else {
			mb.StartCoroutine (requestModel (key, ckey, checksum));
		}
	}

	/// <summary>
	/// The stopwatch only feeds the log lines. On success the text is parsed and applied before it
	/// is cached, so an exception from procModel ends the coroutine with the old text and checksum
	/// still stored, and the next load tries again. On a request error nothing is stored.
	/// </summary>
	static IEnumerator requestModel(string key, string ckey, string checksum){
		Stopwatch stopWatch = new Stopwatch();
		stopWatch.Start();

		WWW www = new WWW(Comm.url + "model/Detail?key=" + key);
		Log.i ("[request Model " + key + " request]");
		yield return www;
		if (www.error==null) {
			Log.i ("[request Model " + key + " ok " + stopWatch.ElapsedMilliseconds + "ms]");
			string text = www.text;

			procModel (key, text);
			PlayerPrefs.SetString (key, text);
			PlayerPrefs.SetString (ckey, checksum);

		}else{
			Log.i ("[request Model " + key + " error " + stopWatch.ElapsedMilliseconds + "ms] " + www.error);
		}
	}

	/// <summary>
	/// Parses the XML into a fresh Response and routes response.data to the handler for key; a key
	/// with no case is parsed and then dropped. Each handler reads its lists with the dictionary
	/// indexer, so a missing list name throws KeyNotFoundException, while a value that is not an
	/// ArrayList reaches the setter as null.
	/// </summary>
	public static void procModel(string key, string data){
		Response response = new Response (0, null, null, 0, null);

		XmlDocument doc = new XmlDocument ();
		doc.LoadXml (data);
		GameData.xmlToData (response, doc.DocumentElement);

		switch (key) {
		case "card":
			procCard (response.data);
			break;

		case "gacha":
			procGacha (response.data);
			break;

		case "section":
			procSection (response.data);
			break;

		case "stage":
			procStage (response.data);
			break;

		case "story":
			procStory (response.data);
			break;

		case "puzzle":
			procPuzzle (response.data);
			break;

		case "research":
			procResearch (response.data);
			break;
		
		case "army":
			procArmy (response.data);
			break;

		case "skill":
			procSkill (response.data);
			break;

		case "collection":
			procCollection (response.data);
			break;

		case "guild":
			procGuild (response.data);
			break;
		
		case "buf":
			procBufModel (response.data);
			break;

		case "defenceBase":
			procDefenceBaseModel (response.data);
			break;

		case "script":
			procScriptModel (response.data);
			break;

		case "gift":
			procGiftModel (response.data);
			break;

		case "relation":
			procRelationModel (response.data);
			break;

		case "war":
			procWarGradeModel (response.data);
			break;

		case "weight":
			procWeight (response.data);
			break;

		case "mix":
			procMix (response.data);
			break;
					
		case "map":
			procMapModel (response.data);
			break;	

		case "trait":
			procTrait (response.data);
			break;

		case "tower":
			procTowerModel (response.data);
			break;

		case "search":
			procSearchModel (response.data);
			break;

		case "notice":
			ModelLoader.procNoticeModel (response.data);
			break;

		case "quest2":
			ModelLoader.procQuest2Model (response.data);
			break;

		case "shop":
			ModelLoader.procShopCostModel (response.data);
			break;

		case "synthesis":
			ModelLoader.procSynthesisModel (response.data);
			break;

		case "tip":
			ModelLoader.procTipModel (response.data);
			break;
		}

	}


	/// <summary>
	/// The card payload carries three lists, applied in this order: models, levels, rein.
	/// </summary>
	static void procCard(Dictionary<string, object> data){
		CardData.setModel (data["cardModel_list"] as ArrayList);
		CardData.setCardLevelModel (data["cardLevel_list"] as ArrayList);
		CardData.setCardReinModel (data["cardRein_list"] as ArrayList);
	}

	static void procGacha(Dictionary<string, object> data){
		GachaData.setModel (data["gachaModel_list"] as ArrayList);
	}

	static void procSection(Dictionary<string, object> data){
		MapData.setSectionModel (data["sectionModel_list"] as ArrayList);		
	}

	static void procStage(Dictionary<string, object> data){
		MapData.setStageModel (data["stageModel_list"] as ArrayList);		
	}

	static void procStory(Dictionary<string, object> data){
		MapData.setStoryModel (data["storyModel_list"] as ArrayList);
	}

	static void procPuzzle(Dictionary<string, object> data){
		CollectionData.setPuzzleModel (data["puzzleModel_list"] as ArrayList);
	}

	static void procResearch(Dictionary<string, object> data){
		ResearchData.setModel (data["researchModel_list"] as ArrayList);
	}

	static void procArmy(Dictionary<string, object> data){
		CardData.setArmyModel (data["armyModel_list"] as ArrayList);
	}

	static void procTrait(Dictionary<string, object> data){
		CardData.setTraitModel (data["traitModel_list"] as ArrayList);
		CardData.setTraitMainModel (data["traitMainModel_list"] as ArrayList);
	}
	static void procSkill(Dictionary<string, object> data) {
		CardData.setSkillModel(data["skillModel_list"] as ArrayList);
	}

	static void procCollection(Dictionary<string, object> data){
		CollectionData.setCollectionModel (data["collectionModel_list"] as ArrayList);
	}

	static void procGuild(Dictionary<string, object> data){
		GuildData.setModel (data["guildModel_list"] as ArrayList);
	}

	static void procBufModel(Dictionary<string, object> data) {
		PlayerData.setModel(data["bufModel_list"] as ArrayList);
	}
	static void procDefenceBaseModel(Dictionary<string, object> data) {
		PlayerData.setDefenceBaseModel(data["defenceBaseModel_list"] as ArrayList);
	}
	static void procScriptModel(Dictionary<string, object> data) {
		RelationData.setScriptModel(data["scriptModel_list"] as ArrayList);
	}

	static void procGiftModel(Dictionary<string, object> data) {
		RelationData.setGiftModel(data["giftModel_list"] as ArrayList);
	}

	static void procRelationModel(Dictionary<string, object> data) {
		RelationData.setRelationModel(data["relationModel_list"] as ArrayList);
	}

	static void procWarGradeModel(Dictionary<string, object> data) {
		// Reads war_grade_list, which does not follow the Model_list naming used by the other
		// handlers.
		WarData.setGradeModel(data["war_grade_list"] as ArrayList);
	}

	static void procWeight(Dictionary<string, object> data) {
		CardData.setWeightModel(data["weightModel_list"] as ArrayList);
	}

	static void procMix(Dictionary<string, object> data) {
		MixData.setModel(data["mixModel_list"] as ArrayList);
	}

	static void procMapModel(Dictionary<string, object> data) {
		MapData.setMapModel(data["mapModel_list"] as ArrayList);
	}

	/// <summary>
	/// The three tower lists go to TowerLogic initialisers rather than to a data class setter.
	/// </summary>
	static void procTowerModel(Dictionary<string, object> data) {
		TowerLogic.initTowerModel(data["towerModel_list"] as ArrayList);
		TowerLogic.initTowerNpcModel(data["towerNpcModel_list"] as ArrayList);
		TowerLogic.initTowerInfo(data["towerInfoModel_list"] as ArrayList);
	}

	static void procSearchModel(Dictionary<string, object> data) {
		SearchData.initSearchModel(data["searchModel_list"] as ArrayList);
	}

	static void procNoticeModel(Dictionary<string, object> data) {
		NoticeData.initNotice(data["noticeModel_list"] as ArrayList);
	}

	static void procQuest2Model(Dictionary<string, object> data) {
		Quest2Data.setModel(data["quest2Model_list"] as ArrayList);
		Quest2Data.setScriptQuestModel(data["scriptQuestModel_list"] as ArrayList);
	}

	static void procShopCostModel(Dictionary<string, object> data) {
		ShopData.setShopCostList(data["shopCostModel_list"] as ArrayList);
	}

	static void procSynthesisModel(Dictionary<string, object> data) {
		SynthesisData.setModel(data["synthesisModel_list"] as ArrayList);
	}

	static void procTipModel(Dictionary<string, object> data) {
		NoticeData.setTipList(data["tipModel_list"] as ArrayList);
	}

}
