/*
 * Runs one defence battle entirely through shared static state. init reloads the castle base
 * stats, allocates fresh dictionaries and clears the unit layer. prepare then starts a coroutine
 * that preloads spine, sprite and effect assets, waits for loading to finish, and computes
 * research, collection and main-character bonuses. The same coroutine sets up the camera, both
 * bases, the castles and the decks for the current mode, and finally reads the clear conditions.
 * After start switches to Play, the host calls update each frame to advance the bases, the timer,
 * the deck and money until setGameover records a result. The order init, prepare, start, update is
 * required, because base1, base2 and camera are only assigned inside the preparation coroutine.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DefenceMain {

    /// <summary>
    /// Upper bound of the research ids looped over when filling the player's and the PVP opponent's
    /// research dictionaries; ids run from 1 to 24 inclusive.
    /// </summary>
    public const int DEFENCE_RESEARCH_COUNT = 24;
    /// <summary>
    /// Research ids used as keys into playerResearchList and pvpEnemyResearchList. initBonusStat
    /// adds the effect of the ResearchModel stored under each of these ids to the matching bonus
    /// field.
    /// </summary>
    public const int UNIT_ATK_FIX_ID = 1;
    public const int UNIT_ATK_RATIO_ID = 2;
    public const int SWORD_ATK_FIX_ID = 3;
    public const int BOW_ATK_FIX_ID = 4;
    public const int MAGIC_ATK_FIX_ID = 5;
    public const int HORSE_ATK_FIX_ID = 6;
    public const int UNIT_DEF_FIX_ID = 7;
    public const int UNIT_HP_FIX_ID = 8;
    public const int UNIT_DEF_RATIO_ID = 9;
    public const int UNIT_HP_RATIO_ID = 10;
    public const int SWORD_DEF_FIX_ID = 11;
    public const int BOW_HP_FIX_ID = 12;
    public const int MAGIC_HP_FIX_ID = 13;
    public const int SHIELD_DEF_FIX_ID = 14;
    public const int SHIELD_HP_FIX_ID = 15;
    public const int HORSE_DEF_FIX_ID = 16;
    public const int CAR_DEF_FIX_ID = 17;
    public const int CAR_HP_FIX_ID = 18;
    public const int CASTLE_HP_FIX_ID = 19;
    public const int START_MONEY_ID = 20;
    public const int MAX_MONEY_ID = 21;
    public const int CASTLE_ATK_RATIO_ID = 22;
    public const int CASTLE_ATK_COOL_ID = 23;
    public const int CASTLE_ATK_RANGE_ID = 24;

    /// <summary>
    /// When true during a tutorial, update skips updateMoney, so money neither accrues nor
    /// refreshes on screen while the deck keeps updating.
    /// </summary>
    public static bool isMoneyLock = false; // 튜토 연출용
    /// <summary>
    /// These three are only defaults: init overwrites the castle's base HP, attack and range from
    /// PlayerData before any battle.
    /// </summary>
    public static float castleBaseHp = 200;
    public static float castleBaseAtk = 80;
    public static float castleBaseRange = 12;
    public enum DefenceBaseID
    {
        NONE = 0,
        CASTLE_HP = 1,             //본진 체력
        ARROW_DMG = 2,             //화살 공격력
        ARROW_COOLTIME = 3,        //화살 쿨타임
        ARROW_RANGE = 4,           //화살 사거리
        UPGRADE_COST = 5,          //업그레이드 비용
        MAX_LEVEL = 6,             //최대 레벨
        BASE_MAX_MONEY = 7,        //기본 보유 가능 자금
        MAX_MONEY_LIMIT = 8,       //자금 보유 가능상한치
        BASE_MPS = 9,              //기본 자금 충전 속도
        MIN_MPS = 10,              //기본 자금 충전 속도 하한치
        MPS_MINUS_PER_CARD = 11,   //1장 뽑을 때마다 자금 충전 속도 감소량
        ADDED_MPS = 12,            //1단계 업그레이드당 자금 충전 속도 추가량
        MONEY_PER_KILL = 13,       //처치당 획득 자금량
        KILL_BONUS_COUNT = 14,     //연속 처치 보너스 발동(N회)
        MONEY_PER_BLOCK = 15,      //방어 성공당 획득 자금량
    }
    /// <summary>
    /// Kill count required when defenceType is 3. It keeps its previous value, starting at 100,
    /// unless the clear-condition text parses as an integer.
    /// </summary>
    public static int reqKillCount = 100;

    /// <summary>
    /// Current phase: None after init, Prepare while the preparation coroutine runs, Play from
    /// start, and Result after setGameover.
    /// </summary>
    public static DefenceState           state;
    public static DefenceResult          result;
    /// <summary>
    /// Host behaviour used to run this class's coroutines; set by init and also cast to Defence to
    /// read the UI textures.
    /// </summary>
    public static MonoBehaviour          mb;
    static GameObject stage;
    static GameObject unitLayer;

    /// <summary>
    /// The player's side: useCard with isLeft true, playHand and the left path of doUpgrade all
    /// resolve here. Both bases are taken from InterDefence during preparation and linked to each
    /// other through oppo.
    /// </summary>
    public static DMBase                 base1;
    public static GameObject             castleRange;
    /// <summary>
    /// The opponent's side; npcGenerate always spawns onto this base.
    /// </summary>
    public static DMBase                 base2;

    /// <summary>
    /// curTime counts up from 0 toward maxTime, and the UI shows the difference between them as the
    /// remaining time.
    /// </summary>
    public static float                  maxTime;
    public static float                  curTime;

    /// <summary>
    /// Per-target kill counts still required for defenceType 4, parsed from "id*count" tokens; the
    /// dictionary is only created in that mode.
    /// </summary>
    public static Dictionary<int, int>    reqKillTarget;

    /// <summary>
    /// Assigned in prepareCoroutin by searching all cameras by name, so getCamera and every camera
    /// method need preparation to have reached that step.
    /// </summary>
    static Camera                        camera;
    public const float DEFAULT_TIME = 180f;
    /// <summary>
    /// Cap on the combined unit count of both bases; npcGenerate is the only method here that
    /// checks it.
    /// </summary>
    public const int MAX_OBJECT_NUM = 500;

    public static Dictionary<int, float>    BuffDict;
    /// <summary>
    /// Skeleton data keyed by army image name. It is filled asynchronously by addSdaToDict when
    /// TextureLoader answers, and it is emptied by clearUnitLayer.
    /// </summary>
    public static Dictionary<string, SkeletonDataAsset>     SpineDict;
    /// <summary>
    /// Trait sprites keyed by image name, filled by the ImageLoader callback that addTraitSprDict
    /// passes along.
    /// </summary>
    public static Dictionary<string, Sprite>                TraitSpriteDict;

    /// <summary>
    /// Research models keyed by ids 1 to DEFENCE_RESEARCH_COUNT. pvpEnemyResearchList is only
    /// allocated by init when the battle type is PVP.
    /// </summary>
    public static Dictionary<int, ResearchModel> playerResearchList;
    public static Dictionary<int, ResearchModel> pvpEnemyResearchList;

    /// <summary>
    /// Bonus totals rebuilt by initBonusStat from research, collection puzzles,
    /// PlayerData.getBanqBufType(1) and the main character. Ratio and fixed parts are kept in
    /// separate fields.
    /// </summary>
    public static float                 castleHpRatioBonus;      //본진 체력 증가치(%)    //no current
    public static float                 castleHpFixedBonus;      //본진 체력 증가치(고정)
    public static float                 castleAtkRatioBonus;     //본진 공격력 증가치(%)  //no current
    public static float                 castleAtkFixedBonus;     //본진 공격력 증가치(고정)
    public static float                 castleCoolRatioBonus;    //본진 쿨타임 증가치(%)  //no current
    public static float                 castleCoolFixedBonus;    //본진 쿨타임 감소치(고정)
    public static float                 castleRangeRatioBonus;   //본진 사거리 증가치(%)  
    public static float                 castleRangeFixedBonus;   //본진 사거리 증가치(고정)
    public static float                 makeMoneyRatioBonus;     //돈 증가치(%)

    public static float                 unitAtkRatioBonus;       //유닛 공보정치(%)          //no current
    public static float                 unitAtkFixedBonus;       //유닛 공보정치(고정)
    public static float                 unitHpRatioBonus;        //유닛 체보정치(%)          //no current
    public static float                 unitHpFixedBonus;        //유닛 체보정치(고정)
    public static float                 unitDefRatioBonus;       //유닛 방보정치(%)          //no current
    public static float                 unitDefFixedBonus;       //유닛 방보정치(고정)

    /// <summary>
    /// Class-specific bonuses taken only from the main character's buf_type 11 to 16.
    /// </summary>
    public static float                 magicAtkMainBonus;       //마법유닛 공격력 증가치
    public static float                 bowAtkMainBonus;         //궁병유닛 공격력 증가치
    public static float                 swordHpMainBonus;        //검사유닛 체력 증가치
    public static float                 shieldHpMainBonus;       //방패유닛 체력 증가치
    public static float                 horseHpMainBonus;        //기마유닛 체력 증가치
    public static float                 carHpMainBonus;          //투석유닛 체력 증가치

    /// <summary>
    /// Opponent counterparts of the unit bonuses, reset and filled only in PVP outside test maps.
    /// </summary>
    public static float                 pvpEnemyUnitAtkRatioBonus;
    public static float                 pvpEnemyUnitAtkFixedBonus;
    public static float                 pvpEnemyUnitHpRatioBonus;
    public static float                 pvpEnemyUnitHpFixedBonus;
    public static float                 pvpEnemyUnitDefRatioBonus;
    public static float                 pvpEnemyUnitDefFixedBonus;

    public static float                 pvpEnemyMagicAtkMainBonus;
    public static float                 pvpEnemyBowAtkMainBonus;
    public static float                 pvpEnemySwordHpMainBonus;
    public static float                 pvpEnemyShieldHpMainBonus;
    public static float                 pvpEnemyHorseHpMainBonus;
    public static float                 pvpEnemyCarHpMainBonus;

    public enum DefenceState
    {
        None,
        Prepare,
        Play,
        Pause,
        TutorialPause,
        Result
    }

    /// <summary>
    /// Stays at its previous value until setGameover stores the outcome.
    /// </summary>
    public enum DefenceResult
    {
        None,
        Win,
        Lose
    }

    public enum StatType
    {
        CastleHp,
        CastleAtk,
        CastleCool,
        CastleRange,
        UnitHp,
        UnitAtk,
        UnitDef,
    }

    /// <summary>
    /// Resets everything for a new run: castle base stats, fresh dictionaries, the host and stage,
    /// an empty unit layer and a timer back at DEFAULT_TIME. It must run before prepare, which
    /// relies on unitLayer, stage and the new dictionaries.
    /// </summary>
    public static void init(MonoBehaviour mb, GameObject stage)
    {
        // The first arguments match the DefenceBaseID values CASTLE_HP, ARROW_RANGE and ARROW_DMG,
        // passed here as plain numbers.
        castleBaseHp = PlayerData.getDefenceBase(1, 1);
        castleBaseRange = PlayerData.getDefenceBase(4, 1);
        castleBaseAtk = PlayerData.getDefenceBase(2, 1);
        BuffDict = new Dictionary<int, float>();
        SpineDict = new Dictionary<string, SkeletonDataAsset>();
        TraitSpriteDict = new Dictionary<string, Sprite>();
        playerResearchList = new Dictionary<int, ResearchModel>();

        // The opponent dictionary exists only in PVP, so initBonusStat's PVP branch depends on
        // this allocation.
        if (InterDefence.type == InterDefence.DefenceType.PVP)
        {
            pvpEnemyResearchList = new Dictionary<int, ResearchModel>();
        }
        
        state       = DefenceState.None;
        DefenceMain.mb = mb;
        DefenceMain.stage = stage;
        // Found by absolute path. clearUnitLayer dereferences unitLayer straight away, so the
        // object must already exist in the scene.
        unitLayer = GameObject.Find("/스테이지/유닛레이어");
        // Must come after SpineDict and TraitSpriteDict are created, because clearUnitLayer also
        // clears them.
        clearUnitLayer();
        DefenceBGControl.init(mb, stage);

        // In DEFENCE and TOWER modes, preparation may later replace DEFAULT_TIME with a test time
        // or the stage's time.
        maxTime = DEFAULT_TIME;
        curTime = 0;
        DefenceUI.curTime = (int)maxTime;
        return;
    }

    /// <summary>
    /// Returns null until prepareCoroutin has found the defence camera.
    /// </summary>
    public static Camera getCamera()
    {
        return camera;
    }

    /// <summary>
    /// Object.Destroy only takes effect at the end of the frame, so childCount and the child
    /// indices stay stable during the loop and every child is reached. The method also drops all
    /// cached skeleton data and trait sprites.
    /// </summary>
    public static void clearUnitLayer()
    {
        if (unitLayer.transform.childCount > 0)
        {
            for(int i = 0; i < unitLayer.transform.childCount; i++)
            {
                UnityEngine.Object.Destroy(unitLayer.transform.GetChild(i).gameObject);
            }
        }
        SpineDict.Clear();
        TraitSpriteDict.Clear();
    }

    /// <summary>
    /// Both bases must be assigned, which happens during preparation.
    /// </summary>
    public static int getTotalObjectCount()
    {
        return base1.getUnitCount() + base2.getUnitCount();
    }

    public static bool isMaxObjectNum()
    {
        // True once the two bases together hold 500 or more units.
        return getTotalObjectCount() >= MAX_OBJECT_NUM ? true : false;
    }

    /// <summary>
    /// For each base, every shot's object is deleted before the list itself is cleared.
    /// </summary>
    public static void clearShotObject()
    {
        if (base1.shotList.Count > 0)
        {
            for (LinkedListNode<DShot> node = base1.shotList.First; node != null; node = node.Next)
            {
                node.Value.deleteShotObj();
            }

            base1.shotList.Clear();
        }

        if (base2.shotList.Count > 0)
        {
            for (LinkedListNode<DShot> node = base2.shotList.First; node != null; node = node.Next)
            {
                node.Value.deleteShotObj();
            }

            base2.shotList.Clear();
        }
    }

    /// <summary>
    /// Moves to Prepare and hands the rest of setup to a coroutine on mb. The state stays Prepare
    /// until start is called.
    /// </summary>
    public static void prepare()
    {
        state = DefenceState.Prepare;
        mb.StartCoroutine(prepareCoroutin());
        
    }

    /// <summary>
    /// Handshake for asynchronous preparation steps. It is set true, unlock is passed as the
    /// completion callback to DefenceBGControl.prepare or DefenceScriptControl.prepare, and the
    /// coroutine yields every frame until that callback clears it.
    /// </summary>
    static bool processLock = false;

    private static void unlock()
    {
        processLock = false;
    }

    /// <summary>
    /// Runs in a fixed order: cut scene and popup, stage text and tutorial flag, asset preload with
    /// a wait, bonuses, pause popup, object and UI setup, camera lookup, a branch per mode, and
    /// finally the clear conditions outside PVP.
    /// </summary>
    static IEnumerator prepareCoroutin()
    {
        DefenceCutScene.prepare();
        PopupDefenceOver.prepare();

        // Test maps show a fixed stage text and enable the test event object; the tutorial flag is
        // left as it was.
        if (InterDefence.map.isTest)
        {
            PopupDefenceOver.setStageText("TEST DEFENCE");
            GameObject.Find("메인").GetComponent<Defence>().testEvent.SetActive(true);
        }
        
        else
        {
            PopupDefenceOver.setStageText(InterDefence.stageName);
            // Tutorial mode depends only on stageModel.section_id being 1; a null stage model
            // means no tutorial.
            if (InterDefence.stageModel != null && InterDefence.stageModel.section_id == 1)
            {
                InterDefence.isTutorial = true;
            }
            else
            {
                InterDefence.isTutorial = false;
            }
        }
        
        // Starts the asynchronous spine requests. The loop below yields frame by frame while
        // TextureLoader still reports pending spine requests, so SpineDict is filled before any
        // unit is made.
        preloadDefenceResource();
        
        while (TextureLoader.reqSpineCount > 0)
        {
            yield return null;
        }


        // Bonuses are computed after assets load and before any base or unit is created.
        initBonusStat();

        Defence.pausePopup.GetComponent<PopupPause>().initPause();

        // Spine 세팅
        DefenceObject.prepare(stage, unitLayer);

        // UI 세팅
        DefenceUI.prepare();
        // mb must be a Defence for these casts; otherwise the cast yields null and the field
        // access throws.
        DefenceUI.backTexture = (mb as Defence).backTexture;
        DefenceUI.outlineTexture = (mb as Defence).outlineTexture;
        DefenceUI.classTexture = (mb as Defence).classTexture;

        // 카메라 설정
        Camera[] cameras = new Camera[Camera.allCamerasCount];
        Camera.GetAllCameras(cameras);
        foreach (Camera m_camera in cameras)
        {
            if (m_camera.name.Equals("디펜스카메라"))
            {
                camera = m_camera;
                m_camera.GetComponent<DCameraControl>().initCamera(m_camera);
                Vector3 resetPos = m_camera.transform.position;
                m_camera.transform.position = resetPos;
                break;
            }
        }

        // The tutorial branch only builds a battle for DEFENCE; for other types it goes straight
        // to initTutorial.
        if (InterDefence.isTutorial)
        {
            if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
            {
                // Background preparation finishes through unlock. The camera is parked at
                // maxCameraX with the background colour first, then clamped by adjustCamera once
                // the wait ends.
                processLock = true;
                DefenceBGControl.prepare(unlock);
                camera.backgroundColor = DefenceBGControl.getBgColor();
                Vector3 pos = camera.transform.position;
                pos.x = DefenceBGControl.maxCameraX;
                camera.transform.position = pos;

                while (processLock)
                {
                    yield return null;
                }

                adjustCamera();

                // 방어 기지 설정
                base1 = InterDefence.base1;
                base2 = InterDefence.base2;
                // Each base is prepared before the two are linked through oppo and before the HP
                // bars read them.
                base1.prepare();
                base2.prepare();
                base1.oppo = base2;
                base2.oppo = base1;
                // In test mode the HP bars get 0 in place of the player's or the stage's main
                // character id.
                DefenceUI.playerBar.GetComponent<DefencePlayerHpBar>().init(base1, InterDefence.isTestMode ? 0 : PlayerData.player.main);
                DefenceUI.enemyBar.GetComponent<DefencePlayerHpBar>().init(base2, InterDefence.isTestMode ? 0 : InterDefence.stageModel.npc_main);

                

                base1.setCastle(DefenceObject.make(base1, "castle", true));

                // 상대 성 초기화
                int level = 1;
                int rf = 0;
                ArmyModel enemyCastle;
                if (InterDefence.isTestMode)
                {
                    enemyCastle = CardData.getArmyModel(InterDefence.enemyCastle);
                }
                else
                {
                    string[] castleInfo = InterDefence.stageModel.enemy_castle.Split(new char[] { '*' });
                    enemyCastle = CardData.getArmyModel(int.Parse(castleInfo[0]));
                    if (castleInfo.Length == 2)
                    {
                        level = int.Parse(castleInfo[1]);
                    }
                    else if (castleInfo.Length == 3)
                    {
                        level = int.Parse(castleInfo[1]);
                        rf = int.Parse(castleInfo[2]);
                    }
                }
                base2.setEnemyCastle(DefenceObject.make(base2, "castle", true), enemyCastle, level, rf);
                
                // 스크립트 초기화
                DefenceScriptControl.prepare(unlock);

                while (processLock)
                {
                    yield return null;
                }

                // 카드 초기화
                int[] tutoCardList = new int[12];
                if (InterDefence.stageIdx == 1)
                {
                    tutoCardList = DTutorialControl.tutoCard_1;
                }
                else if (InterDefence.stageIdx == 2)
                {
                    tutoCardList = DTutorialControl.tutoCard_2;
                }
                else if (InterDefence.stageIdx == 3)
                {
                    tutoCardList = DTutorialControl.tutoCard_3;
                }
                else if (InterDefence.stageIdx == 4)
                {
                    tutoCardList = DTutorialControl.tutoCard_4;
                }
                else if (InterDefence.stageIdx == 5)
                {
                    tutoCardList = DTutorialControl.tutoCard_5;
                }
                else if (InterDefence.stageIdx == 6)
                {
                    tutoCardList = DTutorialControl.tutoCard_6;
                }

                List<DefenceCard> cardList = new List<DefenceCard>();
                cardList.Clear();

                // Each non-zero id becomes a level 1 card. Army cards also request their skeleton
                // here, and addSpineDict returns early if that skeleton is already cached.
                foreach (int id in tutoCardList)
                {
                    if (id == 0)
                    {
                        continue;
                    }

                    CardModel cardModel = CardData.getModel(id);

                    DefenceCard defCard = new DefenceCard(id, 1, 0);


                    if (cardModel.type == "army")
                    {
                        addSpineDict(CardData.getArmyModel(defCard.targetId).image);
                        defCard.isArmy = true;
                    }
                    else
                    {
                        defCard.isArmy = false;
                    }
                    DefenceUI.registerCard(defCard);
                    cardList.Add(defCard);
                }
                DefenceDeck.setDeck(cardList);

                // 본진 초기화
                base1.initMPS(cardList.Count);

                // Cards are registered with the UI one by one before initCard runs, and the money
                // bar starts from the base's current and maximum money.
                DefenceUI.initCard();
                DefenceUI.playerMoneyBar.GetComponent<DefenceMoneyBar>().init(InterDefence.type,
                                                                          base1.money, base1.getMaxMoney());

                PopupDefenceOver.showDefenceStart();
            }

            DefenceUI.tutorialObject.GetComponent<DTutorialControl>().initTutorial();
            
        }
        else
        {
            // DEFENCE timer source: the test time in test mode, otherwise the stage's map_time
            // when it is positive, otherwise the DEFAULT_TIME set by init.
            if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
            {
                if (InterDefence.isTestMode)
                {
                    maxTime = InterDefence.testTime;
                    curTime = 0;
                    DefenceUI.curTime = (int)maxTime;
                }
                else if (InterDefence.stageModel != null && InterDefence.stageModel.map_time > 0)
                {
                    maxTime = InterDefence.stageModel.map_time;
                    curTime = 0;
                    DefenceUI.curTime = (int)maxTime;
                }

                processLock = true;
                DefenceBGControl.prepare(unlock);
                camera.backgroundColor = DefenceBGControl.getBgColor();
                Vector3 pos = camera.transform.position;
                pos.x = DefenceBGControl.maxCameraX;
                camera.transform.position = pos;

                while (processLock)
                {
                    yield return null;
                }

                adjustCamera();

                // 방어 기지 설정
                base1 = InterDefence.base1;
                base2 = InterDefence.base2;
                base1.prepare();
                base2.prepare();
                base1.oppo = base2;
                base2.oppo = base1;
                DefenceUI.playerBar.GetComponent<DefencePlayerHpBar>().init(base1,  InterDefence.isTestMode ? 0 : PlayerData.player.main);
                DefenceUI.enemyBar.GetComponent<DefencePlayerHpBar>().init(base2, InterDefence.isTestMode ? 0 : InterDefence.stageModel.npc_main);


                base1.setCastle(DefenceObject.make(base1, "castle", true));

                // 상대 성 초기화
                int level = 1;
                int rf = 0;
                ArmyModel enemyCastle;
                if (InterDefence.isTestMode)
                {
                    enemyCastle = CardData.getArmyModel(InterDefence.enemyCastle);
                }
                else
                {
                    string[] castleInfo = InterDefence.stageModel.enemy_castle.Split(new char[] { '*' });               
                    enemyCastle = CardData.getArmyModel(int.Parse(castleInfo[0]));
                    if (castleInfo.Length == 2)
                    {
                        level = int.Parse(castleInfo[1]);
                    }
                    else if (castleInfo.Length == 3)
                    {
                        level = int.Parse(castleInfo[1]);
                        rf = int.Parse(castleInfo[2]);
                    }
                }
                base2.setEnemyCastle(DefenceObject.make(base2, "castle", true), enemyCastle, level, rf);


                
                // 스크립트 초기화
                DefenceScriptControl.prepare(unlock);

                while (processLock)
                {
                    yield return null;
                }

                // 플레이어 카드 초기화
                List<DefenceCard> cardList = new List<DefenceCard>();
                cardList.Clear();

                // Empty slots, where card_id is 0, are skipped; each remaining card is registered
                // with the UI before the deck is set.
                foreach (Card card in InterDefence.playerCardList)
                {
                    if (card.card_id == 0)
                    {
                        continue;
                    }
                    DefenceCard defCard = new DefenceCard(card);
                    DefenceUI.registerCard(defCard);
                    cardList.Add(defCard);
                }
                DefenceDeck.setDeck(cardList);

                // 본진 초기화
                base1.initMPS(cardList.Count);

                DefenceUI.initCard();
                DefenceUI.playerMoneyBar.GetComponent<DefenceMoneyBar>().init(InterDefence.type,
                                                                          base1.money, base1.getMaxMoney());

                PopupDefenceOver.showDefenceStart();
            }
            else if (InterDefence.type == InterDefence.DefenceType.TOWER)
            {
                // TOWER uses the same timer rules. The camera is also set to maxCameraSize and
                // clamped both before and after the background wait.
                if (InterDefence.isTestMode)
                {
                    maxTime = InterDefence.testTime;
                    curTime = 0;
                    DefenceUI.curTime = (int)maxTime;
                }
                else if (InterDefence.stageModel != null && InterDefence.stageModel.map_time > 0)
                {
                    maxTime = InterDefence.stageModel.map_time;
                    curTime = 0;
                    DefenceUI.curTime = (int)maxTime;
                }


                processLock = true;
                DefenceBGControl.prepare(unlock);
                camera.backgroundColor = DefenceBGControl.getBgColor();
                Vector3 pos = camera.transform.position;
                pos.x = DefenceBGControl.maxCameraX;
                camera.transform.position = pos;
                camera.orthographicSize = DefenceBGControl.maxCameraSize;

                adjustCamera();

                while (processLock)
                {
                    yield return null;
                }

                adjustCamera();

                // 방어 기지 설정
                base1 = InterDefence.base1;
                base2 = InterDefence.base2;
                base1.prepare();
                base2.prepare();
                base1.oppo = base2;
                base2.oppo = base1;
                DefenceUI.playerBar.GetComponent<DefencePlayerHpBar>().init(base1, InterDefence.isTestMode ? 0 : PlayerData.player.main);
                // The enemy bar always gets 0 in this mode. No enemy castle is set in this branch;
                // the enemies come from the script groups below.
                DefenceUI.enemyBar.GetComponent<DefencePlayerHpBar>().init(base2, 0);

                
                base1.setCastle(DefenceObject.make(base1, "castle", true));

                // 스크립트 초기화
                DefenceScriptControl.prepare(unlock);

                while (processLock)
                {
                    yield return null;
                }

                // 몬스터 슬롯 초기화
                for(int i = 0; i < DefenceScriptControl.getGroupList().Count; i++)
                {
                    GenGroup group = DefenceScriptControl.getGroupList()[i];
                    DefenceUI.enemySlots[i].GetComponent<DTowerEnemySlot>().initEnemySlot(group);
                    base2.towerEntryCount += group.entryStock;
                }

                // 플레이어 카드 초기화
                List<DefenceCard> cardList = new List<DefenceCard>();
                cardList.Clear();

                foreach (Card card in InterDefence.playerCardList)
                {
                    if (card.card_id == 0)
                    {
                        continue;
                    }
                    DefenceCard defCard = new DefenceCard(card);
                    DefenceUI.registerCard(defCard);
                    cardList.Add(defCard);
                }
                DefenceDeck.setDeck(cardList);

                // 본진 초기화
                base1.initMPS(cardList.Count);

                // Only the TOWER branch starts background music here.
                SoundManager.playDefenceEffect(SoundManager.Ch.BGM, "title");
                DefenceUI.initCard();
                DefenceUI.playerMoneyBar.GetComponent<DefenceMoneyBar>().init(InterDefence.type,
                                                                          base1.money, base1.getMaxMoney());

                PopupDefenceOver.showDefenceStart();
            }
            else if (InterDefence.type == InterDefence.DefenceType.PVP)
            {

                // In PVP the camera starts at x 0, and both sides are spawned at once from card
                // lists instead of being played over time.
                processLock = true;
                DefenceBGControl.prepare(unlock);
                camera.backgroundColor = DefenceBGControl.getBgColor();
                Vector3 pos = camera.transform.position;
                pos.x = 0;
                camera.transform.position = pos;

                while (processLock )
                {
                    yield return null;
                }

                

                adjustCamera();
                
                // 방어 기지 설정
                base1 = InterDefence.base1;
                base2 = InterDefence.base2;
                base1.prepare();
                base2.prepare();
                base1.oppo = base2;
                base2.oppo = base1;



                while (processLock)
                {
                    yield return null;
                }

                // Non-army cards and empty slots are skipped. Spawn x cycles through six points by
                // list index i, which counts skipped entries too, so index 6 lands on the same x
                // as index 0. Each unit's maxHp is added to pvpMaxHp, and pvpHp then starts at
                // that total.
                for (int i = 0; i < InterDefence.playerCardList.Count; i++)
                {
                    Card card = InterDefence.playerCardList[i];
                    if (card.card_id == 0)
                    {
                        continue;
                    }
                    DefenceCard defCard = new DefenceCard(card);
                    if (!defCard.isArmy)
                    {
                        continue;
                    }
                    ArmyModel armyModel = CardData.getArmyModel(defCard.targetId);
                    string image = armyModel.image;
                    GameObject sp = DefenceObject.make(base1, image, false);
                    DUnit un = new DUnit(armyModel, sp, base1, defCard, DUnit.UnitType.Unit);
                    Vector3 rPos = un.spineObject.transform.position;
                    rPos.x = base1.pvpGenPoint[(i% 6)];
                    un.spineObject.transform.position = rPos;
                    base1.addUnit(un);
                    base1.pvpMaxHp += un.maxHp;
                }
                base1.pvpHp = base1.pvpMaxHp;


                

                // 상대 초기화
                for (int i = 0; i < InterDefence.oppoCardList.Count; i++)
                {
                    Card card = InterDefence.oppoCardList[i];
                    if (card.card_id == 0)
                    {
                        continue;
                    }

                    DefenceCard defCard = new DefenceCard(card);
                    if (!defCard.isArmy)
                    {
                        continue;
                    }

                    ArmyModel armyModel = CardData.getArmyModel(defCard.targetId);
                    string image = armyModel.image;
                    GameObject sp = DefenceObject.make(base2, image, false);
                    DUnit un = new DUnit(armyModel, sp, base2, defCard, DUnit.UnitType.Unit);
                    Vector3 rPos = un.spineObject.transform.position;
                    rPos.x = base2.pvpGenPoint[(i % 6)];
                    un.spineObject.transform.position = rPos;
                    base2.addUnit(un);
                    base2.pvpMaxHp += un.maxHp;
                }
                base2.pvpHp = base2.pvpMaxHp;
                //필드 플레이어 플레이어 바
                DefenceUI.playerBar.GetComponent<DefencePlayerHpBar>().init(base1, InterDefence.isTestMode ? 0 : PlayerData.player.main);
                DefenceUI.enemyBar.GetComponent<DefencePlayerHpBar>().init(base2, InterDefence.isTestMode ? 0 : InterDefence.oppoInfo.char_main);

                PopupDefenceOver.showDefenceStart();
                
            }
        }

        // Clear conditions are read for every mode except PVP.
        if (InterDefence.type != InterDefence.DefenceType.PVP)
        {
            // defenceType 3 takes a single integer kill count. TryParse overwrites reqKillCnt even
            // on failure, and a text that does not parse leaves reqKillCount unchanged.
            if (InterDefence.defenceType == 3)
            {
                int reqKillCnt = 1000;
                if (InterDefence.isTestMode)
                {
                    if (Int32.TryParse(DefenceTest.clearCond, out reqKillCnt))
                    {
                        reqKillCount = reqKillCnt;
                    }
                }
                else
                {
                    if (Int32.TryParse(InterDefence.stageModel.clear_cond, out reqKillCnt))
                    {
                        reqKillCount = reqKillCnt;
                    }
                }
            }
            else if (InterDefence.defenceType == 4)
            {
                // defenceType 4 reads space-separated "id*count" tokens; for example, "101*5
                // 102*3" gives {101:5, 102:3}. A repeated id makes Add throw, and a token without
                // '*' fails on cnds[1]. An empty stage condition leaves the dictionary empty.
                reqKillTarget = new Dictionary<int, int>();
                if (InterDefence.isTestMode)
                {
                    string[] clearCond = DefenceTest.clearCond.Split(new char[] { ' ' });
                    for (int i = 0; i < clearCond.Length; i++)
                    {
                        string[] cnds = clearCond[i].Split(new char[] { '*' });
                        reqKillTarget.Add(int.Parse(cnds[0]), int.Parse(cnds[1]));                            
                    }
                }
                else if (InterDefence.stageModel.clear_cond.Length > 0)
                {                       
                        string[] clearCond = InterDefence.stageModel.clear_cond.Split(new char[] { ' ' });
                        for (int i = 0; i < clearCond.Length; i++)
                        {
                            string[] cnds = clearCond[i].Split(new char[] { '*' });
                            reqKillTarget.Add(int.Parse(cnds[0]), int.Parse(cnds[1]));
                        }                    
                }
            }
        }          
    }

    /// <summary>
    /// Returns true when every remaining count is 0 or less, so an empty dictionary also counts as
    /// cleared. It expects reqKillTarget to exist, which only the defenceType 4 preparation
    /// guarantees.
    /// </summary>
    public static bool checkReqKillTarget()
    {
        bool clear = true;
        foreach (int num in reqKillTarget.Values)
        {
            if (num > 0)
            {
                clear = false;
                break;
            }
        }

        return clear;
        
    }

    /// <summary>
    /// Names of hit and slash effect prefabs under Defence/Effect/Action; preloadAttackEffect
    /// instantiates each one once.
    /// </summary>
    static string[] DEFENCE_EFFECT = new string[]
    {
        "bow_hit",
        "magic_electric_hit",
        "magic_normal_hit",
        "magic_ice_hit",
        "pierce_1",
        "pierce_4",
        "pierce_5",
        "pierce_boss",
        "slash_down_1",
        "slash_down_4",
        "slash_down_5",
        "slash_down_boss",
        "slash_up_1",
        "slash_up_4",
        "slash_up_5",
        "slash_up_boss"
    };

    /// <summary>
    /// Queues the spine and sprite requests first, then instantiates the shared number and text
    /// objects and the attack effects.
    /// </summary>
    public static void preloadDefenceResource()
    {
        initDefenceDict();
        preloadBaseObject();
        preloadAttackEffect();
    }

    /// <summary>
    /// DEFENCE and TOWER load the castle, the player's cards and every NPC in the map's generation
    /// script. PVP loads both players' cards, and RAID loads nothing here.
    /// </summary>
    public static void initDefenceDict()
    {
        if(InterDefence.type == InterDefence.DefenceType.DEFENCE || InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            addSpineDict("castle");
            initCardListSpine(InterDefence.playerCardList);
            initNpcSpine(InterDefence.map.genScript);
            
        }else if(InterDefence.type == InterDefence.DefenceType.PVP)
        {
            initCardListSpine(InterDefence.playerCardList);
            initCardListSpine(InterDefence.oppoCardList);
        }else if(InterDefence.type == InterDefence.DefenceType.RAID)
        {

        }
    }

    /// <summary>
    /// For army cards, loads the unit's skeleton, one level of summoned unit and the four trait
    /// slots. For skill cards, loads the summoned army and that army's own summon, or the skill's
    /// effect prefab when there is no summon.
    /// </summary>
    static void initCardListSpine(List<Card> cardList)
    {
        
        foreach(Card card in cardList)
        {
            if (card.card_id == 0)
            {
                continue;
            }
            DefenceCard defCard = new DefenceCard(card);

            if (defCard.isArmy)
            {
                ArmyModel armyModel = CardData.getArmyModel(defCard.targetId);
                addSpineDict(armyModel.image);

                if (armyModel.summon_unit != 0)
                {
                    addSpineDict(CardData.getArmyModel(armyModel.summon_unit).image);
                }

                initTraitSpine(card.trait1);
                initTraitSpine(card.trait2);
                initTraitSpine(card.trait3);
                initTraitSpine(card.trait4);
            }
            else
            {
                SkillModel skillInfo = CardData.getSkillModel(defCard.targetId, 0);
                if (skillInfo.summon_unit != 0)
                {
                    ArmyModel armyModel = CardData.getArmyModel(skillInfo.summon_unit);
                    addSpineDict(armyModel.image);
                    if (armyModel.summon_unit != 0)
                    {
                        addSpineDict(CardData.getArmyModel(armyModel.summon_unit).image);
                    }
                }
                else
                {
                    preloadDefenceSkillEffect(skillInfo);
                }
                
            }
        }
    }

    /// <summary>
    /// Each line of genScript is split on '/', and only the second field is read. A field starting
    /// with "S" names a skill, so "S12,..." gives skill 12; any other field has its first character
    /// dropped and the rest read as an army id. Every line needs at least two fields and a
    /// non-empty second field, otherwise the indexing or Substring throws.
    /// </summary>
    static void initNpcSpine(string genScript)
    {
        string[] scripts = genScript.Split(new char[] { '\n' });
        foreach (string script in scripts)
        {
            string[] atomScript = script.Split(new char[] { '/' });

            if (atomScript[1].Substring(0, 1) == "S")
            {
                string[] split = atomScript[1].Split(new char[] { ',' });
                int skillID = 0;
                // A failed parse leaves skillID at 0, and the line is then skipped.
                int.TryParse(split[0].Substring(1), out skillID);
                if (skillID != 0)
                {
                    SkillModel skillInfo = CardData.getSkillModel(skillID, 0);
                    if (skillInfo.summon_unit != 0)
                    {
                        ArmyModel armyModel = CardData.getArmyModel(skillInfo.summon_unit);
                        addSpineDict(armyModel.image);
                        if (armyModel.summon_unit != 0)
                        {
                            addSpineDict(CardData.getArmyModel(armyModel.summon_unit).image);
                        }
                    }
                    else
                    {
                        preloadDefenceSkillEffect(skillInfo);
                    }
                    
                }
            }
            else
            {
                string[] split = atomScript[1].Split(new char[] { ',' });
                int id = 0;
                // Army lines whose id does not parse are skipped.
                if (int.TryParse(split[0].Substring(1), out id))
                {
                    ArmyModel armyModel = CardData.getArmyModel(id);
                    addSpineDict(armyModel.image);
                    if (armyModel.summon_unit != 0)
                    {
                        addSpineDict(CardData.getArmyModel(armyModel.summon_unit).image);
                    }

                    // NPC traits come from the army model's own three trait fields, not from a
                    // card.
                    initTraitSpine(armyModel.trait);
                    initTraitSpine(armyModel.trait2);
                    initTraitSpine(armyModel.trait3);

                }
            }
        }
    }

    /// <summary>
    /// Trait 0 means no trait. Summon traits hold the summoned army id as text in tm.target, which
    /// is parsed here to load that army's skeleton.
    /// </summary>
    public static void initTraitSpine(int trait)
    {
        if (trait != 0)
        {
            TraitModel tm = CardData.getTraitModel(trait);
            addTraitSprDict(tm.image);
            if (tm.type == "Summon")
            {
                addSpineDict(CardData.getArmyModel(int.Parse(tm.target)).image);
            }
        }
    }

    /// <summary>
    /// The early return only applies once the data has arrived. A second call for the same name
    /// before the first callback fires issues another request, which is why addSdaToDict checks for
    /// the name again.
    /// </summary>
    public static void addSpineDict(string name)
    {
        if (SpineDict.ContainsKey(name))
        {
            return;
        }
        TextureLoader.requestDSpineObject("ArmyBase", name, addSdaToDict, name);
    }

    /// <summary>
    /// TextureLoader callback that carries the requested name in obj. The first arrival is stored
    /// and instanced once on the preload layer, and later duplicates are dropped.
    /// </summary>
    public static void addSdaToDict(SkeletonDataAsset skelData, object obj)
    {
        string name = obj as string;
        if (SpineDict.ContainsKey(name))
        {
            return;
        }
        SpineDict.Add(name, skelData);
        preloadDefenceSpineObj(skelData);
    }

    /// <summary>
    /// Uses the same early return as addSpineDict, then loads a png from the locale image source
    /// into TraitSpriteDict through ImageLoader.
    /// </summary>
    public static void addTraitSprDict(string name)
    {
        if (TraitSpriteDict.ContainsKey(name))
        {
            return;
        }
        TextureLoader.request(Setting.locale_image, name, ImageLoader.procSprDictTexture, TraitSpriteDict, "png");
    }

    /// <summary>
    /// Buff and debuff skills preload their effect prefab, while other skills preload their image
    /// prefab. A prefab missing from Defence/Effect is skipped without error.
    /// </summary>
    public static void preloadDefenceSkillEffect(SkillModel sm)
    {
        GameObject preLayer = GameObject.Find("스테이지/preload_layer");
        if(sm.type == "buff" || sm.type == "debuff")
        {
            //buff debuff
            if (UnityEngine.Resources.Load<GameObject>("Defence/Effect/" + sm.effect) != null)
            {
                GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Defence/Effect/" + sm.effect));
                obj.transform.SetParent(preLayer.transform);
                obj.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            if (UnityEngine.Resources.Load<GameObject>("Defence/Effect/" + sm.image) != null)
            {
                GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Defence/Effect/" + sm.image));
                obj.transform.SetParent(preLayer.transform);
                obj.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Instantiates the SpineObject prefab, assigns the skeleton, initialises it with overwrite set
    /// to true, and leaves the instance under the preload layer.
    /// </summary>
    public static void preloadDefenceSpineObj(SkeletonDataAsset sda)
    {
        GameObject preLayer = GameObject.Find("스테이지/preload_layer");
        GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Defence/SpineObject"));
        obj.GetComponent<SkeletonAnimation>().skeletonDataAsset = sda;
        obj.GetComponent<SkeletonAnimation>().Initialize(true);
        obj.transform.SetParent(preLayer.transform);
        obj.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Leaves one NumObject and one TextObject instance under the preload layer at its local
    /// origin.
    /// </summary>
    public static void preloadBaseObject()
    {
        GameObject preLayer = GameObject.Find("스테이지/preload_layer");
        GameObject nObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Defence/NumObject"));
        nObj.transform.SetParent(preLayer.transform);
        nObj.transform.localPosition = Vector3.zero;

        GameObject tObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Defence/TextObject"));
        tObj.transform.SetParent(preLayer.transform);
        tObj.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Each named prefab must exist under Defence/Effect/Action, since the result of Resources.Load
    /// is instantiated directly.
    /// </summary>
    public static void preloadAttackEffect()
    {
        GameObject preLayer = GameObject.Find("스테이지/preload_layer");
        foreach (string effect in DEFENCE_EFFECT)
        {
            GameObject pic = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Defence/Effect/Action/" + effect));
            pic.transform.SetParent(preLayer.transform);
            pic.transform.localPosition = Vector3.zero;
        }
    }
    /// <summary>
    /// Instantiates the named prefab from Defence/Effect under the preload layer; Resources.Load
    /// must find that prefab.
    /// </summary>
    public static void preloadDefenceSkillEffect(string name)
    {
        GameObject preLayer = GameObject.Find("스테이지/preload_layer");
        GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Defence/Effect/" + name));
        obj.transform.SetParent(preLayer.transform);
        obj.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Zeroes the player's bonuses and then rebuilds them. Test maps take all research models from
    /// DefenceTest and apply only research. Real stages also apply getBanqBufType(1), collection
    /// puzzles, the main character's buff and, in PVP, the opponent's research and main character.
    /// Every value is summed into its field and nothing is multiplied here.
    /// </summary>
    public static void initBonusStat()
    {
        magicAtkMainBonus = 0;
        bowAtkMainBonus = 0;
        swordHpMainBonus = 0;
        shieldHpMainBonus = 0;
        horseHpMainBonus = 0;
        carHpMainBonus = 0;

        castleHpRatioBonus = 0;
        castleHpFixedBonus = 0;
        castleAtkRatioBonus = 0;
        castleAtkFixedBonus = 0;
        castleCoolRatioBonus = 0;
        castleCoolFixedBonus = 0;
        castleRangeRatioBonus = 0;
        castleRangeFixedBonus = 0;
        makeMoneyRatioBonus = 0;

        unitAtkRatioBonus = 0;
        unitAtkFixedBonus = 0;
        unitHpRatioBonus = 0;
        unitHpFixedBonus = 0;
        unitDefRatioBonus = 0;
        unitDefFixedBonus = 0;

        if (InterDefence.map.isTest)
        {
            for (int i = 1; i <= DEFENCE_RESEARCH_COUNT; i++)
            {
                // Uses the indexer, so ids already present are replaced rather than rejected.
                playerResearchList[i] = DefenceTest.testPlayerResearchList[i];
            }


            //derived 수치
            castleHpFixedBonus      += playerResearchList[CASTLE_HP_FIX_ID].effect;

            // Test maps apply only these ten research effects; puzzles, the main character and PVP
            // opponent bonuses are not added.
            castleAtkRatioBonus     += playerResearchList[CASTLE_ATK_RATIO_ID].effect;
            castleCoolRatioBonus    += playerResearchList[CASTLE_ATK_COOL_ID].effect;
            castleRangeFixedBonus   += playerResearchList[CASTLE_ATK_RANGE_ID].effect;

            unitAtkRatioBonus       += playerResearchList[UNIT_ATK_RATIO_ID].effect;
            unitDefRatioBonus       += playerResearchList[UNIT_DEF_RATIO_ID].effect;
            unitHpRatioBonus        += playerResearchList[UNIT_HP_RATIO_ID].effect;

            unitAtkFixedBonus       += playerResearchList[UNIT_ATK_FIX_ID].effect;
            unitDefFixedBonus       += playerResearchList[UNIT_DEF_FIX_ID].effect;
            unitHpFixedBonus        += playerResearchList[UNIT_HP_FIX_ID].effect;
        }
        else
        {

            #region 플레이어 연구 적용
            // Add needs an empty dictionary, which init provides. A research the player does not
            // own is looked up at level 0.
            for (int i = 1; i <= DEFENCE_RESEARCH_COUNT; i++)
            {
                playerResearchList.Add(i, ResearchData.getResearchModel(i, ResearchData.getPlayerResearch(i) == null ? 0 : ResearchData.getPlayerResearch(i).level));
            }

            castleAtkRatioBonus  += playerResearchList[CASTLE_ATK_RATIO_ID].effect;
            castleHpFixedBonus += playerResearchList[CASTLE_HP_FIX_ID].effect;
            castleRangeFixedBonus  += playerResearchList[CASTLE_ATK_RANGE_ID].effect;
            castleCoolRatioBonus   += playerResearchList[CASTLE_ATK_COOL_ID].effect;


            // This value is added to unitAtkRatioBonus together with the unit attack ratio
            // research.
            float moreBaffBonus = PlayerData.getBanqBufType(1);
            unitAtkRatioBonus      += playerResearchList[UNIT_ATK_RATIO_ID].effect + moreBaffBonus;

            // Puzzle ids 1 to 8 and 1001 to 1008 go through the same switch. Missing puzzles are
            // skipped, any other buf_type adds nothing, and each value comes from getBuffValue on
            // the puzzle's total.
            for (int i = 1; i < 9; i++)
            {
                if (CollectionData.getPlayerPuzzle(i) != null)
                {
                    Puzzle puzzle = CollectionData.getPlayerPuzzle(i);
                    int type = puzzle.getModel().buf_type;
                    float value = puzzle.getModel().getBuffValue(puzzle.getTotal());

                    switch (type)
                    {
                        case 105://유닛 공격력 증가
                            unitAtkRatioBonus    += value;
                            break;
                        case 106://유닛 방어력 증가
                            unitDefRatioBonus    += value;
                            break;
                        case 107://유닛 체력 증가
                            unitHpRatioBonus     += value;
                            break;
                        case 108://캐슬 공격력 증가
                            castleAtkRatioBonus  += value;
                            break;
                        case 111://캐슬 체력 증가
                            castleHpRatioBonus   += value;
                            break;
                        case 112://초당 자금 획득
                            makeMoneyRatioBonus  += value;
                            break;
                        case 115://캐슬 사거리 증가
                            castleRangeRatioBonus += value;
                            break;
                        default:
                            break;
                    }
                }

            }

            // The second puzzle id range, handled the same way as the first.
            for(int i = 1001; i < 1009; i++)
            {
                if (CollectionData.getPlayerPuzzle(i) != null)
                {
                    Puzzle puzzle = CollectionData.getPlayerPuzzle(i);
                    int type = puzzle.getModel().buf_type;
                    float value = puzzle.getModel().getBuffValue(puzzle.getTotal());

                    switch (type)
                    {
                        case 105://유닛 공격력 증가
                            unitAtkRatioBonus    += value;
                            break;
                        case 106://유닛 방어력 증가
                            unitDefRatioBonus    += value;
                            break;
                        case 107://유닛 체력 증가
                            unitHpRatioBonus += value;
                            break;
                        case 108://캐슬 공격력 증가
                            castleAtkRatioBonus  += value;
                            break;
                        case 111://캐슬 체력 증가
                            castleHpRatioBonus += value;
                            break;
                        case 112://초당 자금 획득
                            makeMoneyRatioBonus += value;
                            break;
                        case 115://캐슬 사거리 증가
                            castleRangeRatioBonus += value;
                            break;
                        default:
                            break;
                    }
                }
            }

            

            unitAtkFixedBonus   += playerResearchList[UNIT_ATK_FIX_ID].effect;
            unitDefRatioBonus   += playerResearchList[UNIT_DEF_RATIO_ID].effect;
            unitHpRatioBonus    += playerResearchList[UNIT_HP_RATIO_ID].effect;

            unitDefFixedBonus   += playerResearchList[UNIT_DEF_FIX_ID].effect;
            unitHpFixedBonus    += playerResearchList[UNIT_HP_FIX_ID].effect;
            #endregion
            //캐릭터 보너스
            if (PlayerData.player.main != 0)
            {
                CardModel charInfo = CardData.getModel(PlayerData.player.main);
                if (charInfo != null && charInfo.is_main > 0)
                {
                    int charBuffType = charInfo.buf_type;
                    float charBuffValue = charInfo.buf_value;


                    //본진 업그레이드 적용
                    switch (charBuffType)
                    {
                        case 11://마법공격력
                            magicAtkMainBonus += charBuffValue;
                            break;
                        case 12://화살공격력
                            bowAtkMainBonus += charBuffValue;
                            break;
                        case 13://검병체력
                            swordHpMainBonus += charBuffValue;
                            break;
                        case 14://방패체력
                            shieldHpMainBonus += charBuffValue;
                            break;
                        case 15://기마체력
                            horseHpMainBonus += charBuffValue;
                            break;
                        case 16://공성체력
                            carHpMainBonus += charBuffValue;
                            break;
                    }
                }
            }


            //상대방 연구 보정 초기화
            if(InterDefence.type == InterDefence.DefenceType.PVP)
            {

                pvpEnemyUnitAtkRatioBonus = 0;
                pvpEnemyUnitAtkFixedBonus = 0;
                pvpEnemyUnitHpRatioBonus = 0;
                pvpEnemyUnitHpFixedBonus = 0;
                pvpEnemyUnitDefRatioBonus = 0;
                pvpEnemyUnitDefFixedBonus = 0;

                pvpEnemyMagicAtkMainBonus = 0;
                pvpEnemyBowAtkMainBonus = 0;
                pvpEnemySwordHpMainBonus = 0;
                pvpEnemyShieldHpMainBonus = 0;
                pvpEnemyHorseHpMainBonus = 0;
                pvpEnemyCarHpMainBonus = 0;

                foreach (Research research in InterDefence.oppoResearchList)
                {
                    pvpEnemyResearchList.Add(research.research_id, ResearchData.getResearchModel(research.research_id, research.level));
                }

                for(int i = 1; i <= DEFENCE_RESEARCH_COUNT; i++)
                {
                    if(! pvpEnemyResearchList.ContainsKey(i))
                    {
                        pvpEnemyResearchList.Add(i, ResearchData.getResearchModel(i, 0));
                    }
                }

                // These five research effects are applied to the opponent's unit bonuses here.
                pvpEnemyUnitAtkRatioBonus   += pvpEnemyResearchList[UNIT_ATK_RATIO_ID].effect;
                pvpEnemyUnitDefRatioBonus   += pvpEnemyResearchList[UNIT_DEF_RATIO_ID].effect;
                pvpEnemyUnitHpRatioBonus    += pvpEnemyResearchList[UNIT_HP_RATIO_ID].effect;

                pvpEnemyUnitDefFixedBonus   += pvpEnemyResearchList[UNIT_DEF_FIX_ID].effect;
                pvpEnemyUnitHpFixedBonus    += pvpEnemyResearchList[UNIT_HP_FIX_ID].effect;

                // Same main-character rule as the player's: id 0 means none, and is_main must be
                // above 0.
                if (InterDefence.oppoInfo.char_main != 0)
                {
                    CardModel charInfo = CardData.getModel(InterDefence.oppoInfo.char_main);
                    if (charInfo != null && charInfo.is_main > 0)
                    {
                        int charBuffType = charInfo.buf_type;
                        float charBuffValue = charInfo.buf_value;


                        //본진 업그레이드 적용
                        switch (charBuffType)
                        {
                            case 11://마법공격력
                                pvpEnemyMagicAtkMainBonus += charBuffValue;
                                break;
                            case 12://화살공격력
                                pvpEnemyBowAtkMainBonus += charBuffValue;
                                break;
                            case 13://검병체력
                                pvpEnemySwordHpMainBonus += charBuffValue;
                                break;
                            case 14://방패체력
                                pvpEnemyShieldHpMainBonus += charBuffValue;
                                break;
                            case 15://기마체력
                                pvpEnemyHorseHpMainBonus += charBuffValue;
                                break;
                            case 16://공성체력
                                pvpEnemyCarHpMainBonus += charBuffValue;
                                break;
                        }
                    }
                }
            }
                
        }


    }

    /// <summary>
    /// 디펜스 START 시점에 호출함
    /// </summary>
    public static void start()
    {
        // Enters Play and refreshes the money display; outside tutorials it also starts the camera
        // behaviour for the mode.
        state = DefenceState.Play;
        DefenceUI.updateMoney(base1.money, base1.getMaxMoney());

        if (!InterDefence.isTutorial)
        {
            if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
            {
                getCamera().GetComponent <DCameraControl> ().initDefenceCameraMove();
            }
            else if (InterDefence.type == InterDefence.DefenceType.TOWER)
            {
                camera.GetComponent<DCameraControl>().initTowerCamMove();
            }
            else if (InterDefence.type == InterDefence.DefenceType.PVP)
            {
                // In PVP an empty side ends the battle at once. If both sides are empty both calls
                // run, and the later one leaves result at Win before the camera move still starts.
                if (base1.getUnitCount() == 0)
                {
                    setGameover(DefenceResult.Lose);
                }
                if (base2.getUnitCount() == 0)
                {
                    setGameover(DefenceResult.Win);
                }
                camera.GetComponent<DCameraControl>().initPvpCamMove();
            }
        }
    }

    /// <summary>
    /// 디펜스 전투가 끝난 시점에 호출됨
    /// </summary>
    /// <param name="result"></param>
    public static void setGameover(DefenceResult result)
    {
        // Restores normal time speed for the result screen. Win plays victory on base1's units and
        // any other result on base2's. Shots are cleared before Defence.defenceEnd receives the
        // result as its enum number.
        Time.timeScale = 1;
        state = DefenceState.Result;
        DefenceMain.result = result;
        
        if(result == DefenceResult.Win)
        {
            base1.playUnitVictory();
        }
        else
        {
            base2.playUnitVictory();
        }
        
        clearShotObject();
        Defence.defenceEnd((int)result);
        return;
    }

    /// <summary>
    /// 카드 사용 메소드
    /// </summary>
    /// <param name="isLeft"></param>
    /// <param name="card"></param>
    ///
    public static void useCard(bool isLeft, DefenceCard card)
    {
        // A targetId of 0 marks an empty card and does nothing.
        if (card.targetId == 0)
        {
            return;
        }

        // Army cards spawn a Unit on the chosen side. Cards of grade 5 or above add a stronger
        // summon effect, the cut scene and a grade aura.
        if (card.isArmy)
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "summon");
            DMBase targetBase = isLeft ? base1 : base2;

            // 실체 유닛 생성
            ArmyModel armyModel = CardData.getArmyModel(card.targetId);
            string image = armyModel.image;
            GameObject sp = DefenceObject.make(targetBase, image, false);
            DUnit un = new DUnit(armyModel, sp, targetBase, card, DUnit.UnitType.Unit);
            targetBase.addUnit(un);

            // 이미지 및 몇몇 값 세팅
            CardModel cm = CardData.getModel(card.targetId);
            if (cm.grade >= 5)
            {
                DefenceObject.showEffect(sp, "summon_unit_5", true);
                DefenceUI.cutScene.GetComponent<DefenceCutScene>().showCutScene(isLeft, armyModel);
                un.initAuraEffect("grade");
            }
            else
            {
                DefenceObject.showEffect(sp, "summon_unit", true);
            }

        }
        else
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "use_card");
            SkillModel skillInfo = CardData.getSkillModel(card.targetId, 0);
            DMBase targetBase = isLeft ? base1 : base2;
            // Constructing DSkill is all this branch does; the reference is not kept.
            DSkill skill = new DSkill(targetBase, skillInfo, card);
        }
    }

    /// <summary>
    /// 유닛생산
    /// </summary>
    /// <param name="baseUnit"></param>
    /// <param name="id"></param>
    /// <param name="level"></param>
    public static void produceUnit(DUnit baseUnit, int id, int level)
    {
        // Spawns one ProdUnit of the given id and level on the producer's base, just ahead of the
        // producer at its x plus 0.1. Ids of 0 or below do nothing.
        if (id <= 0)
        {
            return;
        }
        DefenceCard card = new DefenceCard(id, level, 0);
        ArmyModel armyModel = CardData.getArmyModel(id);
        string image = armyModel.image;
        GameObject sp = DefenceObject.produceUnit(baseUnit.getBase(), image,
                                                  baseUnit.spineObject.transform.position.x + 0.1f);
        DUnit un = new DUnit(armyModel, sp, baseUnit.getBase(), card, DUnit.UnitType.ProdUnit);
        baseUnit.getBase().addUnit(un);
    }

    
    /// <summary>
    /// Spawns onto base2 only, and returns early at MAX_OBJECT_NUM or for an empty card. A group
    /// spawns while curNum is below maxNum and entryStock is positive or -1. The value -1 is never
    /// decremented, so it never runs out; by contrast, entryStock 2 allows two spawns, after which
    /// 0 blocks further ones.
    /// </summary>
    public static void npcGenerate(DefenceCard card, GenGroup group)
    {
        if (isMaxObjectNum())
        {
            return;
        }

        bool isLeft = false;

        if (card.targetId == 0)
        {
            return;
        }
        
        if (card.isArmy)
        {
            if (group.curNum < group.maxNum)
            {
                if (group.entryStock > 0 || group.entryStock == -1)
                {
                    DMBase targetBase = isLeft ? base1 : base2;

                    ArmyModel armyModel = CardData.getArmyModel(card.targetId);
                    string image = armyModel.image;
                    GameObject sp = DefenceObject.make(targetBase, image, false);
                    DUnit un = new DUnit(armyModel, sp, targetBase, card, DUnit.UnitType.Unit);
                    DefenceScriptControl.unitGroup.Add(un, group);
                    targetBase.addUnit(un);

                    if (un.grade >= 5)
                    {
                        DefenceObject.showEffect(sp, "summon_unit_5", true);
                    }
                    else
                    {
                        DefenceObject.showEffect(sp, "summon_unit", true);
                    }


                    // On a boss arrival: the position is recalculated, the boss aura, effect and
                    // sound play, every non-building unit of the player's side is knocked back,
                    // and the camera zooms out.
                    if (card.isBoss)
                    {
                        un.calcUnitPosition(true);
                        un.initAuraEffect("boss");
                        DSkillEff skillEff = new DSkillEff(un.getBase(), 0);
                        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "boss");
                        skillEff.playEffectInstant(un.spineObject.transform.position + new Vector3(0, 0, -2), "boss_appear");
                        
                        //보스 등장시 상대 유닛들 넉백
                        for(DUnit oppoUnit = un.getBase().oppo.headUnit; oppoUnit != null; oppoUnit = oppoUnit.nextUnit)
                        {
                            if (!oppoUnit.isBuildingType())
                            {
                                // Half the gap between the two generation points; for example,
                                // genPoints of -20 and 20 give 20.
                                float distanceTOSlot = Mathf.Abs((base2.genPoint - base1.genPoint) / 2f);

                                oppoUnit.checkKnockback(distanceTOSlot, 3f, DUnit.knockbackType.Always);
                            }
                        }

                        camera.GetComponent<DCameraControl>().autoCameraZoomOutMid(0.2f);

                    }

                    // Each army spawn raises curNum and genCount by one and uses up one entryStock
                    // when that stock is limited.
                    group.curNum++;
                    group.genCount++;
                    if (group.entryStock > 0)
                    {
                        group.entryStock--;
                    }

                    
                    // In DEFENCE, units of grade 5 or above show the cut scene unless their group
                    // is a boss group, and boss cards keep their boss aura instead of the grade
                    // aura.
                    if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
                    {
                        CardModel cm = CardData.getModel(card.targetId);
                        if (cm.grade >= 5)
                        {
                            if (!group.isBoss)
                            {
                                DefenceUI.cutScene.GetComponent<DefenceCutScene>().showCutScene(isLeft, armyModel);
                                
                                if (!card.isBoss)
                                {
                                    un.initAuraEffect("grade");
                                }
                            }
                        }
                    }

                    // towerEntryCount is decremented once for each enemy slot bound to the card's
                    // group.
                    if (InterDefence.type == InterDefence.DefenceType.TOWER)
                    {
                        for(int i = 0; i < DefenceUI.enemySlots.Length; i++)
                        {
                            if(DefenceUI.enemySlots[i].GetComponent<DTowerEnemySlot>().genGroup == card.group)
                            {
                                targetBase.towerEntryCount--;
                            }
                        }
                        
                    }
                }
            }
        }

        else
        {
            // Skill cards obey the same curNum and entryStock checks, but they do not raise
            // curNum.
            if (group.curNum < group.maxNum)
            {
                if (group.entryStock > 0 || group.entryStock == -1)
                {
                    SkillModel skillInfo = CardData.getSkillModel(card.targetId, 0);
                    group.genCount++;
                    if (group.entryStock > 0)
                    {
                        group.entryStock--;
                    }
                    DMBase targetBase = isLeft ? base1 : base2;
                    DSkill skill = new DSkill(targetBase, skillInfo, card);
                }
            }
        }

    }

    
    // 성 업그레이드 실행 메소드
    internal static void doUpgrade(bool isLeft)
    {
        // Needs enough money for the cost and a castleLevel below maxLevel; otherwise nothing
        // happens, not even the tutorial action. The cost is read and subtracted before
        // castleLevel rises.
        DMBase targetBase = isLeft ? base1 : base2;
        if (targetBase.money >= targetBase.getUpgradeCost())
        {
            if(targetBase.castleLevel < targetBase.maxLevel)
            {
                if (InterDefence.isTutorial)
                {
                    DTutorialControl.tutorialAction(DTutorialControl.ActionType.Upgrade);
                }

                SoundManager.playDefenceEffect(SoundManager.Ch.UI, "use_moneyspeed");
                targetBase.money -= targetBase.getUpgradeCost();
                targetBase.castleLevel++;
                DefenceUI.updateUpgradeCost(targetBase);
                DefenceUI.updateLevelText(targetBase);
                // Switching the effect object off and back on re-enables it, so it plays again
                // even when it is already active.
                DefenceUI.upgradeEffObject.SetActive(false);
                DefenceUI.upgradeEffObject.SetActive(true);
            }
        }
    }

    
    /// <summary>
    /// Spawns a plain Unit of the given army id and level onto any base, with no summon effect and
    /// no group bookkeeping.
    /// </summary>
    public static void makeUnit(DMBase targetBase, int unitId, int level = 1)
    {
        ArmyModel armyModel = CardData.getArmyModel(unitId);
        string image = armyModel.image;

        DefenceCard defCard = new DefenceCard(unitId, level, 0);
        GameObject sp = DefenceObject.make(targetBase, image, false);
        DUnit un = new DUnit(armyModel, sp, targetBase, defCard, DUnit.UnitType.Unit);
        targetBase.addUnit(un);
    }

    /// <summary>
    /// 유닛 사망 메소드
    /// </summary>
    /// <param name="unit"></param>
    public static void kill(DUnit unit)
    {
        // Castles are never faded out or destroyed by this method.
        if (unit.unitType == DUnit.UnitType.Castle)
        {
            return;
        }

        mb.StartCoroutine(unitKill(unit));
    }

    /// <summary>
    /// Fades every slot's alpha from 1 at 2 per second, about half a second or roughly 30 frames at
    /// 60 fps. It then shows a ghost for non-building units and destroys the unit. The position is
    /// captured before the fade, and bosses dim the background for the whole fade.
    /// </summary>
    static IEnumerator unitKill(DUnit unit)
    {
        if (unit.isBoss)
        {
            DefenceBGControl.coverShow();
        }

        Vector3 pos = unit.spineObject.transform.position;
        
        float alpha = 1;
        while (alpha > 0)
        {
            foreach(Spine.Slot slot in ((unit.sa as SkeletonAnimation).skeleton.Slots))
            {
                slot.A= alpha;
            }
            alpha -= Time.deltaTime * 2;
            yield return (null);
        }
        

        if (!unit.isBuildingType())
        {
            DSkillEff skillEff = new DSkillEff(unit.getBase(), 0);
            skillEff.playGhostSpine(unit, pos);
        }

        if (unit.isBoss)
        {
            DefenceBGControl.coverHide();
        }

        unit.destroyUnit();
        unit = null;
    }

    /// <summary>
    /// 피격 이펙트
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="isCrit"></param>
    public static void hitEffect(DUnit unit, bool isCrit)
    {
        mb.StartCoroutine(blankEff(unit, isCrit));
    }

    /// <summary>
    /// Critical hits drop green and blue to 0 and raise them back at 4 per second, giving a red
    /// flash of about 0.25 s. Normal hits set all three colour channels to 0.5 and raise them at 2
    /// per second, which also takes about 0.25 s. Afterwards every slot, alpha included, is set
    /// back to 1 if the animation still exists.
    /// </summary>
    static IEnumerator blankEff(DUnit unit, bool isCrit)
    {
        if(unit != null && unit.sa != null)
        {
            if (isCrit)
            {
                float color = 0;
                while (color < 1f)
                {
                    foreach (Spine.Slot slot in ((unit.sa as SkeletonAnimation).skeleton.Slots))
                    {
                        slot.G = color;
                        slot.B = color;
                    }
                    yield return null;
                    color += Time.deltaTime * 4;
                }
            }
            else
            {
                float color = 0.5f;
                while (color < 1f)
                {
                    foreach (Spine.Slot slot in ((unit.sa as SkeletonAnimation).skeleton.Slots))
                    {
                        slot.R = color;
                        slot.G = color;
                        slot.B = color;
                    }
                    yield return null;

                    color += Time.deltaTime * 2;
                }
            }
            

            if (unit.sa != null)
            {
                foreach (Spine.Slot slot in ((unit.sa as SkeletonAnimation).skeleton.Slots))
                {
                    slot.R = 1;
                    slot.G = 1;
                    slot.B = 1;
                    slot.A = 1;
                }
            }
            
        }
    }

    
    /// <summary>
    /// Takes the card from DefenceDeck at idx, and a null card means nothing is played. Otherwise
    /// the slot effect restarts and the card is used on the player's side.
    /// </summary>
    public static void playHand(int idx)
    {
        DefenceCard card = DefenceDeck.playHand(idx);
        if (card == null)
        {
            return;
        }
        DefenceUI.slotEffObject[idx].SetActive(false);
        DefenceUI.slotEffObject[idx].SetActive(true);

        useCard(true, card);
    }

    /// <summary>
    /// Per-frame tick: both bases first, then the timer. Deck and money only update in DEFENCE and
    /// TOWER; in a tutorial, isMoneyLock halts money while the deck keeps updating.
    /// </summary>
    public static void update(float time)
    {
        base1.update(time);
        base2.update(time);

        updateTime(time);

        if (InterDefence.type == InterDefence.DefenceType.DEFENCE || InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            if (InterDefence.isTutorial)
            {
                DefenceDeck.update(time);
                if (!isMoneyLock)
                {
                    updateMoney(time);
                }
            }
            else
            {
                DefenceDeck.update(time);
                updateMoney(time);
            }
        }
    }

    /// <summary>
    /// 디펜스 시간
    /// </summary>
    /// <param name="time"></param>
    public static void updateTime(float time)
    {
        // While time remains, curTime grows by the frame time and the UI gets the remaining
        // seconds; with maxTime 180 and curTime 179.9, it shows 0.1. Once curTime reaches maxTime,
        // defenceType 1, 3 or 4 loses and defenceType 2 wins, while any other type gets no
        // timeout.
        if (maxTime > curTime)
        {
            curTime += time;
            DefenceUI.updateTime(maxTime - curTime);
            if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
            {
                // Upgrade and castle-attack UI checks run only in DEFENCE and only while time
                // remains.
                DefenceUI.checkUpgrade(base1);
                DefenceUI.checkCastleAttack(base1);
            }
        }
        else
        {
            if (InterDefence.defenceType == 1 || InterDefence.defenceType == 3 || InterDefence.defenceType == 4)
            {
                setGameover(DefenceResult.Lose);
            }
            else if (InterDefence.defenceType == 2)
            {
                setGameover(DefenceResult.Win);
            }
        }
    }

    /// <summary>
    /// Only DEFENCE earns money over time. Money is added while it is below the maximum, so one
    /// frame can carry it past that maximum: with a maximum of 100, money 99.5, MPS 10 and a 0.1 s
    /// frame, money becomes 100.5. The display is refreshed on every call.
    /// </summary>
    private static void updateMoney(float time)
    {
        // 돈 지급(디펜스 타입인 경우만 시간에 따라 돈이 충전되게 한다)
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            if (InterDefence.isTutorial)
            {
                if (base1.money < base1.getMaxMoney())
                {
                    base1.money += time * base1.getMPS();
                }
            }
            else
            {
                if (base1.money < base1.getMaxMoney())
                {
                    base1.money += time * base1.getMPS();
                }
            }
        }
        DefenceUI.updateMoney(base1.money, base1.getMaxMoney());
    }

    /// <summary>
    /// Positive values shrink the orthographic size and so zoom in; the call is ignored while
    /// DCameraControl is locked.
    /// </summary>
    public static void scale(float value)
    {
        if (getCamera().GetComponent<DCameraControl>().isLock() == true)
        {
            return;
        }
        camera.orthographicSize -= value;
        adjustCamera();
    }

    /// <summary>
    /// Moves the camera horizontally by value and then clamps it; the call is ignored while
    /// DCameraControl is locked.
    /// </summary>
    public static void translate(float value)
    {
        if (getCamera().GetComponent<DCameraControl>().isLock() == true)
        {
            return;
        }
        Vector3 pos = camera.transform.position;
        pos.x += value;
        camera.transform.position = pos;
        adjustCamera();
    }

    /// <summary>
    /// In PVP during Play, the view centres on the midpoint of the two bases' tail units, so both
    /// bases need a tail unit. The local size is clamped to DefenceBGControl's bounds, and the
    /// half-width is taken as size times 16/9. x is then kept so both view edges stay within
    /// ±maxCameraX: size 5 gives a half-width of 8.89, so with maxCameraX 30, x stays between
    /// -21.11 and 21.11.
    /// </summary>
    public static void adjustCamera()
    {
        float size = camera.orthographicSize;
        Vector3 pos = camera.transform.position;
        if (InterDefence.type == InterDefence.DefenceType.PVP && state == DefenceState.Play)
        {
            pos.x = (base1.tailUnit.spineObject.transform.position.x + base2.tailUnit.spineObject.transform.position.x) / 2;
        }



        if (size > DefenceBGControl.maxCameraSize)
        {
            size = DefenceBGControl.maxCameraSize;
            camera.orthographicSize = size;
        }
        else if (size < DefenceBGControl.minCameraSize)
        {
            size = DefenceBGControl.minCameraSize;
            camera.orthographicSize = 5;
        }
        float camWidth = (size * 16f) / 9f;


        if ((pos.x) + camWidth > DefenceBGControl.maxCameraX)
        {
            pos.x = DefenceBGControl.maxCameraX - camWidth;
        }
        else if ((pos.x) - camWidth < -DefenceBGControl.maxCameraX)
        {
            pos.x = -DefenceBGControl.maxCameraX + camWidth;
        }
        // Height follows size and uiHeightRatio, depth is fixed at -5, and the background is
        // adjusted to the final size and x.
        camera.transform.position = new Vector3(pos.x, (size) - (size * DefenceBGControl.uiHeightRatio), -5);

        DefenceBGControl.bgAdjust(size, pos.x);
    }

    /// <summary>
    /// Shakes the camera by 0.3 on x and y for 0.3 seconds through iTween.
    /// </summary>
    public static void cameraShake()
    {
        iTween.ShakePosition(camera.gameObject, new Vector3(0.3f, 0.3f, 0), 0.3f);
    }
}
