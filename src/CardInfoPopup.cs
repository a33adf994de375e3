/*
 * Drives a card detail popup that shows one card's level, experience, stats, models, stars and
 * traits, and runs its level-up, reinforce and trait flows. OnEnable runs Init, reads the card
 * from the owning Popup's data, and hooks this instance's handlers into CardData's static
 * callbacks and updater; OnDisable removes them again. BuildPopup redraws the main panel from a
 * fresh copy of the card and ends in updateDescPart, which draws the profile or trait panel.
 * Button handlers start server-side work through CardLogic and pass callbacks (onEffect,
 * onReinforceAfter) that play the result effects. The trait flow shares selectCard, selectedIdx,
 * isTalentProcess, prevStatus, lastSelect and unlockIdx across the open, preview, confirm and
 * close steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Spine.Unity;
using Spine;

/// <summary>
/// Popup view component that expects a Popup component on the same GameObject, which Init looks up.
/// Its public fields are wired in the inspector, and every method reads them without null checks.
/// </summary>
public class CardInfoPopup : MonoBehaviour
{
    public SkeletonGraphic charView = null;
    public Text title = null;

    public GameObject pArmyIcon = null;
    public Text txtArmyName = null;

    public Button btnProfile = null;
    public Button btnTalent = null;

    public RawImage[] imgStars = null;
    public Text txtAtk = null;
    public Text txtAtkBonus = null;

    public Text txtDef = null;
    public Text txtDefBonus = null;

    public Text txtHp = null;
    public Text txtHpBonus = null;

    public Text txtAtkSpd = null;
    public Text txtAtkSpdBonus = null;

    public Text txtMovSpd = null;
    public Text txtMovSpdBonus = null;

    public Text txtRange = null;
    public Text txtRangeBonus = null;

    public Text txtLevel = null;

    public Text txtExp = null;
    public Image imgExpGauge = null;

    public Text txtSilver = null;

    public Button btnLevelup = null;
    public Button btnClose = null;

    public CardFlag cardFlag = null;

    public SkeletonGraphic pCharSDBase = null;
    public SkeletonGraphic pCharSDCar = null;

    /// <summary>
    /// Looked up from pArmyIcon once in Init, then set or cleared by BuildPopup according to the
    /// army type.
    /// </summary>
    private ArmyIcon armyIcon = null;

    public GameObject aniGauge = null;

    public GameObject aniLevelup = null;

    /// <summary>
    /// Resolved lazily in Init, and its null state doubles as the run-once guard for Init's
    /// lookups. Element 0 of its data array is the card to show.
    /// </summary>
    private Popup basePopup = null;

    /// <summary>
    /// Replaced in BuildPopup and onSetAndCloseTalentSelect by a fresh CardData lookup of the same
    /// card_id, so the methods that follow read current values rather than the object passed in.
    /// </summary>
    private Card selectCard = null;

    /// <summary>
    /// RectTransform of the experience gauge, whose width BuildPopup sets between 0 and 238.
    /// </summary>
    private RectTransform gaugeSizeRect = null;

    public GameObject arrowClose = null;
    public GameObject arrowLevel = null;
    public GameObject arrowRein = null;

    public GameObject objRelation = null;
    public Text textRelation = null;

    void Start()
    {
    }

    /// <summary>
    /// Set to 1 when the popup data holds more than one element. BuildPopup then hides the level-up
    /// button.
    /// </summary>
    private int info = 0;
	public Animator aniOne = null;
    /// <summary>
    /// Init has to run first, because basePopup is null until Init looks it up. If the card is
    /// null, the method returns before any callbacks are registered, so BuildPopup never runs for
    /// an empty popup.
    /// </summary>
    void OnEnable()
    {
        Init();
        enableClick = true;
        // Assumes the popup data array exists and has at least one element. A non-Card first
        // element becomes null through the 'as' cast.
        object[] param = basePopup.getData().data;
        Card card = param[0] as Card;
        if (param.Length > 1)
        {
            info = 1;
        }
        else {
            info = 0;
        }

        // Trait-selection state is reset here so a popup reopened for another card does not keep
        // the previous slot choice or process flag.
        isTalentProcess = false;
        selectedIdx = 0;
        selectCard = card;

        // A value of -1 means no trait panel has been built for this card yet, so
        // onOpenTalentSelect skips the prevStatus==0 status copy on its first run.
        prevStatus = -1;
        numAtk.Clear();
        numDef.Clear();
        numHp.Clear();
        if (card == null)
        {
            return;
        }

        // These static slots hold one handler each, so assignment replaces whatever another popup
        // registered. The updater delegate is added with += and re-runs BuildPopup whenever
        // CardData fires it.
        CardData.viewTraitCallback = viewTalent;
        CardData.onSelectMainModelCallback = onSelectMainScroll;
        CardData.onRefreshTalentViewCallback = onRefreshTalentSelect;
        CardData.onUnLockCallback = onClickTraitUnlock;
        CardData.onLastTalentSelect = onSetAndCloseTalentSelect;
        CardData.updater += BuildPopup;
		BuildPopup();
    }

    /// <summary>
    /// Mirrors OnEnable. Without the -= the updater would keep calling BuildPopup on a disabled
    /// popup.
    /// </summary>
    void OnDisable()
    {
        CardData.viewTraitCallback = null;
        CardData.onSelectMainModelCallback = null;
        CardData.onRefreshTalentViewCallback = null;
        CardData.onLastTalentSelect = null;
        CardData.onUnLockCallback = null;
		CardData.updater -= BuildPopup;
    }

    /// <summary>
    /// Rebuilds the main panel. It runs from OnEnable and on every CardData.updater call, so each
    /// step sets every widget it touches rather than relying on earlier state. It expects
    /// selectCard to be non-null, which OnEnable guarantees before registering it.
    /// </summary>
    private void BuildPopup()
    {
        arrowClose.SetActive(false);
        arrowLevel.SetActive(false);
        arrowRein.SetActive(false);

        objTutoRein.SetActive(false);

        // Cards with link 100 are shown exactly as passed in: level is drawn as 1 and the level-up
        // button is hidden further down. Other cards are re-read by card_id. If the lookup fails,
        // a bare Card carrying only the id stands in for it.
        if (selectCard != null && selectCard.link != 100)
        {
            int cardid = selectCard.card_id;
            selectCard = CardData.get(cardid);
            if( selectCard == null )
            {
                selectCard = new Card();
                selectCard.card_id = cardid;
            }
        }

        textBtnName.text = L.get("ID_POPUP_ARMY_DETAIL_MSG_LEVELUP_BTN");
        // These four model images get a turned-around rotation on both the main and the sub view.
        // Every other image gets the other value, so a view reused for the next card does not keep
        // a previous card's turn.
        if (selectCard.model.image.Equals("s3_sword_man") || selectCard.model.image.Equals("s1_horse_woman") || selectCard.model.image.Equals("s1_horse_man") || selectCard.model.image.Equals("s3_chaeyeom"))
        {
            charView.gameObject.GetComponent<RectTransform>().rotation = new Quaternion(0, -180f, 0, 0);
            charViewSub.gameObject.GetComponent<RectTransform>().rotation = new Quaternion(0, -180f, 0, 0);
        }
        else
        {
            charView.gameObject.GetComponent<RectTransform>().rotation = new Quaternion(0, 0f, 0, 0);
            charViewSub.gameObject.GetComponent<RectTransform>().rotation = new Quaternion(0, 0f, 0, 0);
        }

        // The main and sub views share one Spine asset but are drawn at different scales.
        charView.gameObject.GetComponent<RectTransform>().localScale = new Vector3( 0.34f,0.34f, 0.34f);
        charViewSub.gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.6f, 0.6f, 0.6f);
        // The counter is raised before each asset request. procCharSpineSelf lowers it again when
        // the main character asset arrives.
        TextureLoader.reqCount++;

        TextureLoader.requestObjectDialoge("CharMain", selectCard.getImage(), procCharSpineSelf, charView);

        // Grades 1 to 5 map to N, HN, R, SR and SSR. Any other grade leaves the label null, and
        // only the non-KO branch uses that label.
        int gradeInt = selectCard.model.grade;
        string grade = null;
        if (gradeInt == 1)
        {
            grade = "N";
        }
        else if (gradeInt == 2)
        {
            grade = "HN";
        }
        else if (gradeInt == 3)
        {
            grade = "R";
        }
        else if (gradeInt == 4)
        {
            grade = "SR";
        }
        else if (gradeInt == 5)
        {
            grade = "SSR";
        }
        // Under the KO locale the grade text comes from a localized template filled with the grade
        // number instead of the letter code.
        if (Setting.locale == "KO")
        {
            textGrade.text = ConstMsg.getCardGradeNameColor(L.get("ID_COMMON_GRADE_MSG_GRADE_DESC_NOTICE", new string[] { "" + gradeInt }), gradeInt);
        }
        else {
            textGrade.text = ConstMsg.getCardGradeNameColor(grade, gradeInt);
        }
        
        // Link-100 cards always show level 1 in both the title and the level line.
        if (selectCard.link != 100)
        {
            title.text = "LV " + selectCard.level + " " + selectCard.model.name1;
        }
        else {
            title.text = "LV " + 1 + " " + selectCard.model.name1;
        }

        if (selectCard.link != 100)
        {
            txtLevel.text = L.get("ID_POPUP_ARMY_DETAIL_MSG_LEVEL_NOTICE") + " " + selectCard.level;
        }
        else {
            txtLevel.text = L.get("ID_POPUP_ARMY_DETAIL_MSG_LEVEL_NOTICE") + " " + 1;
        }

        textCost.text = selectCard.model.getCost().ToString();

        // An army type of 0 or less clears the icon and name. Otherwise the type is used 1-based
        // into ConstMsg.txtArmyName, so type 1 reads entry 0.
        if (selectCard.model.getArmyType() <= 0)
        {
            armyIcon.clear();
            txtArmyName.text = string.Empty;
        }
        else
        {
            armyIcon.setData(selectCard.model.getArmyTypeStr());
            txtArmyName.text = ConstMsg.txtArmyName[selectCard.model.getArmyType() - 1];
        }

        txtSilver.text = Number.commaInt(selectCard.up_cost);

        // Experience is shown relative to the start of the current level. For example, prev_exp
        // 100, exp 150 and next_exp 300 give "50/200".
        int modeExp = selectCard.exp - selectCard.prev_exp;
        int modeNexp = selectCard.next_exp - selectCard.prev_exp;

        // A next_exp of -1 marks the maximum level. Only the raw progress value is shown, and the
        // gauge is drawn full further down.
        if (selectCard.next_exp == -1)
        {
            txtExp.text = modeExp.ToString();
        }
        else {
            txtExp.text = modeExp + "/" + modeNexp;
        }
        txtExp.enabled = true;

        float rate = 0f;
        // The fill rate is clamped to the range 0 to 1. Progress of 0 or less gives 0. A zero span
        // with positive progress divides to float infinity, which the clamp turns into 1.
        if (modeExp <= 0)
        {
            rate = 0;
        }
        else {
            rate = modeExp * 1.0f / modeNexp;
        }
        if (rate >= 1)
        {
            rate = 1;
        }

        // 238 is the gauge's full width. Continuing the example above, a rate of 0.25 gives
        // (int)59.5 = 59.
        int expInt = (int)(238f * rate);
        if (selectCard.next_exp == -1)
        {
            gaugeSizeRect.sizeDelta = new Vector2(238f, gaugeSizeRect.sizeDelta.y);
        }
        else {
            gaugeSizeRect.sizeDelta = new Vector2(expInt, gaugeSizeRect.sizeDelta.y);
        }

        cardFlag.Build(selectCard.getGrade(), selectCard.model.name1);

        // At maximum level the button stays visible but greyed and not interactable. The silver
        // cost text ends up as "MAX", because the "0" set just before is overwritten.
        if (selectCard.next_exp == -1)
        {
            // 레벨 max
            btnLevelup.gameObject.SetActive(true);

            btnLevelup.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnLevelup.interactable = false;

            txtSilver.text = "0";

            textBtnName.text = L.get("ID_POPUP_ARMY_DETAIL_MSG_LEVELUP_BTN_MAX");

            aniGauge.SetActive(false);
            txtSilver.text = "MAX";
        }
        else {
            // 레벨 가능
            if (selectCard.exp > 0 && selectCard.exp >= selectCard.next_exp)
            {
                btnLevelup.gameObject.SetActive(true);
                btnLevelup.GetComponent<Image>().material = null;
                btnLevelup.interactable = true;
                aniGauge.SetActive(true);
            }
            else
            {
                btnLevelup.gameObject.SetActive(true);
                btnLevelup.GetComponent<Image>().material = ImageLoader.grayMaterial;
                btnLevelup.interactable = false;

                aniGauge.SetActive(false);
            }

            // While the tutorial counter is 0 or below and the main quest is an active
            // reach_card_level quest, an arrow points at level-up if the card can level, and at
            // close otherwise.
            if (PlayerData.player.tutorial <= 0)
            {
                // 튜토리얼 완료되지 않았고
                Quest2 quest2 = null;
                if (Quest2Data.mainQuestQcode > 0)
                {
                    quest2 = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
                }

                if (quest2 != null && quest2.cond == "reach_card_level" && quest2.state == 1 && selectCard.exp > 0 && selectCard.exp >= selectCard.next_exp )
                {
                    arrowLevel.SetActive(true);
                    arrowRein.SetActive(false); 
                    arrowClose.SetActive(false);
                    
                    objTutoRein.SetActive(false);
                }
                else if (quest2 != null && quest2.cond == "reach_card_level" && quest2.state == 1)
                {
                    arrowLevel.SetActive(false);
                    arrowRein.SetActive(false);
                    arrowClose.SetActive(true);

                    objTutoRein.SetActive(false);
                }
            }
        }

        // This check runs whether or not the card is at maximum level. A completed
        // reach_card_level quest (state 2) always points the arrow at close.
        if (PlayerData.player.tutorial <= 0)
        {
            Quest2 quest2 = null;
            if (Quest2Data.mainQuestQcode > 0)
            {
                quest2 = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
            }

            if (quest2 != null && quest2.cond == "reach_card_level" && quest2.state == 2)
            {
                arrowLevel.SetActive(false);
                arrowRein.SetActive(false);
                arrowClose.SetActive(true);

                objTutoRein.SetActive(false);
            }
        }

        // Both small models are cleared and hidden first. Only the one matching the army type is
        // then requested, so a "car" card never shows the base view left over from another card,
        // and the reverse.
        pCharSDCar.gameObject.SetActive(false);
        pCharSDCar.skeletonDataAsset = null;
        pCharSDCar.material = null;

        pCharSDBase.gameObject.SetActive(false);
        pCharSDBase.skeletonDataAsset = null;
        pCharSDBase.material = null;

        if (selectCard.model.getArmyTypeStr().Equals("car"))
        {
            pCharSDCar.startingAnimation = "idle";
            TextureLoader.reqCount++;
            TextureLoader.requestDSpineObject("ArmyBase", selectCard.model.image, ImageLoader.procArmySpineUI, pCharSDCar);
        }
        else
        {
            pCharSDBase.startingAnimation = "idle";
            TextureLoader.reqCount++;
            TextureLoader.requestDSpineObject("ArmyBase", selectCard.model.image, ImageLoader.procArmySpineUI, pCharSDBase);
        }

        // The current stats and the stats for the next level are read at the same reinforce step,
        // so the level-up preview below shows only the gain from levelling.
        ArmyModel model = CardData.getArmyModel(selectCard.card_id);
        if (model != null)
        {
            float atk = model.getAttack(selectCard.level, selectCard.reinforce);
            float def = model.getDefence(selectCard.level, selectCard.reinforce);
            float hp = model.getHp(selectCard.level, selectCard.reinforce);

            float atkPlus = model.getAttack(selectCard.level + 1, selectCard.reinforce);
            float defPlus = model.getDefence(selectCard.level + 1, selectCard.reinforce);
            float hpPlus = model.getHp(selectCard.level + 1, selectCard.reinforce);

            // 보조력 체크
            int atkRel = 0;
            int hpRel = 0;
            int defRel = 0;
            if (selectCard.model.is_relation > 0)
            {
                RelationModel relModel = RelationData.getRelationModel(model.type, selectCard.relation_level);
                if (relModel != null)
                {
                    atkRel = relModel.inc_atk;
                    hpRel = relModel.inc_hp;
                    defRel = relModel.inc_def;
                }
            }

            string atktext = string.Empty;
            string hptext = string.Empty;
            string deftext = string.Empty;
                
            // N1 formats a value with one decimal place and group separators.
            atktext = atk.ToString("N1");
            hptext = hp.ToString("N1");
            deftext = def.ToString("N1");

            int atkspdGrade = 0;
            int movespdGrade = 0;

            string attackspdStr = string.Empty;
            string movespdStr = string.Empty;

            // A lower attack_speed value earns a higher grade. For example, 15 falls in the band
            // above 10 and up to 19, giving grade 4. Any value above 40 gives grade 1.
            if (model.attack_speed <= 10f)
            {
                atkspdGrade = 5;
                attackspdStr = L.get("ID_COMMON_GRADE_MSG_GRADE_FIFTH_NOTICE");
            }
            else if (model.attack_speed <= 19f)
            {
                atkspdGrade = 4;
                attackspdStr = L.get("ID_COMMON_GRADE_MSG_GRADE_FOURTH_NOTICE");
            }
            else if (model.attack_speed <= 29f)
            {
                atkspdGrade = 3;
                attackspdStr = L.get("ID_COMMON_GRADE_MSG_GRADE_THIRD_NOTICE");
            }
            else if (model.attack_speed <= 40f)
            {
                atkspdGrade = 2;
                attackspdStr = L.get("ID_COMMON_GRADE_MSG_GRADE_SECOND_NOTICE");
            }
            else
            {
                atkspdGrade = 1;
                attackspdStr = L.get("ID_COMMON_GRADE_MSG_GRADE_FIRST_NOTICE");
            }

            // A higher speed earns a higher grade. For example, 22 is at least 20 but under 26,
            // giving grade 3. Anything under 18 gives grade 1.
            if (model.speed >= 31f)
            {
                movespdGrade = 5;
                movespdStr = L.get("ID_COMMON_DIFF_MSG_GRADE_HIGH_M");
            }
            else if (model.speed >= 26f)
            {
                movespdGrade = 4;
                movespdStr = L.get("ID_COMMON_DIFF_MSG_GRADE_HIGH");
            }
            else if (model.speed >= 20f)
            {
                movespdGrade = 3;
                movespdStr = L.get("ID_COMMON_DIFF_MSG_GRADE_MID");
            }
            else if (model.speed >= 18f)
            {
                movespdGrade = 2;
                movespdStr = L.get("ID_COMMON_DIFF_MSG_GRADE_LOW");
            }
            else
            {
                movespdGrade = 1;
                movespdStr = L.get("ID_COMMON_DIFF_MSG_GRADE_LOW_M");
            }


            txtAtkSpd.text = ConstMsg.getCardGradeNameColor(attackspdStr, atkspdGrade);
            txtMovSpd.text = ConstMsg.getCardGradeNameColor(movespdStr, movespdGrade);
            txtRange.text = model.range + "";

            // When a level-up is available, each stat line gets a green suffix with the next-level
            // gain. For example, attack 100.0 becoming 112.5 passes "12.5" into the localized
            // template.
            if (selectCard.next_exp != -1 && selectCard.exp >= selectCard.next_exp)
            {
                atktext = atktext + " <color=#BCFC33>" + L.get("ID_COMMON_STAT_MSG_LEVELUP_VALUE_STAT_VALUE", new string[] { (atkPlus - atk).ToString("N1") }) + "</color>";
                deftext = deftext + " <color=#BCFC33>" + L.get("ID_COMMON_STAT_MSG_LEVELUP_VALUE_STAT_VALUE", new string[] { (defPlus - def).ToString("N1") }) + "</color>";
                hptext = hptext + " <color=#BCFC33>" + L.get("ID_COMMON_STAT_MSG_LEVELUP_VALUE_STAT_VALUE", new string[] { (hpPlus - hp).ToString("N1") }) + "</color>";

                txtAtkBonus.text = string.Empty;
                txtDefBonus.text = string.Empty;
                txtHpBonus.text = string.Empty;
            }
            else
            {
                txtAtkBonus.text = string.Empty;
                txtDefBonus.text = string.Empty;
                txtHpBonus.text = string.Empty;
            }

            // The bonus fields are cleared whichever branch ran above, so only the main stat texts
            // carry the preview.
            txtAtkBonus.text = string.Empty;
            txtHpBonus.text = string.Empty;
            txtDefBonus.text = string.Empty;
            txtAtk.text = atktext;
            txtHp.text = hptext;
            txtDef.text = deftext;


            txtAtkSpdBonus.text = string.Empty;
            txtMovSpdBonus.text = string.Empty;
            txtRangeBonus.text = string.Empty;
        }

        textRelation.text = selectCard.relation_level + "";
        // Relation levels of 10 or more use a slightly larger font size.
        if (selectCard.relation_level >= 10)
        {
            textRelation.fontSize = 26;
        }
        else {
            textRelation.fontSize = 24;
        }

        if (selectCard.model.is_relation > 0)
        {
            objRelation.SetActive(true);
        }
        else {
            objRelation.SetActive(false);
        }
        
        // 별 갯수 세팅
        for (int i = 0; i < selectCard.model.grade; i++)
        {
            if (selectCard.model.grade <= 1)
            {
                imgStars[i].texture = ImageLoader.star1;
            }
            else if (selectCard.model.grade == 2)
            {
                imgStars[i].texture = ImageLoader.star2;
            }
            else if (selectCard.model.grade == 3)
            {
                imgStars[i].texture = ImageLoader.star3;
            }
            else if (selectCard.model.grade == 4)
            {
                imgStars[i].texture = ImageLoader.star4;
            }
            else if (selectCard.model.grade == 5)
            {
                imgStars[i].texture = ImageLoader.star5;
            }
            imgStars[i].enabled = true;
            imgStars[i].gameObject.SetActive(true);
        }

        // The second check decides the final state: the level-up button is hidden for link-100
        // cards or when the popup data carried an extra element.
        if (info > 0)
        {
            btnLevelup.gameObject.SetActive(false);
        }
        else {
            btnLevelup.gameObject.SetActive(true);
        }
        if(selectCard.link == 100 || info > 0)
        {
            btnLevelup.gameObject.SetActive(false);
        }
        else {
            btnLevelup.gameObject.SetActive(true);
        }

        // 카드 정보 확인했을때 New 안나타나게
        CardData.chkCardOneNewSave(selectCard.card_id);

        // Runs after every asset request for this build has been queued.
        TextureLoader.loadComplete();

        // Redraws the profile or trait panel with the card just refreshed above.
        updateDescPart();
    }

    /// <summary>
    /// Load callback for the main character asset. It gives the same skeleton and material to the
    /// requested target and to charViewSub, starts both looping "basic", shows them, and lowers the
    /// request counter raised in BuildPopup.
    /// </summary>
    private void procCharSpineSelf(object objSpine, object objMaterial, object objTarget)
    {
        SkeletonGraphic target = objTarget as SkeletonGraphic;

        target.skeletonDataAsset = objSpine as SkeletonDataAsset;
        charViewSub.skeletonDataAsset = objSpine as SkeletonDataAsset;

        if (objMaterial != null)
        {
            target.material = objMaterial as Material;
            charViewSub.material = objMaterial as Material;
        }

        target.startingLoop = true;
        target.startingAnimation = "basic";
        target.Initialize(true);

        charViewSub.startingLoop = true;
        charViewSub.startingAnimation = "basic";
        charViewSub.Initialize(true);

        target.gameObject.SetActive(true);
        charViewSub.gameObject.SetActive(true);

        TextureLoader.reqCount--;
    }

    /// <summary>
    /// Preview positions for talentSimpleView: entry 0 for a plain trait view, entry 1 (36 units
    /// higher) while a trait slot is being changed.
    /// </summary>
    private Vector2[] posTaletView = { new Vector2(0f, 0f), new Vector2(0f, 36f) };

    /// <summary>
    /// viewMode 1 is the profile panel and 2 is the trait panel; Init sets 2 on every enable.
    /// viewSdMode cycles through 1 idle, 2 run and 3 attack.
    /// </summary>
    private int viewMode = 1;
    private int viewSdMode = 1;

    public GameObject objTalentInfo = null;
    public GameObject objDescInfo = null;
    public Text textDetail1 = null;
    public Text textDetail2 = null;
    public TalentSlot slotTalent1 = null;
    public TalentSlot slotTalent2 = null;
    public TalentSlot slotTalent3 = null;

    public Button btnTalent2 = null;
    public Button btnTalent3 = null;
    public Text textTalentBtnName2 = null;
    public Text textTalentBtnName3 = null;

    public TalentSimple talentSimpleView = null;
    public GameObject objTalentViewDown = null;
    public TalentSlot slotPrevTalent = null;
    public TalentSlot slotAfterTalent = null;
    public Button btnCancelTalentView = null;
    public Button btnOkTalentView = null;

    public GameObject objTalentSelect = null;
    public TalentCardSlot talnetCardSlot1 = null;
    public TalentCardSlot talnetCardSlot2 = null;
    public TalentCardSlot talnetCardSlot3 = null;

    /// <summary>
    /// Six candidate slots. Entries 0 to 2 are always built, while entries 3 to 5 can be locked and
    /// carry a lockIdx of 1 to 3.
    /// </summary>
    public TalentSlot[] talentLastSelectSlot = null;
    /// <summary>
    /// Three category buttons, shown only while the card has no candidate traits yet.
    /// </summary>
    public TalentBtnSlot[] btnSelectScroll = null;
    public Button btnTalentInit = null;
    public TalentBtnSlot btnTalentRe = null;

    public GameObject objReinforceSelect = null;
    public GameObject objReinforceEffect = null;
    public Text textReinSelectName = null;

    public ArmyInfoSlot infoPrevArmy = null;
    public ArmyInfoSlot infoAfterArmy = null;

    public Text textReinPrevAtk = null;
    public Text textReinPrevDef = null;
    public Text textReinPrevHp = null;

    public Text textReinAfterAtk = null;
    public Text textReinAfterDef = null;
    public Text textReinAfterHp = null;

    public SkeletonGraphic charViewSub = null;
    public ArmyInfoSlot infoLastArmy = null;
    public Text textReinLast = null;

    public Text textPrevName = null;
    public Text textAfterName = null;

    public NumberEffect numAtk = null;
    public NumberEffect numDef = null;
    public NumberEffect numHp = null;


    /// <summary>
    /// Cleared by levelupEffect while it waits for a click to dismiss the level-up overlay. Close,
    /// level-up and awake presses are ignored until then.
    /// </summary>
    private bool enableClick = true;
    public GameObject objLevelUp = null;

    public Text textBtnName = null;
    public Text textGrade = null;
    public Text textCost = null;
    public GameObject objTalentView = null;
    public Text textDescPartName = null;

    public GameObject objTutoRein = null;

    public Text textTestRein = null;

    #region Button_Func
    /// <summary>
    /// Switches between the profile and trait panels and redraws at once.
    /// </summary>
    public void onClickDesc()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        if (viewMode == 1)
        {
            viewMode = 2;
        }
        else {
            viewMode = 1;
        }

        updateDescPart();
    }

    /// <summary>
    /// Advances the small model's animation from idle to run to attack and back to idle.
    /// </summary>
    public void onClickSDMode()
    {
        if (viewSdMode == 1)
        {
            viewSdMode = 2;
        }
        else if (viewSdMode == 2)
        {
            viewSdMode = 3;
        }
        else {
            viewSdMode = 1;
        }

        updateSdMode();
    }

    public void onClose()
    {
        if (!enableClick)
        {
            return;
        }
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }

    /// <summary>
    /// Sends the level-up request. onEffect receives the resulting card and plays the effect.
    /// </summary>
    public void onLevelup()
    {
        if (!enableClick)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (selectCard != null)
        {
            CardLogic.levelup(selectCard.card_id, onEffect);
        }

    }

    /// <summary>
    /// Opens the awake popup for this card, but only when its model allows awakening.
    /// </summary>
    public void onAwake()
    {
        if (!enableClick)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (selectCard != null && selectCard.model.isAbleAwake)
        {
            GameView.loadPopupSimple("awake", new object[] { selectCard });
        }
    }

    /// <summary>
    /// Plays the level-up result. Previous-level stats are recomputed at level minus one with the
    /// same reinforce step. For example, a card now at level 5 compares its level 4 and level 5
    /// stats and animates the difference.
    /// </summary>
    private void onEffect(Card levelupCard)
    {
        objLevelUp.SetActive(true);
        aniLevelup.SetActive(true);
        var sb = new System.Text.StringBuilder();

        int currLv = levelupCard.level;
        int prevLv = currLv - 1;
        sb.Append("Level ").Append(currLv);

        ArmyModel model = CardData.getArmyModel(levelupCard.card_id);

        float prevAtk = model.getAttack(prevLv, levelupCard.reinforce);
        float prevDef = model.getDefence(prevLv, levelupCard.reinforce);
        float prevHp = model.getHp(prevLv, levelupCard.reinforce);

        float afterAtk = model.getAttack(currLv, levelupCard.reinforce);
        float afterDef = model.getDefence(currLv, levelupCard.reinforce);
        float afterHp = model.getHp(currLv, levelupCard.reinforce);

        float atkPlus = afterAtk - prevAtk;
        float defPlus = afterDef - prevDef;
        float hpPlus = afterHp - prevHp;

        numAtk.Clear();
        numAtk.Build(atkPlus, 1);
        numDef.Clear();
        numDef.Build(defPlus, 1);
        numHp.Clear();
        numHp.Build(hpPlus, 1);

        // The counters start staggered, while the small model switches to a looping "victory"
        // animation right away.
        StartCoroutine(effectStart(prevAtk, afterAtk, prevDef, afterDef, prevHp, afterHp));

        SkeletonGraphic targetSpine = null;
        // The view is chosen from selectCard's army type, matching the view BuildPopup requested.
        if (selectCard.model.getArmyTypeStr().Equals("car"))
        {
            targetSpine = pCharSDCar;
        }
        else
        {
            targetSpine = pCharSDBase;
        }
        targetSpine.startingLoop = true;
        targetSpine.startingAnimation = "victory";

        targetSpine.Initialize(true);

        SoundManager.playSound(SoundManager.Ch.UI, "card_levelup");
        StartCoroutine(levelupEffect());
    }

    /// <summary>
    /// Starts the three stat counters 0.2 seconds apart, each running for 0.5 seconds.
    /// </summary>
    private IEnumerator effectStart(float atkBase, float atkAfter, float defBase, float defAfter, float hpBase, float hpAfter)
    {
        numAtk.EffectStart(null, atkBase, atkAfter, 0.5f, 0f);
        yield return new WaitForSeconds(0.2f);

        numDef.EffectStart(null, defBase, defAfter, 0.5f, 0f);
        yield return new WaitForSeconds(0.2f);

        numHp.EffectStart(null, hpBase, hpAfter, 0.5f, 0f);
    }

    /// <summary>
    /// After 1.7 seconds the loop clears enableClick every frame and leaves on the first mouse
    /// press seen on a later frame. A press in the first waiting frame is not counted, because
    /// enableClick is still true at that check. Buttons stay usable during the initial 1.7 seconds.
    /// </summary>
    private IEnumerator levelupEffect()
    {
        // 좀더 보여준 다음에
        yield return new WaitForSeconds(1.7f);
        while(true)
        {
            if (!enableClick && Input.GetMouseButtonDown(0))
            {
                enableClick = true;
                break;
            }

            enableClick = false;
            yield return null;
        }

        aniLevelup.SetActive(false);
        objLevelUp.SetActive(false);
    }

    /// <summary>
    /// Opens trait selection for the second slot.
    /// </summary>
    public void onClickTalent2()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        onOpenTalentSelect(2);
    }

    public void onClickTalent3()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        onOpenTalentSelect(3);
    }
    #endregion

    #region Common_Func
    /// <summary>
    /// The component lookups and Init calls run only once, guarded by basePopup being null. The
    /// visibility resets below run on every enable so nothing carries over from the previous card.
    /// </summary>
    private void Init()
    {
        if (basePopup == null)
        {
            basePopup = GetComponent<Popup>();

            armyIcon = pArmyIcon.GetComponent<ArmyIcon>();

            gaugeSizeRect = imgExpGauge.gameObject.GetComponent<RectTransform>();

            infoPrevArmy.Init();
            infoAfterArmy.Init();
            infoLastArmy.Init();

            numAtk.Init();
            numDef.Init();
            numHp.Init();
        }

        arrowClose.SetActive(false);
        objTutoRein.SetActive(false);
        arrowLevel.SetActive(false);
        arrowRein.SetActive(false);

        aniGauge.SetActive(false);
        aniLevelup.SetActive(false);

        objRelation.SetActive(false);

        objLevelUp.SetActive(false);


        btnProfile.gameObject.SetActive(false);
        btnTalent.gameObject.SetActive(false);

        for (int i = 0; i < imgStars.Length; i++)
        {
            imgStars[i].enabled = false;
            imgStars[i].gameObject.SetActive(false);
        }


        // Every opening starts on the trait panel with the idle animation.
        viewMode = 2;
        viewSdMode = 1;

        pCharSDBase.gameObject.SetActive(false);
        pCharSDCar.gameObject.SetActive(false);

        objTalentView.SetActive(false);
        objTalentSelect.SetActive(false);

        objReinforceSelect.SetActive(false);
        objReinforceEffect.SetActive(false);
    }
    /// <summary>
    /// Applies viewSdMode to whichever small model matches the army type. It does nothing while
    /// that view is inactive, so the animation is not set before the view has been shown.
    /// </summary>
    public void updateSdMode()
    {
        if (selectCard == null)
        {
            return;
        }

        SkeletonGraphic ssg = null;
        if (selectCard.model.getArmyTypeStr().Equals("car"))
        {
            if (!pCharSDCar.gameObject.activeSelf)
            {
                return;
            }
            ssg = pCharSDCar;
        }
        else
        {
            if (!pCharSDBase.gameObject.activeSelf)
            {
                return;
            }
            ssg = pCharSDBase;
        }

        ssg.startingLoop = true;

        if (viewSdMode == 1)
        {
            ssg.startingAnimation = "idle";
        }
        else if (viewSdMode == 2)
        {
            ssg.startingAnimation = "run";
        }
        else if (viewSdMode == 3)
        {
            ssg.startingAnimation = "attack";
        }
        ssg.Initialize(true);
    }

    /// <summary>
    /// Draws either the profile texts or the up-to-three trait slots, according to viewMode. It
    /// returns quietly when no card is selected.
    /// </summary>
    private void updateDescPart()
    {
        if (selectCard == null)
        {
            return;
        }

        if (viewMode == 1)
        {
            // 프로필
            textDetail1.text = selectCard.model.desc;
            if (selectCard.model.desc2 != null)
            {
                textDetail2.text = selectCard.model.desc2;
            }
            else
            {
                textDetail2.text = string.Empty;
            }
            btnProfile.gameObject.SetActive(false);
            btnTalent.gameObject.SetActive(true);
            objTalentInfo.SetActive(false);
            objDescInfo.SetActive(true);

            textDescPartName.text = L.get("ID_POPUP_CARD_MSG_BTN_NAME_PROFILE_NOTICE");
        }
        else
        {
            // 특성
            textDescPartName.text = L.get("ID_POPUP_CARD_MSG_BTN_NAME_TALENT_NOTICE");
            // Slot 1 shows the card's trait1, falls back to the model's base_trait, and is built
            // empty when neither resolves to a trait model.
            if (selectCard.model.trait_count > 0)
            {
                slotTalent1.gameObject.SetActive(true);
                if (selectCard.trait1 > 0 || selectCard.model.base_trait > 0)
                {
                    slotTalent1.Clear();
                    TraitModel trait = null;
                    if (selectCard.trait1 > 0)
                    {
                        trait = CardData.getTraitModel(selectCard.trait1);
                    }
                    else if (selectCard.model.base_trait > 0 )
                    {
                        trait = CardData.getTraitModel(selectCard.model.base_trait);
                    }

                    if (trait != null)
                    {
                        slotTalent1.Clear();
                        slotTalent1.Build(trait);
                    }
                    else {
                        slotTalent1.Clear();
                        slotTalent1.Build(null);
                    }
                }
                else {
                    slotTalent1.Clear();
                    slotTalent1.Build(null);
                }
            }
            else {
                slotTalent1.gameObject.SetActive(false);
            }

            // Slots 2 and 3 show their trait, or empty. Their change or imbue button appears only
            // for cards whose link is 0 or below. The button label says change when a trait is set
            // and imbue when it is not.
            if (selectCard.model.trait_count > 1)
            {
                slotTalent2.gameObject.SetActive(true);
                if (selectCard.trait2 > 0)
                {
                    slotTalent2.Clear();
                    TraitModel trait = CardData.getTraitModel(selectCard.trait2);
                    if (trait != null)
                    {
                        slotTalent2.Clear();
                        slotTalent2.Build(trait);
                    }
                    else {
                        slotTalent2.Clear();
                        slotTalent2.Build(null);
                    }
                    if (selectCard.link <= 0)
                    {
                        btnTalent2.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (btnTalent2.gameObject.activeSelf)
                        {
                            btnTalent2.gameObject.SetActive(false);
                        }
                    }

                    textTalentBtnName2.text = L.get("ID_POPUP_TALENT_MSG_CHANGE_TALENT_NOTICE");
                }
                else {
                    if (selectCard.link <= 0)
                    {
                        btnTalent2.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (btnTalent2.gameObject.activeSelf)
                        {
                            btnTalent2.gameObject.SetActive(false);
                        }
                    }

                    textTalentBtnName2.text = L.get("ID_POPUP_TALENT_MSG_IMBUE_TALENT_NOTICE");
                    slotTalent2.Clear();
                    slotTalent2.Build(null);
                }
            }
            else {
                btnTalent2.gameObject.SetActive(false);
                slotTalent2.gameObject.SetActive(false);
            }

            if (selectCard.model.trait_count > 2)
            {
                slotTalent3.gameObject.SetActive(true);
                if (selectCard.trait3 > 0)
                {
                    slotTalent3.Clear();
                    TraitModel trait = CardData.getTraitModel(selectCard.trait3);
                    if (trait != null)
                    {
                        slotTalent3.Clear();
                        slotTalent3.Build(trait);
                    }
                    else {
                        slotTalent3.Clear();
                        slotTalent3.Build(null);
                    }
                    if (selectCard.link <= 0)
                    {
                        btnTalent3.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (btnTalent3.gameObject.activeSelf)
                        {
                            btnTalent3.gameObject.SetActive(false);
                        }
                    }

                    textTalentBtnName3.text = L.get("ID_POPUP_TALENT_MSG_CHANGE_TALENT_NOTICE");
                }
                else {
                    if (selectCard.link <= 0)
                    {
                        btnTalent3.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (btnTalent3.gameObject.activeSelf)
                        {
                            btnTalent3.gameObject.SetActive(false);
                        }
                    }

                    textTalentBtnName3.text = L.get("ID_POPUP_TALENT_MSG_IMBUE_TALENT_NOTICE");
                    slotTalent3.Clear();
                    slotTalent3.Build(null);
                }
            }
            else {
                btnTalent3.gameObject.SetActive(false);
                slotTalent3.gameObject.SetActive(false);
            }

            btnProfile.gameObject.SetActive(true);
            btnTalent.gameObject.SetActive(false);
            objTalentInfo.SetActive(true);
            objDescInfo.SetActive(false);
        }
    }

    /// <summary>
    /// The trait most recently previewed during the trait process. onOkLastSelectTalent sends its
    /// id.
    /// </summary>
    private TraitModel lastSelect = null;
    /// <summary>
    /// True while the trait-selection panel is open. It switches viewTalent to comparison mode,
    /// blocks closeViewTalent, and makes onOpenTalentSelect ignore new slot clicks.
    /// </summary>
    private bool isTalentProcess = false;
    /// <summary>
    /// The card trait slot being changed (1 to 3), or 0 when none is chosen.
    /// </summary>
    private int selectedIdx = 0;
    /// <summary>
    /// Kept between the retry confirmation popup and doRetry.
    /// </summary>
    private TraitMainModel retryModel = null;

    /// <summary>
    /// Reached through CardData.viewTraitCallback. During the trait process it shows the slot's
    /// current trait next to the new one in the raised position. Outside it, it shows only the
    /// trait description in the lower position.
    /// </summary>
    private void viewTalent(TraitModel model)
    {
        if (isTalentProcess)
        {
            // 이상태에선 설명만 보도록 한다
            SoundManager.playSound(SoundManager.Ch.UI, "click");
            lastSelect = model;

            objTalentView.SetActive(true);
            talentSimpleView.gameObject.GetComponent<RectTransform>().anchoredPosition = posTaletView[1];

            if (!talentSimpleView.gameObject.activeSelf)
            {
                talentSimpleView.gameObject.SetActive(true);
            }
            talentSimpleView.Clear();

            talentSimpleView.Build(model);

            if (!objTalentViewDown.activeSelf)
            {
                objTalentViewDown.SetActive(true);
            }

            // Only slots 2 and 3 look up a current trait. A selectedIdx of 1 or 0 leaves chkId at
            // 0, so the previous side is built as a blank slot.
            int chkId = 0;
            if (selectedIdx == 2)
            {
                chkId = selectCard.trait2;
            }
            else if (selectedIdx == 3)
            {
                chkId = selectCard.trait3;
            }

            slotPrevTalent.Clear();
            slotPrevTalent.status = -1;
            if (chkId > 0)
            {
                TraitModel prevModel = CardData.getTraitModel(chkId);
                slotPrevTalent.Build(prevModel);
            }
            else {
                slotPrevTalent.BuildBlankEmpty();
            }

            slotAfterTalent.Clear();
            slotAfterTalent.status = -1;
            slotAfterTalent.Build(model);
        }
        else {
            SoundManager.playSound(SoundManager.Ch.UI, "click");
            objTalentView.SetActive(true);
            talentSimpleView.gameObject.GetComponent<RectTransform>().anchoredPosition = posTaletView[0];

            if (!talentSimpleView.gameObject.activeSelf)
            {
                talentSimpleView.gameObject.SetActive(true);
            }

            talentSimpleView.Clear();

            talentSimpleView.Build(model);

            if (objTalentViewDown.activeSelf)
            {
                objTalentViewDown.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Ignored during the trait process, so the comparison stays until onCloseLastSelectTalent or
    /// the set callback closes it.
    /// </summary>
    public void closeViewTalent()
    {
        if (isTalentProcess)
        {
            // 이상태에선 설명만 보도록 한다
            return;
        }

	    objTalentView.SetActive(false);
    }

    /// <summary>
    /// Sends the chosen candidate for the slot in selectedIdx. This method itself does not close
    /// the preview or the selection panel.
    /// </summary>
    public void onOkLastSelectTalent()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        CardLogic.doTraitSet(selectCard.card_id, selectedIdx, lastSelect.id);
    }

    public void onCloseLastSelectTalent()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        objTalentView.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Registered as the refresh callback. Passing -1 bypasses the open-process guard and rebuilds
    /// the panel while keeping selectedIdx.
    /// </summary>
    private void onRefreshTalentSelect()
    {
        onOpenTalentSelect(-1);
    }

    /// <summary>
    /// Builds the trait-selection panel: first the card's three trait slots with selectedIdx
    /// highlighted, then the six candidate slots and the category or retry buttons, depending on
    /// selectCard.status.
    /// </summary>
    public void onOpenTalentSelect(int idx)
    {
        if (isTalentProcess && idx != -1)
        {
            return;
        }

        if (idx > 0)
        {
            selectedIdx = idx;
        }

        isTalentProcess = true;

        if (!objTalentSelect.activeSelf)
        {
            objTalentSelect.SetActive(true);
        }

        if (selectCard.model.trait_count > 0)
        {
            talnetCardSlot1.gameObject.SetActive(true);
            // If trait1 is set but its model lookup fails, the slot is only cleared and left
            // unbuilt. Slots 2 and 3 behave the same way.
            if (selectCard.trait1 > 0)
            {
                talnetCardSlot1.Clear();
                TraitModel trait = CardData.getTraitModel(selectCard.trait1);
                if (trait != null)
                {
                    if (selectedIdx == 1)
                    {
                        talnetCardSlot1.Build(trait, true);
                    }
                    else
                    {
                        talnetCardSlot1.Build(trait, false);
                    }
                }
            }
            else {
                talnetCardSlot1.Clear();
                if (selectedIdx == 1)
                {
                    talnetCardSlot1.Build(null, true);
                }
                else
                {
                    talnetCardSlot1.Build(null, false);
                }
            }
        }
        else
        {
            talnetCardSlot1.gameObject.SetActive(false);
        }

        if (selectCard.model.trait_count > 1)
        {
            talnetCardSlot2.gameObject.SetActive(true);
            if (selectCard.trait2 > 0)
            {
                talnetCardSlot2.Clear();
                TraitModel trait2 = CardData.getTraitModel(selectCard.trait2);
                if (trait2 != null)
                {
                    if (selectedIdx == 2)
                    {
                        talnetCardSlot2.Build(trait2, true);
                    }
                    else
                    {
                        talnetCardSlot2.Build(trait2, false);
                    }
                }
            }
            else {
                talnetCardSlot2.Clear();
                if (selectedIdx == 2)
                {
                    talnetCardSlot2.Build(null, true);
                }
                else
                {
                    talnetCardSlot2.Build(null, false);
                }
            }
        }
        else
        {
            talnetCardSlot2.gameObject.SetActive(false);
        }

        if (selectCard.model.trait_count > 2)
        {
            talnetCardSlot3.gameObject.SetActive(true);
            if (selectCard.trait3 > 0)
            {
                talnetCardSlot3.Clear();
                TraitModel trait3 = CardData.getTraitModel(selectCard.trait3);
                if (trait3 != null)
                {
                    if (selectedIdx == 3)
                    {
                        talnetCardSlot3.Build(trait3, true);
                    }
                    else
                    {
                        talnetCardSlot3.Build(trait3, false);
                    }
                }
            }
            else {
                talnetCardSlot3.Clear();
                if (selectedIdx == 3)
                {
                    talnetCardSlot3.Build(null, true);
                }
                else
                {
                    talnetCardSlot3.Build(null, false);
                }
            }
        }
        else
        {
            talnetCardSlot3.gameObject.SetActive(false);
        }

        // Called before traitChkDic and getSatusLockInfo are read below.
        selectCard.procTraitStr();

        int idxBuild = 0;
        // Status 0 means no candidates exist yet. Slots 0 to 2 are built blank, and slots 3 to 5
        // are built locked and disabled, numbered 1 to 3.
        if (selectCard.status == 0)
        {
            // 만들어진적이 없다
            for (idxBuild = 0; idxBuild < 6; idxBuild++)
            {
                if (idxBuild <= 2)
                {
                    talentLastSelectSlot[idxBuild].Clear();
                    talentLastSelectSlot[idxBuild].BuildBlank();
                }
                else
                {
                    talentLastSelectSlot[idxBuild].Clear();
                    talentLastSelectSlot[idxBuild].BuildLockDisable(idxBuild - 2);
                }
            }
        }
        else
        {
            // When the previous build came from the status-0 state, every slot's status is set to
            // 0 before the slots are rebuilt.
            if (prevStatus == 0)
            {
                for (idxBuild = 0; idxBuild < 6; idxBuild++)
                {
                    talentLastSelectSlot[idxBuild].status = prevStatus;
                }
            }

            int iBlock = 0;
            // traitChkDic is read with keys 1 to 6 for slots 0 to 5. Among slots 3 to 5, the first
            // locked slot gets BuildLock and any later locked slots get BuildLockDisable. iBlock
            // records the first locked index, which is at least 3. For example, if only lock entry
            // 0 is open, slot 3 is built, slot 4 is lockable with lockIdx 2, and slot 5 is
            // disabled with lockIdx 3.
            for (idxBuild = 0; idxBuild < 6; idxBuild++)
            {
                talentLastSelectSlot[idxBuild].Clear();

                if (idxBuild >= 3)
                {
                    int chkVal = idxBuild - 3;
                    if (selectCard.getSatusLockInfo(chkVal) > 0)
                    {
                        talentLastSelectSlot[idxBuild].Build(selectCard.traitChkDic[idxBuild + 1]);
                    }
                    else
                    {
                        if (iBlock > 0)
                        {
                            talentLastSelectSlot[idxBuild].BuildLockDisable(idxBuild - 2);
                            talentLastSelectSlot[idxBuild].lockIdx = chkVal + 1;
                        }
                        else
                        {
                            talentLastSelectSlot[idxBuild].BuildLock(idxBuild - 2);
                            talentLastSelectSlot[idxBuild].lockIdx = chkVal + 1;
                        }
                        if (iBlock == 0)
                        {
                            iBlock = idxBuild;
                        }
                    }
                }
                else
                {
                    talentLastSelectSlot[idxBuild].Build(selectCard.traitChkDic[idxBuild + 1]);
                }
            }


        }

        if (btnTalentInit.gameObject.activeSelf)
        {
            btnTalentInit.gameObject.SetActive(false);
        }
        if (btnTalentRe.gameObject.activeSelf)
        {
            btnTalentRe.gameObject.SetActive(false);
        }

        // All three category buttons are hidden first. In the status-0 case one is shown per
        // ableTraitList entry, so that list must not have more than three entries.
        for (idxBuild = 0; idxBuild < 3; idxBuild++)
        {
            btnSelectScroll[idxBuild].gameObject.SetActive(false);
        }
        // 선 3개 보여줌
        if (selectCard.status == 0)
        {
            idxBuild = 0;
            foreach (var cat in selectCard.model.ableTraitList)
            {
                btnSelectScroll[idxBuild].gameObject.SetActive(true);
                btnSelectScroll[idxBuild].Clear();
                btnSelectScroll[idxBuild].Build(cat);
                idxBuild++;
            }
        }
        else
        {
            // Once candidates exist, the reset and retry buttons replace the category buttons. The
            // retry button is built from the card's current trait_type category and flagged
            // isRetry.
            btnTalentInit.gameObject.SetActive(true);
            btnTalentRe.gameObject.SetActive(true);

            int category = selectCard.trait_type;
            TraitMainModel traitMainModel = CardData.getTraitMainByCategory(category);
            btnTalentRe.Clear();
            btnTalentRe.Build(traitMainModel);
            btnTalentRe.isRetry = true;

        }

        // Remembered for the next rebuild of this panel, including rebuilds triggered through
        // onRefreshTalentSelect.
        prevStatus = selectCard.status;
    }

    /// <summary>
    /// Closes the selection panel without a change and clears the chosen slot.
    /// </summary>
    public void onCloseTalentSelect()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        isTalentProcess = false;
        selectedIdx = 0;
        if (objTalentSelect.activeSelf)
        {
            objTalentSelect.SetActive(false);
        }
    }

    /// <summary>
    /// Reached through CardData.onLastTalentSelect after a trait has been set. It closes both trait
    /// panels, re-reads the card, resets the changed slot's status to 0, and redraws the trait
    /// panel. selectedIdx is kept.
    /// </summary>
    public void onSetAndCloseTalentSelect()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        isTalentProcess = false;

        if (objTalentSelect.activeSelf)
        {
            objTalentSelect.SetActive(false);
        }
        if (objTalentSelect.activeSelf)
        {
            objTalentSelect.SetActive(false);
        }
        if (objTalentView.activeSelf)
        {
            objTalentView.SetActive(false);
        }

        int chkId = selectCard.card_id;
        this.selectCard = CardData.get(chkId);
        if (selectedIdx == 2)
        {
            slotTalent2.status = 0;
        }
        else if (selectedIdx == 3)
        {
            slotTalent3.status = 0;
        }
        updateDescPart();
    }

    /// <summary>
    /// prevStatus stays -1 until the first selection panel is built. unlockIdx holds a 1-to-3 lock
    /// number between the unlock click and its confirmation.
    /// </summary>
    private int prevStatus = -1;
    private int unlockIdx = 0;

    #region Callback
    /// <summary>
    /// A retry first asks for confirmation and goes through doRetry. A normal pick sends the
    /// category for selectedIdx at once.
    /// </summary>
    private void onSelectMainScroll(TraitMainModel mainModel, bool chkRe)
    {
        if (chkRe)
        {
            retryModel = mainModel;
            GameView.loadPopupSimple("Decision", new object[] { L.get("ID_PAGE_TOWER_DIS_TITLE_NAME"), L.get("ID_POPUP_TALENT_MSG_TALENT_RETRY_ERROR_NOTICE"), new System.Action(doRetry) });
        }
        else {
            CardLogic.doTraitNormal(selectCard.card_id, mainModel.category, selectedIdx);
        }
    }

    /// <summary>
    /// Every candidate slot's status is reset to 0 before the retry request is sent.
    /// </summary>
    private void doRetry()
    {
        for (int i = 0; i < 6; i++)
        {
            talentLastSelectSlot[i].status = 0;
        }

        CardLogic.doTraitNormal(selectCard.card_id, retryModel.category, selectedIdx);
    }

    /// <summary>
    /// Asks for confirmation before sending a trait reset.
    /// </summary>
    public void onClickTraitInit()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        GameView.loadPopupSimple("Decision", new object[] { L.get("ID_PAGE_TOWER_DIS_TITLE_NAME"), L.get("ID_POPUP_TALENT_MSG_TALENT_INIT_ERROR_NOTICE"), new System.Action(doInitTalent) });
    }

    private void doInitTalent()
    {
        CardLogic.doTraitInit(selectCard.card_id);
    }

    /// <summary>
    /// Reached through CardData.onUnLockCallback with a lock number of 1 to 3, as set in lockIdx by
    /// onOpenTalentSelect.
    /// </summary>
    public void onClickTraitUnlock(int idx)
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        unlockIdx = idx;

        GameView.loadPopupSimple("Decision", new object[] { L.get("ID_PAGE_TOWER_DIS_TITLE_NAME"), L.get("ID_POPUP_TALENT_MSG_TALENT_UNLOCK_ERROR_NOTICE"), new System.Action(doUnLockTalent) });
    }
    /// <summary>
    /// Lock number n maps to candidate slot n+2. For example, unlockIdx 2 resets slot 4's status
    /// before the unlock request. Any other value resets nothing.
    /// </summary>
    private void doUnLockTalent()
    {
        for (int i = 0; i < 6; i++)
        {
            if (unlockIdx == 1 && i == 3)
            {
                talentLastSelectSlot[i].status = 0;
            }
            if (unlockIdx == 2 && i == 4)
            {
                talentLastSelectSlot[i].status = 0;
            }
            if (unlockIdx == 3 && i == 5)
            {
                talentLastSelectSlot[i].status = 0;
            }
        }
        CardLogic.doTraitUnLock(selectCard.card_id, unlockIdx);
    }
    #endregion

    /// <summary>
    /// Result callback for reinforceup. The previous step is the new one minus one. getCardReinData
    /// results are shown as percentages over 100, so 1.15 becomes 15. The grade comes from
    /// selectCard, not from the returned card.
    /// </summary>
    private void onReinforceAfter(Card levelupCard)
    {
        objReinforceSelect.SetActive(false);
        objReinforceEffect.SetActive(true);

        infoLastArmy.Build(levelupCard.card_id, 0);
        infoLastArmy.setClickable(false);

        int prevReinInt = levelupCard.reinforce - 1;

        ArmyModel model = CardData.getArmyModel(levelupCard.card_id);
        float prevRein = 0f;
        float afterRein = 0f;

        prevRein = CardData.getCardReinData(selectCard.getGrade(), prevReinInt) * 100f - 100f;
        afterRein = CardData.getCardReinData(selectCard.getGrade(), levelupCard.reinforce) * 100f - 100f;

        textPrevName.text = L.get("ID_POPUP_SKILL_INFO_MSG_UPGRADE_STAT_DETAIL", new string[] { prevRein.ToString() });
        textAfterName.text = L.get("ID_POPUP_SKILL_INFO_MSG_UPGRADE_STAT_DETAIL", new string[] { afterRein.ToString() });
        textReinLast.text = "+" + L.get("ID_POPUP_CARD_MSG_REINFORCE_RESULT_NOTICE", new string[] { levelupCard.reinforce.ToString() });
    }

    /// <summary>
    /// Dismisses the reinforce result overlay.
    /// </summary>
    public void onClickLastRein()
    {
        objReinforceEffect.SetActive(false);
    }

    /// <summary>
    /// Sends the reinforce request. onReinforceAfter swaps the selection panel for the result
    /// panel.
    /// </summary>
    public void onClickReinforce()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (selectCard != null)
        {
            CardLogic.reinforceup(selectCard.card_id, onReinforceAfter);
        }
    }

    /// <summary>
    /// Closes the reinforce panel and restores the tutorial arrow. An active level quest points at
    /// level-up, an active reinforce quest points at reinforce, and either quest completed (state
    /// 2) points at close.
    /// </summary>
    public void onClickReinforceCancel()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        objReinforceSelect.SetActive(false);

        if (PlayerData.player.tutorial <= 0)
        {
            // 튜토리얼 완료되지 않았고
            Quest2 quest2 = null;
            if (Quest2Data.mainQuestQcode > 0)
            {
                quest2 = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
            }

            if (quest2 != null && quest2.cond == "reach_card_level" && quest2.state == 1)
            {
                arrowLevel.SetActive(true);
                arrowRein.SetActive(false);
                arrowClose.SetActive(false);

                objTutoRein.SetActive(false);
            }
            else if (quest2 != null && quest2.cond == "do_card_reinforceup" && quest2.state == 1)
            {
                arrowLevel.SetActive(false);
                arrowRein.SetActive(true);
                arrowClose.SetActive(false);

                objTutoRein.SetActive(false);
            }

            if (quest2 != null && quest2.cond == "reach_card_level" && quest2.state == 2)
            {
                arrowLevel.SetActive(false);
                arrowRein.SetActive(false);
                arrowClose.SetActive(true);

                objTutoRein.SetActive(false);
            }

            if (quest2 != null && quest2.cond == "do_card_reinforceup" && quest2.state == 2)
            {
                arrowLevel.SetActive(false);
                arrowRein.SetActive(false);
                arrowClose.SetActive(true);

                objTutoRein.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opens the reinforce preview comparing the current step with the next step at the current
    /// level. For example, a card at reinforce 2 shows "+3" followed by the localized confirm text,
    /// with bonus values from the Plus getters and percentages from getCardReinData.
    /// </summary>
    public void onClickReinforceSelect()
    {
        if (selectCard == null)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        objReinforceSelect.SetActive(true);

        infoPrevArmy.Build(selectCard.card_id, 0);
        infoPrevArmy.setClickable(false);
        infoAfterArmy.Build(selectCard.card_id, 1);
        infoAfterArmy.setClickable(false);

        int reReinforce = selectCard.reinforce + 1;
        infoAfterArmy.setReReinforce(reReinforce);
        textReinSelectName.text = "+" + reReinforce + L.get("ID_POPUP_CARD_MSG_REINFORCE_BTN_OK_NOTICE");

        ArmyModel model = CardData.getArmyModel(selectCard.card_id);
        float prevRein = 0f;
        float afterRein = 0f;
        prevRein = CardData.getCardReinData(selectCard.getGrade(), selectCard.reinforce) * 100f - 100f;
        afterRein = CardData.getCardReinData(selectCard.getGrade(), reReinforce) * 100f - 100f;


        float prevAddAtk = model.getAttackPlus(selectCard.level, selectCard.reinforce);
        float prevAddDef = model.getDefencePlus(selectCard.level, selectCard.reinforce);
        float prevAddHp = model.getHpPlus(selectCard.level, selectCard.reinforce);
        float afterAddAtk = model.getAttackPlus(selectCard.level, selectCard.reinforce + 1);
        float afterAddDef = model.getDefencePlus(selectCard.level, selectCard.reinforce + 1);
        float afterAddHp = model.getHpPlus(selectCard.level, selectCard.reinforce + 1);

        textReinPrevAtk.text = L.get("ID_POPUP_CARD_MSG_REINFORCE_ATK_NOTICE", new string[] { prevAddAtk.ToString("N1"), prevRein.ToString() });
        textReinPrevDef.text = L.get("ID_POPUP_CARD_MSG_REINFORCE_DEF_NOTICE", new string[] { prevAddDef.ToString("N1"), prevRein.ToString() });
        textReinPrevHp.text = L.get("ID_POPUP_CARD_MSG_REINFORCE_HP_NOTICE", new string[] { prevAddHp.ToString("N1"), prevRein.ToString() }); ;

        textReinAfterAtk.text = L.get("ID_POPUP_CARD_MSG_REINFORCE_ATK_NOTICE", new string[] { afterAddAtk.ToString("N1"), afterRein.ToString() });
        textReinAfterDef.text = L.get("ID_POPUP_CARD_MSG_REINFORCE_DEF_NOTICE", new string[] { afterAddDef.ToString("N1"), afterRein.ToString() });
        textReinAfterHp.text = L.get("ID_POPUP_CARD_MSG_REINFORCE_HP_NOTICE", new string[] { afterAddHp.ToString("N1"), afterRein.ToString() });

        // During an active reinforce quest the arrows are hidden and the reinforce tutorial marker
        // is shown instead.
        if (PlayerData.player.tutorial <= 0)
        {
            // 튜토리얼 완료되지 않았고
            Quest2 quest2 = null;
            if (Quest2Data.mainQuestQcode > 0)
            {
                quest2 = Quest2Data.getQuest2(Quest2Data.mainQuestQcode);
            }

            if (quest2 != null && quest2.cond == "do_card_reinforceup" && quest2.state == 1)
            {
                arrowLevel.SetActive(false);
                arrowRein.SetActive(false);
                arrowClose.SetActive(false);

                objTutoRein.SetActive(true);
            }
        }
    }

}
