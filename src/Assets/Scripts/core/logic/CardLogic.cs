/*
 * Sends card and deck actions to the game server and applies each response to the local data
 * stores. Each public method builds a query string, passes it to Comm.request with a private
 * handler, and usually shows a loading indicator. Each handler removes that indicator, stops on an
 * error response, then stores the returned player, card, deploy or collection objects before
 * calling CardData.update. Some actions keep a caller's callback in a static field until the
 * response arrives, so only one pending callback per field survives at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

public class CardLogic{	

	/// <summary>
	/// Holds the pending callback for both awake and doMix; whichever request starts last
	/// overwrites it, and the handler clears it after one call.
	/// </summary>
	public 	static Action<Card>	awakeCallback;
	/// <summary>
	/// Holds the pending callback for both doGift and doSay; it is cleared after it runs once.
	/// </summary>
	public 	static Action		callbackSay;

	#region Deploy

	/** 부대배치 */
	public static void deploy(
			int				tab,	// 어떤 탭에서 수행했는지
			int				idx,	// 선택한 인덱스 (1, 2, 3, 4 ,....)
			int				cardId	// 카드의 ID
	){
		// May return null when the tab has no deployment yet; in that case an empty Deploy is
		// built and every slot starts at 0.
		Deploy old_info = CardData.getDeploy(tab);
		// A deployment always has 12 slots, and 0 marks an empty slot.
		int[] rest_list	= new int[12];

		int i;
		string[] cur_list = null;

		for(i=0; i<12; i++)
		{
			rest_list[i] = 0;
		}

		// idx counts from 1, so idx2 is the zero-based slot that receives the card.
		int idx2 = idx-1;

		int max_cnt = 0;
		if(old_info == null)
		{
			old_info = new Deploy();
			old_info.idx = tab;
			max_cnt = 0;
		}
		else
		{
			// card_list is a comma-separated string of card IDs; entries past the 12th are
			// ignored, and missing ones count as empty.
			cur_list = System.Text.RegularExpressions.Regex.Split(old_info.card_list, ",");
			max_cnt = cur_list.Length;
		}

		// The value returned here is written into whichever slot held cardId before, so a card
		// already deployed elsewhere trades places instead of appearing twice.
		int swapCardId = old_info.getCardIdSelectIdx(idx);	// 옮길 인덱스에 어떤 idx가 있었는가?
		System.Text.StringBuilder str = new System.Text.StringBuilder();

		for(i=0; i<12; i++)
		{
			int val = 0;
			if(i < max_cnt)
			{
				// Empty entries, such as those from ",," in the string, are read as 0 rather than
				// passed to int.Parse.
				if(cur_list[i] == string.Empty || cur_list[i].Length <= 0) val = 0;
				else val = int.Parse(cur_list[i]);
			}

			// Example: list "5,7,0,…", idx 2, cardId 5 and swapCardId 7. Slot 1 becomes 5 and slot
			// 0, which held 5, becomes 7, giving "7,5,0,…". If cardId was not deployed, only the
			// chosen slot changes.
			if(i == idx2) val = cardId;
			else if(cardId == val) val = swapCardId;

			rest_list[i] = val;

			// Builds all 12 values joined by commas, including the zeros, and sends them as the
			// rest parameter.
			if(i > 0) str.Append(",");
			str.Append(rest_list[i]);
		}

		// 덱 정보를 바꾸고 서버하고 동기화
		Comm.request("player/doDeploy", "idx=" + tab + "&rest=" + str, deployLoaded, 1, null);
		// The loading indicator is added here and removed by deployLoaded.
		GameView.addLoading();
	}
	
	private static void deployLoaded(Response res)
	{
		// The indicator is removed before the error check so it also disappears when the request
		// fails.
		GameView.removeLoading();
		// A true result means the response carried an error; local data is left untouched.
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		// The player and deploy are stored before the quest check and CardData.update, so both see
		// the new deployment.
		PlayerData.set(res.data["player"] as Player);
		
		Deploy l = res.data["deploy"] as Deploy;


		CardData.setDeployOne(l);
		Quest2Data.checkReachQuest2List();		// 퀘스트 체크
		CardData.update();
	}

	/** 부대 자동 배치하기 */
	public static void deployAuto(int type)
	{
		// No loading indicator is shown for this request, and deployAutoLoaded removes none.
		Comm.request("card/doDeployAuto", "type=" + type, deployAutoLoaded, 1, null);
	}
	
	private static void deployAutoLoaded(Response res)
	{
		if(GameData.chkErrorMsg(res, null, false))
		{
			return;
		}
		
		Deploy l = res.data["deploy"] as Deploy;
		CardData.setDeployOne(l);
		Quest2Data.checkReachQuest2List();		// 퀘스트 체크
		CardData.update();
	}

	/** 부대 해제 하기 */
	public static void doReleaseOne(int tab, int idx)
	{
		// The server does the release itself; the handler only stores the deploy it returns.
		Comm.request("card/doReleaseOne", "tab=" + tab + "&idx=" + idx, releaseOneLoaded, 1, null);
		GameView.addLoading();
	}
	
	private static void releaseOneLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		Deploy l = res.data["deploy"] as Deploy;
		CardData.setDeployOne(l);
		Quest2Data.checkReachQuest2List();		// 퀘스트 체크
		CardData.update();
	}

	/** 부대 모두 해제 하기 */
	public static void doReleaseAll(int tab)
	{
		Comm.request("card/doReleaseAll", "tab=" + tab, releaseAllLoaded, 1, null);
		GameView.addLoading();
	}
	
	private static void releaseAllLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		Deploy l = res.data["deploy"] as Deploy;
		CardData.setDeployOne(l);
		Quest2Data.checkReachQuest2List();		// 퀘스트 체크
		CardData.update();
	}
	#endregion


	#region Level up
	/// <summary>
	/// Shared by levelup and reinforceup; starting one before the other's response arrives replaces
	/// the first callback.
	/// </summary>
	static Action<Card>  callbackLevel = null;
	/** 레벨업~! */
	public static void levelup(int cardId, Action<Card> callback)
	{
		callbackLevel = callback;
		// The quest parameter comes from Quest2Data.makeReqQuest2, keyed on "do_card_levelup".
		Comm.request("card/doLevelup", "id=" + cardId + "&quest=" + Quest2Data.makeReqQuest2("do_card_levelup", "none2", "none3", "none4", "none5"), levelupLoaded, 1, null);
		GameView.addLoading();
	}
	
	private static void levelupLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}

		PlayerData.set(res.data["player"] as Player);
		
		Card l = res.data["card"] as Card;
		CardData.setOne(l);

		// quest2_list is optional; when it is present it replaces the local quest list before
		// checkReachQuest2List runs.
		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List(res.data["quest2_list"] as ArrayList);
		}
		Quest2Data.checkReachQuest2List();								// 퀘스트 체크
		CardData.update();

		// The callback receives the updated card and is then cleared, so it fires at most once per
		// request.
		if(callbackLevel != null)
		{
			callbackLevel(l);
			callbackLevel = null;
		}
	}
	#endregion

	#region Reinforce up

	/** 강화~! */
	public static void reinforceup(int cardId, Action<Card> callback)
	{
		callbackLevel = callback;
		Comm.request("card/doReinforce", "id=" + cardId + "&quest=" + Quest2Data.makeReqQuest2("do_card_reinforceup", "none2", "none3", "none4", "none5"), reinforceupLoaded, 1, null);
		GameView.addLoading();
	}
	
	/// <summary>
	/// Unlike levelupLoaded, this handler stores no player data; only the card and quests are
	/// refreshed.
	/// </summary>
	private static void reinforceupLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List(res.data["quest2_list"] as ArrayList);
		}
		Quest2Data.checkReachQuest2List();								// 퀘스트 체크
		CardData.update();

		if(callbackLevel != null)
		{
			callbackLevel(l);
			callbackLevel = null;
		}
	}
	#endregion

	#region Awake
	/** 각성~! */
	public static void awake(int cardId, Action<Card> callback)
	{
		// Stored in awakeCallback, which doMix also uses.
		awakeCallback = callback;
		Comm.request("card/doAwake", "id=" + cardId, awakeLoaded, 1, null);
		GameView.addLoading();
	}
	
	private static void awakeLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		// The player is stored before the card so that CardData.update sees both.
		PlayerData.set(res.data["player"] as Player);
		
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		CardData.update();

		if(awakeCallback != null)
		{
			awakeCallback(l);
			awakeCallback = null;
		}
	}
	#endregion

	#region Favorite
	/** 선호하기~! */
	public static void doFav(int cardId)
	{
		Comm.request("card/doFavCard", "id=" + cardId, favLoaded, 1, null);
		GameView.addLoading();
	}
	/// <summary>
	/// Favouriting and unfavouriting both just store the card the server returns.
	/// </summary>
	private static void favLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		CardData.update();
	}

	/** 선호 해제하기~! */
	public static void doUnFav(int cardId)
	{
		Comm.request("card/doUnFavCard", "id=" + cardId, unfavLoaded, 1, null);
		GameView.addLoading();
	}
	private static void unfavLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		CardData.update();
	}

	#endregion

	#region Gift
	/** 선물주기~! */
	public static void doGift(int cardId, Action callback)
	{
		// doGift and doSay share callbackSay, so the later request's callback replaces the earlier
		// one.
		callbackSay = callback;
		Comm.request("card/doGift", "id=" + cardId, giftLoaded, 1, null);
		GameView.addLoading();
	}
	private static void giftLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		Card l = res.data["card"] as Card;
		CardData.setOne(l);

		// gift_list is optional; the false argument is passed through to RelationData.setGiftList
		// as it stands.
		if(res.data.ContainsKey("gift_list"))
		{
			RelationData.setGiftList(res.data["gift_list"] as ArrayList, false);
		}
		Quest2Data.checkReachQuest2List();								// 퀘스트 체크
		CardData.update();

		if(callbackSay != null)
		{
			callbackSay();
			callbackSay = null;
		}
	}
	#endregion

	#region Say
	/** 대사듣기~! */
	public static void doSay(int cardId, Action callback)
	{
		callbackSay = callback;
		Comm.request("card/doSay", "id=" + cardId, sayLoaded, 1, null);
		GameView.addLoading();
	}
	private static void sayLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		// buf_card is optional; when present it is stored and the card buffs are recalculated
		// before CardData.update.
		if(res.data.ContainsKey("buf_card"))
		{
			PlayerData.setBufCardOne(res.data["buf_card"] as BufCard);
			PlayerData.updateCardBuf();
		}

		CardData.update();

		if(callbackSay != null)
		{
			callbackSay();
			callbackSay = null;
		}
	}
	#endregion

	#region Deck
	/** 덱 넘버 바꾸기~! */
	public static void doChangeDeck(int idx)
	{
		Comm.request("player/ChangeDeck", "idx=" + idx, changeDeckLoaded, 1, null);
		GameView.addLoading();
	}

	private static void changeDeckLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		// Only the player is stored here, with the extra true argument; CardData.update is not
		// called.
		PlayerData.set(res.data["player"] as Player, true);
	}

	#endregion
	

	#region Collection
	
	public static void collectionCheck(int idx)
	{
		// Runs without a loading indicator, and the handler stores the collection only if the
		// response has one.
		Comm.request("card/CollectionCheck", "idx=" + idx, collectionCheckLoaded, 1, null);
	}
	
	private static void collectionCheckLoaded(Response res)
	{
		if(GameData.chkErrorMsg(res, null, false))
		{
			return;
		}
		
		if(res.data.ContainsKey("collection"))
		{
			CollectionData.setCollectionOne(res.data["collection"] as Collection, false);
		}
	}

	/** 도감 보상받기 */
	public static void doGetCollectionRewardOne(int idx)
	{
		Comm.request("card/getCollectionReward", "idx=" + idx, collectionRewardLoaded, 1, null);
		GameView.addLoading();
	}
	
	private static void collectionRewardLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		if(res.data.ContainsKey("collection"))
		{
			CollectionData.setCollectionOne(res.data["collection"] as Collection, false);
		}
		
		// The whole response data is handed to RewardManager together with the flag 0x1.
		RewardManager.procRewardManager(res.data, 0x1);
	}
	#endregion
	
	#region Mix
	/** 조합~! */
	public static void doMix(int mixId, Action<Card> callback, string paramStr)
	{
		// Reuses awakeCallback, so a pending awake callback is replaced.
		awakeCallback = callback;
		// paramStr is sent unchanged as cids, so the caller must format it.
		Comm.request("card/doMix", "id=" + mixId + "&cids=" + paramStr, mixLoaded, 1, null);
		GameView.addLoading();
	}
	
	private static void mixLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		PlayerData.set(res.data["player"] as Player);
		
		// The full card list is stored first, then the mixed card, and then a single "Card" reward
		// with amount 1 is shown for it.
		CardData.setList(res.data["card_list"] as ArrayList);
		
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		CardData.update();

		List<RewardItem> rewardItems = new List<RewardItem>();
		RewardItem item = null;

		item = new RewardItem();
		item.type		= "Card";
		item.id			= l.card_id;
		item.amount		= 1;
		rewardItems.Add(item);
		GameView.showItemEffectList(rewardItems);

		if(awakeCallback != null)
		{
			awakeCallback(l);
			awakeCallback = null;
		}
	}
	#endregion


	#region Puzzle
	/** 조각 완성 체크 */
	public static void doChkCompletePuzzle(int puzzleId)
	{
		// The handler stores the puzzle only if the response contains one.
		Comm.request("collection/doPuzzleComplete", "id=" + puzzleId, chkCompletePuzzle, 1, null);
		GameView.addLoading();
	}
	
	private static void chkCompletePuzzle(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, false))
		{
			return;
		}
		
		if(res.data.ContainsKey("puzzle"))
		{
			CollectionData.setPuzzleOne(res.data["puzzle"] as Puzzle, false);
		}
	}
	#endregion

	#region Talent
	/** 트레이트 일반 설정 */
	public static void doTraitNormal(int cardId, int category, int idx)
	{
		Comm.request("trait/doTraitNormal", "card_id=" + cardId + "&cat=" + category + "&idx=" + idx, loadTraitNormal, 1, null);
		GameView.addLoading();
	}

	private static void loadTraitNormal(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		PlayerData.set(res.data["player"] as Player);
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		CardData.update();

		// The talent view refresh is a callback field on CardData and may be null.
		if(CardData.onRefreshTalentViewCallback != null)
		{
			CardData.onRefreshTalentViewCallback();
		}
	}

	/** 모두 리셋 */
	public static void doTraitInit(int cardId)
	{
		// Resets all traits of the card; the handler refreshes the player, the card and the talent
		// view.
		Comm.request("trait/doTraitInit", "card_id=" + cardId, loadTraitInit, 1, null);
		GameView.addLoading();
	}
	
	private static void loadTraitInit(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		PlayerData.set(res.data["player"] as Player);
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		CardData.update();

		if(CardData.onRefreshTalentViewCallback != null)
		{
			CardData.onRefreshTalentViewCallback();
		}
	}

	/** 트레이트 잠금 해제 */
	public static void doTraitUnLock(int cardId, int idx)
	{
		// Sent to the "trait/doTraitRelease" endpoint with the slot index.
		Comm.request("trait/doTraitRelease", "card_id=" + cardId + "&idx=" + idx, loadTraitUnlock, 1, null);
		GameView.addLoading();
	}
	
	private static void loadTraitUnlock(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		PlayerData.set(res.data["player"] as Player);
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		CardData.update();

		if(CardData.onRefreshTalentViewCallback != null)
		{
			CardData.onRefreshTalentViewCallback();
		}
	}

	/** 트레이트 세팅 */
	public static void doTraitSet(int cardId, int idx, int traidId)
	{
		Comm.request("trait/doSetTrait", "card_id=" + cardId + "&idx=" + idx + "&tid=" + traidId, loadTraitSet, 1, null);
		GameView.addLoading();
	}
	
	private static void loadTraitSet(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		Card l = res.data["card"] as Card;
		CardData.setOne(l);
		CardData.update();

		// Unlike the other trait handlers, this one calls onLastTalentSelect instead of the
		// refresh callback and stores no player.
		if(CardData.onLastTalentSelect != null)
		{
			CardData.onLastTalentSelect();
		}
	}
	#endregion

	#region 합성
	/** 합성 스크롤 받기 */
	public static void doMixScroll(int mixId)
	{
		Comm.request("card/doMixScroll", "id=" + mixId, mixScrollLoaded, 1, null);
		GameView.addLoading();
	}
	
	private static void mixScrollLoaded(Response res)
	{
		GameView.removeLoading();
		
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		// The old scroll counts must be read before PlayerData.set replaces the player, or every
		// difference below would be zero.
		int oldAtkScroll	= PlayerData.player.atk_scroll;
		int oldDefScroll	= PlayerData.player.def_scroll;
		int oldSupScroll	= PlayerData.player.support_scroll;
		
		PlayerData.set(res.data["player"] as Player);
		
		
		CardData.setList(res.data["card_list"] as ArrayList);
		
		List<RewardItem> rewardItems = new List<RewardItem>();
		int newAtkScroll	= PlayerData.player.atk_scroll;
		int newDefScroll	= PlayerData.player.def_scroll;
		int newSupScroll	= PlayerData.player.support_scroll;
		
		RewardItem item = null;
		// Only increases become rewards. Example: atk_scroll 3 → 5 gives setScroll(1, 2), and a
		// drop or no change adds nothing.
		if(newAtkScroll > oldAtkScroll)
		{
			item = new RewardItem();
			item.setScroll(1, newAtkScroll-oldAtkScroll);
			rewardItems.Add(item);
		}
		
		if(newDefScroll > oldDefScroll)
		{
			item = new RewardItem();
			item.setScroll(2, newDefScroll-oldDefScroll);
			rewardItems.Add(item);
		}
		
		if(newSupScroll > oldSupScroll)
		{
			item = new RewardItem();
			item.setScroll(3, newSupScroll-oldSupScroll);
			rewardItems.Add(item);
		}
		
		// The list may be empty when no scroll count rose.
		GameView.showItemEffectList(rewardItems);
		CardData.update();
	}

	/** 합성하기 */
	public static void doSynthesis(int synthesisId, string code)
	{
		// The quest parameter names two keys, "do_card_synthesis" and "do_card_synthesis_all".
		Comm.request("card/doSynthesis", "id=" + synthesisId + "&code=" + code + "&quest=" + Quest2Data.makeReqQuest2("do_card_synthesis", "do_card_synthesis_all", "none3", "none4", "none5"), synthesisLoaded, 1, null);
		GameView.addLoading();
	}
	
	private static void synthesisLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res, null, true))
		{
			return;
		}
		
		PlayerData.set(res.data["player"] as Player);
		
		// l stays null when the response has no synthesis object, and that null is passed to
		// callCompleteSynthesis.
		Synthesis l = null;
		if(res.data.ContainsKey("synthesis"))
		{
			l = res.data["synthesis"] as Synthesis;
			SynthesisData.setOne(l);
		}
		// 합성리스트 새로운 카드 찾기
		List<Card> newCards = new List<Card>();
		// The whole list is stored first, then each card is handled again by its synthesis flags
		// below.
		CardData.setList(res.data["card_list"] as ArrayList);
		if(res.data.ContainsKey("card_list"))
		{
			ArrayList cardList = res.data["card_list"] as ArrayList;
			foreach(object param in cardList)
			{
				Card c	= param as Card;
				int	 c_synthesis	= c.synthesis;
				int	 c_syn_reward	= c.syn_reward;
				
				// synthesis 2 removes the card and 1 updates it. Otherwise a positive syn_reward
				// marks the card as a reward and adds it to newCards.
				if(c_synthesis == 2)
				{
					// Delete
					CardData.delOne(c);
				}
				else if(c_synthesis == 1)
				{
					// Update
					CardData.setOne(c);
				}
				else if(c_syn_reward > 0)
				{
					// The lookup has to happen before setOne, because after setOne the card would
					// always be found.
					Card chkCard = CardData.get(c.card_id);
					if(chkCard == null)
					{
						// Not found!!
						CardData.setOne(c);
						// Only cards not held before are flagged with is_new = 10; cards already
						// held are still listed as rewards.
						c.is_new = 10;	//	카드 새로 획득한 처리
						newCards.Add(c);
					}
					else
					{
						CardData.setOne(c);
						newCards.Add(c);
					}
				}
				
			}
		}

		if(res.data.ContainsKey("quest2_list"))
		{
			Quest2Data.setQuest2List(res.data["quest2_list"] as ArrayList);
		}
		Quest2Data.checkReachQuest2List();		// 퀘스트 체크
		CardData.update();
		// This runs last, after quests and card data are refreshed, and receives the synthesis and
		// the reward cards.
		SynthesisData.callCompleteSynthesis(l, newCards);
	}
	#endregion
}
