/*
 * Runs the scripted tutorial for defence stages 1 to 6 through static state. initTutorial is
 * called on the popup object and must run first. It caches the arrow and text children, reads the
 * stage from InterDefence, sets the step to 1, and locks money and camera for stages below 6. The
 * game passes frame time to UpdateTutorial, and each time the whole-second count changes,
 * checkTimeEvent matches stage, step and second to unlock play or call showTutorialPopup. That
 * call sets money and arrows, picks an awaited ActionType, pauses the game and shows the popup,
 * and a touch polled in Update or a matching tutorialAction call resumes play, advances the step
 * and hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DTutorialControl : MonoBehaviour
{
    private static DTutorialControl instance;
    /// <summary>
    /// Elapsed tutorial time in seconds, summed by updateTime; timeInt holds the whole-second value
    /// last acted on, so checkTimeEvent runs once per new second rather than once per frame.
    /// </summary>
    private static float timeFloat = 0;
    private static int timeInt = 0;

	/// <summary>
	/// Copied from InterDefence.stageIdx in initTutorial; it selects the branch in checkTimeEvent,
	/// showTutorialPopup and checkTutorialUseCard.
	/// </summary>
	public static int stageIdx = 0;
	/// <summary>
	/// Starts at 1 in initTutorial and rises by one either when a timed event unlocks play or when
	/// the player answers a popup in checkWaitAction; it also forms the last part of the message
	/// key.
	/// </summary>
	public static int tutorialStep = 0;

	/// <summary>
	/// Children of the popup cached by initTutorial; setArrowActive shows at most one of the three
	/// arrows at a time.
	/// </summary>
	private static GameObject tutorialPopup;
	private static GameObject cardArrow;
	private static GameObject upgradeArrow;
	private static GameObject castleArrow;
	private static GameObject tipBoxObject;

    public enum ActionType
    {
        None = 0,
        Touch = 1,
        UseCard = 2,
        Upgrade = 3,
        ArrowRain = 4,
        CastleAtk = 5,
        NpcKill = 6,
        Npc10Kill = 7
    }
    
    /// <summary>
    /// The action the open popup waits for; tutorialAction compares its argument against this
    /// value.
    /// </summary>
    private static ActionType actionType = ActionType.None;

    /// <summary>
    /// Set when the awaited action happens; showTutorialPopup resets it to false on every popup it
    /// opens, so an action from before the popup cannot close it.
    /// </summary>
    private static bool callbackFlag = false;

    /// <summary>
    /// Each deck array has twelve entries, with zeros after the listed ids.
    /// </summary>
    public static int[] tutoCard_1 = { 1050, 1001, 1080, 1099, 1115, 0, 0, 0, 0, 0, 0, 0 };
	public static int[] tutoCard_2 = { 1001, 1080, 1099, 1050, 1115, 0, 0, 0, 0, 0, 0, 0 };
	public static int[] tutoCard_3 = { 1080, 5036, 1050, 1116, 1099, 1115, 1001, 0, 0, 0, 0, 0 };
	public static int[] tutoCard_4 = { 1050, 1116, 1080, 5036, 1099, 1115, 1001, 0, 0, 0, 0, 0 };
	public static int[] tutoCard_5 = { 1099, 5011, 1050, 5036, 1116, 0, 0, 0, 0, 0, 0, 0 };
    public static int[] tutoCard_6 = { 1080, 1050, 1001, 1099, 5011, 5036, 1116, 1115, 1041 ,1084,1062,0};

    void Start()
    {
    }

	/// <summary>
	/// Child lookups use the paths as written, and Find returns null for a missing child, so the
	/// following .gameObject would throw. Stage values of 6 and above skip the money and camera
	/// lock here, while the boost buttons are hidden for every stage.
	/// </summary>
	public void initTutorial()
	{
        instance = this;
		tutorialPopup = gameObject;
		cardArrow = tutorialPopup.transform.Find("화살표_카드").gameObject;
		upgradeArrow = tutorialPopup.transform.Find("화살표_업그레이드").gameObject;
		castleArrow = tutorialPopup.transform.Find("화살표_화살비").gameObject;
		tipBoxObject = tutorialPopup.transform.Find("대사창/텍스트").gameObject;
        timeFloat = 0;
        timeInt = 0;
        stageIdx = InterDefence.stageIdx;
		tutorialStep = 1;
		if(stageIdx < 6)
		{
            DefenceMain.isMoneyLock = true;
			DefenceMain.getCamera().GetComponent<DCameraControl>().lockCamera();
		}
        DefenceUI.boostButtons.SetActive(false);
    }

    public static void UpdateTutorial(float t)
    {
        updateTime(t);
    }

	/// <summary>
	/// Example: frame times of 0.4 give totals 0.4, 0.8 and 1.2, and only the third changes the
	/// whole second to 1 and calls checkTimeEvent. A single step from 3.9 to 5.1 goes straight to
	/// 5, so second 4 is never passed to checkTimeEvent.
	/// </summary>
	private static void updateTime(float t)
	{
        timeFloat += t;
        int nowSec = (int)timeFloat;
        if (timeInt != nowSec)
        {
            timeInt = nowSec;
            checkTimeEvent();
        }
	}

	private static void initTutorialDeck()
	{

	}

	private static void initTutorialArmy()
	{
		
	}

	/// <summary>
	/// Each stage compares the current step against an exact second. Step 1 releases the camera and
	/// the money lock and moves to step 2. Later cases only open a popup, whose step advances when
	/// the player answers it in checkWaitAction.
	/// </summary>
	private static void checkTimeEvent()
	{
        switch (stageIdx)
        {
            case 1:
                switch (tutorialStep)
                {
                    case 1:
                        if (timeInt == 4)
                        {
                            DefenceMain.getCamera().GetComponent<DCameraControl>().initDefenceCameraMove();
                            DefenceMain.isMoneyLock = false;
                            tutorialStep++;
                        }
                        break;
                    case 2:
                        if (timeInt == 7)
                        {
                            showTutorialPopup();
                        }
                        break;
                }
                break;
            case 2:
                switch (tutorialStep)
                {
                    case 1:
                        if (timeInt == 6)
                        {
                            DefenceMain.getCamera().GetComponent<DCameraControl>().initDefenceCameraMove();
                            DefenceMain.isMoneyLock = false;
                            tutorialStep++;
                        }
                        break;
                    case 3:
                        if (timeInt == 15)
                        {
                            showTutorialPopup();
                        }
                        break;
                    case 4:
                        if (timeInt == 17)
                        {
                            showTutorialPopup();
                        }
                        break;
                }
                break;
            case 3:
                switch (tutorialStep)
                {
                    case 1:
                        if (timeInt == 4)
                        {
                            DefenceMain.getCamera().GetComponent<DCameraControl>().initDefenceCameraMove();
                            DefenceMain.isMoneyLock = false;
                            tutorialStep++;
                        }
                        break;
                    case 2:
                        if (timeInt == 10)
                        {
                            showTutorialPopup();
                        }
                        break;
                    case 3:
                        if (timeInt == 13)
                        {
                            showTutorialPopup();
                        }
                        break;
                }
                break;
            case 4:
                switch (tutorialStep)
                {
                    case 1:
                        if (timeInt == 5)
                        {
                            DefenceMain.getCamera().GetComponent<DCameraControl>().initDefenceCameraMove();
                            DefenceMain.isMoneyLock = false;
                            tutorialStep++;
                        }
                        break;
                    case 2:
                        if (timeInt == 6)
                        {
                            showTutorialPopup();
                        }
                        break;
                    case 3:
                        if (timeInt == 13)
                        {
                            showTutorialPopup();
                        }
                        break;
                }
                break;
            case 5:
                switch (tutorialStep)
                {
                    case 1:
                        if (timeInt == 4)
                        {
                            // Before unlocking, stage 5 also places five level-1 units of card
                            // 1050 on base1, each at genPoint plus 0 to 0.2, with produceUnit
                            // adding its own jitter on top.
                            int id = 1050;
                            int lv = 1;
                            DefenceCard card = new DefenceCard(id, lv, 0);
                            ArmyModel model = CardData.getArmyModel(id);
                            for (int i = 0; i < 5; i++)
                            {
                                GameObject unitObject = DefenceObject.produceUnit(DefenceMain.base1, model.image, DefenceMain.base1.genPoint + UnityEngine.Random.Range(0.0f, 0.2f));
                                DUnit unit = new DUnit(model, unitObject, DefenceMain.base1, card, DUnit.UnitType.ProdUnit);
                                DefenceMain.base1.addUnit(unit);
                            }

                            DefenceMain.getCamera().GetComponent<DCameraControl>().initDefenceCameraMove();
                            DefenceMain.isMoneyLock = false;
                            tutorialStep++;
                        }
                        break;
                    case 2:
                        if (timeInt == 6)
                        {
                            showTutorialPopup();
                        }
                        break;
                    case 3:
                        if (timeInt == 15)
                        {
                            showTutorialPopup();
                        }
                        break;
                }
                break;
            case 6:
                switch (tutorialStep)
                {
                    case 1:
                        // Stage 6 opens its only popup in the same tick that releases the camera
                        // and does not advance the step, so showTutorialPopup still sees step 1.
                        if (timeInt == 2)
                        {
                            DefenceMain.getCamera().GetComponent<DCameraControl>().initDefenceCameraMove();
                            showTutorialPopup();
                            DefenceMain.isMoneyLock = false;
                        }
                        break;
                }
                break;
        }
	}

	/// <summary>
	/// 1 shows the card arrow, 2 the castle arrow and 3 the upgrade arrow; any other value hides
	/// all three.
	/// </summary>
	private static void setArrowActive(int i)
	{
		if (i == 1)
		{
			cardArrow.SetActive(true);
			upgradeArrow.SetActive(false);
			castleArrow.SetActive(false);
		}
		else if (i == 2)
        {
			cardArrow.SetActive(false);
			upgradeArrow.SetActive(false);
			castleArrow.SetActive(true);
		}
        else if (i == 3)
        {
            cardArrow.SetActive(false);
            upgradeArrow.SetActive(true);
            castleArrow.SetActive(false);
        }
        else
		{
			cardArrow.SetActive(false);
			upgradeArrow.SetActive(false);
			castleArrow.SetActive(false);
		}
	}

	private static void setTutorialText()
	{
		// The key is built from stage and step; for example, stage 2 at step 3 gives
		// ID_DEFENCE_TUTORIAL_MSG_2_3.
		tipBoxObject.GetComponent<Text>().text = L.get("ID_DEFENCE_TUTORIAL_MSG_" + stageIdx + "_" + tutorialStep);
	}

	/// <summary>
	/// For each stage and step, this sets the arrow, forces the resources the lesson needs and
	/// picks the awaited action, then pauses and shows the text. A stage outside 1 to 6 returns
	/// before pausing. A listed stage with a step it does not match still pauses and shows the
	/// popup, with the arrows left as they were.
	/// </summary>
	public static void showTutorialPopup()
	{
		switch( stageIdx ){
			case 1:
				if( tutorialStep == 2 ){
					setArrowActive(1);
					// Money is set to exactly 2 here, and then the money display, upgrade check
					// and cards are refreshed to match it.
					DefenceMain.base1.money = 2;
					DefenceUI.updateMoney( DefenceMain.base1.money, DefenceMain.base1.getMaxMoney() );
					DefenceUI.checkUpgrade(DefenceMain.base1);
					DefenceDeck.refreshCard();
                    actionType = ActionType.UseCard;
                } else if (tutorialStep == 3 )
                {
                    setArrowActive(0);
                    actionType = ActionType.Touch;
                }
				break;

			case 2:
                if (tutorialStep == 2)
                {
                    setArrowActive(2);
                    // The cooldown is set to -1 and the castle attack control is enabled directly
                    // with its preparing label hidden, so the arrow rain is available at once.
                    DefenceMain.base1.curAtkCool = -1;
                    DefenceUI.checkCastleAttack(DefenceMain.base1);
                    SoundManager.playDefenceEffect(SoundManager.Ch.UI, "use_rainofarrow");

                    DefenceUI.castleAttackEnable.SetActive(true);
                    DefenceUI.castleAtkPrepareText.SetActive(false);
                    actionType = ActionType.ArrowRain;
                }
                else if (tutorialStep == 3)
				{
                    setArrowActive(3);
                    // Unlike stages 3 to 5, money is set outright to 10, even if the player
                    // already had more.
                    DefenceMain.base1.money = 10;
					DefenceUI.updateMoney( DefenceMain.base1.money, DefenceMain.base1.getMaxMoney() );
					DefenceUI.checkUpgrade(DefenceMain.base1);
                    actionType = ActionType.Upgrade;
                } else if (tutorialStep == 4)
                {
                    setArrowActive(0);
                    actionType = ActionType.Touch;
                }
                break;

			case 3:
                if (tutorialStep == 2)
                {
                    // Money is only raised to the minimum, never lowered: 2 becomes 4, while 5
                    // stays 5. The cards are refreshed only when the value changed.
                    if (DefenceMain.base1.money < 4)
                    {
                        DefenceMain.base1.money = 4;
                        DefenceUI.updateMoney(DefenceMain.base1.money, DefenceMain.base1.getMaxMoney());
                        DefenceDeck.refreshCard();
                    }

                    setArrowActive(1);
                    actionType = ActionType.UseCard;
                } else if( tutorialStep == 3 )
                {
                    setArrowActive(0);
                    actionType = ActionType.Touch;
                }
				break;
			case 4:
                if (tutorialStep == 2)
                {
                	setArrowActive(1);
                    if (DefenceMain.base1.money < 6)
                    {
                        DefenceMain.base1.money = 6;
                        DefenceUI.updateMoney(DefenceMain.base1.money, DefenceMain.base1.getMaxMoney());
                        DefenceDeck.refreshCard();
                    }
                    actionType = ActionType.UseCard;
                } else if( tutorialStep == 3 )
                {
                    setArrowActive(0);
                    actionType = ActionType.Touch;
                }
				break;

			case 5:
                if (tutorialStep == 2)
                {
                    setArrowActive(1);
                    if (DefenceMain.base1.money < 1)
                    {
                        DefenceMain.base1.money = 1;
                        DefenceUI.updateMoney(DefenceMain.base1.money, DefenceMain.base1.getMaxMoney());
                        DefenceDeck.refreshCard();
                    }
                    actionType = ActionType.UseCard;
                }
				else if( tutorialStep == 3 ){
					setArrowActive(0);
                    actionType = ActionType.Touch;
                }
				break;
            case 6:
                if (tutorialStep == 1)
                {
                    setArrowActive(0);
                    actionType = ActionType.Touch;
                }
                break;
            default:
                return;
		}

        // This is reached for every listed stage; Update then sees TutorialPause and starts
        // calling checkWaitAction each frame.
        DefenceMain.state = DefenceMain.DefenceState.TutorialPause;
		setTutorialText();
		tutorialPopup.SetActive(true);
        callbackFlag = false;
    }

    /// <summary>
    /// Touch is polled here on every paused frame, while other action types depend on
    /// tutorialAction setting callbackFlag. Once the flag is set, play resumes, the step advances
    /// and the popup hides. Because the state is no longer TutorialPause, Update stops calling this
    /// until the next popup.
    /// </summary>
    private void checkWaitAction()
    {
        if (actionType == ActionType.Touch)
        {
            if (Input.touchCount > 0)
            {
                callbackFlag = true;
            }
        }
        else
        {
            //여기는 콜백에서 처리됨
        }

        if (callbackFlag == true)
        {
            DefenceMain.state = DefenceMain.DefenceState.Play;
            tutorialStep++;
            tutorialPopup.SetActive(false);
        }
    }

    void Update()
    {
        if (DefenceMain.state == DefenceMain.DefenceState.TutorialPause)
        {
            checkWaitAction();
        }
    }

    public static void tutorialAction(ActionType type, int cardId = 0)
    {
        // Only the awaited type sets the flag; any other type is ignored.
        if(actionType == type)
        {
            callbackFlag = true;
        }
    }

    /// <summary>
    /// Returns true only for one card id per stage: 1001 in stage 1, 5036 in stage 3, 1116 in stage
    /// 4 and 5011 in stage 5. Every other stage returns false.
    /// </summary>
    public static bool checkTutorialUseCard(int id)
    {
        bool cardPopup = false;

        switch (stageIdx)
        {
            case 1:
                if (id == 1001)
                {
                    cardPopup = true;
                }
                break;
            case 3:
                if (id == 5036)
                {
                    cardPopup = true;
                }
                break;
            case 4:
                if (id == 1116)
                {
                    cardPopup = true;
                }
                break;
            case 5:
                if (id == 5011)
                {
                    cardPopup = true;
                }
                break;
        }

        return cardPopup;
    }
}
