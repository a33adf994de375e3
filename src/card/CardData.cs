/*
 * Keeps the game's card data in static dictionaries, so every caller shares one copy. The
 * set*Model methods clear and rebuild the definition tables (cards, armies, traits, skills,
 * weights, level and reinforce tables). setList, setOne, setDeployList and setDeployOne merge the
 * player's owned cards and deploys. The query methods scan the owned cards in dictionary order.
 * chkMakeDeployMap must run after deploys change, or getDeployChk and getSynthesisCardList see a
 * stale deploy map. The new-card and relation-card "seen" sets are loaded from and written back to
 * PlayerPrefs as comma-separated id lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

/// <summary>
/// All state is held in static fields and nothing is locked, so callers share it and must not use
/// it from more than one thread at once.
/// </summary>
internal class CardData
{
	public static System.Action<TraitModel> viewTraitCallback;
	public static System.Action<TraitMainModel, bool> onSelectMainModelCallback;
	public static System.Action onRefreshTalentViewCallback;
	public static System.Action<int> onUnLockCallback;
	public static System.Action onLastTalentSelect;
	
	public delegate void deployUpdater();
	/// <summary>
	/// Fired at the end of setDeployOne and from update(). Both check for null first, so having no
	/// subscribers is allowed.
	/// </summary>
	public static event deployUpdater updater;

    /// <summary>
    /// Filled only by setModel and keyed by CardModel.id. getModel indexes it directly, so an
    /// unknown id throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<int, CardModel> modelDict = new Dictionary<int, CardModel> ();
	/// <summary>
	/// Only the first model loaded for each image name is kept. Later models with the same image
	/// are not reachable here.
	/// </summary>
	private static Dictionary<string, CardModel> imageCardDic = new Dictionary<string, CardModel>();
    /// <summary>
    /// The player's owned cards, keyed by card_id. Nearly every query below enumerates its values.
    /// </summary>
    private static Dictionary<int, Card> dict = new Dictionary<int, Card>();
    private static Dictionary<int, Deploy> deployDict = new Dictionary<int, Deploy>();
    private static Dictionary<int, ArmyModel> armyModelDict = new Dictionary<int, ArmyModel>();
    private static Dictionary<int, TraitModel> traitModelDict = new Dictionary<int, TraitModel>();
	private static Dictionary<int, TraitMainModel> traitCategoryModelDict = new Dictionary<int, TraitMainModel>();
	private static Dictionary<int, TraitMainModel> traitMainModelDict = new Dictionary<int, TraitMainModel>();
	/// <summary>
	/// Maps skill id to awake level to model. Awake key 0 also serves as a fallback entry, see
	/// setSkillModel.
	/// </summary>
	private static Dictionary<int, Dictionary<int, SkillModel>> skillModelDict = new Dictionary<int, Dictionary<int, SkillModel>>();
    private static Dictionary<int, Dictionary<int, WeightModel>> weightModelDict = new Dictionary<int, Dictionary<int, WeightModel>>();
	/// <summary>
	/// Maps grade to level to row. The reinforce table below uses the same two-level layout.
	/// </summary>
	private static Dictionary<int, Dictionary<int, CardLevelModel>> cardLevelModelDict = new Dictionary<int, Dictionary<int, CardLevelModel>>();
	private static Dictionary<int, Dictionary<int, CardReinModel>> cardReinModelDict = new Dictionary<int, Dictionary<int, CardReinModel>>();

	/// <summary>
	/// A fixed set of names rebuilt at the end of setModel. Every value is 1, so only key presence
	/// carries information.
	/// </summary>
	public static Dictionary<string, int> chkSizeArmy = new Dictionary<string, int> ();
    public static bool isCardClick = true;  //카드 클릭 유무
	
	/// <summary>
	/// Maps a card id to the idx of the first deploy found holding it. It is rebuilt only by
	/// chkMakeDeployMap and goes stale after deploy updates until that runs again.
	/// </summary>
	private static Dictionary<int, int> deployChk = new Dictionary<int, int> ();
	/// <summary>
	/// Placeholder models under negative keys, built in setModel. It is empty before the first
	/// setModel call.
	/// </summary>
	private static Dictionary<int, CardModel> modelGradeDict = new Dictionary<int, CardModel> ();
	
    //new_card 값
	private static Dictionary<int, int> chkNewCard = new Dictionary<int, int> ();
	private static Dictionary<int, int> chkRelationNewCard = new Dictionary<int, int> ();

	/// <summary>
	/// Returns a placeholder only for the keys added in setModel, such as -3002, which gives the
	/// grade 3 model with id 0. Any other idx returns null.
	/// </summary>
	public static CardModel getGradeCardModel(int idx)
    {
		if (modelGradeDict.ContainsKey (idx)) {
			return modelGradeDict[idx];
		}
        return null;
    }
	
	public static CardModel getImageCardModel(string imageName)
	{
		if (imageCardDic.ContainsKey (imageName))
		{
			return imageCardDic [imageName];
		}
		return null;
	}

    /// <summary>
    /// Rebuilds all three model maps from scratch. Dictionary.Add throws if two models share an id.
    /// An element that is not a CardModel becomes null through the as cast and fails on model.id.
    /// </summary>
    public static void setModel(ArrayList data)
    {
        modelDict.Clear();
		imageCardDic.Clear();
		modelGradeDict.Clear ();
        foreach (object it in data)
        {
            CardModel model = it as CardModel;
            modelDict.Add(model.id, model);
			if (!imageCardDic.ContainsKey(model.image))
			{
                imageCardDic.Add (model.image, model);
			}
		}
		CardModel gModel5 = new CardModel();
		gModel5.grade = 1;
		gModel5.id = 0;
		CardModel gModel6 = new CardModel();
		gModel6.grade = 2;
		gModel6.id = 0;
		CardModel gModel7 = new CardModel();
		gModel7.grade = 3;
		gModel7.id = 0;
		CardModel gModel8 = new CardModel();
		gModel8.grade = 4;
		gModel8.id = 0;
		CardModel gModel9 = new CardModel();
		gModel9.grade = 5;
		gModel9.id = 0;
		
		// Each grade's five keys share one instance. Changing the model returned for -1001
		// therefore also changes what -1002 through -1005 return.
		modelGradeDict.Add (-1001, gModel5);
		modelGradeDict.Add (-1002, gModel5);
		modelGradeDict.Add (-1003, gModel5);
		modelGradeDict.Add (-1004, gModel5);
		modelGradeDict.Add (-1005, gModel5);
		
		modelGradeDict.Add (-2001, gModel6);
		modelGradeDict.Add (-2002, gModel6);
		modelGradeDict.Add (-2003, gModel6);
		modelGradeDict.Add (-2004, gModel6);
		modelGradeDict.Add (-2005, gModel6);
		
		modelGradeDict.Add (-3001, gModel7);
		modelGradeDict.Add (-3002, gModel7);
		modelGradeDict.Add (-3003, gModel7);
		modelGradeDict.Add (-3004, gModel7);
		modelGradeDict.Add (-3005, gModel7);
		
		modelGradeDict.Add (-4001, gModel8);
		modelGradeDict.Add (-4002, gModel8);
		modelGradeDict.Add (-4003, gModel8);
		modelGradeDict.Add (-4004, gModel8);
		modelGradeDict.Add (-4005, gModel8);
		
		modelGradeDict.Add (-5001, gModel9);
		modelGradeDict.Add (-5002, gModel9);
		modelGradeDict.Add (-5003, gModel9);
		modelGradeDict.Add (-5004, gModel9);
		modelGradeDict.Add (-5005, gModel9);

		
		// A second pass, so procReqAwake and procAbleTait run only after every model from data is
		// already in modelDict.
		foreach (object it in data)
		{
			CardModel model = it as CardModel;
			model.procReqAwake();
			model.procAbleTait();
		}
		
        // Cleared first so that a repeated setModel call does not throw on the duplicate Adds
        // below.
        chkSizeArmy.Clear ();
		chkSizeArmy.Add ("s1_archer_man",1);
		chkSizeArmy.Add ("s1_archer_woman",1);
		chkSizeArmy.Add ("s1_bow_man",1);
		chkSizeArmy.Add ("s1_bow_woman",1);
		chkSizeArmy.Add ("s1_hammer_man",1);
		chkSizeArmy.Add ("s1_hammer_woman",1);
		chkSizeArmy.Add ("s1_horse_man",1);
		chkSizeArmy.Add ("s1_horse_woman",1);
		chkSizeArmy.Add ("s1_shield_woman",1);
		chkSizeArmy.Add ("s1_sword_man",1);
		chkSizeArmy.Add ("s1_tactic_man",1);
		chkSizeArmy.Add ("s1_tactic_woman",1);
	}
	
	public static void setArmyModel(ArrayList data)
    {
        armyModelDict.Clear();
        foreach (object it in data)
        {
            ArmyModel model = it as ArmyModel;
            armyModelDict.Add(model.id, model);
        }
    }
	
    /// <summary>
    /// Rebuilds the trait map. A duplicate trait id throws ArgumentException.
    /// </summary>
    public static void setTraitModel(ArrayList data)
    {
        traitModelDict.Clear();
        foreach (object it in data)
        {
            TraitModel model = it as TraitModel;
            traitModelDict.Add(model.id, model);
        }
    }
	
	/// <summary>
	/// Groups rows by id and then by awake level. For awake &gt; 0, the row is also stored under
	/// key 0 unless key 0 already exists. A later awake-0 row overwrites key 0 through the indexer.
	/// Example: rows (7,2) then (7,0) end with [0] holding the awake-0 row, but rows (7,0) then
	/// (7,2) keep the awake-0 row at [0] as well.
	/// </summary>
	public static void setSkillModel(ArrayList data)
    {
		skillModelDict.Clear();
		foreach (object it in data)
		{
			SkillModel model = it as SkillModel;
			if (!skillModelDict.ContainsKey(model.id))
			{
				skillModelDict.Add (model.id, new Dictionary<int, SkillModel>());			}
			
			if (model.awake > 0)
			{
				if (!skillModelDict[model.id].ContainsKey(0))
				{
					skillModelDict[model.id].Add (0, model);
				}
				skillModelDict[model.id][model.awake] = model;
			}
			else
			{
				skillModelDict[model.id][model.awake] = model;
			}
		}
	}
	
	/// <summary>
	/// Groups weight rows by id and level. A duplicate (id, level) pair throws on Add.
	/// </summary>
	public static void setWeightModel(ArrayList data)
    {
		weightModelDict.Clear();
		foreach (object it in data)
		{
			WeightModel model = it as WeightModel;
			if (!weightModelDict.ContainsKey(model.id))
			{
				weightModelDict.Add (model.id, new Dictionary<int, WeightModel>());			}
			weightModelDict[model.id].Add (model.level, model);
		}
	}
	
	/// <summary>
	/// Returns 1.0f when either the id or the level has no row. For example, a missing tid 5
	/// returns 1.0f.
	/// </summary>
	public static float getWeightValue(int tid,int level)
    {
		if (weightModelDict.ContainsKey(tid) && weightModelDict[tid].ContainsKey (level))
        {
			return weightModelDict[tid][level].value;
        }
		return 1.0f;
	}
    
    /// <summary>
    /// With isFirst false the data is merged. Cards missing from data stay in dict, and only delOne
    /// removes them.
    /// </summary>
    public static void setList(ArrayList data, bool isFirst = false)
    {
        if (isFirst)
        {
            dict.Clear();
        }
        foreach (object it in data)
        {
            Card card = it as Card;
            setOne(card);
        }
    }

    /// <summary>
    /// Only a newly added card has is_new set to 10. A replaced card keeps whatever is_new the
    /// incoming object already carries.
    /// </summary>
    public static void setOne(Card card)
    {
        if (dict.ContainsKey(card.card_id))
        {
            dict[card.card_id] = card;
        }
        else
        {
			card.is_new = 10;
            dict.Add(card.card_id, card);
        }
    }

	/// <summary>
	/// Does nothing when the card is not held.
	/// </summary>
	public static void delOne(Card card)
	{
		if (dict.ContainsKey (card.card_id)) {
			dict.Remove (card.card_id);
		}
	}
	
	/// <summary>
	/// chkCollectionCard runs only when at least one updater subscriber exists.
	/// </summary>
	public static void update()
	{
		if (updater != null)
		{
			chkCollectionCard();
			updater ();
		}
	}
	
	public static bool getDeployChk(int cardId)
	{
		return deployChk.ContainsKey (cardId);
	}
	
	/// <summary>
	/// Scans every deploy directly instead of using deployChk, so it returns each deploy holding
	/// the card in ascending idx order. Example: a card in deploys 3 and 1 gives [1, 3]. A card
	/// listed twice in one deploy adds that idx twice.
	/// </summary>
	public static List<int> chkMakeDeployGetIdx(int cardId)
	{
		List <int> tempList = new List<int>();
		if (deployDict == null || deployDict.Count <= 0) {
			return tempList;
		}

		foreach (Deploy deploy in deployDict.Values)
		{
			List <int> list = deploy.getDeployCardList();
			if (list == null || list.Count <= 0)
			{
				continue;
			}
			
			foreach(int c_cardId in list)
			{
				if (cardId == c_cardId)
				{
					tempList.Add(deploy.idx);
				}
			}
		}
		
		if (tempList.Count > 0)
		{
			tempList.Sort (compareIsDeploy);
		}
		return tempList;
	}
	
	private static int compareIsDeploy(int idx, int idx2)
	{
		return idx.CompareTo(idx2);
	}

	/// <summary>
	/// For a card held in several deploys, the deploy enumerated first wins. getDeployChk only
	/// tests whether the key is present.
	/// </summary>
	public static void chkMakeDeployMap()
	{
		deployChk.Clear ();
		
		if (deployDict == null || deployDict.Count <= 0) {
			return;
		}
		
		foreach (Deploy deploy in deployDict.Values)
		{
			List <int> list = deploy.getDeployCardList();
			if (list == null || list.Count <= 0)
			{
				continue;
			}
			
			foreach (int c_cardId in list)
			{
				if (!deployChk.ContainsKey(c_cardId))
				{
					deployChk.Add (c_cardId, deploy.idx);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Returns null for a card the player does not own.
	/// </summary>
	public static Card get(int cardId)
    {
        if(dict.ContainsKey(cardId))
        {
            return dict[cardId];
        }
        return null;
    }

    /// <summary>
    /// Unlike get, these three lookups index directly and throw KeyNotFoundException for an unknown
    /// id.
    /// </summary>
    public static CardModel getModel(int id)
    {
        return modelDict[id];
    }
    public static ArmyModel getArmyModel(int id)
    {
        return armyModelDict[id];
    }
    public static TraitModel getTraitModel(int id)
    {
        return traitModelDict[id];
    }

    /// <summary>
    /// Throws if either the id or the awake key is missing. The default awake 0 reads the fallback
    /// entry filled in setSkillModel.
    /// </summary>
    public static SkillModel getSkillModel(int id, int awake = 0)
    {
		return skillModelDict [id] [awake];
    }
    
    /// <summary>
    /// Returns a new list, so callers can sort or edit it without touching dict. The order follows
    /// dictionary enumeration.
    /// </summary>
    public static List<Card> getCardList()
    {
        List<Card> list = new List<Card>(dict.Values);
        return list;
    }
    
    /// <summary>
    /// Keeps only cards whose model type is exactly "army".
    /// </summary>
    public static List<Card> getArmyCardList()
    {
        List<Card> list2 = new List<Card>();
        List<Card> list = new List<Card>(dict.Values);
		if (list != null && list.Count > 0) {
	        foreach (Card card in list)
	        {
	            if (card.model.type == "army")
	            {
	                list2.Add(card);
	            }
	        }   
		}
		
        return list2;
    }

    public static void setDeployList(ArrayList data, bool isFirst = false)
    {
        if (isFirst)
        {
            deployDict.Clear();
        }
        foreach (object it in data)
        {
            Deploy deploy = it as Deploy;
            setDeployOne(deploy);
        }
    }

    public static void setDeployOne(Deploy deploy)
    {
        if (deployDict.ContainsKey(deploy.idx))
        {
            deployDict[deploy.idx] = deploy;
        }
        else
        {
            deployDict.Add(deploy.idx, deploy);
        }

        if (updater != null)
        {
            updater();
        }
    }
    public static Deploy getDeploy(int idx)
    {
        if (deployDict.ContainsKey(idx))
        {
            return deployDict[idx];
        }
        return null;
    }

    /// <summary>
    /// type 2 keeps only relation cards with is_fav &gt; 0. Any other type returns every card whose
    /// model has is_relation &gt; 0.
    /// </summary>
    public static List<Card> getRelationCard(int type)
    {
        List<Card> cardList = getCardList();
        List<Card> chkList = new List<Card> ();
        foreach (Card card in cardList)
        {
            CardModel cardM = card.model;
            if (cardM.is_relation > 0)
            {
                if (type == 2)
                {
                    if (card.is_fav > 0)
                    {
                        chkList.Add(card);
                    }
                }
                else
                {
                    chkList.Add(card);
                }
            }
        }
        
        return chkList;
    }
    /// <summary>
    /// Applies the same filter as getRelationCard and returns the count, so the result equals
    /// getRelationCard(type).Count.
    /// </summary>
    public static int getRelationCardCount(int type)
    {
        List<Card> cardList = getCardList();
        int totCnt = 0;
        List<Card> chkList = new List<Card> ();
        foreach (Card card in cardList)
        {
            CardModel cardM = card.model;
            if (cardM.is_relation > 0)
            {
                if (type == 2)
                {
                    if (card.is_fav > 0)
                    {
                        chkList.Add(card);
                        totCnt++;
                    }
                }
                else
                {
                    chkList.Add(card);
                    totCnt++;
                }
            }
        }
        
        return totCnt;
    }

    /// <summary>
    /// Keeps cards with is_main &gt; 0 and sorts them by is_main ascending.
    /// </summary>
    public static List<Card> getMainRelationCard()
    {
        List<Card> cardList = getCardList();
        List<Card> chkList = new List<Card> ();
        foreach (Card card in cardList)
        {
            CardModel cardM = card.model;
            if (cardM.is_main > 0)
            {
                chkList.Add(card);
            }
        }
        
        if (chkList.Count > 1)
        {
            chkList.Sort (compareIsMain);
        }
        
        return chkList;
    }
    
    private static int compareIsMain(Card one, Card two)
    {
        return one.model.is_main.CompareTo (two.model.is_main);
    }

    /// <summary>
    /// Returns 0 when no card is owned or no card has a relation level above 0.
    /// </summary>
    public static int getMaxRelationLevel()
    {
        List<Card> cardList = getCardList();
        int maxLevel = 0;
        foreach (Card card in cardList)
        {
            if (card.relation_level > maxLevel)
            {
                maxLevel = card.relation_level;
            }
        }
        
        return maxLevel;
    }
	
	/// <summary>
	/// Looks up the deploy whose idx equals the player's current deck value. Example: deck 2
	/// holding 3 cards returns false, and 4 or more cards returns true.
	/// </summary>
	public static bool isAbleStory()
	{
		//deploy 정보가 없으면 스토리 이동 패스함
		if (deployDict.Count <= 0)
		{
			return false;
		}
		
		bool isAble = false;
		int curNum = PlayerData.get().deck; //선택된값 배치값이 아닐수있어서 선택된값
		Deploy dp = getDeploy (curNum);
		if (dp == null)
		{
			return false;
		}
		
		if (dp.getDeployCardCount () >= 4)
		{
			isAble = true;
		}
		return isAble;
	}
	
	/// <summary>
	/// Falls back to the model's base grade for a card that is not owned. That path uses getModel,
	/// so an unknown id throws.
	/// </summary>
	public static int getCardGrade(int cardID)
	{
		Card cd = get (cardID);
		if (cd == null)
		{
			CardModel cModel = getModel (cardID);
			return cModel.grade;
		}
		return cd.getGrade();
	}
	
	/// <summary>
	/// Skips collections whose reward is already claimed. Otherwise, cModel.data is split on single
	/// spaces and every id must be an owned card before collectionCheck is called. Example: "101
	/// 102 103" with 102 missing is skipped. A non-numeric or empty token, such as the one two
	/// adjacent spaces produce, makes int.Parse throw.
	/// </summary>
	public static void chkCollectionCard()
	{
		List <CollectionModel> list = CollectionData.cardCollectionModelList ("card");
		if (list == null) {
			return;
		}
		
		foreach(CollectionModel cModel in list)
		{
			Collection c = CollectionData.getCollection (cModel.type, cModel.idx);
			if (c != null)
			{
				if (c.chk_reward > 0)
				{
					continue; //보상 받은상태면 넘김
				}
			}
			
			string[] returnSplit = Regex.Split (cModel.data, "[ ]");
			int returnSplitMax = returnSplit.Length;
			//1개라도 틀릴경우 체크필요없음
			bool chk = true;
			for (int i=0;i<returnSplitMax;i++)
			{
				int cardId = int.Parse(returnSplit[i]);
				Card card = get (cardId);
				if (card == null)
				{
					chk = false;
					break;
				}
			}

			if (chk)
			{
				CardLogic.collectionCheck(cModel.idx); //모은 도감 체크
			}
		}
	}

    /// <summary>
    /// Only checks that at least one deploy has been loaded, whatever it contains.
    /// </summary>
    public static bool isAblePVP()
    {
        if  (deployDict.Count <= 0)
        {
            return false;
        }
        return true;
	}
	
	/// <summary>
	/// Checks deploy idx 3 alone and returns true when it holds at least one card.
	/// </summary>
	public static bool curChkAblePVP()
	{
		bool isAble = false;
		Deploy dp = getDeploy (3);
		if (dp == null)
		{
			return false;
		}
		
		if (dp.getDeployCardCount () > 0)
		{
			isAble = true;
		}
		return isAble;
	}
	
	//new_card 처리용 메서드
	public static void saveMainCurCardMap()
	{
		// PlayerPrefs.GetString returns an empty string for a missing key, which takes the else
		// branch. That branch marks every owned card as seen and writes the list. If no cards are
		// owned, an empty string is written, so the next call takes the first-run branch again.
		// Ids of 0 or below in the stored list are ignored.
		chkNewCard.Clear ();
		//기존 저장맵 가져옴
		string cardMap = PlayerPrefs.GetString ("new_card");
		
		if (cardMap != null && cardMap.Length > 0)
		{
			string[] returnSplit = Regex.Split (cardMap,"[,]");
			foreach (string card in returnSplit)
			{
				if (card == null || card.Length <= 0)
				{
					continue;
				}
				int id = int.Parse (card);
				if (id > 0)
				{
					chkNewCard.Add (id,10);
				}
			}
		}
		else
		{ 
			//1번도 확인안함, 최초 진입 할때 맵처리 해줘야함
			List<Card> cardList = new List<Card>(dict.Values);
			
			StringBuilder sb = new StringBuilder ();
			bool chk = false;
			
			foreach (Card card in cardList)
			{
				chkNewCard.Add (card.card_id,10);
				if (chk)
				{
					sb.Append (",").Append (card.card_id);
				}
				else
				{
					sb.Append (card.card_id);
					chk = true;
				}
			}

			PlayerPrefs.SetString ("new_card", sb.ToString());
		}
	}
	
	/// <summary>
	/// Returns true as soon as any owned card is missing from the seen set. Before
	/// saveMainCurCardMap runs, the set is empty, so any owned card makes this true.
	/// </summary>
	public static bool chkCardDeployNew()
	{
		List<Card> cardList = new List<Card>(dict.Values);
		
		foreach (Card card in cardList)
		{
			if (!chkNewCard.ContainsKey(card.card_id))
			{
				return true; //new update
			}
		}
		
		return false; //not update
	}
	
	public static int getTotalCountCard()
	{
		return dict.Count;
	}
	
	/// <summary>
	/// typeNum 1 and any unlisted value leave type2 null and return every card. Values 2 to 7
	/// compare only getArmyType, not model.type. Example: 3 returns cards whose getArmyType is
	/// "bow". Value 8 returns "skill" cards, and 9 returns all "army" cards.
	/// </summary>
	public static List<Card> getCardListByType(int typeNum)
	{
		string type1 = null;
		string type2 = null;
		
		switch(typeNum)
		{
		case 1:
			type1 = null;
			type2 = null;
			break;
		case 2:
			type2 = "army";
			type1 = "sword";
			break;
		case 3:
			type2 = "army";
			type1 = "bow";
			break;
		case 4:
			type2 = "army";
			type1 = "magic";
			break;
		case 5:
			type2 = "army";
			type1 = "shield";
			break;
		case 6:
			type2 = "army";
			type1 = "horse";
			break;
		case 7:
			type2 = "army";
			type1 = "car";
			break;
		case 8:
			type2 = "skill";
			type1 = null;
			break;
		case 9:
			type2 = "army";
			type1 = null;
			break;
		}
		
		List<Card> tempList = new List<Card>();
		foreach(Card card in dict.Values)
		{
			string chkType2 = card.model.type;
			
			if (type2 == null)
			{
				tempList.Add (card);
			}
			else
			{
				if (type2.Equals ("skill"))
				{
					if (chkType2.Equals ("skill"))
					{
						tempList.Add (card);
					}
				}
				else
				{
					if (type1 == null)
					{
						if (type2.Equals (chkType2))
						{
							tempList.Add (card);
						}
					}
					else
					{
						string chkType1 = card.getArmyType();
						
						if (type1.Equals (chkType1))
						{
							tempList.Add (card);
						}
					}
				}
			}
		}
		
		return tempList;
	}
	
	/// <summary>
	/// Returns army cards of exactly this grade whose id is not a key in chkMap. The map's values
	/// are ignored, and a null chkMap throws.
	/// </summary>
	public static List<Card> getCardListByGradeChkMap(int grade, Dictionary<int, bool> chkMap)
	{
		//채크맵 대상있으면 패시함
		List<Card> tempList = new List<Card>();
		foreach(Card card in dict.Values)
		{
			string chkType2 = card.model.type;
			if (chkType2.Equals ("army"))
			{
				if (card.getGrade () == grade)
				{
					//체크맵 대상은 패스
					if (!chkMap.ContainsKey (card.card_id))
					{
						tempList.Add (card);
					}
				}
			}
		}
		return tempList;
	}
	
	/// <summary>
	/// Returns true for an id that is not yet in the seen set.
	/// </summary>
	public static bool chkCardOneNew(int cardId)
	{
        if (!chkNewCard.ContainsKey(cardId))
        {
            return true; //new update
        }
        
        return false; //not update
	}
	
	/// <summary>
	/// An id already seen returns without writing. Otherwise the whole set is rewritten to
	/// "new_card" in dictionary key order, for example "12,40,7".
	/// </summary>
	public static void chkCardOneNewSave(int cardId)
	{
		if (chkNewCard.ContainsKey(cardId))
		{
			return;
		}
		chkNewCard.Add (cardId, 10);
        
        //맵 갱신
        List<int> chkList = new List<int>(chkNewCard.Keys);
		
		StringBuilder sb = new StringBuilder ();
		bool chk = false;
		
		foreach (int cId in chkList)
		{
			if (chk)
			{
				sb.Append (",").Append (cId);
			}
			else
			{
				sb.Append (cId);
				chk = true;
			}
		}
		
		PlayerPrefs.SetString ("new_card", sb.ToString());
	}
	
	/// <summary>
	/// Counts cards whose relation level exactly equals maxLevel.
	/// </summary>
	public static int getMaxRelationLevelCount(int maxLevel)
    {
        List<Card> cardList = getCardList();
        int totCnt = 0;
        foreach (Card card in cardList)
        {
            if (card.relation_level == maxLevel)
            {
                totCnt++;
            }
        }
        
        return totCnt;
    }
    
    /// <summary>
    /// The first pass treats a running minimum of 0 as unset, so a card at level 0 does not fix the
    /// minimum. The method returns true only if exactly one card is at minLevel and minLevel is the
    /// lowest level found. Example: levels {2,5,7} with minLevel 2 give true, and {2,2,5} give
    /// false.
    /// </summary>
    public static bool getLowRelationLevelChk(int minLevel)
    {
        List<Card> cardList = getCardList();
        int realMinLevel = 0;
        
        foreach (Card card in cardList)
        {
            if (realMinLevel == 0)
            {
                realMinLevel = card.relation_level;
            }
            else
            {
                if (card.relation_level < realMinLevel)
                {
                    realMinLevel = card.relation_level;
                }
            }
        }
        
        int totCnt = 0;
        foreach (Card card in cardList)
        {
            if (card.relation_level == minLevel)
            {
                totCnt++;
            }
        }
        
        if (totCnt == 1 && minLevel == realMinLevel)
        {
            return true;
        }
        
        return false;
    }
	
	/// <summary>
	/// chkGrade of 0 or below means any grade. Example: cards at levels 3, 5 and 8 with chkLevel 5
	/// count 2.
	/// </summary>
	public static int getSelectGradeLevel(int chkGrade, int chkLevel)
    {
        List<Card> cardList = getCardList();
        int totCnt = 0;
        if (cardList != null && cardList.Count > 0)
        {
            foreach (Card card in cardList)
            {
                if (chkGrade > 0)
                {
                    if (chkGrade == card.getGrade())
                    {
                        if (card.level >= chkLevel)
                        {
                            totCnt++;
                        }
                    }
                }
                else
                {
                    if (card.level >= chkLevel)
                    {
                        totCnt++;
                    }
                }
            }
        }
        return totCnt;
    }
	
	/// <summary>
	/// Returns the highest card level, or 0 when no cards are owned.
	/// </summary>
	public static int getMaxCurCardLevel()
    {
        List<Card> cardList = getCardList();
        int totCnt = 0;
        if (cardList != null && cardList.Count > 0)
        {
            foreach (Card card in cardList)
            {
                if (totCnt == 0)
                {
                    totCnt = card.level;
                }
                else
                {
                    if (totCnt < card.level)
                    {
                        totCnt = card.level;
                    }
                }
            }
        }
        return totCnt;
    }
	
	/// <summary>
	/// Counts cards of this grade whose next_exp equals -1.
	/// </summary>
	public static int getSelectGradeMaxLevel(int chkGrade)
	{
		List<Card> cardList = getCardList();
		int totCnt = 0;
		if (cardList != null && cardList.Count > 0)
		{
			foreach (Card card in cardList)
			{
				if (chkGrade == card.getGrade())
				{
					if (card.next_exp == -1)
					{
						totCnt++;
					}
				}
			}
		}
		return totCnt;
	}
	
	/// <summary>
	/// Counts cards whose relation level is at least chkLevel.
	/// </summary>
	public static int getSelectRelationLevel(int chkLevel)
    {
        List<Card> cardList = getCardList();
        int totCnt = 0;
        if (cardList != null && cardList.Count > 0)
        {
            foreach (Card card in cardList)
            {
                if (card.relation_level >= chkLevel)
                {
                    totCnt++;
                }
            }
        }
        return totCnt;
    }
    
    /// <summary>
    /// Counts cards whose relation_next equals -1, across all grades.
    /// </summary>
    public static int getSelectRelationLevelMax()
    {
        List<Card> cardList = getCardList();
        int totCnt = 0;
        if (cardList != null && cardList.Count > 0)
        {
            foreach (Card card in cardList)
            {
                if (card.relation_next == -1)
                {
                    totCnt++;
                }
            }
        }
        return totCnt;
    }
	
	/// <summary>
	/// Counts the deploys holding at least chkCount cards. Example: counts 2, 4 and 5 with chkCount
	/// 4 give 2.
	/// </summary>
	public static int getDeployByCount(int chkCount)
	{
		if (deployDict == null || deployDict.Count <= 0) {
			return 0;
		}
		
		int totCnt = 0;
		
		foreach(Deploy dp in deployDict.Values)
		{
			if (dp.getDeployCardCount() >= chkCount)
			{
				totCnt++;
			}
		}
		return totCnt;
	}
	
	//최대 몇명으로 설정했는지
	public static int getDeployByCount()
	{
		// Returns the largest card count across all deploys, or 0 when there are none.
		if (deployDict == null || deployDict.Count <= 0) {
			return 0;
		}
		
		int totCnt = 0;
		
		foreach(Deploy dp in deployDict.Values)
		{
			if (totCnt == 0)
			{
				totCnt = dp.getDeployCardCount ();
			}
			else
			{
				if (totCnt < dp.getDeployCardCount())
				{
					totCnt = dp.getDeployCardCount ();
				}
			}
		}
		return totCnt;
	}
	
	//현재 셋팅된 숫자
	public static int getDeployCountByIdx(int idx)
	{
		// Returns 0 both when no deploys are loaded and when this idx has no deploy.
		if (deployDict == null || deployDict.Count <= 0) {
			return 0;
		}
		
		Deploy dp = getDeploy (idx);
		if (dp == null) {
			return 0;
		}
		return dp.getDeployCardCount();
	}

	/// <summary>
	/// traitCategoryModelDict keeps the first model seen per category, in data order. Every card
	/// model then re-runs procAbleTait, so calling this after setModel refreshes cards already
	/// loaded. A duplicate id throws on Add.
	/// </summary>
	public static void setTraitMainModel(ArrayList data)
	{
		traitCategoryModelDict.Clear();
		traitMainModelDict.Clear();
		foreach (object it in data)
		{
			TraitMainModel model = it as TraitMainModel;
			traitMainModelDict.Add(model.id, model);
			int category = model.category;
			if (!traitCategoryModelDict.ContainsKey(category))
			{
				traitCategoryModelDict.Add(category, model);			
			}
		}
		foreach (CardModel cardModel in modelDict.Values)
		{
			cardModel.procAbleTait();
		}
	}
	
	public static TraitMainModel getTraitMainByCategory(int category)
	{
		if (traitCategoryModelDict.ContainsKey(category))
		{
			return traitCategoryModelDict[category];
		}
		return null;
	}
	
	public static TraitMainModel getTraitMainById(int id)
	{
		if (traitMainModelDict.ContainsKey(id))
		{
			return traitMainModelDict[id];
		}
		return null;
	}
	
	/// <summary>
	/// A duplicate (grade, level) pair throws on Add.
	/// </summary>
	public static void setCardLevelModel(ArrayList data)
	{
		cardLevelModelDict.Clear();
		foreach (object it in data)
		{
			CardLevelModel model = it as CardLevelModel;
			if (!cardLevelModelDict.ContainsKey(model.grade))
			{
				cardLevelModelDict.Add (model.grade, new Dictionary<int, CardLevelModel>());	
			}
			cardLevelModelDict[model.grade].Add (model.level, model);
		}
	}
    
    /// <summary>
    /// Returns 1.0f when the grade or the level has no row.
    /// </summary>
    public static float getCardLevelData(int grade, int level)
	{
		if (cardLevelModelDict.ContainsKey(grade) && cardLevelModelDict[grade].ContainsKey (level))
        {
			return cardLevelModelDict[grade][level].data;
        }
		return 1.0f;
	}
	
	/// <summary>
	/// Builds the reinforce table with the same grade and level layout as the level table.
	/// Duplicates throw on Add.
	/// </summary>
	public static void setCardReinModel(ArrayList data)
	{
		cardReinModelDict.Clear();
		foreach (object it in data)
		{
			CardReinModel model = it as CardReinModel;
			if (!cardReinModelDict.ContainsKey(model.grade))
			{
				cardReinModelDict.Add (model.grade, new Dictionary<int, CardReinModel>());	
			}
			cardReinModelDict[model.grade].Add (model.level, model);
		}
	}
    
    /// <summary>
    /// Returns 1.0f when the grade or the level has no row.
    /// </summary>
    public static float getCardReinData(int grade, int level)
	{
		if (cardReinModelDict.ContainsKey(grade) && cardReinModelDict[grade].ContainsKey (level))
        {
			return cardReinModelDict[grade][level].data;
        }
		return 1.0f;
	}

	/// <summary>
	/// Uses the same grade rule as getSelectGradeLevel but compares reinforce instead of level.
	/// chkGrade of 0 or below counts every grade.
	/// </summary>
	public static int getSelectGradeReinforce(int chkGrade, int chkLevel)
	{
		List<Card> cardList = getCardList();
		int totCnt = 0;
		if (cardList != null && cardList.Count > 0)
		{
			foreach (Card card in cardList)
			{
				if (chkGrade > 0)
				{
					if (chkGrade == card.getGrade())
					{
						if (card.reinforce >= chkLevel)
						{
							totCnt++;
						}
					}
				}
				else
				{
					if (card.reinforce >= chkLevel)
					{
						totCnt++;
					}
				}
			}
		}
		return totCnt;
	}
	
	/// <summary>
	/// Counts cards of this grade whose reinforce is 5 or more.
	/// </summary>
	public static int getSelectGradeMaxReinforce(int chkGrade)
	{
		List<Card> cardList = getCardList();
		int totCnt = 0;
		if (cardList != null && cardList.Count > 0)
		{
			foreach (Card card in cardList)
			{
				if (chkGrade == card.getGrade())
				{
					if (card.reinforce >= 5)
					{
						totCnt++;
					}
				}
			}
		}
		return totCnt;
	}

	public static void saveRelationCurCardMap()
	{
		// Works like saveMainCurCardMap but uses the "rnew_card" key. The first-run branch records
		// only cards whose model has is_relation > 0.
		chkRelationNewCard.Clear ();
		//기존 저장맵 가져옴
		string cardMap = PlayerPrefs.GetString ("rnew_card");
		
		if (cardMap != null && cardMap.Length > 0)
		{
			string[] returnSplit = Regex.Split (cardMap,"[,]");
			foreach (string card in returnSplit)
			{
				if (card == null || card.Length <= 0)
				{
					continue;
				}
				int id = int.Parse (card);
				if (id > 0)
				{
					chkRelationNewCard.Add (id,10);
				}
			}
		}
		else
		{ 
			//1번도 확인안함, 최초 진입 할때 맵처리 해줘야함
			List<Card> cardList = new List<Card>(dict.Values);
			
			StringBuilder sb = new StringBuilder ();
			bool chk = false;
			
			foreach (Card card in cardList)
			{
				if (card.model.is_relation <= 0)
				{
					continue;
				}
				chkRelationNewCard.Add (card.card_id,10);
				if (chk)
				{
					sb.Append (",").Append (card.card_id);
				}
				else
				{
					sb.Append (card.card_id);
					chk = true;
				}
			}

			PlayerPrefs.SetString ("rnew_card", sb.ToString());
		}
	}
	
	
	/// <summary>
	/// Ignores non-relation cards, then returns true for the first relation card not yet in the
	/// relation seen set.
	/// </summary>
	public static bool chkCardRelationNew()
	{
		List<Card> cardList = new List<Card>(dict.Values);
		
		foreach (Card card in cardList)
		{
			if (card.model.is_relation <= 0)
			{
				continue;
			}
			if (!chkRelationNewCard.ContainsKey(card.card_id))
			{
				return true; //new update
			}
		}
		
		return false; //not update
	}
	
	/// <summary>
	/// Adds the id once and rewrites the whole relation set to "rnew_card". An id already present
	/// returns without writing.
	/// </summary>
	public static void chkCardOneRelationNewSave(int cardId)
	{
		if (chkRelationNewCard.ContainsKey(cardId))
		{
			return;
		}
		chkRelationNewCard.Add (cardId, 10);
        
        //맵 갱신
        List<int> chkList = new List<int>(chkRelationNewCard.Keys);
		
		StringBuilder sb = new StringBuilder ();
		bool chk = false;
		
		foreach (int cId in chkList)
		{
			if (chk)
			{
				sb.Append (",").Append (cId);
			}
			else
			{
				sb.Append (cId);
				chk = true;
			}
		}
		
		PlayerPrefs.SetString ("rnew_card", sb.ToString());
	}
	
	
	/// <summary>
	/// Excludes cards held in any deploy, using deployChk, and ids taken from the search army_data
	/// list. It then keeps army cards by base model grade: synGrade 3 takes grades 1 and 2, 4 takes
	/// grade 3, and 5 takes grade 4. Any other synGrade returns an empty list.
	/// </summary>
	public static List<Card> getSynthesisCardList(int synGrade)
	{
		//덱정보에 있는거 확인 체크 맵으로
		Dictionary<int, int> chkMap = new Dictionary<int, int> ();
		PlayerSearch pSearch = SearchData.playerSearch;
		if (pSearch != null)
		{
			string cardIdMap = pSearch.army_data;
			string[] returnSplit = Regex.Split (cardIdMap,"[,]");
			if (returnSplit.Length > 0)
			{
				for (int i=0;i<returnSplit.Length;i++)
				{
					if (returnSplit[i] != null || returnSplit[i].Length > 0)
					{
					if (!returnSplit[i].Equals(string.Empty))
					{
					Debug.Log ("tempData[i] = " + returnSplit[i]);
					// getModel throws for an id with no model. A repeated id in army_data throws
					// on chkMap.Add.
					CardModel cModel = getModel (int.Parse(returnSplit[i]));
					if (cModel != null)
					{
						chkMap.Add (cModel.id, 1);
					}
					}
					}
				}
			}
		}
		
		List <Card> tempList = new List<Card>();
		List<Card> cardList = new List<Card>(dict.Values);
		if (cardList != null && cardList.Count > 0)
		{
			foreach (Card card in cardList)
			{
				if (getDeployChk (card.card_id))
				{
					continue;
				}
				
				if (chkMap.ContainsKey (card.card_id))
				{
					continue;
				}
				
				if (card.model.type == "army")
				{
					if (synGrade == 3)
					{
						if (card.model.grade == 1 || card.model.grade == 2)
						{
							tempList.Add (card);
						}
					}
					else if (synGrade == 4)
					{
						if (card.model.grade == 3)
						{
							tempList.Add (card);
						}
					}
					else if (synGrade == 5)
					{
						if (card.model.grade == 4)
						{
							tempList.Add (card);
						}
					}
				}
			}
		}
		return tempList;
	}
	
	/// <summary>
	/// Counts owned cards whose model type is "army", so it equals getArmyCardList().Count.
	/// </summary>
	public static int getTotalCardCount()
    {
        List<Card> tempList = new List<Card>();
        List<Card> cardList = new List<Card>(dict.Values);
        foreach (Card card in cardList)
        {
            if (card.model.type == "army")
            {
                tempList.Add (card);
            }
        }
            
        return tempList.Count;
    }
}
