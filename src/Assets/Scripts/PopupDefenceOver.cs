/*
 * Drives the battle-scene popups: the intro banner or PvP versus screen before a battle, and the
 * win or lose result screens afterwards, with experience or grade bars, play points, reward slots,
 * the roulette and the exit buttons. prepare() must run first: it looks up the UI objects by scene
 * path, hides them and seeds the bars, and every later method works on these static references.
 * Timed steps are chained through resultInvoke coroutines on the single instance, which wait on a
 * static clock that Update advances only while DefenceMain is in its Prepare or Result state. Flow
 * enters through showDefenceStart, which ends in DefenceMain.start, and through showGameOver,
 * which ends at button handlers that restart the battle or return to the main scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupDefenceOver : MonoBehaviour
{
    /// <summary>
    /// Number of unit slots per side on the PvP versus screen; it sizes warPlayer1Char and
    /// warPlayer2Char and bounds the loops that fill them, one slot per unit class in the order
    /// Sword, Shield, Bow, Car.
    /// </summary>
    const int PVP_START_UNIT_NUM = 4;

    public static GameObject loadingBlack;
    /// <summary>
    /// Target fill of the experience or grade bar in bar units, where each whole unit is one level
    /// or grade gained; showLevelUp stores the leftover here so hideLevelUp can replay the bar with
    /// it.
    /// </summary>
    static float expRatio;
    static float lastRatio;
    private static GameObject popupDefenceResult;
    private static GameObject startBg;
    private static GameObject startText;
    private static GameObject startTextBg;
    private static GameObject startIcon;
    /// <summary>
    /// Set in Start; every static method that schedules a timed step runs the coroutine on this
    /// component, so Start must have run before any show method is called.
    /// </summary>
    public static PopupDefenceOver instance;

    private static GameObject PopupWin;
    private static GameObject PopupLose;

    private static GameObject PopupWarStart;
    private static GameObject warStartBg;
    private static GameObject warStartPlayer1;
    private static GameObject warStartPlayer2;
    private static GameObject[] warPlayer1Char;
    private static GameObject[] warPlayer2Char;

    private static GameObject PopupWarEnd;
    private static GameObject warGradeImage;
    private static GameObject warGradeText;
    private static GameObject warExpObj;
    private static GameObject warImageExp;
    private static GameObject warTextExp;
    private static GameObject warRewardSlot;
    private static GameObject warTextNotice;
    private static GameObject warExpNotice;
    private static GameObject warWinButton;
    private static GameObject warLoseButton;

    private static GameObject levelupObj;

    private static GameObject PopupTowerEnd;
    private static GameObject towerWinButton;
    /// <summary>
    /// Exactly three tower reward slots; setTowerReward fills indices 0 to 2 from the first three
    /// rewards.
    /// </summary>
    private static GameObject[] towerRewardSlot = new GameObject[3];


    //승리
    private static GameObject WinBlackBG;
    private static GameObject WinExp;
    private static GameObject TextName;
    private static GameObject TextLevel;
    private static GameObject TextNotice;
    private static GameObject ExpNotice;
    private static GameObject ImageExp;
    private static GameObject textExp;

    // total point
    private static GameObject pointObj;
    private static GameObject pointIcon;
    private static GameObject pointBg;
    private static GameObject pointText;
        
    private static GameObject WinReward;
    /// <summary>
    /// True when setReward received seven rewards: three slots are used and two are revealed before
    /// the roulette. With six rewards only two slots are used. playWinNext, afterRoulette and
    /// buttonAppear all branch on it.
    /// </summary>
    private static bool isFirst = false;
    private static GameObject[] rewardSlots = new GameObject[3];
    private static GameObject Roulette;
    private static GameObject winButtons;
    private static GameObject tutorialWinButtons;    
    private static GameObject tutorialLoseButtons;
    //패배
    private static GameObject LoseBlackBG;
    private static GameObject TextAdvice;
    private static GameObject AdviceBG;
    private static GameObject LoseButtons;


    /// <summary>
    /// Local clock in seconds that resultInvoke waits on. Update adds Time.deltaTime only in the
    /// Prepare and Result states, so every resultInvoke delay pauses while the game is in any other
    /// state. It is only ever added to, never reset.
    /// </summary>
    static float time = 0;

    static string userName;    
    static int userLevel = 0;
    /// <summary>
    /// Level shown before the result animation; InitGameOver prints it and showLevelUp increments
    /// it once per full bar.
    /// </summary>
    public static int userOrgLevel;

    /// <summary>
    /// Grade at prepare time for the active war half (grade1 in state 1, grade2 in state 3,
    /// otherwise 0); the grade image and text start from it and showLevelUp increments it for each
    /// full bar in PvP.
    /// </summary>
    public static int userOrgGrade;
    /// <summary>
    /// Grade after the battle, read in InitGameOver; its difference from userOrgGrade is the number
    /// of full bars NoticeAppear adds to the PvP ratio.
    /// </summary>
    static int userGrade;    

    static float userCurExp;
    static float userNeedExp;
    static float userGainExp;

    private AudioClip winSound;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Must run before any show method. The order of the calls matters: initDefenceResult assigns
    /// Roulette, which the last line uses, and initWarResult calls setStageText, which needs
    /// startText from initDefenceStart.
    /// </summary>
    public static void prepare()
    {
        popupDefenceResult = GameObject.Find("캔버스/결과창");
        loadingBlack = GameObject.Find("캔버스/로딩암막");
                
        initDefenceStart();
        initDefenceResult();

        initWarStart();
        initWarResult();
                
        initTowerStart();
        initTowerResult();

        initLevelUp();

        Roulette.GetComponent<RouletteManager>().prepare();
    }
//----------------------------------------------승리패-------------------------------------------------//
    private static void initDefenceStart()
    {
        startBg = GameObject.Find("캔버스/시작창/암막");
        startBg.SetActive(false);

        startText = GameObject.Find("캔버스/시작창/제목");
        startText.SetActive(false);

        startTextBg = GameObject.Find("캔버스/시작창/백판");
        startTextBg.SetActive(false);

        startIcon = GameObject.Find("캔버스/시작창/장식");
        // Alpha 0 with zero duration hides the icon at once while keeping it active, so
        // showStartIcon can later fade it in with CrossFadeAlpha.
        startIcon.GetComponent<Image>().CrossFadeAlpha(0, 0, true);
    }

    private static void initDefenceResult()
    {
        initDefenceWin();
        initDefenceLose();
    }

    private static void initTowerStart()
    {
    }

    private static void initTowerResult()
    {
        PopupTowerEnd = GameObject.Find("캔버스/결과창/승리창/타워 승리창");

        towerWinButton = GameObject.Find("캔버스/결과창/승리창/타워 승리창/승리창 버튼");

        // Slots are found by child names numbered 1 to 3 and emptied, so nothing shows in them
        // before setTowerReward fills them.
        for (int i = 0 ; i < 3 ; i++)
        {
            towerRewardSlot[i] = GameObject.Find("캔버스/결과창/승리창/타워 승리창/보상" + (i+1));
            towerRewardSlot[i].GetComponent<DefenceRewardSlot>().hideRewardSlot();
        }
        
        PopupTowerEnd.SetActive(false);
        towerWinButton.SetActive(false);
    }

    private static void initWarStart()
    {
        PopupWarStart = GameObject.Find("캔버스/전쟁시작창");

        warStartBg = GameObject.Find("캔버스/전쟁시작창/암막");
        
        warStartPlayer1 = GameObject.Find("캔버스/전쟁시작창/플레이어1");
        warStartPlayer2 = GameObject.Find("캔버스/전쟁시작창/플레이어2");

        warPlayer1Char = new GameObject[PVP_START_UNIT_NUM];
        warPlayer2Char = new GameObject[PVP_START_UNIT_NUM];

        // Each side gets PVP_START_UNIT_NUM Spine slots found as Unit_01 to Unit_04; their colour
        // alpha is set to 0 so an unfilled slot stays invisible, and setWarStart raises alpha to 1
        // only for the slots it fills.
        for (int i = 0; i < PVP_START_UNIT_NUM; i++)
        {
            warPlayer1Char[i] = warStartPlayer1.transform.Find("유닛레이어/Unit_0" + (i + 1)).gameObject;
            // Color is a value type, so the copy is changed and then written back through the
            // property; editing the returned value alone would not reach the component.
            Color color = warPlayer1Char[i].GetComponent<Spine.Unity.SkeletonGraphic>().color;
            color.a = 0;
            warPlayer1Char[i].GetComponent<Spine.Unity.SkeletonGraphic>().color = color;
            warPlayer2Char[i] = warStartPlayer2.transform.Find("유닛레이어/Unit_0" + (i + 1)).gameObject;
            color = warPlayer2Char[i].GetComponent<Spine.Unity.SkeletonGraphic>().color;
            color.a = 0;
            warPlayer2Char[i].GetComponent<Spine.Unity.SkeletonGraphic>().color = color;
        }
        // Stays hidden until showDefenceStart opens it for PVP.
        PopupWarStart.SetActive(false);
    }

    /// <summary>
    /// Finds and hides the PvP win panel parts and, outside test maps, records the pre-battle level
    /// and grade and sizes the grade bar to the current progress.
    /// </summary>
    private static void initWarResult()
    {
        PopupWarEnd = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창");

        warExpObj = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/경험치 백판");
        warTextNotice = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/경험치 알림/획득 경험치");
        warExpNotice = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/경험치 알림/경험치 획득량");
        warImageExp = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/경험치 백판/경험치 게이지");

        warRewardSlot = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/전쟁 보상");
        warTextExp = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/경험치 백판/경험치 텍스트");
        warWinButton = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/승리창 버튼");

        warGradeImage = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/승리장식");        
        warGradeText = GameObject.Find("캔버스/결과창/승리창/전쟁 승리창/전쟁등급");

        warLoseButton = GameObject.Find("캔버스/결과창/패배창/전쟁 패배 버튼");

        warLoseButton.SetActive(false);

        warExpObj.SetActive(false);
        warTextNotice.SetActive(false);
        warExpNotice.SetActive(false);

        warTextExp.SetActive(false);
        warImageExp.SetActive(false);
        
        warWinButton.SetActive(false);

        warRewardSlot.GetComponent<DefenceRewardSlot>().hideRewardSlot();

        if (!InterDefence.map.isTest)
        {
            setStageText(InterDefence.stageName);

            // Saved before any result is shown so InitGameOver and showLevelUp can count level-ups
            // from it.
            userOrgLevel = PlayerData.player.level;

            if (WarData.war != null)
            {
                // War state 1 uses the first grade and point fields, state 3 the second; any other
                // state starts from grade 0 and leaves the bar ratio at 0.
                if (WarData.war.state == 1)
                {
                    userOrgGrade = WarData.player_war.grade1;
                    userGrade = userOrgGrade;
                }
                else if (WarData.war.state == 3)
                {
                    userOrgGrade = WarData.player_war.grade2;
                    userGrade = userOrgGrade;
                }
                else
                {
                    userOrgGrade = 0;
                    userGrade = userOrgGrade;
                }

                float ratio = 0;

                if (WarData.war.state == 1)
                {
                    // Progress within the grade: with a previous threshold of 100, a next
                    // threshold of 300 and point1 160, current is 60, need is 200, and the bar
                    // scale becomes 0.3.
                    float current = (WarData.player_war.point1 - WarData.getPrevExp(userOrgGrade));
                    float need = (WarData.getNextExp(userOrgGrade) - WarData.getPrevExp(userOrgGrade));
                    // When the two thresholds coincide, next_grade_point1 is used as the divisor
                    // instead, so the ratio is not divided by zero.
                    if (need == 0) need = WarData.player_war.next_grade_point1;

                    ratio = current / need;
                }
                else if (WarData.war.state == 3)
                {
                    float current = (WarData.player_war.point2 - WarData.getPrevExp(userOrgGrade));
                    float need = (WarData.getNextExp(userOrgGrade) - WarData.getPrevExp(userOrgGrade));
                    if (need == 0) need = WarData.player_war.next_grade_point2;

                    ratio = current / need;
                }

                // Negative progress, such as points below the previous threshold, is clamped so
                // the bar never gets a negative width.
                if (ratio < 0) ratio = 0;

                // The gauge fills by its x scale, 0 empty and 1 full; y and z are kept.
                warImageExp.transform.localScale = new Vector3(ratio, warImageExp.transform.localScale.y, warImageExp.transform.localScale.z);
            }
        }

        PopupWarEnd.SetActive(false);
    }

    /// <summary>
    /// Finds the defence win panel parts, makes the fade targets transparent and hides the rest,
    /// empties the three reward slots, and outside test maps sets the experience gauge to the
    /// pre-result progress.
    /// </summary>
    private static void initDefenceWin()
    {
        PopupWin = GameObject.Find("캔버스/결과창/승리창");
        WinBlackBG = GameObject.Find("캔버스/결과창/승리창/암막");
        WinExp = GameObject.Find("캔버스/결과창/승리창/경험치 창");
        TextName = GameObject.Find("캔버스/결과창/승리창/경험치 창/플레이어 이름");
        TextLevel = GameObject.Find("캔버스/결과창/승리창/경험치 창/레벨 백판/레벨 텍스트");
        TextNotice = GameObject.Find("캔버스/결과창/승리창/경험치 창/경험치 알림/획득 경험치");
        ExpNotice = GameObject.Find("캔버스/결과창/승리창/경험치 창/경험치 알림/경험치 획득량");
        ImageExp = GameObject.Find("캔버스/결과창/승리창/경험치 창/경험치 백판/경험치 게이지");
        textExp = GameObject.Find("캔버스/결과창/승리창/경험치 창/경험치 백판/경험치 텍스트");
        
        pointObj = GameObject.Find("캔버스/결과창/승리창/경험치 창/플레이포인트");
        pointBg = GameObject.Find("캔버스/결과창/승리창/경험치 창/플레이포인트/백판");
        pointText = GameObject.Find("캔버스/결과창/승리창/경험치 창/플레이포인트/텍스트");
        pointIcon = GameObject.Find("캔버스/결과창/승리창/경험치 창/플레이포인트/아이콘");
        pointObj.SetActive(false);

        WinReward = GameObject.Find("캔버스/결과창/승리창/보상 창");
        Roulette = GameObject.Find("캔버스/결과창/승리창/보상 창/룰렛");
        winButtons = GameObject.Find("캔버스/결과창/승리창/보상 창/승리창 버튼");
        tutorialWinButtons = GameObject.Find("캔버스/결과창/승리창/보상 창/튜토리얼 승리창 버튼");
        tutorialLoseButtons = GameObject.Find("캔버스/결과창/패배창/튜토리얼 패배창 버튼");

        PopupWin.SetActive(false);
        // Zero-duration fades make these invisible at once while active; startBlack, NameAppear
        // and LevelAppear later fade them back to alpha 1.
        WinBlackBG.GetComponent<Image>().CrossFadeAlpha(0, 0, true);
        WinExp.SetActive(false);
        TextName.GetComponent<Text>().CrossFadeAlpha(0, 0, true);
        TextLevel.GetComponent<Text>().CrossFadeAlpha(0, 0, true);
        TextNotice.SetActive(false);
        ExpNotice.SetActive(false);
        textExp.SetActive(false);

        WinReward.SetActive(false);
        Roulette.SetActive(false);
        winButtons.SetActive(false);
        tutorialWinButtons.SetActive(false);
        tutorialLoseButtons.SetActive(false);

        for (int i = 0 ; i < 3 ; i++)
        {
            rewardSlots[i] = GameObject.Find("캔버스/결과창/승리창/보상 창/보상" + (i+1));
            rewardSlots[i].GetComponent<DefenceRewardSlot>().hideRewardSlot();
        }


        if (!InterDefence.map.isTest)
        {
            // Progress inside the current level: exp 150 with prev_exp 100 and next_exp 300 gives
            // 50 / 200 = 0.25. The cast makes the division floating-point.
            float ratio = (float)(PlayerData.player.exp - PlayerData.player.prev_exp) / (PlayerData.player.next_exp - PlayerData.player.prev_exp);
            if (ratio < 0) ratio = 0;
            // 현재 경험치 바 세팅
            ImageExp.transform.localScale = new Vector3(ratio, ImageExp.transform.localScale.y, ImageExp.transform.localScale.z);      
        }
    }

    /// <summary>
    /// Finds and hides the lose panel parts; the overlay and tip box are faded to alpha 0 so
    /// loseBgAppear and loseImageAppear can fade them in.
    /// </summary>
    private static void initDefenceLose()
    {
        PopupLose = GameObject.Find("캔버스/결과창/패배창");

        PopupLose.SetActive(false);

        LoseBlackBG = GameObject.Find("캔버스/결과창/패배창/암막");
        LoseBlackBG.GetComponent<Image>().CrossFadeAlpha(0, 0, true);

        TextAdvice = GameObject.Find("캔버스/결과창/패배창/팁 글상자/팁 텍스트");
        TextAdvice.SetActive(false);

        AdviceBG = GameObject.Find("캔버스/결과창/패배창/팁 글상자");
        AdviceBG.GetComponent<Image>().CrossFadeAlpha(0, 0, true);
        AdviceBG.SetActive(false);

        LoseButtons = GameObject.Find("캔버스/결과창/패배창/패배창 버튼");
        LoseButtons.SetActive(false);
    }

    private static void initLevelUp()
    {
        levelupObj = GameObject.Find("캔버스/결과창/레벨업");
        levelupObj.SetActive(false);
    }

    /// <summary>
    /// Fills the result texts from player or war data; it must run before NoticeAppear, which reads
    /// userLevel, userCurExp, userNeedExp, userGainExp and userGrade set here.
    /// </summary>
    public static void InitGameOver()
    {
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            userName = PlayerData.player.name;
            userLevel = PlayerData.player.level;
            // Experience is measured from the current level's floor: exp 150, prev_exp 100,
            // next_exp 300 and org_exp 120 give 50/200 on the bar text and a gain of +30.
            userCurExp = PlayerData.player.exp - PlayerData.player.prev_exp;
            userNeedExp = PlayerData.player.next_exp - PlayerData.player.prev_exp;
            userGainExp = PlayerData.player.exp - PlayerData.player.org_exp;

            TextName.GetComponent<Text>().text = userName;
            // Shows the level recorded in initWarResult, not the new one, so showLevelUp can count
            // up from it.
            TextLevel.GetComponent<Text>().text = "LV. " + userOrgLevel.ToString();

            // A next_exp of -1 makes the text read MAX instead of a fraction.
            if (PlayerData.player.next_exp != -1)
            {
                textExp.GetComponent<Text>().text = userCurExp + "/" + userNeedExp;
            }
            else
            {
                textExp.GetComponent<Text>().text = "MAX";
            }
            ExpNotice.GetComponent<Text>().text = "+" + userGainExp;
        }
        else if (InterDefence.type == InterDefence.DefenceType.PVP)
        {
            // States 1 and 2 read the first war fields and states 3 and 4 the second; any other
            // state leaves the PvP texts unchanged.
            if (WarData.war.state == 1 || WarData.war.state == 2)
            {
                userGrade = WarData.player_war.grade1;

                // The image and number start at the pre-battle grade; showLevelUp loads the next
                // image for each grade gained.
                TextureLoader.request("BattleGrade", userOrgGrade.ToString(), setGradeImage, warGradeImage, "png");
                warGradeText.GetComponent<Text>().text = userOrgGrade.ToString();

                int prevExp = WarData.getPrevExp(userGrade);
                int needExp = WarData.getNextExp(userGrade);
                int currentExp = WarData.player_war.point1;

                // Progress is measured against the new grade's thresholds, while the gain is
                // point1 minus prev_point1: thresholds 200 and 500 with point1 260 and prev_point1
                // 180 give 60/300 and +80.
                userCurExp = currentExp - prevExp;
                userNeedExp = needExp - prevExp;
                userGainExp = WarData.player_war.point1 - WarData.player_war.prev_point1;
                warTextExp.GetComponent<Text>().text = userCurExp + "/" + userNeedExp;
                warExpNotice.GetComponent<Text>().text = "+" + userGainExp;
            }
            else if (WarData.war.state == 3 || WarData.war.state == 4)
            {
                userGrade = WarData.player_war.grade2;

                TextureLoader.request("BattleGrade", userOrgGrade.ToString(), setGradeImage, warGradeImage, "png");
                warGradeText.GetComponent<Text>().text = userOrgGrade.ToString();

                int prevExp = WarData.getPrevExp(userGrade);
                int needExp = WarData.getNextExp(userGrade);
                int currentExp = WarData.player_war.point2;

                userCurExp = currentExp - prevExp;
                userNeedExp = needExp - prevExp;
                userGainExp = WarData.player_war.point2 - WarData.player_war.prev_point2;
                warTextExp.GetComponent<Text>().text = userCurExp + "/" + userNeedExp;
                warExpNotice.GetComponent<Text>().text = "+" + userGainExp;
            }
        }
    }
    /// <summary>
    /// Callback for TextureLoader.request: the object passed with the request is the GameObject
    /// whose RawImage receives the loaded texture.
    /// </summary>
    static void setGradeImage(Texture2D tex, object obj)
    {
        GameObject go = obj as GameObject;
        go.GetComponent<RawImage>().texture = tex;
    }

    /// <summary>
    /// Builds the PvP versus screen: copies each side's cards except card_id 0, sorts them by
    /// grade, picks one card per unit class for up to four slots, loads each chosen card's Spine
    /// image and makes that slot visible, then writes the player name labels.
    /// </summary>
    public static void setWarStart()
    {
        if (!InterDefence.map.isTest)
        {
            List<Card> player1Cards = new List<Card>();
            List<Card> player2Cards = new List<Card>();

            for (int i = 0; i < InterDefence.playerCardList.Count; i++)
            {
                // Only level and card_id are copied into a new Card, so findUnitCard can remove
                // entries from these local lists while InterDefence's lists keep their entries.
                Card tempCard = new Card();
                tempCard.level = InterDefence.playerCardList[i].level;
                tempCard.card_id = InterDefence.playerCardList[i].card_id;

                if (tempCard.card_id == 0) // 영웅   
                    continue;
                player1Cards.Add(tempCard);
            }

            for (int i = 0; i < InterDefence.oppoCardList.Count; i++)
            {
                Card tempCard = new Card();
                tempCard.level = InterDefence.oppoCardList[i].level;
                tempCard.card_id = InterDefence.oppoCardList[i].card_id;

                if (tempCard.card_id == 0)// 영웅  
                    continue;
                player2Cards.Add(tempCard);

            }

            // Sorting first makes findUnitCard pick the highest-grade card of each class and fall
            // back to the highest-grade remaining card.
            cardSortByGrade(player1Cards);
            cardSortByGrade(player2Cards);

            // Slot i asks for Sword, Shield, Bow and Car in turn. Each pick removes a card, so
            // with two cards only slots 0 and 1 are filled, the loop stops at the empty list, and
            // slots 2 and 3 stay transparent.
            for (int i = 0; i < PVP_START_UNIT_NUM; i++)
            {
                // This check also means findUnitCard is only called with a non-empty list, which
                // its fallback to cards[0] needs.
                if (player1Cards.Count == 0) break;
                DUnit.UnitClass uniClass;
                switch (i)
                {
                    case 0:
                        uniClass = DUnit.UnitClass.Sword;
                        break;
                    case 1:
                        uniClass = DUnit.UnitClass.Shield;
                        break;
                    case 2:
                        uniClass = DUnit.UnitClass.Bow;
                        break;
                    case 3:
                        uniClass = DUnit.UnitClass.Car;
                        break;
                    default:
                        uniClass = DUnit.UnitClass.Sword;
                        break;
                }

                Card card = findUnitCard(player1Cards, uniClass);
                setWarStartUnit(warPlayer1Char[i], card.getImage());
                // Raising alpha to 1 reveals the slot hidden in initWarStart.
                Color color = warPlayer1Char[i].GetComponent<Spine.Unity.SkeletonGraphic>().color;
                color.a = 1.0f;
                warPlayer1Char[i].GetComponent<Spine.Unity.SkeletonGraphic>().color = color;
            }

            for (int i = 0; i < PVP_START_UNIT_NUM; i++)
            {
                if (player2Cards.Count == 0) break;
                DUnit.UnitClass uniClass;
                switch (i)
                {
                    case 0:
                        uniClass = DUnit.UnitClass.Sword;
                        break;
                    case 1:
                        uniClass = DUnit.UnitClass.Shield;
                        break;
                    case 2:
                        uniClass = DUnit.UnitClass.Bow;
                        break;
                    case 3:
                        uniClass = DUnit.UnitClass.Car;
                        break;
                    default:
                        uniClass = DUnit.UnitClass.Sword;
                        break;
                }

                Card card = findUnitCard(player2Cards, uniClass);
                setWarStartUnit(warPlayer2Char[i], card.getImage());
                Color color = warPlayer2Char[i].GetComponent<Spine.Unity.SkeletonGraphic>().color;
                color.a = 1.0f;
                warPlayer2Char[i].GetComponent<Spine.Unity.SkeletonGraphic>().color = color;
            }

            string player1Name = "[Lv." + PlayerData.player.level + "]" + PlayerData.player.name;
            string player2Name = "[Lv " + InterDefence.oppoInfo.level + "]" + InterDefence.oppoInfo.name;
            // The name labels are child Text objects of the player panels, found by name.
            warStartPlayer1.transform.Find("플레이어1").GetComponent<Text>().text = player1Name;
            warStartPlayer2.transform.Find("플레이어2").GetComponent<Text>().text = player2Name;
        }
        else
        {
            // On test maps no cards are placed, and fixed names go to a Text on the player panel
            // objects themselves rather than on their children.
            string player1Name = "PLAYER1";
            string player2Name = "PLAYER2";
            warStartPlayer1.GetComponent<Text>().text = player1Name;
            warStartPlayer2.GetComponent<Text>().text = player2Name;
        }
    }

    /// <summary>
    /// Returns and removes the first card whose army type maps to unitClass; if none matches,
    /// returns and removes cards[0]. The list must not be empty. Removing the card means later
    /// calls for other slots skip it, so one card never fills two slots.
    /// </summary>
    public static Card findUnitCard(List<Card> cards, DUnit.UnitClass unitClass)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            string armyType = cards[i].getArmyType();
            if (DUnit.getClassByString(armyType) == unitClass)
            {
                Card card = cards[i];
                cards.Remove(card);
                return card;
            }
        }

        // 클래스 없으면 첫번째꺼 반환
        Card card1 = cards[0];
        cards.Remove(card1);
        return card1;
    }

    /// <summary>
    /// Bubble sort into descending grade order in place: each pass moves the lowest remaining grade
    /// to the end. It swaps only on a strictly lower grade, so equal grades keep their relative
    /// order. Grades 2, 5, 3 become 5, 3, 2.
    /// </summary>
    public static void cardSortByGrade(List<Card> cards)
    {
        for (int j = 0; j < cards.Count - 1; j++)
        {
            for (int i = 0; i < cards.Count - 1 - j; i++)
            {
                Card card1 = cards[i];
                Card card2 = cards[i + 1];
                if (card1.getGrade() < card2.getGrade())
                {
                    Card temp = card1;
                    cards[i] = cards[i + 1];
                    cards[i + 1] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Requests the card's Spine data from ArmyBase and hands it to ImageLoader.procCharSpineLeader
    /// for this slot's SkeletonGraphic, raising TextureLoader.reqCount before the request.
    /// </summary>
    public static void setWarStartUnit(GameObject go, string image)
    {
        Spine.Unity.SkeletonGraphic target = go.GetComponent<Spine.Unity.SkeletonGraphic>();

        TextureLoader.reqCount++;
        TextureLoader.requestObjectDialoge("ArmyBase", image, ImageLoader.procCharSpineLeader, target, false);
    }

    public static void initWarMain()
    {
        if (!InterDefence.map.isTest)
        {

        }
    }

    /// <summary>
    /// Texture callback: the identifier is the GameObject whose RawImage receives the loaded
    /// texture.
    /// </summary>
    public static void mainImageLoaded(Texture2D tex, object identifier)
    {
        GameObject go = identifier as GameObject;
        go.GetComponent<RawImage>().texture = tex;
    }

    /// <summary>
    /// Advances the local clock only in the Result and Prepare states; in any other state, pending
    /// resultInvoke waits do not progress.
    /// </summary>
    void Update()
    {
        if (DefenceMain.state == DefenceMain.DefenceState.Result || DefenceMain.state == DefenceMain.DefenceState.Prepare)
        {
            updateTime(Time.deltaTime);
        }
        else
        {
            return;
        }
    }

    void updateTime(float time)
    {
        // The parameter hides the static field of the same name, so the class name is needed to
        // reach the clock.
        PopupDefenceOver.time += time;
    }

    /// <summary>
    /// Assigns rewards to the defence win slots by list length and hands the full list to the
    /// roulette with a random index from 0 to 4; Random.Range with int bounds excludes 5.
    /// </summary>
    public static void setReward(List<RewardItem> rewards)
    {
        // Seven rewards: slots 0 and 1 get items 6 and 5, shown before the roulette, and slot 2
        // gets item 0, shown after it. Six rewards: slot 0 gets item 5 before the roulette and
        // slot 1 gets item 0 after it. Any other count leaves the slots and isFirst as they were.
        if (rewards.Count == 7)
        {
            isFirst = true;
            rewardSlots[0].GetComponent<DefenceRewardSlot>().initRewardSlot(rewards[6], false);
            rewardSlots[1].GetComponent<DefenceRewardSlot>().initRewardSlot(rewards[5], false);
            rewardSlots[2].GetComponent<DefenceRewardSlot>().initRewardSlot(rewards[0], false);
        }
        else if (rewards.Count == 6)
        {
            isFirst = false;
            rewardSlots[0].GetComponent<DefenceRewardSlot>().initRewardSlot(rewards[5], false);
            rewardSlots[1].GetComponent<DefenceRewardSlot>().initRewardSlot(rewards[0], false);
        }
        Roulette.GetComponent<RouletteManager>().initRouletteItem(rewards, Random.Range(0, 5));
    }

    /// <summary>
    /// Fills the single PvP reward slot, which playWarWinNext reveals.
    /// </summary>
    public static void setWarReward(RewardItem reward)
    {
        warRewardSlot.GetComponent<DefenceRewardSlot>().initRewardSlot(reward, false);
    }

    /// <summary>
    /// Needs at least three rewards; each slot is revealed separately in playTowerWinReward's
    /// sequence.
    /// </summary>
    public static void setTowerReward(List<RewardItem> rewards)
    {
        towerRewardSlot[0].GetComponent<DefenceRewardSlot>().initRewardSlot(rewards[0], false);
        towerRewardSlot[1].GetComponent<DefenceRewardSlot>().initRewardSlot(rewards[1], false);
        towerRewardSlot[2].GetComponent<DefenceRewardSlot>().initRewardSlot(rewards[2], false);
    }

    private static void setAdviceText(string text)
    {
        TextAdvice.GetComponent<Text>().text = text;
    }

    /// <summary>
    /// Picks a random defeat tip by building a localization key: the prefix plus STAGE_1 to 8,
    /// TOWER_1 to 4 or PVP_1 to 3, since int Random.Range excludes its upper bound. Other battle
    /// types look up the bare prefix. It runs at battle start, so the tip is set before the lose
    /// popup reveals it.
    /// </summary>
    private static void setAdviceText()
    {
        int num = 1;
        System.Text.StringBuilder scriptKey = new System.Text.StringBuilder();
        scriptKey.Append("ID_DEFENCE_FAIL_MSG_");

        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        { 
            num = Random.Range(1, 9);
            scriptKey.Append("STAGE_").Append(num.ToString());
        } 
        else if (InterDefence.type == InterDefence.DefenceType.TOWER)
        { 
            num = Random.Range(1, 5);
            scriptKey.Append("TOWER_").Append(num.ToString());
        }
        else if (InterDefence.type == InterDefence.DefenceType.PVP)
        { 
            num = Random.Range(1, 4);
            scriptKey.Append("PVP_").Append(num.ToString());
        }

        
        string advice = L.get(scriptKey.ToString()); 
        TextAdvice.GetComponent<Text>().text = advice;
    }

    /// <summary>
    /// Starts the pre-battle intro. DEFENCE, NONE and TOWER share the title banner: title and
    /// backing slide in from opposite sides, the icon fades in at 0.5 s, the backdrop fades at 1.3
    /// s and startAnimation runs at 1.6 s on the local clock. PVP fills and shows the versus screen
    /// and runs warVsPlay at 1.6 s.
    /// </summary>
    public static void showDefenceStart()
    {
        // 로딩암막 숨김
        loadingBlack.SetActive(false);

        // bgm 멈춤
        SoundManager.stopBgm();
        // 싸움 시작 사운드 재생
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "war_start");

        if (InterDefence.type == InterDefence.DefenceType.DEFENCE || InterDefence.type == InterDefence.DefenceType.NONE)
        {
            startText.SetActive(true);
            startBg.SetActive(true);
            startTextBg.SetActive(true);
            // MoveFrom places each object 1280 units to one side and moves it back to its laid-out
            // position over 1.5 s.
            iTween.MoveFrom(startText, startText.transform.position + new Vector3(-1280, 0, 0), 1.5f);
            iTween.MoveFrom(startTextBg, startTextBg.transform.position + new Vector3(1280, 0, 0), 1.5f);
            instance.StartCoroutine(instance.resultInvoke(0.5f, showStartIcon));
            instance.StartCoroutine(instance.resultInvoke(1.3f, hideStartBg));
            instance.StartCoroutine(instance.resultInvoke(1.6f, startAnimation));
        }        
        else if (InterDefence.type == InterDefence.DefenceType.PVP)
        {
            setWarStart();
            PopupWarStart.SetActive(true);
            // The two player panels come in from 1920 units to the left and right respectively.
            iTween.MoveFrom(warStartPlayer1, warStartPlayer1.transform.position - new Vector3(1920, 0, 0), 1.5f);
            iTween.MoveFrom(warStartPlayer2, warStartPlayer2.transform.position + new Vector3(1920, 0, 0), 1.5f);
            instance.StartCoroutine(instance.resultInvoke(1.6f, warVsPlay));
        }

        if (InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            startText.SetActive(true);
            startBg.SetActive(true);
            startTextBg.SetActive(true);
            iTween.MoveFrom(startText, startText.transform.position + new Vector3(-1280, 0, 0), 1.5f);
            iTween.MoveFrom(startTextBg, startTextBg.transform.position + new Vector3(1280, 0, 0), 1.5f);
            instance.StartCoroutine(instance.resultInvoke(0.5f, showStartIcon));
            instance.StartCoroutine(instance.resultInvoke(1.3f, hideStartBg));
            instance.StartCoroutine(instance.resultInvoke(1.6f, startAnimation));
        }

        // The defeat tip is chosen here for every battle type, ahead of any lose popup.
        setAdviceText();
    }

    /// <summary>
    /// Fades the start backdrop out over 1.5 s; it stays active until gameStart deactivates it for
    /// DEFENCE and TOWER.
    /// </summary>
    static void hideStartBg()
    {   
        startBg.GetComponent<Image>().CrossFadeAlpha(0, 1.5f, true);
    }

    /// <summary>
    /// Fades the icon from the alpha 0 set in initDefenceStart up to 1 over one second.
    /// </summary>
    static void showStartIcon()
    {
        startIcon.GetComponent<Image>().CrossFadeAlpha(1, 1, false);
    }

    /// <summary>
    /// With a zero delay, resultInvoke's wait loop is false at once, so startAnimation runs inside
    /// this StartCoroutine call.
    /// </summary>
    static void warVsPlay()
    {
        instance.StartCoroutine(instance.resultInvoke(0.0f, startAnimation));
    }

    /// <summary>
    /// Ends the intro and brings in the battle HUD. Banner types slide title and backing onward off
    /// the opposite side and refresh the bottom UI; PVP fades the versus backdrop and pushes the
    /// panels outward. Every type then starts the battle BGM, slides the HUD in and calls gameStart
    /// 1.6 s later.
    /// </summary>
    static void startAnimation()
    {

        if (InterDefence.type == InterDefence.DefenceType.DEFENCE || InterDefence.type == InterDefence.DefenceType.NONE)
        {
            iTween.MoveTo(startText, startText.transform.position + new Vector3(1280, 0, 0), 1.5f);
            iTween.MoveTo(startTextBg, startTextBg.transform.position + new Vector3(-1280, 0, 0), 1.5f);
            startIcon.GetComponent<Image>().CrossFadeAlpha(0, 0.1f, true);
            DefenceUI.updateUpgradeCost(DefenceMain.base1);
            DefenceUI.updateLevelText(DefenceMain.base1);
            DefenceUI.showBottomBtnText();
            DefenceUI.showStageText();

            // The boost button is set only for non-tutorial DEFENCE stages; test mode enables it
            // without checking progress.
            if(InterDefence.type == InterDefence.DefenceType.DEFENCE && !InterDefence.isTutorial)            
            {
                if (InterDefence.isTestMode)
                {
                    DefenceUI.setBoostBtn(true);  
                }
                else
                {
                    SectionModel model = MapData.getSectionModel(InterDefence.stageModel.section_id);
                    bool isUp = false;

                    // Section type 1 compares against the normal progress fields and type 2
                    // against the hard ones: the stage counts as cleared when the last section is
                    // beyond it, or is the same section with a later last stage. last_section 3
                    // and last_stage 5 against section 3, idx 4 gives true; idx 5 gives false.
                    // Type 3 and other types leave it false.
                    if (model.type == 1)
                    {
                        if (PlayerData.player.last_section > InterDefence.stageModel.section_id)
                        {
                            isUp = true;
                        }

                        if (PlayerData.player.last_section == InterDefence.stageModel.section_id && PlayerData.player.last_stage > InterDefence.stageModel.idx)
                        {
                            isUp = true;
                        }
                    }
                    else if (model.type == 2)
                    {
                        if(PlayerData.player.last_hard_section > InterDefence.stageModel.section_id)
                        {
                            isUp = true;
                        }

                        if(PlayerData.player.last_hard_section == InterDefence.stageModel.section_id && PlayerData.player.last_hard_stage > InterDefence.stageModel.idx)
                        {
                            isUp = true;
                        }
                    }
                    else if(model.type == 3)
                    {
                        isUp = false;
                    }

                    DefenceUI.setBoostBtn(isUp);    
                }                                
            }  
        }
        else if (InterDefence.type == InterDefence.DefenceType.PVP)
        {
            warStartBg.GetComponent<Image>().CrossFadeAlpha(0, 1.5f, true);
            DefenceUI.showStageText();
            
            // Each panel moves outward by 1280 (1920 - 640) with an accelerating ease, clearing
            // the centre within one second.
            iTween.MoveTo(warStartPlayer1, iTween.Hash
               (
                   "position", warStartPlayer1.transform.position - new Vector3(1920 - 640, 0, 0),
                    "time", 1,
                    "easetype", iTween.EaseType.easeInExpo
               )
            );
            iTween.MoveTo(warStartPlayer2, iTween.Hash
               (
                    "position", warStartPlayer2.transform.position + new Vector3(1920 - 640, 0, 0),
                    "time", 1,
                    "easetype", iTween.EaseType.easeInExpo
               )
            );
        }

        if (InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            iTween.MoveTo(startText, startText.transform.position + new Vector3(1280, 0, 0), 1.5f);
            iTween.MoveTo(startTextBg, startTextBg.transform.position + new Vector3(-1280, 0, 0), 1.5f);
            startIcon.GetComponent<Image>().CrossFadeAlpha(0, 0.1f, true);
            DefenceUI.updateUpgradeCost(DefenceMain.base1);
            DefenceUI.updateLevelText(DefenceMain.base1);
            DefenceUI.refreshUpgradeLevelText();
            DefenceUI.showStageText();
        }

        SoundManager.playDefenceEffect(SoundManager.Ch.BGM, "");
        SoundManager.playDefenceEffect(SoundManager.Ch.BGM, "bgm_battle1");
        appearUI();
        // gameStart fires 1.6 s after this on the local clock, once the 1.5 s HUD slide has
        // finished.
        instance.StartCoroutine(instance.resultInvoke(1.6f, gameStart));
    }

    /// <summary>
    /// Hides the intro objects for its type and starts the battle. For NONE no branch matches and
    /// only DefenceMain.start runs, so the banner objects stay active.
    /// </summary>
    static void gameStart()
    {
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            startText.SetActive(false);
            startBg.SetActive(false);
            startTextBg.SetActive(false);
            startIcon.SetActive(false);
        }
        else if (InterDefence.type == InterDefence.DefenceType.PVP)
        {
            PopupWarStart.SetActive(false);
        } else if (InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            startText.SetActive(false);
            startBg.SetActive(false);
            startTextBg.SetActive(false);
            startIcon.SetActive(false);
        }

        DefenceMain.start();
    }

    /// <summary>
    /// Shows the play-point gain as +N: cur_playpoint 120 and prev_playpoint 100 give +20.
    /// </summary>
    static void setPlayPoint()
    {
        pointText.GetComponent<Text>().text = "+" + (InterDefence.cur_playpoint - InterDefence.prev_playpoint);
    }

    /// <summary>
    /// Slides the top HUD down by 360 and the bottom HUD up by 375 over 1.5 s, relative to wherever
    /// they currently are.
    /// </summary>
    private static void appearUI()
    {
        GameObject upperUI = DefenceUI.upperUI;
        GameObject downUI = DefenceUI.downUI;

        iTween.MoveTo(upperUI, upperUI.transform.position + new Vector3(0, -360, 0), 1.5f);
        iTween.MoveTo(downUI, downUI.transform.position + new Vector3(0, 375, 0), 1.5f);

        DefenceUI.showSubmissionText();
    }

    /// <summary>
    /// Writes the name both to InterDefence.stageName and to the intro title; initWarResult calls
    /// it during prepare, so startText must be found first.
    /// </summary>
    public static void setStageText(string name)
    {
        InterDefence.stageName = name;
        startText.GetComponent<Text>().text = name;
    }
    /// <summary>
    /// Entry point at battle end. In test mode it reloads the test scene and shows no popup.
    /// DEFENCE results wait 1.5 s on the local clock before the popup; other types show it at once.
    /// A result other than Win or Lose shows nothing.
    /// </summary>
    public static void showGameOver(DefenceMain.DefenceResult result)
    {
        // 싸움터의 브금을 멈춤
        SoundManager.stopBgm();

        if (InterDefence.isTestMode)
        {
            SceneControl.loadDefenceTest();
        }
        else
        {
            if (result == DefenceMain.DefenceResult.Win)
            {
                if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
                {
                    instance.StartCoroutine(instance.resultInvoke(1.5f, setWinPopup));
                }
                else
                {
                    setWinPopup();
                }

            }
            else if (result == DefenceMain.DefenceResult.Lose)
            {
                if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
                {
                    instance.StartCoroutine(instance.resultInvoke(1.5f, setLosePopup));
                }
                else
                {
                    setLosePopup();
                }

            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Opens the win window and schedules its sequence per type: the black overlay at 0.5 s and the
    /// type's experience or reward sequence at 1.5 s. The win sounds play for every type, including
    /// those no branch matches.
    /// </summary>
    public static void setWinPopup()
    {
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            PopupWin.SetActive(true);
            setPlayPoint();

            instance.StartCoroutine(instance.resultInvoke(0.5f, startBlack));
            instance.StartCoroutine(instance.resultInvoke(1.5f, playWinExp));
        }
        else if (InterDefence.type == InterDefence.DefenceType.PVP)
        {
            PopupWin.SetActive(true);
            instance.StartCoroutine(instance.resultInvoke(0.5f, startBlack));
            instance.StartCoroutine(instance.resultInvoke(1.5f, playWarWinExp));
        }
        else if (InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            PopupWin.SetActive(true);
            instance.StartCoroutine(instance.resultInvoke(0.5f, startBlack));
            instance.StartCoroutine(instance.resultInvoke(1.5f, playTowerWinReward));
        }

        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "shout");
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "win");
    }

    /// <summary>
    /// Coroutine behind every timed step: waits until the local clock has moved time seconds past
    /// its value at start, then calls func. Because the clock only advances in Result and Prepare,
    /// a delay counts only time spent in those states; a delay of 0 or less calls func at once.
    /// </summary>
    IEnumerator resultInvoke(float time, System.Action func)
    {
        float startTime = PopupDefenceOver.time;

        while (PopupDefenceOver.time < (startTime + time))
        {
            yield return null;
        }

        func();
    }

    /// <summary>
    /// Activates the overlay and fades it to full alpha over 1 s from the 0 set in initDefenceWin.
    /// </summary>
    static void startBlack()
    {
        WinBlackBG.SetActive(true);
        WinBlackBG.GetComponent<Image>().CrossFadeAlpha(1, 1, true);
    }

    /// <summary>
    /// Defence win sequence: name at 0.5 s, level at 1.0 s and the experience bar at 1.5 s after
    /// this call.
    /// </summary>
    static void playWinExp()
    {
        WinExp.SetActive(true);
         instance.StartCoroutine(instance.resultInvoke(0.5f, NameAppear));
         instance.StartCoroutine(instance.resultInvoke(1.0f, LevelAppear));
         instance.StartCoroutine(instance.resultInvoke(1.5f, NoticeAppear));
    }
    /// <summary>
    /// PvP win shows the war panel and starts the grade bar 1.5 s later, with no name or level
    /// steps.
    /// </summary>
    static void playWarWinExp()
    {
        PopupWarEnd.SetActive(true);
        instance.StartCoroutine(instance.resultInvoke(1.5f, NoticeAppear));
    }

    /// <summary>
    /// Tower rewards appear at 0.5, 1.0 and 1.5 s; the win button shows together with the third.
    /// </summary>
    static void playTowerWinReward()
    {
        PopupTowerEnd.SetActive(true);
        instance.StartCoroutine(instance.resultInvoke(0.5f, towerRewardAppear1));
        instance.StartCoroutine(instance.resultInvoke(1.0f, towerRewardAppear2));
        instance.StartCoroutine(instance.resultInvoke(1.5f, towerRewardAppear3));
        instance.StartCoroutine(instance.resultInvoke(1.5f, towerWinBtnAppear));
    }
    static void NameAppear()
    {
        iTween.MoveFrom(TextName, TextName.transform.position - new Vector3(50, 0, 0), 1f);
        TextName.GetComponent<Text>().CrossFadeAlpha(1, 1, true);
    }

    static void LevelAppear()
    {
        iTween.MoveFrom(TextLevel, TextLevel.transform.position - new Vector3(0, 10, 0), 1f);
        TextLevel.GetComponent<Text>().CrossFadeAlpha(1, 1, true);
    }

    /// <summary>
    /// Computes the bar target for the battle type and starts expBarPlay with it; expRatio keeps
    /// the value for the level-up steps.
    /// </summary>
    static void NoticeAppear()
    {
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            ImageExp.SetActive(true);

            // Whole units count levels gained and the fraction is progress in the new level.
            // Original level 5, new level 6 and 30 of 100 into level 6 give 0.3 + 1 = 1.3: the bar
            // fills once, shows one level-up, then grows to 0.3. With no level gained and 30 of
            // 100 the ratio is just 0.3.
            float ratio = ((float)(PlayerData.player.exp - PlayerData.player.prev_exp) / userNeedExp) % 1 + (userLevel - userOrgLevel);
            // With no experience gained, the bar's current scale becomes the target, so the bar
            // does not grow.
            if (userGainExp == 0)
            {
                ratio = ImageExp.transform.localScale.x;
            }

            expRatio = ratio;
            
            instance.expBarPlay(expRatio);
        }
        else if (InterDefence.type == InterDefence.DefenceType.PVP)
        {
            warExpObj.SetActive(true);
            warImageExp.SetActive(true);

            // Same scheme for grades: fraction of the new grade plus the number of grades gained.
            float ratio = (userCurExp / userNeedExp) % 1 + (userGrade - userOrgGrade);
            
            // The checks run in order and later ones win: -1 for the new grade forces 1, -1 for
            // the starting grade forces 0, and zero gain keeps the current scale over both.
            if (WarData.getNextExp(userGrade) == -1)
            {
                ratio = 1;
            }

            if (WarData.getNextExp(userOrgGrade) == -1)
            {
                ratio = 0;
            }

            if (userGainExp == 0)
            {
                ratio = warImageExp.transform.localScale.x;
            }

            expRatio = ratio;

            instance.expBarPlay(expRatio);
        }
    }

    /// <summary>
    /// Animates the bar toward endRatio one level per call. At 1 or more it fills to 1, and
    /// iTween's oncomplete sends showLevelUp to this GameObject with endRatio - 1; showLevelUp
    /// schedules hideLevelUp, which calls this again with that remainder. Below 1 it grows the bar
    /// to endRatio, reveals the gain texts and moves on to the reward step after 2 s. For 2.4 the
    /// calls run 2.4, 1.4, 0.4.
    /// </summary>
    void expBarPlay(float endRatio)
    {
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            // A bar left full by the previous level is wrapped to its fractional part, so 1
            // becomes 0 and the next level starts empty; when next_exp is -1 it stays full.
            if (ImageExp.transform.localScale.x >= 1 && PlayerData.player.next_exp != -1)
            {
                ImageExp.transform.localScale = new Vector3(ImageExp.transform.localScale.x % 1 < 0 ? 1 - ImageExp.transform.localScale.x % 1 : ImageExp.transform.localScale.x % 1, ImageExp.transform.localScale.y, ImageExp.transform.localScale.z);
            }

            if (endRatio >= 1)
            {                
                iTween.ScaleTo(ImageExp, iTween.Hash
                        ("scale", new Vector3(1, ImageExp.transform.localScale.y, ImageExp.transform.localScale.z),
                        "time", 1f,
                        "easetype", iTween.EaseType.linear,
                        "oncomplete", "showLevelUp",
                        "oncompletetarget", this.gameObject,
                        "oncompleteparams", endRatio - 1
                        )
                    );
            }
            else
            {
                // The tween lasts endRatio % 1 seconds, 0.3 s for 0.3, so a longer fill takes
                // longer; a ratio of exactly 0 finishes at once.
                iTween.ScaleTo(ImageExp, iTween.Hash
                        ("scale", new Vector3(endRatio, ImageExp.transform.localScale.y, ImageExp.transform.localScale.z),
                        "time", endRatio % 1,
                        "easetype", iTween.EaseType.linear
                        )
                    );
                iTween.MoveFrom(TextNotice, TextNotice.transform.position - new Vector3(0, 10, 0), 1f);
                iTween.MoveFrom(ExpNotice, ExpNotice.transform.position - new Vector3(0, 10, 0), 1f);
                TextNotice.SetActive(true);
                ExpNotice.SetActive(true);
                textExp.SetActive(true);
                

                // total point
                showPlayPoint();

                // playWinNext swaps the experience panel for the rewards 2 s later on the local
                // clock.
                instance.StartCoroutine(instance.resultInvoke(2f, playWinNext));
            }
        }
        else if (InterDefence.type == InterDefence.DefenceType.PVP)
        {
            // This branch has no wrap step; showLevelUp resets the war gauge to 0 itself before
            // the replay.
            if (endRatio >= 1)
            {                
                iTween.ScaleTo(warImageExp, iTween.Hash
                        ("scale", new Vector3(1, warImageExp.transform.localScale.y, warImageExp.transform.localScale.z),
                        "time", 1f,
                        "easetype", iTween.EaseType.linear,
                        "oncomplete", "showLevelUp",
                        "oncompletetarget", this.gameObject,
                        "oncompleteparams", endRatio - 1
                        )
                    );
            }
            else
            {
                // When the new grade's next threshold is -1, the bar is set full and labelled MAX
                // with no tween and no slide-in of the notices.
                if (WarData.getNextExp(userGrade) == -1)
                {
                    warImageExp.transform.localScale = new Vector3(1.0f, warImageExp.transform.localScale.y, warImageExp.transform.localScale.z);
                    warTextExp.GetComponent<Text>().text = "MAX";
                }
                else
                {
                    iTween.ScaleTo(warImageExp, iTween.Hash
                            ("scale", new Vector3(endRatio, warImageExp.transform.localScale.y, warImageExp.transform.localScale.z),
                            "time", endRatio % 1,
                            "easetype", iTween.EaseType.linear
                            )
                        );
                    iTween.MoveFrom(warTextNotice, warTextNotice.transform.position - new Vector3(0, 10, 0), 1f);
                    iTween.MoveFrom(warExpNotice, warExpNotice.transform.position - new Vector3(0, 10, 0), 1f);
                }
                warTextNotice.SetActive(true);
                warExpNotice.SetActive(true);
                warTextExp.SetActive(true);

                instance.StartCoroutine(instance.resultInvoke(2f, playWarWinNext));
            }
        }
    }

    /// <summary>
    /// Reveals the play-point badge only for a positive gain: the backing grows from zero width,
    /// the text rises 10 units and the icon fades in, each over 0.5 s.
    /// </summary>
    void showPlayPoint()
    {
        if(InterDefence.cur_playpoint - InterDefence.prev_playpoint > 0)
        {
            pointObj.SetActive(true);
            Vector3 scale = pointBg.transform.localScale;
            scale.x = 0f;
            iTween.ScaleFrom(pointBg, scale, 0.5f);
            iTween.MoveFrom(pointText, pointText.transform.position - new Vector3(0, 10, 0), 0.5f);
            iTween.FadeFrom(pointIcon, 0f, 0.5f);
        }                
    }

    /// <summary>
    /// Called by name through iTween's oncomplete with the ratio still to show. It raises the shown
    /// level or grade by one, stores the remainder in expRatio and schedules hideLevelUp: after 1.2
    /// s with the level-up banner for non-PvP types, or after 0.5 s for PvP.
    /// </summary>
    void showLevelUp(float curRatio)
    {
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "player_levelup");
            // The pre-increment updates userOrgLevel before formatting, so a level 5 display
            // becomes LV. 6.
            TextLevel.GetComponent<Text>().text = "LV. " + (++userOrgLevel).ToString();

            expRatio = curRatio;

            levelupObj.SetActive(true);
            instance.StartCoroutine(instance.resultInvoke(1.2f, hideLevelUp));
        }
        else if(InterDefence.type == InterDefence.DefenceType.PVP)
        {
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "player_levelup");

            // Loads the image for the incremented grade; the zoom from scale 3 and the text slide
            // play while it loads.
            TextureLoader.request("BattleGrade", (++userOrgGrade).ToString(), setGradeImage, warGradeImage, "png");

            iTween.ScaleFrom(warGradeImage, new Vector3(3, 3, 3), 1f);
            warGradeText.GetComponent<Text>().text = userOrgGrade.ToString();
            // Empties the war gauge so the remainder replays from 0.
            warImageExp.transform.localScale = new Vector3(0, warImageExp.transform.localScale.y, warImageExp.transform.localScale.z);
            
            iTween.MoveFrom(warGradeText, warGradeText.transform.position - new Vector3(0, 30, 0), 1f);

            expRatio = curRatio;
            instance.StartCoroutine(instance.resultInvoke(0.5f, hideLevelUp));
        }
        else
        {
            // Other types print the bare number without the LV. prefix.
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "player_levelup");
            TextLevel.GetComponent<Text>().text = (++userOrgLevel).ToString();

            expRatio = curRatio;

            levelupObj.SetActive(true);
            instance.StartCoroutine(instance.resultInvoke(1.2f, hideLevelUp));
        }
    }

    /// <summary>
    /// Hides the banner and replays the bar with the stored remainder; for DEFENCE a localized
    /// level-up message is shown first.
    /// </summary>
    void hideLevelUp()
    {
        // 보상 내용 표시
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            GameView.showVolatile(L.get("ID_POPUP_PAYMENT_MSG_AP_LEVEL_UP"));
        }
        
        levelupObj.SetActive(false);
        expBarPlay(expRatio);
    }

    /// <summary>
    /// Final PvP win step: reveals the war reward and the continue button.
    /// </summary>
    static void playWarWinNext()
    {
        warRewardSlot.GetComponent<DefenceRewardSlot>().showRewardSlot();
        warWinButton.SetActive(true);
    }

    /// <summary>
    /// Swaps the experience panel for the reward panel. With isFirst, two slots appear at 0.5 and
    /// 1.0 s and the roulette at 1.5 s; otherwise one slot at 0.5 s and the roulette at 1.0 s.
    /// </summary>
    static void playWinNext()
    {
        WinExp.SetActive(false);
        WinReward.SetActive(true);
        pointObj.SetActive(false);

        if (isFirst)
        {
            instance.StartCoroutine(instance.resultInvoke(0.5f, rewardAppear1));
            instance.StartCoroutine(instance.resultInvoke(1f, rewardAppear2));
            instance.StartCoroutine(instance.resultInvoke(1.5f, showRoulette));
        }
        else
        {
            instance.StartCoroutine(instance.resultInvoke(0.5f, rewardAppear1));
            instance.StartCoroutine(instance.resultInvoke(1f, showRoulette));
        }
    }

    static void towerRewardAppear1()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "getsome");
        towerRewardSlot[0].GetComponent<DefenceRewardSlot>().showRewardSlot();
    }

    static void towerRewardAppear2()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "getsome");
        towerRewardSlot[1].GetComponent<DefenceRewardSlot>().showRewardSlot();
    }

    static void towerRewardAppear3()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "getsome");
        towerRewardSlot[2].GetComponent<DefenceRewardSlot>().showRewardSlot();
    }

    static void towerWinBtnAppear()
    {
        towerWinButton.SetActive(true);
    }

    static void rewardAppear1()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "getsome");
        rewardSlots[0].GetComponent<DefenceRewardSlot>().showRewardSlot();
    }
    static void rewardAppear2()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "getsome");
        rewardSlots[1].GetComponent<DefenceRewardSlot>().showRewardSlot();
    }

    /// <summary>
    /// Starts the roulette and polls each frame until RouletteManager reports that it has ended.
    /// </summary>
    static void showRoulette()
    {
        Roulette.SetActive(true);
        Roulette.GetComponent<RouletteManager>().startRoulette();

        instance.StartCoroutine(instance.checkRouletteEnd());
    }

    /// <summary>
    /// Checks isEnd once per frame; after the frame in which it turns true the loop exits and
    /// afterRoulette runs.
    /// </summary>
    IEnumerator checkRouletteEnd()
    { 
        bool rouletteFlag = true;
        while(rouletteFlag)
        {
            if(Roulette.GetComponent<RouletteManager>().isEnd())
            {
                rouletteFlag = false;
            } 
            yield return null;
        }

        afterRoulette();        
    }

    /// <summary>
    /// Reveals the slot held back for after the roulette (slot 2 with isFirst, slot 1 otherwise) at
    /// 0.5 s and the buttons at 1 s. Invoke runs on Unity's own timer rather than the local clock,
    /// so those steps do not depend on the DefenceMain state.
    /// </summary>
    void afterRoulette()
    {
        StopCoroutine("checkRouletteEnd");
        Roulette.SetActive(false);
        if (isFirst)
        {
            Invoke("rewardAppear3", 0.5f);
            Invoke("buttonAppear", 1f);
        }
        else
        {
            // In the six-reward case slot 1 holds rewards[0], revealed here after the roulette.
            instance.StartCoroutine(instance.resultInvoke(0.5f, rewardAppear2));
            Invoke("buttonAppear", 1f);
        }
    }

    void rewardAppear3()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "getsome");
        rewardSlots[2].GetComponent<DefenceRewardSlot>().showRewardSlot();
    }

    /// <summary>
    /// Shows an item effect for each used slot holding an army card with is_new 10 and old_exp 0,
    /// then the win buttons.
    /// </summary>
    void buttonAppear()
    {
        // Loops over the slots actually used: 3 with isFirst, 2 otherwise; slots without an item
        // are skipped by the null check.
        for(int i = 0 ; i < (isFirst ? 3 : 2) ; i++)
        {
            RewardItem item = rewardSlots[i].GetComponent<DefenceRewardSlot>().item;
            if (item != null)
            { 
                if (item.type == "Card")
                {
                    Card newCard = CardData.get(item.id);
                    if (newCard.model.type == "army" && newCard.is_new == 10 && newCard.old_exp == 0)
                    {
                        GameView.showItemEffect(item);
                    }
                }
            }
        }

        // Tutorial battles get their own button set.
        if (InterDefence.isTutorial)
        {
            tutorialWinButtons.SetActive(true);
        }
        else
        {            
            winButtons.SetActive(true);
        }

        // A stage with an end story, or with next_stage -1, hides the two named navigation buttons
        // under winButtons.
        if (InterDefence.stageModel.story_end != null && InterDefence.stageModel.story_end.Length > 0)
        {
            winButtons.transform.Find("메인화면").gameObject.SetActive(false);
            winButtons.transform.Find("다음 스테이지").gameObject.SetActive(false);
        }

        if (InterDefence.stageModel.next_stage == -1)
        {
            winButtons.transform.Find("메인화면").gameObject.SetActive(false);
            winButtons.transform.Find("다음 스테이지").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lose sequence: the overlay fades in over 2 s, the tip box appears 1.5 s later, and the tip
    /// text and the buttons for the battle type 1.5 s after that.
    /// </summary>
    public static void setLosePopup()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "lose");

        PopupLose.SetActive(true);
        loseBgAppear();
    }

    static void loseBgAppear()
    {
        LoseBlackBG.GetComponent<Image>().CrossFadeAlpha(1, 2, true);

        instance.StartCoroutine(instance.resultInvoke(1.5f, loseImageAppear));

    }
    static void loseImageAppear()
    {
        AdviceBG.SetActive(true);
        AdviceBG.GetComponent<Image>().CrossFadeAlpha(1, 1, true);

        instance.StartCoroutine(instance.resultInvoke(1.5f, loseEtcAppear));

    }

    static void loseEtcAppear()
    {
        TextAdvice.SetActive(true);

        // DEFENCE shows the normal or the tutorial lose buttons; PVP and TOWER share
        // warLoseButton.
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            if (InterDefence.isTutorial)
            {
                tutorialLoseButtons.SetActive(true);
            }
            else
            {                
                LoseButtons.SetActive(true);
            }
        }
        else if ( InterDefence.type == InterDefence.DefenceType.PVP || InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            warLoseButton.SetActive(true);
        }
    }

    /// <summary>
    /// Button handler: flags a retry and restarts a DEFENCE battle with argument 0.
    /// </summary>
    public void doRetry()
    {
        //재도전 기본 수치 초기화
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
        DefenceLogic.isRetry = true;
        DefenceLogic.defenceStart(InterDefence.DefenceType.DEFENCE, 0);
    }

    /// <summary>
    /// Button handler: for DEFENCE it makes the map reopen this stage's section in view mode 2 and
    /// queues the end story; TOWER returns to the tower page. Other types leave the scene with map
    /// state untouched.
    /// </summary>
    public void doExit()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");

        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            MapData.viewMode = 2;
            MapData.viewSection = InterDefence.stageModel.section_id;
            MapData.viewStage = 0;
            MapData.prev_page_key = "stage";

            // story_end is queued only after a win on a stage with a non-empty story name;
            // otherwise both dialogue names are cleared.
            if (DefenceMain.result == DefenceMain.DefenceResult.Win && InterDefence.stageModel.story_end != null && InterDefence.stageModel.story_end.Length > 0)
            {
                InterDialogue.textName = InterDefence.stageModel.story_end;
                InterDialogue.textName2 = null;
            }
            else
            {
                InterDialogue.textName = null;
                InterDialogue.textName2 = null;
            }
        }
        else if (InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            MapData.prev_page_key = "tower";
        }

        SceneControl.defenceToMain();
    }

    /// <summary>
    /// Same restart as doRetry.
    /// </summary>
    public void btnWin1()
    {
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
        DefenceLogic.isRetry = true;
        DefenceLogic.defenceStart(InterDefence.DefenceType.DEFENCE, 0);
    }

    /// <summary>
    /// Same navigation as doExit for DEFENCE and TOWER, with the click sound played just before the
    /// scene change.
    /// </summary>
    public void btnWin2()
    {
        if (InterDefence.type == InterDefence.DefenceType.DEFENCE)
        {
            MapData.viewMode = 2;
            MapData.viewSection = InterDefence.stageModel.section_id;
            MapData.viewStage = 0;
            if (DefenceMain.result == DefenceMain.DefenceResult.Win && InterDefence.stageModel.story_end != null && InterDefence.stageModel.story_end.Length > 0)
            {
                InterDialogue.textName = InterDefence.stageModel.story_end;
                InterDialogue.textName2 = null;
            }
            else
            {
                InterDialogue.textName = null;
                InterDialogue.textName2 = null;
            }
            MapData.prev_page_key = "stage";
        }
        else if (InterDefence.type == InterDefence.DefenceType.TOWER)
        {
            MapData.prev_page_key = "tower";
        }

        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
        SceneControl.defenceToMain();
    }

    /// <summary>
    /// Continues to the next stage: for any type but PVP it selects this stage in view mode 3 and
    /// calls MapData.setNextState, then leaves the scene; PVP leaves with map state untouched.
    /// </summary>
    public void btnWin3()
    {
        if (InterDefence.type != InterDefence.DefenceType.PVP)
        {
            MapData.viewMode = 3;
            MapData.viewSection = InterDefence.stageModel.section_id;
            MapData.viewStage = InterDefence.stageModel.idx;
            MapData.setNextState();
            if (DefenceMain.result == DefenceMain.DefenceResult.Win && InterDefence.stageModel.story_end != null && InterDefence.stageModel.story_end.Length > 0)
            {
                InterDialogue.textName = InterDefence.stageModel.story_end;
                InterDialogue.textName2 = null;
            }
            else
            {
                InterDialogue.textName = null;
                InterDialogue.textName2 = null;
            }
            MapData.prev_page_key = "stage";
        }
        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
        SceneControl.defenceToMain();
    }

    /// <summary>
    /// Returns to the main scene setting only the end-story dialogue; MapData is left unchanged.
    /// </summary>
    public void gotoMain()
    {
        if (DefenceMain.result == DefenceMain.DefenceResult.Win && InterDefence.stageModel.story_end != null && InterDefence.stageModel.story_end.Length > 0)
        {
            InterDialogue.textName = InterDefence.stageModel.story_end;
            InterDialogue.textName2 = null;
        }
        else
        {
            InterDialogue.textName = null;
            InterDialogue.textName2 = null;
        }

        SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
        SceneControl.defenceToMain();
    }
//------------------------------------------------------------------------------------------------------//
}
