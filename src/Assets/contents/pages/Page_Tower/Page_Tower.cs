/*
 * Drives the tower page: OnEnable hooks Build, setSeqUpdate and onClickSlot into TowerLogic and
 * starts the rank timer, then Build wipes the screen with onClear, fills the key, medal and rank
 * panels, picks curSeq, and hands off to one status builder before BuildTower lays out the floor
 * slots. curSeq (the floor on show) and seqUpdate (whether to follow server progress) are shared
 * by Build, BuildTower and onClickSlot. A slot tap sets seqUpdate false so the tapped floor
 * survives the rebuild and the scroll position is left alone. Button handlers send TowerLogic
 * requests, whose results come back through onCallBack.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

class Page_Tower : MonoBehaviour
{
	public RectTransform sizeRectScrollContent;
	public RectTransform rectScrollContent;
	public ScrollRect scroll;
	
	public Text textRank1;
	public Text textRank2;
	public Text textRank3;
	public Text textRank4;
	public Text textRank5;
	public KeyPanel keyPanel;
	public TowerMedalPanel towerMedalPanel;

	// 신규 처리전 화면.
	public GameObject objPotal;
	public Text textTitle;
	public GameObject objBuf;
	public Text textBuf1;
	public Text textBuf2;
	public Text textBuf3;
	public Text textBuf4;
	public Text textBuf5;
	public Text textBuf6;
	public GameObject objMonster;
	public Monster mon1;
	public Monster mon2;
	public Monster mon3;
	public Monster mon4;
	/// <summary>
	/// Four anchored positions for trEnemyNotice, picked by monster count minus one (one monster
	/// uses index 0, four use index 3); filled in Awake.
	/// </summary>
	private Vector2[] portV;
	public GameObject objDesc;
	public Text textTopDesc;
	public GameObject objMoneyIntro;
	public Text textMoneyIntro;
	public GameObject objMoneyIn;
	public Text textMoneyIn;
	public Text textRewardMoney;
	public Text textRewardMedal;
	public GameObject objMoneyLast;
	public Text textMoneyLast;
	public GameObject objLastRewardMid;
	public ItemSlot lastMidSlot;
	public Text textlastMidName;
	public GameObject objLastReward;
	public ItemSlot lastSlot;
	public Text textlastName;
	public Text textStatus;
	public Text textLast;
	public RectTransform trEnemyNotice;
	public Button btnIn;
	public Text textInCount;
	public Button btnTry;
	public Button btnDis;
	public Button btnInit;
	public Button btnReward;
	public GameObject objMyRank;
	public Text textMyRank;
	
	public GameObject objCardDeploy;
	public Text textDekName;
	public Animator animat;
	public RawImage imgBgOn;
	public RawImage imgBgLast;
	public RawImage imgDoor;
	/// <summary>
	/// Floor number being shown; 0 means none chosen yet, and Build keeps it within tModel.last.
	/// </summary>
	private int curSeq = 0;

	// 스킬.
	public GameObject objNpc;
	public Button btnPlus;
	public Text textNpcCount;
	public GameObject objSelectNpc;
	public NpcSlot npcSlot1;
	public NpcSlot npcSlot2;
	public NpcSlot npcSlot3;

	/// <summary>
	/// When true, Build resets curSeq from server progress and BuildTower rescrolls; a slot tap
	/// sets it false for one build.
	/// </summary>
	private bool seqUpdate = false;


	/// <summary>
	/// Hides every status-specific element so each Build* method only has to turn on its own parts;
	/// Build calls it first.
	/// </summary>
	public void onClear(){
		textRank1.text = string.Empty;
		textRank2.text = string.Empty;
		textRank3.text = string.Empty;
		textRank4.text = string.Empty;
		textRank5.text = string.Empty;

		objPotal.SetActive(false);
		textTitle.text = string.Empty;
		objBuf.SetActive(false);
		objMonster.SetActive(false);
		objDesc.SetActive(false);
		objMoneyIntro.SetActive(false);
		objMoneyIn.SetActive(false);
		objMoneyLast.SetActive(false);
		objLastRewardMid.SetActive(false);
		objLastReward.SetActive(false);
		textStatus.enabled = false;
		textLast.enabled = false;
		btnIn.gameObject.SetActive(false);
		btnTry.gameObject.SetActive(false);
		btnDis.gameObject.SetActive(false);
		btnInit.gameObject.SetActive(false);
		objCardDeploy.SetActive(false);
		imgDoor.enabled = false;
		imgBgOn.enabled = false;
		imgBgLast.enabled = false;
		btnReward.gameObject.SetActive(false);
		objNpc.SetActive(false);
		objSelectNpc.SetActive(false);
	}

	private void Awake(){
		portV = new Vector2[4]{
			new Vector2(-23.6f, -82.9f),
			new Vector2(104.7f, -82.9f),
			new Vector2(230.6f, -82.9f),
			new Vector2(350.8f, -82.9f),
		};
	}

	/// <summary>
	/// Counts down and reruns setTimerRank on completion, so the rank text refreshes periodically.
	/// </summary>
	private RemainTimer rankTimer = new RemainTimer();
	private int chkRank = 1;

	/// <summary>
	/// Setting seqUpdate first makes the opening Build jump to the player's current floor.
	/// onCallBack is added with +=, so OnDisable must remove it; the other callbacks are plain
	/// assignments that replace any earlier ones.
	/// </summary>
	private void OnEnable(){
		seqUpdate = true;

		TowerLogic.towerTimer.setTickCallback(onRemainTimer);

		TowerLogic.onCallBack += Build;
		TowerLogic.updateCallBack = setSeqUpdate;
		TowerLogic.onSlotCallBack = onClickSlot;

		rankTimer.setCompleteCallback(setTimerRank);
		rankTimer.setTickCallback(null);

		setTimerRank();

		Build();
	}

	/// <summary>
	/// Detaching here stops TowerLogic and both timers from calling into a page that is no longer
	/// active.
	/// </summary>
	private void OnDisable(){
		TowerLogic.onCallBack -= Build;
		TowerLogic.towerTimer.setTickCallback(null);
		TowerLogic.updateCallBack = null;
		TowerLogic.onSlotCallBack = null;
		rankTimer.setCompleteCallback(null);
		rankTimer.setTickCallback(null);
	}

	/// <summary>
	/// Picks one of three rank texts (above 999 shows "999+", 0 or below shows the no-rank message,
	/// otherwise the number, e.g. 42 gives "42"), then rearms rankTimer with a count of 10 so this
	/// runs again when it completes.
	/// </summary>
	private void setTimerRank(){
		if(!objMyRank.activeSelf){
			objMyRank.SetActive(false);
		}

		int rank = 0;
		rank = PlayerData.player.tower_rank;
		
		if(rank > 999){
			textMyRank.text = L.get("ID_PAGE_COMMON_MSG_CARD_GET_TYPE_TOWER") +" "+ L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", new string[]{"999+"});
		}else if(rank <= 0){
			textMyRank.text = L.get("ID_POPUP_RANK_MSG_NO_RANK_TOWER_ALERT_MSG");
		}else{
			textMyRank.text = L.get("ID_PAGE_COMMON_MSG_CARD_GET_TYPE_TOWER") +" "+ L.get("ID_COMMON_RANK_MSG_RANK_NUM_NOTICE", new string[]{rank.ToString()});
		}
		
		chkRank = 0;
		rankTimer.setCount(10);
	}

	public void onClickRank(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		RankLogic.requestWarRankOpen();
	}

	/// <summary>
	/// Order matters: onClear first, then curSeq is settled before the status builder and
	/// BuildTower read it.
	/// </summary>
	private void Build(){
		onClear();
	
		Player player = PlayerData.get();
		PlayerTower pTower = TowerLogic.playerTower;

		keyPanel.Build(pTower.key_point, true);
		towerMedalPanel.Build(player.tower_medal, true);
		BuildRank(pTower); 

		int status = TowerLogic.playerTower.status;
		// Outside STATUS_NONE, a fresh build shows the next floor after the last cleared one
		// (cur_seq 4 gives floor 5); after a slot tap seqUpdate is false and curSeq keeps the
		// tapped floor.
		if(TowerLogic.playerTower.status != TowerLogic.STATUS_NONE){
			if(seqUpdate || curSeq == 0){
				curSeq = TowerLogic.playerTower.cur_seq + 1;
			}
		}else{
			curSeq = 1;
		}

		TowerModel tModel = TowerLogic.getTowerModel(1);
		// Clamps to the top floor, e.g. last 30 and cur_seq 30 would give 31 and becomes 30.
		if(curSeq >= tModel.last){
			curSeq = tModel.last;
		}

		if(status == TowerLogic.STATUS_NONE){
			BuildNone();
		}else if(status == TowerLogic.STATUS_IN){
			BuildIn();
		}else if(status == TowerLogic.STATUS_DEFEAT){
			BuildDefeat();
		}else if(status == TowerLogic.STATUS_WIN){
			BuildWin();
		}

		// Runs for every status so slot highlighting follows the curSeq just chosen.
		BuildTower();

		TextureLoader.loadComplete();
	}

	/// <summary>
	/// Fills the top five names from getItemOne(1..5); a missing entry leaves the empty text set by
	/// onClear.
	/// </summary>
	private void BuildRank(PlayerTower pTower){
		RankItem item1 = pTower.getItemOne(1);
		RankItem item2 = pTower.getItemOne(2);
		RankItem item3 = pTower.getItemOne(3);
		RankItem item4 = pTower.getItemOne(4);
		RankItem item5 = pTower.getItemOne(5);
		if(item1 != null){
			textRank1.text = item1.name;
		}
		if(item2 != null){
			textRank2.text = item2.name;
		}
		if(item3 != null){
			textRank3.text = item3.name;
		}
		if(item4 != null){
			textRank4.text = item4.name;
		}
		if(item5 != null){
			textRank5.text = item5.name;
		}
	}
	
	/// <summary>
	/// 한번도 입장이력이 없는 사용자.
	/// </summary>
	public void BuildNone(){
		PlayerTower pTower = TowerLogic.playerTower;
		TowerModel tModel = TowerLogic.getTowerModel(1);
		// With no keys the status text is shown; its content comes from onRemainTimer ticks.
		if(pTower.key_point <= 0){
			textStatus.enabled = true;
		} 
		
		btnIn.gameObject.SetActive(true);
		StringBuilder sb = new StringBuilder();
		sb.Append(tModel.req_key);
		textInCount.text = sb.ToString();

		textTitle.text = L.get("ID_PAGE_TOWER_TITLE_NOTICE_JOIN");

		imgBgOn.enabled = true;
		imgBgLast.enabled = false;
		
		// 입장조건 설명. 
		objDesc.SetActive(true);
		textTopDesc.text = tModel.intro;
		

		objMoneyIntro.SetActive(true);
		textMoneyIntro.text = tModel.money.ToString();
		
		// 마지막 보상.
		objLastReward.SetActive(true);
		RewardItem rItem = new RewardItem(tModel.reward);
		lastSlot.onBuild(rItem, false);
		// reward_chk above 0 marks the final reward as already received.
		if(pTower.reward_chk > 0){
			lastSlot.onComplete();
		}
		textlastName.text = tModel.reward_name;
		
		//애니메이션.
		if(pTower.key_point >= tModel.req_key){
			animat.enabled = true;
			animat.Rebind();
		}else{
			animat.enabled = false;
		}
	}
	
	/// <summary>
	/// Splits the remaining seconds into hours and minutes for display, e.g. 3725 gives hour 1,
	/// remainder 125, min 2, shown as "01" and "02"; seconds are computed but not shown. A count of
	/// 0 or less clears the text.
	/// </summary>
	private void onRemainTimer(){
		int count = TowerLogic.towerTimer.count;

		if(count > 0){
			int hour = count / 3600;
			int remain = count % 3600;
			int min = remain / 60;
			int sec = remain % 60;
			string notice = L.get("ID_PAGE_TOWER_MSG_REMAIN_TIME",new string[]{ Number.TwoDigitInt(hour), Number.TwoDigitInt(min) });
			textStatus.text = notice;
		}else{
			textStatus.text = string.Empty;
		}
	}
	
	/// <summary>
	/// 진행중 상태.
	/// </summary>
	public void BuildIn(){
		PlayerTower pTower = TowerLogic.playerTower;
		TowerModel tModel = TowerLogic.getTowerModel(1);
		// 점령.

		if(curSeq <= 0){
			curSeq = pTower.cur_seq;
		}

		if(curSeq > tModel.last){
			// 마지막 완료시이다.
			return; 
		}
		TowerInfoModel tiModel = TowerLogic.getTowerInfoModel(1, curSeq);
		
		// With no data for this floor the method stops early, leaving only what onClear set.
		if(tiModel == null){
			return;
		}	
		imgBgOn.enabled = false;
		imgBgLast.enabled = false;

		objBuf.SetActive(true);

		if(pTower.npc_count > 0){
			objNpc.SetActive(true);
			textNpcCount.text = "X"+ pTower.npc_count;
		}else{
			objNpc.SetActive(false);
		}

		// 버프
		pTower.makeBufStr();
		Queue<string> bufs = pTower.getBufListToQueue();
		textBuf1.text = string.Empty;
		textBuf2.text = string.Empty;
		textBuf3.text = string.Empty;
		textBuf4.text = string.Empty;
		textBuf5.text = string.Empty;
		textBuf6.text = string.Empty;

		if(bufs != null && bufs.Count > 0){
			if(bufs.Count > 0){
				textBuf1.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf4.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf2.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf5.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf3.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf6.text = bufs.Dequeue();
			}
		}

		string sTitle = L.get("ID_PAGE_TOWER_TITLE_NOTICE_IN",new string[]{tiModel.seq.ToString()});
		string sReward = L.get("ID_PAGE_TOWER_CLEAR_REWARD_DESC", new string[]{tiModel.money.ToString() });

		textTitle.text = sTitle;	

		objPotal.SetActive(true);
		imgDoor.enabled = true;
		objMoneyIn.SetActive(true);
		textMoneyIn.text = pTower.money.ToString();
		textRewardMoney.text = sReward;

		StringBuilder sb = new StringBuilder();
		sb.Append("x").Append(tiModel.medal);
		textRewardMedal.text = sb.ToString();

		objCardDeploy.SetActive(true);
		textDekName.text = PlayerData.player.deck +L.get("ID_COMMON_CONST_MSG_DECK_NAME");
		btnTry.gameObject.SetActive(true);
		// Try is live only on the next unplayed floor (cur_seq + 1); a floor reached by tapping
		// another slot is shown greyed, e.g. with cur_seq 4, floor 5 is playable and floor 3 is
		// not.
		if(curSeq != (pTower.cur_seq + 1)){
			btnTry.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnTry.interactable = false;
		}else{
			btnTry.GetComponent<Image>().material = null;
			btnTry.interactable = true;
		}
		btnDis.gameObject.SetActive(true);
		objMonster.SetActive(true);

		mon1.Clear();
		mon2.Clear();
		mon3.Clear();
		mon4.Clear();
		// Up to four monsters fill mon1..mon4 in list order and later entries are ignored; idx
		// still counts every entry, so with more than four no position branch matches and the
		// notice keeps its previous position.
		List<TowerInfoModel.MonsterInfo> mList = tiModel.monsterList;
		if(mList.Count > 0){
			int idx = 0;
			foreach(TowerInfoModel.MonsterInfo mInfo in mList){
				if(idx == 0){
					mon1.Build(mInfo);
				}else if(idx == 1){
					mon2.Build(mInfo);
				}else if(idx == 2){
					mon3.Build(mInfo);
				}else if(idx == 3){
					mon4.Build(mInfo);
				}
				idx++;
			}
			
			if(idx == 1){
				trEnemyNotice.anchoredPosition = this.portV[0];
			}else if(idx == 2){
				trEnemyNotice.anchoredPosition = this.portV[1];
			}else if(idx == 3){
				trEnemyNotice.anchoredPosition = this.portV[2];
			}else if(idx == 4){
				trEnemyNotice.anchoredPosition = this.portV[3];
			}
		}
	}

	/// <summary>
	/// 실패시
	/// </summary>
	public void BuildDefeat(){
		// Same layout as BuildIn, but it offers the Init button instead of Try and Dis, hides the
		// NPC panel, and turns the status text on before the early returns.
		PlayerTower pTower = TowerLogic.playerTower;
		TowerModel tModel = TowerLogic.getTowerModel(1);

		// 점령.
		if(curSeq <= 0){
			curSeq = pTower.cur_seq;
		}
		imgBgOn.enabled = false;
		imgBgLast.enabled = false;
		textStatus.enabled = true;

		if(curSeq > tModel.last){
			// 마지막 완료시이다.
			return;
		}
		TowerInfoModel tiModel = TowerLogic.getTowerInfoModel(1, curSeq);

		if(tiModel == null){
			return;
		}

		objNpc.SetActive(false);
		objBuf.SetActive(true);
		
		// 버프
		pTower.makeBufStr();
		Queue<string> bufs = pTower.getBufListToQueue();
		textBuf1.text = string.Empty;
		textBuf2.text = string.Empty;
		textBuf3.text = string.Empty;
		textBuf4.text = string.Empty;
		textBuf5.text = string.Empty;
		textBuf6.text = string.Empty;
		if(bufs != null && bufs.Count > 0){
			if(bufs.Count > 0){
				textBuf1.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf4.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf2.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf5.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf3.text = bufs.Dequeue();
			}
			if(bufs.Count > 0){
				textBuf6.text = bufs.Dequeue();
			}
		}

		string sTitle = L.get("ID_PAGE_TOWER_TITLE_NOTICE_IN",new string[]{tiModel.seq.ToString()});

		string sReward = L.get("ID_PAGE_TOWER_CLEAR_REWARD_DESC", new string[]{tiModel.money.ToString() });

		textTitle.text = sTitle;	
		objPotal.SetActive(true);
		imgDoor.enabled = true;
		objMoneyIn.SetActive(true);
		textMoneyIn.text = pTower.money.ToString();
		textRewardMoney.text = sReward;
		
		StringBuilder sb = new StringBuilder();
		sb.Append("x").Append(tiModel.medal);
		textRewardMedal.text = sb.ToString();

		btnInit.gameObject.SetActive(true);
		objMonster.SetActive(true);

		mon1.Clear();
		mon2.Clear();
		mon3.Clear();
		mon4.Clear();
		List<TowerInfoModel.MonsterInfo> mList = tiModel.monsterList;
		if(mList.Count > 0){
			int idx = 0;
			foreach(TowerInfoModel.MonsterInfo mInfo in mList){
				if(idx == 0){
					mon1.Build(mInfo);
				}else if(idx == 1){
					mon2.Build(mInfo);
				}else if(idx == 2){
					mon3.Build(mInfo);
				}else if(idx == 3){
					mon4.Build(mInfo);
				}
				idx++;
			}
			if(idx == 1){
				trEnemyNotice.anchoredPosition = this.portV[0];
			}else if(idx == 2){
				trEnemyNotice.anchoredPosition = this.portV[1];
			}else if(idx == 3){
				trEnemyNotice.anchoredPosition = this.portV[2];
			}else if(idx == 4){
				trEnemyNotice.anchoredPosition = this.portV[3];
			}
		}
	}

	/// <summary>
	/// 클리어시
	/// </summary>
	public void BuildWin(){
		// Shows the final reward and the money total. reward_chk decides the buttons: unclaimed
		// leaves Reward active and Init greyed, claimed enables Init and hides Reward.
		PlayerTower pTower = TowerLogic.playerTower;
		TowerModel tModel = TowerLogic.getTowerModel(1);

		// 마지막 보상.
		objLastRewardMid.SetActive(true);
		RewardItem rItem = new RewardItem(tModel.reward);
		lastMidSlot.onBuild(rItem, false);
		if(pTower.reward_chk > 0){
			// 수령완료.
			lastMidSlot.onComplete();
		}
		textlastMidName.text = tModel.reward_name;

		imgBgOn.enabled = false;
		imgBgLast.enabled = true;
		objMoneyLast.SetActive(true);
		textMoneyLast.text = pTower.money.ToString();

		string sTitle = L.get("ID_PAGE_TOWER_TITLE_NOTICE_IN",new string[]{tModel.last.ToString()});
		textTitle.text = sTitle;
		btnInit.gameObject.SetActive(true);
		if(pTower.reward_chk > 0){
			// 보상수령완료.
			btnInit.GetComponent<Image>().material = null;
			btnInit.interactable = true;
			textStatus.enabled = true;
			textLast.enabled = false;
			btnReward.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnReward.interactable = false;
			btnReward.gameObject.SetActive(false);
		}else{
			btnReward.gameObject.SetActive(true);
			textLast.text = L.get("ID_PAGE_TOWER_MSG_LAST_REWARD_NOTICE");
			textStatus.enabled = false;
			textLast.enabled = true;
			btnInit.GetComponent<Image>().material = ImageLoader.grayMaterial;
			btnInit.interactable = false;
			btnReward.GetComponent<Image>().material = null;
			btnReward.interactable = true;
		}
	}
	
	/// <summary>
	/// Slot cache keyed by 1-based list position, so each slot prefab is instantiated once and
	/// reused on later builds.
	/// </summary>
	private Dictionary<int, TowerSlot> base_slots = new Dictionary<int, TowerSlot>();

	/// <summary>
	/// Detaches every cached slot; BuildTower reparents the ones it needs, in list order.
	/// </summary>
	public void initBaseSlots () {
		// initialize
		foreach(TowerSlot slot in this.base_slots.Values){
			slot.Clear();
			slot.gameObject.transform.SetParent(null);
		}
	}

	private void BuildTower(){
		initBaseSlots ();

		List<TowerInfoModel> list = TowerLogic.getTowerInfoList(1);

		if(list == null || list.Count <= 0) return;

		GameObject go;
		
		int index = 1;
		int count = 0;

		TowerSlot slot;

		foreach(TowerInfoModel tInfo in list){
			slot = null;
			// Reuses a cached slot when one exists for this position, otherwise instantiates and
			// caches a new one.
			if(this.base_slots.ContainsKey(index)){
				slot = this.base_slots[index];
			}else{
				go = GameObject.Instantiate(PrefabLoader.load("tower_slot")) as GameObject;
				slot = go.GetComponent<TowerSlot>();
				this.base_slots.Add(index, slot);
			}
			slot.Clear();
			slot.Build(tInfo, curSeq);
			slot.gameObject.transform.SetParent(this.rectScrollContent);
			index += 1;
			count += 1;
			// Slots are reparented in list order, so their order under rectScrollContent follows
			// getTowerInfoList.
			slot.openDoor();
		}

		// After a slot tap the resize and scroll are skipped so the view stays where the user
		// tapped; the flag is reset so the next server-driven build scrolls again.
		if(!seqUpdate){
			seqUpdate = true;
			return;
		}

		// Content height is 139 per slot plus 362, e.g. 30 floors give 4170 + 362 = 4532.
		float h = count*139;
		sizeRectScrollContent.sizeDelta = new Vector2(sizeRectScrollContent.sizeDelta.x, h + 362f);
		// Forces the canvas to update so the ScrollRect uses the new content size before the
		// normalized position is set.
		Canvas.ForceUpdateCanvases();

		// verticalNormalizedPosition 0 is the bottom and 1 the top. Floors up to 3 stay at the
		// bottom; floors 4 to 9 use curSeq/(count+9), e.g. 6/39 ≈ 0.15 for 30 floors; curSeq at
		// count-1 or above goes to the top; other floors from 10 up use curSeq/28, e.g. 14 gives
		// 0.5.
		if(curSeq <= 3){
			scroll.verticalNormalizedPosition = 0;
		}else if(curSeq < 10){
			float idx = (curSeq *1f) /(count+9);
			scroll.verticalNormalizedPosition = idx;
		}else if(curSeq >= (count-1)){
			scroll.verticalNormalizedPosition = 1;
		}else if(curSeq >= 10){
			float idx = (curSeq *1f) /(28);
			scroll.verticalNormalizedPosition = idx;
		}else{
			float idx = (curSeq *1f) /(count);
			scroll.verticalNormalizedPosition = idx;		
		}
	}

	/// <summary>
	/// Clears prev_page_key before returning to the main page.
	/// </summary>
	public void onClickBack(){
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		MapData.prev_page_key = string.Empty;
		GameView.loadPage("main", true);
	}

	/// <summary>
	/// Registered as TowerLogic.updateCallBack in OnEnable.
	/// </summary>
	public void setSeqUpdate(bool update){
		seqUpdate = update;
	}
	
	public void onClickJoin(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		TowerLogic.doTowerJoin();
	}
	
	public void onClickCard(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// Records "tower" as the previous page key before opening card deploy.
		setPrevSet();
		GameView.loadPage("card_deploy", true);
	}
	
	private void setPrevSet(){
		MapData.prev_page_key = "tower";
	}

	/// <summary>
	/// Registered as TowerLogic.onSlotCallBack; clearing seqUpdate makes Build keep seqNum instead
	/// of the server floor.
	/// </summary>
	public void onClickSlot(int seqNum){
		seqUpdate = false;
		curSeq = seqNum;
		
		Build();
	}

	public void onClickTry(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// Checks the deck with CardData.isAbleStory; if the check fails, the player gets a notice
		// and no start request is sent.
		if(!CardData.isAbleStory()){
			GameView.loadNotice(L.get("ID_PAGE_STAGE_MSG_NEW_DEFENCE_COND_DEPLOY_ERROR"));
			return;
		}

		TowerLogic.doTowerStart(curSeq);
	}

	public void onClickInit(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		TowerLogic.doTowerInit();
	}

	public void onClickReward(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		TowerLogic.doTowerReward();
	}

	/// <summary>
	/// Asks for confirmation and runs onInit only on acceptance, while onClickInit sends the same
	/// request without asking.
	/// </summary>
	public void onClickDis(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple("Decision",new object[]{L.get("ID_PAGE_TOWER_DIS_TITLE_NAME"), L.get("ID_PAGE_TOWER_DIS_DETAIL_NOTICE"), new Action(onInit)});
	}

	public void onInit(){
		TowerLogic.doTowerInit();
	}

	// 찬스버프 관련.
	public void openBuffSelect(){
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		PlayerTower pTower = TowerLogic.playerTower;
		// Does nothing unless select_npc has entries; makeSelectNpc builds towerSelectDic, and a
		// slot whose key 1–3 is missing is not rebuilt.
		if(pTower.select_npc == null || pTower.select_npc.Length <= 0){
			return;
		}

		objSelectNpc.SetActive(true);
		pTower.makeSelectNpc();
		if(pTower.towerSelectDic.ContainsKey(1)){
			npcSlot1.Build(pTower.towerSelectDic[1]);
		}
		if(pTower.towerSelectDic.ContainsKey(2)){
			npcSlot2.Build(pTower.towerSelectDic[2]);
		}
		if(pTower.towerSelectDic.ContainsKey(3)){
			npcSlot3.Build(pTower.towerSelectDic[3]);
		}
	}

	public void closeBuffSelect(){
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		objSelectNpc.SetActive(false);
	}
}
