/*
 * Holds the current Player plus the buff, card-buff and defence-base tables, and raises events
 * when they change. set installs a new Player, keeps the premium fields from the previous one,
 * moves unread-mail counts into MailData and restarts the AP and daily-reset timers, both of which
 * call PlayerLogic.reloadPlayerInfo on completion. Buff models come from setModel, and active
 * buffs from setBufList and setCardBufList, where each entry replaces and clears any older one
 * with the same key. getBanqBufType and selectBufModel combine active buffs or models with the
 * player's level to produce values.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

class PlayerData
{
	public static Player player = null;
	public static  event Action onCallBack;

	public static Action callback = null;
	
	public static RemainTimer apTimer = new RemainTimer();
	public static RemainTimer dayInitTimer = new RemainTimer();
	
	static Dictionary<int,BufModel> bufModelDict = new Dictionary<int, BufModel>();
	static Dictionary<int,List<BufModel>> bufModelListDict = new Dictionary<int, List<BufModel>>();
	
	static Dictionary<int,Buf> bufDict = new Dictionary<int, Buf>();
	static Dictionary<int,BufCard> cardBufDict = new Dictionary<int, BufCard>();

	static Dictionary<int,Dictionary<int,DefenceBaseModel>> defenceBaseModelDict = new Dictionary<int, Dictionary<int, DefenceBaseModel>>();

	public static void set(Player player, bool noCallback = false)
	{
		// Callbacks are attached only on the first call, while no player exists yet.
		if (PlayerData.player == null)
		{
			apTimer.setCompleteCallback(PlayerLogic.reloadPlayerInfo);
			dayInitTimer.setCompleteCallback(PlayerLogic.reloadPlayerInfo);
		}
	
		
		
		
		// The eight premium fields are copied from the outgoing player onto the incoming one, so
		// any values the new object carries for them are discarded.
		if(PlayerData.player != null)
		{
			player.premium = PlayerData.player.premium;
			player.premiumCash = PlayerData.player.premiumCash;
			player.premiumPoss = PlayerData.player.premiumPoss;
			player.premiumAt = PlayerData.player.premiumAt;
		
			player.premium2 = PlayerData.player.premium2;
			player.premiumCash2 = PlayerData.player.premiumCash2;
			player.premiumPoss2 = PlayerData.player.premiumPoss2;
			player.premiumAt2 = PlayerData.player.premiumAt2;
		}
		
		
		
		PlayerData.player = player;
		
		
		if(PlayerData.player != null)
		{
			PlayerData.player.makeRemainTime();
		}
		
		
		// Unread counts move into MailData once and are then zeroed, along with the flag, so a
		// later pass over this player does not reapply them.
		if(PlayerData.player.mail_unread_chk > 0)
		{
			MailData.remainNormal = PlayerData.player.mail_unread;
			MailData.remainReward = PlayerData.player.mail_unread_reward;
			PlayerData.player.mail_unread_chk = 0;
			PlayerData.player.mail_unread_reward = 0;
			PlayerData.player.mail_unread = 0;
		}
		
		// A timer is restarted only for a positive remaining count; zero or less leaves it as it
		// was.
		if(PlayerData.player.ap_update_remain > 0)
		{
			//추가해줌
			apTimer.setCount(PlayerData.player.ap_update_remain);
			
		}
		
		if(PlayerData.player.day_init_remain > 0)
		{
			//추가해줌
			dayInitTimer.setCount(PlayerData.player.day_init_remain);
		}
		
		
		// noCallback suppresses onCallBack for this update only; callBack can raise it later.
		if (onCallBack != null && noCallback == false) {				
			onCallBack();		
		}
	}
	
	public static void callBack()
	{
		if (onCallBack != null) {				
			onCallBack();		
		}
	}

	public static Player get()
	{
		return player;
	}


	private static int compareId(BufModel one,BufModel two)
	{
		return one.id.CompareTo(two.id);
	}
	
	/// <summary>
	/// Each model goes into its type's list and into the id lookup, and a repeated id throws from
	/// Add. Only the type 1 and 2 lists are sorted by ascending id; other types keep load order.
	/// </summary>
	public static void setModel(ArrayList data)
	{
		bufModelDict.Clear();
		bufModelListDict.Clear();
		
		foreach (var obj in data) {
			BufModel model = (BufModel)obj;
			
			if(bufModelListDict.ContainsKey(model.type)){
				List<BufModel> tmp = bufModelListDict[model.type];
				tmp.Add(model);
			}
			else{
				List<BufModel> tmp = new List<BufModel>();
				tmp.Add(model);
				bufModelListDict.Add(model.type,tmp);
			}
			
			bufModelDict.Add(model.id,model);				
		}
		
		if(bufModelListDict.ContainsKey(1))
		{
			bufModelListDict[1].Sort(compareId);
		}
		if(bufModelListDict.ContainsKey(2))
			bufModelListDict[2].Sort(compareId);
			
	}
	
	public static BufModel getBufModel(int id)
	{
		return bufModelDict[id];
	}
	
	/// <summary>
	/// Returns the stored list itself, so any change made by the caller alters the table.
	/// </summary>
	public static List<BufModel> getBufModelListByType(int type)
	{
		if(bufModelListDict.ContainsKey(type))
		{
			return bufModelListDict[type];
		}
		
		return null;
	}
	
	/// <summary>
	/// The first model seeds the choice whatever its level; a later model replaces it only with a
	/// higher value and a req_level at or below the player's. Example: values 5 (req 1), 10 (req
	/// 20) and 8 (req 3) at level 10 select the 8.
	/// </summary>
	public static BufModel selectBufModel(int type)
	{
		List<BufModel> blist = getBufModelListByType(type);
		
		if(blist == null || blist.Count <= 0)
			return null;
		
		BufModel sel = null;
		float chkMax = 0;
		
		int playerLevel = player.level;
		
		foreach (BufModel model in blist)
		{
			int chkLevel = model.req_level;
			float tmp = model.value;
			
			if(sel != null)
			{
				if(chkMax < tmp && playerLevel >= chkLevel)
				{
					sel = model;
					chkMax = tmp;
				}
						
			}
			else{
				sel = model;
				chkMax = tmp;
			}
			
		}
		
		return sel;
	}

	public static event Action onBufCallback;
	
	public static List<Buf> getBufList()
	{
		List<Buf> list = new List<Buf>(bufDict.Values);
		return list;
	}
	
	public static void bufClear()
	{
		bufDict.Clear();
	}
	
	public static void setBufList(ArrayList data,bool isFirst = false)
	{
		if(isFirst)
		{
			bufDict.Clear();
		}
		foreach (var obj in data) {
			Buf model = (Buf)obj;			
			setBufOne(model);
		}
	}
	
	public static void setBufOne(Buf buf)
	{
		// The replaced Buf is cleared before the new one is stored and its timer is started.
		if (bufDict.ContainsKey (buf.buf_id)) {
			Buf tmp = bufDict[buf.buf_id];
			tmp.Clear();
			bufDict[buf.buf_id] = buf;
			buf.initTimer();
		}
		else
		{
			bufDict.Add (buf.buf_id, buf);
			buf.initTimer();
		}
	}
	
	
	public static Buf getBuf(int id)
	{
		if (bufDict.ContainsKey (id)) {
			return bufDict [id];		
		} else {
			return null;
		}
	}
	

	public static void updateBuf()
	{		
		if (onBufCallback != null) {
			onBufCallback();		
		}
	}

	/// <summary>
	/// Sums BufModel.value over the active buffs of the given type. The model is looked up for
	/// every buff before the type check, so a buf_id missing from the model table throws. Example:
	/// two type-3 buffs with values 0.1 and 0.2 give 0.3.
	/// </summary>
	public static float getBanqBufType(int type)
	{
		if (bufDict == null || bufDict.Count <= 0) {
			return 0f;		
		}
		
		float value = 0;
		
		foreach (Buf buf in bufDict.Values)
		{
			int chkType = buf.buf_type;
			BufModel model = PlayerData.getBufModel(buf.buf_id);
			
			if(chkType == type)
			{	
				value += model.value;
			}			
		}
		
		return value;
	}



	
	
	
	/************* 쌓이는 버프 관련 ***********
	 * 
	 * 카드버프
	 * 
	 * 
	 * 
	 * **********/
	
	
	public static event Action onCardBufCallback;
	
	public static List<BufCard> getBufCardList()
	{
		List<BufCard> list = new List<BufCard>(cardBufDict.Values);
		return list;
	}
	
	public static void bufCardClear()
	{
		cardBufDict.Clear();
	}
	
	public static void setCardBufList(ArrayList data,bool isFirst = false)
	{
		if(isFirst)
		{
			cardBufDict.Clear();
		}
		foreach (var obj in data) {
			BufCard model = (BufCard)obj;
			setBufCardOne(model);
		}
	}
	
	public static void setBufCardOne(BufCard buf)
	{
		// Same replace-and-clear pattern as setBufOne, keyed by card_id.
		if (cardBufDict.ContainsKey (buf.card_id)) {
			BufCard tmp = cardBufDict[buf.card_id];
			tmp.Clear();
			cardBufDict[buf.card_id] = buf;
			buf.initTimer();
		}
		else
		{
			cardBufDict.Add (buf.card_id, buf);
			buf.initTimer();
		}
	}
	
	
	public static BufCard getBufCard(int cardId)
	{
		if (cardBufDict.ContainsKey (cardId)) {
			return cardBufDict [cardId];		
		} else {
			return null;
		}
	}
	
	
	public static void updateCardBuf()
	{		
		if (onCardBufCallback != null) {
			onCardBufCallback();		
		}
	}

	public static List<ResourceItem> getResourceList()
	{
		// The gacha point entries come first, and only when GachaData has a player gacha. Then
		// come the medal, tower medal, three scrolls and instant ticket, each with its current
		// amount and the maximum read from Value.
		List<ResourceItem> resourceList = new List<ResourceItem>();
		ResourceItem medalItem = new ResourceItem( "medal", Value.getValueString("ValueMedalName"),PlayerData.player.medal, Value.getValueInt("MaxMedal"));
		ResourceItem towerMedalItem = new ResourceItem( "tower_medal", Value.getValueString("ValueTowerMedalName"),PlayerData.player.tower_medal, Value.getValueInt("MaxTowerMedal"));
		
		PlayerGacha pg = GachaData.getPlayerGacha();
		if(pg != null)
		{
			resourceList.Add(new ResourceItem( "point", Value.getValueString("ValuePointName"),pg.point1, Value.getValueInt("MaxPlaypoint")));
			resourceList.Add(new ResourceItem( "GachaPoint", Value.getValueString("ValueGachaPointName"),pg.gacha_point, Value.getValueInt("MaxGachapoint")));
		}
		
		resourceList.Add(medalItem);
		resourceList.Add(towerMedalItem);
		resourceList.Add(new ResourceItem( "atk_scroll", Value.getValueString("ValueAtkScrollName"),PlayerData.player.atk_scroll, Value.getValueInt("MaxAtkScroll")));
		resourceList.Add(new ResourceItem( "def_scroll", Value.getValueString("ValueDefScrollName"),PlayerData.player.def_scroll, Value.getValueInt("MaxDefScroll")));
		resourceList.Add(new ResourceItem( "support_scroll", Value.getValueString("ValueSupportScrollName"),PlayerData.player.support_scroll, Value.getValueInt("MaxSupportScroll")));
		resourceList.Add(new ResourceItem( "InstantTicket", Value.getValueString("ValueInstantTicketName"), PlayerData.player.instant_ticket, Value.getValueInt("MaxInstantTicket")));
		
		return resourceList;
	}
	
	public static void setDefenceBaseModel(ArrayList data)
	{
		// Two-level table keyed by id and then level; a repeated id and level pair throws.
		defenceBaseModelDict.Clear();
		
		foreach (var obj in data) {
			DefenceBaseModel model = (DefenceBaseModel)obj;
			if(!defenceBaseModelDict.ContainsKey(model.id))
			{
				defenceBaseModelDict.Add(model.id, new Dictionary<int, DefenceBaseModel>());
			}
			
			defenceBaseModelDict[model.id].Add(model.level, model);
		}
	}
	

	public static float getDefenceBase(int id,int level)
	{
		// An unknown id or level logs a message and returns 0 rather than throwing.
		if(defenceBaseModelDict.ContainsKey(id) && defenceBaseModelDict[id].ContainsKey(level))
		{
			return defenceBaseModelDict[id][level].value;
		}
		
		Log.i("Wrong defence base data Request");
		return 0;
	}
}
