/*
 * Drives the battle screen's heads-up display. prepare looks up every UI object by scene path,
 * caches it in a static field, hides most of them, then shows or hides parts according to the
 * current InterDefence.type. The other static methods update those cached objects as the battle
 * runs: money, upgrade and castle-attack buttons, the clock, card slots and timed notices. The
 * timed notices chain through MonoBehaviour.Invoke on the instance set in Start, so prepare and
 * Start must both have run before those methods are used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Purchasing;

public class DefenceUI : MonoBehaviour {
	/// <summary>
	/// Number of card slots and slot effects that prepare looks up, named with suffixes 0 to
	/// ENTRY_NUM-1.
	/// </summary>
	private const int ENTRY_NUM = 5;
	/// <summary>
	/// Set in Start. The static methods use it to schedule the instance methods through Invoke.
	/// </summary>
	public static DefenceUI instance;

	// object
	public static GameObject upperUI;
	public static GameObject downUI;
	public static GameObject canvas;
	public static GameObject playerBar;
	public static GameObject enemyBar;

	public static GameObject btnCastleAttack;
	public static GameObject castleAttackDisable;

	public static GameObject defMoneyObject;
	private static Text defCurMoneyText;

	public static GameObject towerMoneyObject;
	private static Text towerCurMoneyText;
	private static Text towerMaxMoneyText;

	public static GameObject btnCastleUpgrade;
	public static GameObject castleUpgradeDisable;

	public static GameObject towerEnemySlot;
	public static GameObject[] enemySlots;

	public static GameObject playerMoneyBar;

	public static GameObject castleAttackEnable;
	public static GameObject castleAtkPrepareText;
	public static Image castleAttackCooltime;

	//tutorial
	public static GameObject tutorialObject;

	// effect
	private static GameObject cardGameObject; // 자식 오브젝트: 포트레이트, 테두리, 병종, 레벨, 금전

	// canvasStage
	private static GameObject canvasStage;
	private static Transform[] slot;
	private static Transform qSlot;

	// slot effect
	public static GameObject[] slotEffObject;

	// label
	public static GameObject stageNameLabel;
	public static Text stageText;
	private static Text upgradeCostText;
	private static RawImage upgradeEnable;
	private static Text levelText;

	//upgrade effect
	public static GameObject upgradeEffObject;

	//castle attack effect
	public static GameObject castleAtkEffObject;

	private static Text timeText;

	/// <summary>
	/// Indexed by card grade minus one in registerCard.
	/// </summary>
	public static Texture2D[] backTexture;
	public static Texture2D[] outlineTexture;
	/// <summary>
	/// Indexes 0 to 6 match the army types tested in registerCard, and index 7 is used for non-army
	/// cards.
	/// </summary>
	public static Texture2D[] classTexture;

	// object
	public static GameObject cutScene;
	public static GameObject timeWarning;
	public static GameObject countDownObject;
	public static GameObject remainTimeNotice;
	
	// submission text
	public static GameObject smTextObject;
	public static GameObject smBgObject;
	
	// defence mode text
	public static GameObject bossCutScene;
	
	public static GameObject defenceModeText;
	
	public static GameObject boostButtons;
	public static GameObject btnBoost1;
	public static GameObject btnBoost2;
	public static GameObject btnBoostOff;

	// time
	public static int curTime;

	void Start () {
		instance = this;
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so each object is looked up here before being
	/// deactivated. Deactivating something first would make a later Find for it or its children
	/// fail. transform.Find also reaches inactive children, which is why slots and texts are looked
	/// up through their parents.
	/// </summary>
	public static void prepare() {
		canvas = GameObject.Find ("캔버스");

		upperUI = GameObject.Find ("캔버스/상단");
		downUI = GameObject.Find ("캔버스/하단");
		cutScene = GameObject.Find ("캔버스/상단/컷씬");

		bossCutScene = GameObject.Find ("캔버스/하단/보스컷신");
		bossCutScene.GetComponent<DBossCutScene> ().prepare();

		playerBar = GameObject.Find ("캔버스/상단/플레이어1체력바");
		enemyBar = GameObject.Find ("캔버스/상단/플레이어2체력바");

		playerMoneyBar =  GameObject.Find ("캔버스/하단/자원바");

		canvasStage = GameObject.Find ("/캔버스/하단");


		// prefab
		cardGameObject = (GameObject)Resources.Load ("Defence/UI/CardObject");


		// upgradeCost 가격 정보
		upgradeCostText = GameObject.Find ("/캔버스/하단/업그레이드/버튼-업그레이드/업그레이드 비용").GetComponent<Text>();
		upgradeEnable = GameObject.Find ("/캔버스/하단/업그레이드/버튼-업그레이드/업그레이드 가능").GetComponent<RawImage>();
		upgradeEnable.gameObject.SetActive(false);

		// Label
		levelText = GameObject.Find ("/캔버스/하단/업그레이드/성 레벨").GetComponent<Text>();
		timeText = GameObject.Find ("/캔버스/상단/시간 표시").GetComponent<Text> ();

		defenceModeText = GameObject.Find("/캔버스/상단/버티기모드 표시");
		defenceModeText.SetActive(false);

		stageText = GameObject.Find ("/캔버스/상단/스테이지 표시/스테이지 텍스트").GetComponent<Text>();

		// The stage name is filled in now but stays hidden until showStageText.
		stageText.text = InterDefence.stageName;
		hideStageText ();

		castleAttackEnable = GameObject.Find ("/캔버스/하단/성공격/버튼-성공격/준비완료");
		castleAttackEnable.SetActive(false);

		castleAtkPrepareText = GameObject.Find ("/캔버스/하단/성공격/버튼-성공격/준비중");
		castleAtkPrepareText.SetActive(false);

		hideBottomBtnText ();

		// 스타트 버튼 쿨타임
		castleAttackCooltime = GameObject.Find ("/캔버스/하단/성공격/버튼-성공격/쿨타임").GetComponent<Image>();

		// 성공격 이펙트
		castleAtkEffObject = GameObject.Find( "/캔버스/하단/arrow_attack_Canvas" );
		castleAtkEffObject.SetActive(false);

		// 업그레이드 이펙트
		upgradeEffObject = GameObject.Find( "/캔버스/하단/coin_upgrade_Canvas" );
		upgradeEffObject.SetActive(false);

		// button
		btnCastleUpgrade = GameObject.Find ("/캔버스/하단/업그레이드/버튼-업그레이드");
		castleUpgradeDisable = GameObject.Find ("/캔버스/하단/업그레이드/사용 불가");
		btnCastleAttack = GameObject.Find ("/캔버스/하단/성공격/버튼-성공격");
		castleAttackDisable = GameObject.Find ("/캔버스/하단/성공격/사용 불가");

		defMoneyObject = GameObject.Find ("/캔버스/하단/자원바/금전 표시-디펜스");
		defCurMoneyText = defMoneyObject.transform.Find("현재").GetComponent<Text>();
		
		towerMoneyObject = GameObject.Find ("/캔버스/하단/자원바/금전 표시-타워");
		towerCurMoneyText = towerMoneyObject.transform.Find("현재").GetComponent<Text>();
		towerMaxMoneyText = towerMoneyObject.transform.Find("최대").GetComponent<Text>();

		towerEnemySlot = GameObject.Find ("캔버스/상단/타워-적리스트");
		// The tower enemy list has four slots, named with suffixes 0 to 3, all hidden at start.
		enemySlots = new GameObject[4];
		
		for (int i = 0; i < 4; i++) {
			enemySlots[i] = towerEnemySlot.transform.Find("적 슬롯" + i).gameObject;
			enemySlots[i].SetActive(false);
		}

		stageNameLabel = GameObject.Find ("캔버스/상단/스테이지 표시");

		// 시간 경고
		timeWarning = GameObject.Find ("캔버스/상단/타임오버");
		timeWarning.SetActive( false );

		// remainTimeNotice
		remainTimeNotice = GameObject.Find ("캔버스/상단/남은시간");
		remainTimeNotice.SetActive( false );

		// 카운트 다운 이펙트
		countDownObject = GameObject.Find ("캔버스/상단/카운트다운");
		countDownObject.SetActive( false );

		// sm text init
		smBgObject = GameObject.Find ("캔버스/하단/서브미션백판");
		smTextObject = GameObject.Find ("캔버스/하단/서브미션텍스트");
		
		// A zero-duration fade makes the submission text and its background invisible at once
		// while keeping them active, so playSubmissionText can fade them back in.
		smTextObject.GetComponent<Text>().CrossFadeAlpha( 0f, 0f, true );
		smBgObject.GetComponent<Image>().CrossFadeAlpha( 0f, 0f, true );

		// slot 초기화
		slot = new Transform[ ENTRY_NUM ];
		for (int i=0; i < ENTRY_NUM; i++) {
			slot[i] = canvasStage.transform.Find("카드/슬롯"+i);
		}

		// boostButtons 초기화
		boostButtons = GameObject.Find ( "캔버스/상단/boost_button" );
		btnBoost1 = GameObject.Find ( "캔버스/상단/boost_button/boost_1" );
		btnBoost2 = GameObject.Find ( "캔버스/상단/boost_button/boost_2" );
		btnBoostOff = GameObject.Find ( "캔버스/상단/boost_button/boost_off" );

		// slot effect 초기화
		slotEffObject = new GameObject[ ENTRY_NUM ];
		for (int i=0; i < ENTRY_NUM; i++) {
			slotEffObject[i] = canvasStage.transform.Find("use_card_Canvas_" + i).gameObject;
			slotEffObject[i].SetActive( false );
		}

		qSlot = canvasStage.transform.Find("큐");

		// init tutorial
		tutorialObject = GameObject.Find ("캔버스/하단/튜토리얼창/");
		tutorialObject.SetActive (false);

		// boost init
		setBoostInit ();

		// ui 꺼주기
		if (InterDefence.type == InterDefence.DefenceType.DEFENCE) {
			boostButtons.SetActive( true );

			castleAttackDisable.SetActive(false);
			castleUpgradeDisable.SetActive(false);
			
			towerMoneyObject.SetActive(false);
			towerEnemySlot.SetActive(false);

			defenceModeText.SetActive(true);
			
			GameObject pause = GameObject.Find ("캔버스/상단/일시정지");
			pause.SetActive(true);
		}
		if (InterDefence.type == InterDefence.DefenceType.PVP) {
			boostButtons.SetActive( false );

			canvasStage.SetActive(false);
			towerEnemySlot.SetActive(false);
			
			GameObject pause = GameObject.Find ("캔버스/상단/일시정지");
			pause.SetActive(true);
		} 
		else if (InterDefence.type == InterDefence.DefenceType.DUNGEON) {
			boostButtons.SetActive( false );

			// 캔버스
			canvasStage.SetActive(false);

			// 상단
			towerEnemySlot.SetActive(false);
			playerBar.SetActive( false );
			enemyBar.SetActive( false );
			timeText.gameObject.SetActive(false);

			// 일시정지버튼
			GameObject pause = GameObject.Find ("캔버스/상단/일시정지");
			pause.SetActive( false );

			stageNameLabel.SetActive(false);
		}
		else if (InterDefence.type == InterDefence.DefenceType.TOWER) {
			boostButtons.SetActive( false );

			// button
			castleAttackDisable.SetActive(true);
			castleUpgradeDisable.SetActive(true);
			
			defMoneyObject.SetActive(false);
			enemyBar.SetActive( false );
			upgradeEnable.gameObject.SetActive(false);

			castleAttackCooltime.gameObject.SetActive(false);

			castleAttackEnable.SetActive(false);

			GameObject pause = GameObject.Find ("캔버스/상단/일시정지");
			pause.SetActive(true);
		}
	}

	public static Transform getQSlot() {
		return qSlot;
	}

	//
	// 서브미션 텍스트
	//
	public static void showSubmissionText() {
		// Only DEFENCE mode shows the submission text. It appears after a 0.5 second delay.
		if (InterDefence.type == InterDefence.DefenceType.DEFENCE) {
			instance.Invoke( "playSubmissionText", 0.5f );
		}
		else return;
	}

	/// <summary>
	/// Fills both text objects with the same message and fades it in over 0.3 seconds. It starts
	/// fading out two seconds later. Invoke finds each step by its method name, so renaming these
	/// methods breaks the chain.
	/// </summary>
	private void playSubmissionText() {
		smTextObject.GetComponent<Text>().text = getSubmissionText();
		defenceModeText.GetComponent<Text>().text = getSubmissionText();

		smBgObject.GetComponent<Image>().CrossFadeAlpha( 1f, 0.3f, true );
		smTextObject.GetComponent<Text>().CrossFadeAlpha( 1f, 0.3f, true );

		instance.Invoke( "fadeSubmissionText", 2f );
	}

	/// <summary>
	/// Builds the duration from DefenceMain.maxTime in minutes and seconds, leaving out a zero
	/// part. For example, 150 seconds gives "2" plus the minute word, a space, then "30" plus the
	/// second word. A defenceType outside 1 to 4 returns an empty string.
	/// </summary>
	private string getSubmissionText() {
		string result = string.Empty;

		int time = (int)DefenceMain.maxTime;
		int m = time / 60;
		int s = time %60;

		StringBuilder sb = new StringBuilder();
		if( m > 0 ) {
			sb.Append( m.ToString() ).Append( L.get( "ID_COMMON_CONST_MSG_MIN_TITLE" ) ).Append( " " );
		}
		if( s > 0 ) {
			sb.Append( s.ToString() ).Append( L.get( "ID_COMMON_CONST_MSG_SEC_TITLE" ) );
		}

		switch( InterDefence.defenceType ) {
		case 1:
			result = L.get( "ID_DEFENCE_SUBMISSION_MSG_MODE_1", sb.ToString() );
			break;
		case 2:
			result = L.get( "ID_DEFENCE_SUBMISSION_MSG_MODE_2", sb.ToString() );
			break;
		case 3:
			// Mode 3 also passes the required kill count as a second argument.
			result = L.get( "ID_DEFENCE_SUBMISSION_MSG_MODE_3", sb.ToString(), DefenceMain.reqKillCount.ToString() );
			break;
		case 4:
			result = L.get( "ID_DEFENCE_SUBMISSION_MSG_MODE_4", sb.ToString() );
			break;
		}

		return result;
	}

	private void fadeSubmissionText() {
		smBgObject.GetComponent<Image>().CrossFadeAlpha( 0f, 0.3f, true );
		smTextObject.GetComponent<Text>().CrossFadeAlpha( 0f, 0.3f, true );

		// After the 0.3 second fade, both objects are deactivated.
		instance.Invoke( "hideSubmissionText", 0.3f );
	}

	private void hideSubmissionText() {
		smBgObject.SetActive( false );
		smTextObject.SetActive( false );
	}

	//
	// 시간에 의한 남은시간 표시
	//
	public static void showRemainTime( int time ) {
		if (InterDefence.type == InterDefence.DefenceType.DEFENCE) {
			remainTimeNotice.transform.Find( "텍스트" ).gameObject.GetComponent<Text>().text = L.get ("ID_DEFENCE_MSG_NOTICE_REMAIN_" + time + "_SEC");
			
			remainTimeNotice.SetActive( true );
			iTween.ScaleFrom (remainTimeNotice, new Vector3 (0, 0, 0), 0.5f);
			
			instance.Invoke( "hideRemainTime", 2f );
		}
	}
	
	private void hideRemainTime() {
		remainTimeNotice.SetActive( false );
	}

	//
	// 카운트 다운
	//
	public static void playCountDown( int time ) {
		Texture2D texture = Resources.Load<Texture2D>( "Defence/Count/" + time );

		countDownObject.GetComponent<RawImage>().texture = texture;
		countDownObject.SetActive (true);
		iTween.ScaleFrom (countDownObject, countDownObject.transform.localScale * 2, 0.9f);

		instance.Invoke( "hideCountDown", 0.9f );
	}

	private void hideCountDown() {
		countDownObject.SetActive( false );
	}


	// 카드 오브젝트 생성 및 표시 설정
	public static void registerCard(DefenceCard dc){
		GameObject o  = GameObject.Instantiate(cardGameObject);
		o.transform.SetParent(canvasStage.transform);
		o.transform.position=new  Vector3(1920,1080,0);
		dc.go=o;
		CardModel m=CardData.getModel(dc.targetId);
		
		RawImage back = dc.go.transform.Find("뒷판").gameObject.GetComponent<RawImage>();
		back.texture = backTexture[m.grade-1];

		//레어도별 테두리
		RawImage outline=dc.go.transform.Find("테두리").gameObject.GetComponent<RawImage>();
		outline.texture=outlineTexture[m.grade-1];
		outline.SetNativeSize();

		//병종 설정
		RawImage soldier=dc.go.transform.Find("병종").gameObject.GetComponent<RawImage>();
		// Army cards get an icon for the seven known types and none for any other type. Non-army
		// cards always get index 7.
		if(dc.isArmy) 
		{
			soldier.gameObject.SetActive(true);
			string classString = CardData.getArmyModel(dc.targetId).type;
			if(classString == "sword") {
				soldier.texture=classTexture[0];
				soldier.gameObject.SetActive(true);
			}
			else if(classString == "horse") {
				soldier.texture=classTexture[1];
				soldier.gameObject.SetActive(true);
			}
			else if(classString == "spear") {
				soldier.texture=classTexture[2];
				soldier.gameObject.SetActive(true);
			}
			else if(classString == "bow") {
				soldier.texture=classTexture[3];
				soldier.gameObject.SetActive(true);
			}
			else if(classString == "magic") {
				soldier.texture=classTexture[4];
				soldier.gameObject.SetActive(true);
			}
			else if(classString == "shield") {
				soldier.texture=classTexture[5];
				soldier.gameObject.SetActive(true);
			}
			else if(classString == "car") {
				soldier.texture=classTexture[6];
				soldier.gameObject.SetActive(true);
			}
			else {
				soldier.gameObject.SetActive(false);
			}
		}
		else {
			soldier.texture=classTexture[7];
			soldier.gameObject.SetActive(true);
		}
		// Each new instance shrinks its type icon to 80 percent of the prefab's scale.
		dc.go.transform.Find("병종").localScale *= 0.8f;

		// The portrait texture is requested by the model's image name, and dc is passed as the
		// identifier so imageLoaded can find the card's object.
		TextureLoader.request("CardBase",m.image,imageLoaded,dc, "png");

		RawImage r=dc.go.transform.Find("포트레이트").gameObject.GetComponent<RawImage>();
		r.SetNativeSize();

		Text cost = dc.go.transform.Find("비용").gameObject.GetComponent<Text>();
		cost.text = m.getCost().ToString();

		Text level = dc.go.transform.Find("레벨").gameObject.GetComponent<Text>();
		level.text = "LV " + dc.level;
	}

	//게임 끝나고 호출됨
	public static void clearUI() {
	}

	/// <summary>
	/// Callback for TextureLoader.request. It casts the identifier back to the DefenceCard and
	/// sizes the portrait to the loaded texture.
	/// </summary>
	private static void imageLoaded( Texture2D tex, object identifier ) {
		DefenceCard dc = identifier as DefenceCard;
		GameObject image = dc.go.transform.Find("포트레이트").gameObject;
		image.GetComponent<RawImage>().texture = tex;
		image.GetComponent<RawImage>().SetNativeSize();
	}

	/// <summary>
	/// Puts each hand card whose index is present into the slot with the same index, skipping empty
	/// indexes. It then shows the head of the queue without removing it, so the queue must hold at
	/// least one card.
	/// </summary>
	public static void initCard() {
		for (int i = 0; i < 6; i++) {
			if(!DefenceDeck.hand.ContainsKey (i)) continue;
			DefenceDeck.hand [i].go.GetComponent<DefenceCardObject> ().attachToSlot (slot [i]);
		}
		DefenceDeck.q.Peek ().go.GetComponent<DefenceCardObject> ().attachToQ (qSlot);
	}

	/// <summary>
	/// Enables the card's button, places it in slot idx and slides it there from the queue position
	/// over 0.5 seconds. iTween then sends "unlock" to the card's object on completion. The new
	/// head of the queue is shown afterwards.
	/// </summary>
	public static void fillHand(int idx, DefenceCard dc) {
		dc.go.GetComponent<Button>().enabled = true;
		dc.go.GetComponent<DefenceCardObject>().attachToSlot(slot[idx]);
		iTween.MoveFrom (dc.go, iTween.Hash ("position", qSlot.transform.position, "time", 0.5f, "oncomplete", "unlock"));
		DefenceDeck.q.Peek().go.GetComponent<DefenceCardObject>().attachToQ(qSlot);
	}

	// 금전 관리 UI
	public static void updateMoney(float money, float maxMoney){
		if (InterDefence.type == InterDefence.DefenceType.DEFENCE) {
			defCurMoneyText.text = ((int)money).ToString () + " / " + ((int)maxMoney).ToString ();
			defCurMoneyText.gameObject.transform.Find ("상승량").GetComponent<Text> ().text = "(+" + DefenceMain.base1.getMPS ().ToString ("N3") + "/sec)";
			playerMoneyBar.GetComponent<DefenceMoneyBar> ().updateMoneyBar (money, maxMoney);
		} else if (InterDefence.type == InterDefence.DefenceType.TOWER) {
			towerCurMoneyText.text = ((int)money).ToString ();
			towerMaxMoneyText.text = "/" + ((int)maxMoney).ToString();
			playerMoneyBar.GetComponent<DefenceMoneyBar> ().updateMoneyBar (money, maxMoney);
		}
	}

	public static void initUpgradeCost() {
		levelText.font = L.currentFont;
		levelText.text = L.get("ID_DEFENCE_GAME_BTN_UPGRADE_BTN", " 1");
	}

	/// <summary>
	/// Hiding and then showing leaves the level text visible and the castle-attack preparing text
	/// hidden.
	/// </summary>
	public static void refreshUpgradeLevelText() {
		hideBottomBtnText ();
		showBottomBtnText ();
	}

	// 스타트, 업그레이드_텍스트
	public static void hideBottomBtnText() {
		levelText.gameObject.SetActive(false);
		castleAtkPrepareText.gameObject.SetActive(false);
	}

	public static void showBottomBtnText() {
		levelText.gameObject.SetActive(true);
		castleAtkPrepareText.gameObject.SetActive(false);
	} 

	// 스테이지 텍스트
	public static void hideStageText() {
		stageText.gameObject.SetActive (false);
	}

	public static void showStageText() {
		stageText.gameObject.SetActive (true);
	} 

	// upgradeCost 가격 정보
	public static void updateUpgradeCost(DMBase targetBase) {
		upgradeCostText.text = ((int)targetBase.getUpgradeCost ()).ToString ();
	}

	//레벨 정보 표시
	public static void updateLevelText(DMBase targetBase) {
		levelText.text = L.get("ID_DEFENCE_GAME_BTN_UPGRADE_BTN", targetBase.castleLevel.ToString ());
		if (targetBase.castleLevel >= targetBase.maxLevel) {
			levelText.text = L.get("ID_DEFENCE_GAME_BTN_UPGRADE_BTN", "MAX");
		}
	}

	/// <summary>
	/// Formats whole seconds as two-digit minutes and seconds, so 75.6 becomes "01:15". At 90, 60
	/// and 30 seconds it shows the remaining-time notice.
	/// </summary>
	public static void updateTime( float time ) {
		int curSec = (int)time;

		if ( curTime != curSec ) {
			curTime = curSec;
			
			int m=curSec/60;
			int s=curSec%60;
			timeText.text=m/10+""+m%10+":"+s/10+""+s%10;

			// 90 60 30 처리
			if( curTime == 90 || curTime == 60 || curTime == 30 ) {
				showRemainTime( curTime );
			}

			// 10초 경고
			if( InterDefence.defenceType == 1 || InterDefence.defenceType == 3 || InterDefence.defenceType == 4 ) {
				// In modes 1, 3 and 4, every shown second from 10 down to 0 turns on the time
				// warning and plays the matching countdown image.
				if( m < 1 && s <= 10 ) {
					timeWarning.SetActive( true );
					playCountDown( curTime );
				}
			}
		}
	}

	// 업그레이드 가능여부에 따라 업그레이드 버튼 활성화
	public static void checkUpgrade(DMBase targetBase) {
		// The upgrade indicator shows only when money covers the cost and the castle is below its
		// maximum level.
		if (targetBase.money >= targetBase.getUpgradeCost() && targetBase.castleLevel < targetBase.maxLevel) {
			upgradeEnable.gameObject.SetActive(true);
		} else {
			upgradeEnable.gameObject.SetActive(false);
		}
	}

	// 성 공격 버튼
	public static void checkCastleAttack(DMBase targetBase) {
		// rate is the share of the cooldown still remaining: 3 seconds left of 10 fills 0.3 of the
		// cooldown image. While the rate is above zero, the attack button and castle range stay
		// disabled. This only applies in DEFENCE mode.
		if (InterDefence.type == InterDefence.DefenceType.DEFENCE) {
			float rate = targetBase.curAtkCool / targetBase.castleAtkCoolTime;
			if (rate > 0f) {
				// 스타트 버튼 사용불가
				DefenceMain.castleRange.SetActive (false);
				btnCastleAttack.GetComponent<Button> ().enabled = false;
				castleAttackCooltime.gameObject.SetActive (true);
				castleAttackCooltime.fillAmount = rate;
			} else {
				// 스타트 버튼 사용가능
				DefenceMain.castleRange.SetActive (true);
				btnCastleAttack.GetComponent<Button> ().enabled = true;
				castleAttackCooltime.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// DefenceStage.timeScale is kept equal to Unity's Time.timeScale, which scales all game time.
	/// </summary>
	public static void setBoostInit() {
		DefenceStage.timeScale = 1f;
		Time.timeScale = DefenceStage.timeScale;
		
		btnBoost2.SetActive(false);
		btnBoost1.SetActive(true);
		btnBoostOff.SetActive(false);

		hideBoostBtn ();
	}

	public static void hideBoostBtn() {
		boostButtons.SetActive( false );
	}

	public static void setBoostBtn( bool flag ) {
		boostButtons.SetActive( flag );
	}

	/// <summary>
	/// The boost buttons form a cycle. From normal speed the 1.5x button switches on, then the 2x
	/// button, then the off button, each showing only the next button.
	/// </summary>
	public void boostMode1_On() {
		DefenceStage.timeScale = 1.5f;
		Time.timeScale = DefenceStage.timeScale;
		
		btnBoost2.SetActive(true);
		btnBoost1.SetActive(false);
		btnBoostOff.SetActive(false);
	}
	
	public void boostMode2_On() {
		DefenceStage.timeScale = 2f;
		Time.timeScale = DefenceStage.timeScale;
		
		btnBoost2.SetActive(false);
		btnBoost1.SetActive(false);
		btnBoostOff.SetActive(true);
	}

	public void boostModeOff() {
		DefenceStage.timeScale = 1f;
		Time.timeScale = DefenceStage.timeScale;

		btnBoost2.SetActive(false);
		btnBoost1.SetActive(true);
		btnBoostOff.SetActive(false);
	}
}
