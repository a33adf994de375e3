/*
 * Runs one synthesis panel: it shows the card that a recipe produces, up to five material cards
 * the player adds, and a gauge of the points collected. init must run once before Clear or Build,
 * because both use the child references it looks up. Build shows a recipe and the points already
 * stored for it. addCardOne and onClickRelease move cards between a selection slot and a material
 * slot, and record the pair in curHaveDict. Each of those changes ends in BuildHaveSlotChk, which
 * totals the points, updates the synthesis button and animates the gauge. onClickSynthesis encodes
 * the material slots into a string and sends it with the recipe id.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Text;

using System.Collections;
using System.Collections.Generic;

class SynthesisSlot : MonoBehaviour
{
    private Image imgTopBg3;
    private Image imgTopBg4;
    private Image imgTopBg5;

    private RawImage imgResultIcon;
    private Image imgResultFrame;
    private Text textResultName;

    private Text textMatName;

    private Image imgDetailBg;
    private Image imgDetailNotice;
    private Text textDetailNotice;

    private Image imgGauge;
    private Image imgGauge2;
    private RectTransform rectGauge1;
    private RectTransform rectGauge2;
    private Text textGauge;

    private ArmyInfoSlot[] armySlot;
    private Button[] btnRelease;

    private Button btnSynthesis;
    private Text textBtnName;

    private Button btnSlotThis;

    /// <summary>
    /// Recipe shown by this panel; Build sets it even when it is null, and Clear resets it to null.
    /// </summary>
    private SynthesisModel model;
    private bool isInit;

    /// <summary>
    /// Gauge percentage that is currently drawn, which can exceed 100. Build sets it from the
    /// stored points, and onGaugeAni updates it only after an animation has finished.
    /// </summary>
    private int curPercent;
    /// <summary>
    /// onClickThis does nothing unless this is 0; init and Build reset it to 0.
    /// </summary>
    private int status;

    /// <summary>
    /// Maps a material card's card_id to the selection-list slot it was taken from, so a release
    /// can restore that slot. Its count is the number of distinct material cards, which addCardOne
    /// limits to 5.
    /// </summary>
    Dictionary<int, ArmyInfoSlot> curHaveDict = new Dictionary<int, ArmyInfoSlot>();

    /// <summary>
    /// Receives the panel's model when the panel itself is clicked; set through setClickCallback.
    /// </summary>
    private Action<SynthesisModel> callbackThisClick = null;

    /// <summary>
    /// 710 is the full bar width, the same width Build uses. gauge1Vecter is always drawn at full
    /// width as the back layer, while drawGauge changes the x of gauge2Vecter for the partial front
    /// layer.
    /// </summary>
    private Vector2 gauge1Vecter = new Vector2(710f, 16);
    private Vector2 gauge2Vecter = new Vector2(710f, 16);

    void OnDestroy()
    {
        callbackThisClick = null;
        curHaveDict.Clear();
    }

    public void setClickCallback(Action<SynthesisModel> callback)
    {
        callbackThisClick = callback;
    }

    /// <summary>
    /// Looks up every child component by path, once; isInit makes later calls no-ops. Each material
    /// slot is given Init and Clear, and status starts at 0.
    /// </summary>
    public void init()
    {
        if (isInit == true) return;
        isInit = true;

        //Init
        imgTopBg3 = transform.Find("slot_tag/img_top_3").gameObject.GetComponent<Image>();
        imgTopBg4 = transform.Find("slot_tag/img_top_4").gameObject.GetComponent<Image>();
        imgTopBg5 = transform.Find("slot_tag/img_top_5").gameObject.GetComponent<Image>();

        imgResultIcon = transform.Find("slot/img_icon").gameObject.GetComponent<RawImage>();
        imgResultFrame = transform.Find("slot/img_frame").gameObject.GetComponent<Image>();
        textResultName = transform.Find("slot/text_name_slot").gameObject.GetComponent<Text>();

        textMatName = transform.Find("material/notice/text_name").gameObject.GetComponent<Text>();

        imgDetailBg = transform.Find("material/detail_notice/img_detail_bg").gameObject.GetComponent<Image>();
        imgDetailNotice = transform.Find("material/detail_notice/img_notice").gameObject.GetComponent<Image>();
        textDetailNotice = transform.Find("material/detail_notice/text_notice").gameObject.GetComponent<Text>();

        imgGauge = transform.Find("material/gauge_area/img_gauge").gameObject.GetComponent<Image>();
        rectGauge1 = imgGauge.gameObject.GetComponent<RectTransform>();

        imgGauge2 = transform.Find("material/gauge_area/img_gauge2").gameObject.GetComponent<Image>();
        rectGauge2 = imgGauge2.gameObject.GetComponent<RectTransform>();

        textGauge = transform.Find("material/gauge_area/text_per").gameObject.GetComponent<Text>();

        armySlot = new ArmyInfoSlot[5];
        btnRelease = new Button[5];
        armySlot[0] = transform.Find("material/slots/ArmySlot1").gameObject.GetComponent<ArmyInfoSlot>();
        armySlot[1] = transform.Find("material/slots/ArmySlot2").gameObject.GetComponent<ArmyInfoSlot>();
        armySlot[2] = transform.Find("material/slots/ArmySlot3").gameObject.GetComponent<ArmyInfoSlot>();
        armySlot[3] = transform.Find("material/slots/ArmySlot4").gameObject.GetComponent<ArmyInfoSlot>();
        armySlot[4] = transform.Find("material/slots/ArmySlot5").gameObject.GetComponent<ArmyInfoSlot>();

        armySlot[0].Init(); armySlot[0].Clear();
        armySlot[1].Init(); armySlot[1].Clear();
        armySlot[2].Init(); armySlot[2].Clear();
        armySlot[3].Init(); armySlot[3].Clear();
        armySlot[4].Init(); armySlot[4].Clear();

        btnRelease[0] = transform.Find("material/slot_release/btn_release_1").gameObject.GetComponent<Button>();
        btnRelease[1] = transform.Find("material/slot_release/btn_release_2").gameObject.GetComponent<Button>();
        btnRelease[2] = transform.Find("material/slot_release/btn_release_3").gameObject.GetComponent<Button>();
        btnRelease[3] = transform.Find("material/slot_release/btn_release_4").gameObject.GetComponent<Button>();
        btnRelease[4] = transform.Find("material/slot_release/btn_release_5").gameObject.GetComponent<Button>();

        btnSynthesis = transform.Find("btn-area/btn_synthesis").gameObject.GetComponent<Button>();
        textBtnName = transform.Find("btn-area/btn_synthesis/text_btn_name").gameObject.GetComponent<Text>();

        btnSlotThis = transform.Find("btn_this").gameObject.GetComponent<Button>();

        status = 0;
    }

    /// <summary>
    /// Resets the panel to blank: empties the material slots, hides all result, notice and gauge
    /// visuals, disables the greyed synthesis button, and forgets the model and the card mapping.
    /// </summary>
    public void Clear()
    {
        ClearArmySlot();

        imgTopBg3.enabled = false;
        imgTopBg4.enabled = false;
        imgTopBg5.enabled = false;

        imgResultIcon.enabled = false;
        imgResultFrame.enabled = false;
        textResultName.text = string.Empty;

        textMatName.text = string.Empty;

        imgDetailBg.enabled = false;
        imgDetailNotice.enabled = false;
        textDetailNotice.text = string.Empty;

        imgGauge.enabled = false;
        imgGauge2.enabled = false;
        textGauge.text = string.Empty;

        btnSynthesis.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnSynthesis.interactable = false;
        textBtnName.text = L.get("ID_PAGE_SYNTHESIS_MSG_BTN_NAME_NOTICE");

        model = null;
        curHaveDict.Clear();

        if (btnSlotThis.gameObject.activeSelf == false)
            btnSlotThis.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the five material slots and hides them and their release buttons. The synthesis
    /// counters are zeroed on every slot, even on slots already hidden.
    /// </summary>
    public void ClearArmySlot()
    {
        for (int i = 0; i < 5; i++)
        {
            ArmyInfoSlot army = armySlot[i];
            Button btn = btnRelease[i];
            army.synMinExp = 0;
            army.synPlusExp = 0;
            army.addAll = 0;
            army.isMaterial = true;
            // 1-based index that the slot passes back to onClickRelease, which subtracts 1 to get
            // the array position.
            army.materialIdx = i + 1;
            army.setCallbackReleaseClick(onClickRelease);
            if (army.gameObject.activeSelf == true)
            {
                army.Clear();
                army.gameObject.SetActive(false);
            }
            if (btn.gameObject.activeSelf == true)
                btn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the recipe's result card and its stored progress. A null model is stored but leaves
    /// the visuals unchanged. Call Clear first, because only one grade banner is enabled here and
    /// none is disabled.
    /// </summary>
    public void Build(SynthesisModel model)
    {
        this.model = model;

        if (model == null) return;

        status = 0;

        string cardCateViewName = null;
        string cardFrameName = null;
        // Grades 3, 4 and 5 each choose a text colour, an icon name suffix, a frame sprite, a
        // material title and a banner. Any other grade leaves both names null.
        if (model.card_grade == 3)
        {
            textResultName.color = Number.hexToColor("#09213bff");
            cardCateViewName = model.card_type + "_3";
            cardFrameName = "syn_frame_3";
            textMatName.text = L.get("ID_PAGE_SYNTHESIS_MSG_SLOT_MATERIAL_TITLE_ONE");
            imgTopBg3.enabled = true;
        }
        else if (model.card_grade == 4)
        {
            textResultName.color = Number.hexToColor("#1d093bff");
            cardCateViewName = model.card_type + "_4";
            cardFrameName = "syn_frame_4";
            textMatName.text = L.get("ID_PAGE_SYNTHESIS_MSG_SLOT_MATERIAL_TITLE_TWO");
            imgTopBg4.enabled = true;
        }
        else if (model.card_grade == 5)
        {
            textResultName.color = Number.hexToColor("#250000ff");
            cardCateViewName = model.card_type + "_5";
            cardFrameName = "syn_frame_5";
            textMatName.text = L.get("ID_PAGE_SYNTHESIS_MSG_SLOT_MATERIAL_TITLE_THREE");
            imgTopBg5.enabled = true;
        }

        imgResultFrame.enabled = true;

        TextureLoader.reqCount++;
        TextureLoader.request("COMMON", cardCateViewName, ImageLoader.procImgMain, this.imgResultIcon, "jpg");

        imgResultFrame.sprite = AtlasMgr.getAtlasSprite("card_main", cardFrameName);

        textResultName.text = model.name;

        imgDetailBg.enabled = false;
        imgDetailNotice.enabled = true;
        textDetailNotice.text = string.Empty;

        int needPoint = model.need_point;
        int currentPoint = 0;

        curPercent = 0;
        Synthesis synthesis = SynthesisData.getSynthesis(model.id);
        if(synthesis == null)
        {
            currentPoint = 0;
            curPercent = 0;
        }
        else
        {
            currentPoint = synthesis.point;
            // Integer percent of the points stored for this recipe. For example, 45 of 150 points
            // gives 30, and 250 of 100 gives 250, which is not capped here.
            curPercent = (int)((float)currentPoint / (float)needPoint * 100);
        }

        textGauge.text = curPercent.ToString() + "%";

        imgGauge.sprite = AtlasMgr.getAtlasSprite("card_main", "gauge_1");
        imgGauge.enabled = true;
        
        float imgRate = 0f;
        if (currentPoint <= 0)
        {
            imgRate = 0f;
        }
        else
        {
            imgRate = (float)currentPoint / (float)needPoint;
        }

        // The bar's width is capped at one full lap, so 250% still draws 710 wide, while the text
        // shows 250%.
        if(imgRate >= 1f)
        {
            imgRate = 1f;
        }

        // For example, a rate of 0.3 gives a width of 213 of 710.
        int imgSize = (int)(710f * imgRate);
        rectGauge1.sizeDelta = new Vector2(imgSize, rectGauge1.sizeDelta.y);

        btnSynthesis.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnSynthesis.interactable = false;

        if (btnSlotThis.gameObject.activeSelf == false)
            btnSlotThis.gameObject.SetActive(true);
    }

    /// <summary>
    /// Switches the detail area to the grade-specific instruction for choosing materials, and hides
    /// the whole-panel click button.
    /// </summary>
    public void BuildSelectTop()
    {
        imgDetailNotice.enabled = false;
        imgDetailBg.enabled = true;
        if (model != null)
        {
            if (model.card_grade == 3)
            {
                textDetailNotice.text = L.get("ID_PAGE_SYNTHESIS_MSG_SELECT_SLOT_DETAIL_ONE");
            }
            else if (model.card_grade == 4)
            {
                textDetailNotice.text = L.get("ID_PAGE_SYNTHESIS_MSG_SELECT_SLOT_DETAIL_TWO");
            }
            else if (model.card_grade == 5)
            {
                textDetailNotice.text = L.get("ID_PAGE_SYNTHESIS_MSG_SELECT_SLOT_DETAIL_THREE");
            }
        }

        if (btnSlotThis.gameObject.activeSelf == true)
            btnSlotThis.gameObject.SetActive(false);
    }

    /// <summary>
    /// Passes the model to the click callback only when status is 0, a model is set and a callback
    /// exists. The click sound plays only when the callback runs.
    /// </summary>
    public void onClickThis()
    {
        if (status != 0) return;

        if(this.model == null)
        {
            return;
        }

        if (callbackThisClick != null)
        {
            SoundManager.playSound(SoundManager.Ch.UI, "click");
            callbackThisClick(this.model);
        }
    }

    /// <summary>
    /// Adds one unit of selectSlot's card to a material slot. A card already used as a material
    /// reuses its slot; a new card takes the first empty slot. Each call raises synPlusExp by 1,
    /// until the card's spare exp is used up. The next call then marks the whole card (addAll =
    /// 10), and any later call is refused.
    /// </summary>
    public void addCardOne(ArmyInfoSlot selectSlot, int addNum = 1)
    {
        if(selectSlot == null)
        {
            return;
        }

        // A card already marked for whole use can take nothing more.
        if (selectSlot.addAll >= 10)
        {
            SoundManager.playSound(SoundManager.Ch.UI, "error_0610");
            return;
        }

        Card slotCard = selectSlot.getCurCard();
        if (slotCard == null) return;

        ArmyInfoSlot imptSlot = null;

        int sameCardIdx = getImportSlot(slotCard.card_id);

        
        if (sameCardIdx == -1)
        {
            // Five distinct material cards fill every slot, so a sixth distinct card is refused.
            if(curHaveDict.Count >= 5)
            {
                SoundManager.playSound(SoundManager.Ch.UI, "error_0610");
                GameView.loadNotice(L.get("ID_PAGE_SYNTHESIS_MSG_CARD_SELECT_ERROR_FULL_MAT"));
                return;
            }

            int curEmptyIdx = getEmptySlot();
            imptSlot = armySlot[curEmptyIdx];
        }
        else
        {
            imptSlot = armySlot[sameCardIdx];
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        bool fullExpChk = false;
        int  totalExp = 0;
        int  curPotentialUseExp = 0;
        // For a new card, the counters on selectSlot are zeroed before use, so values left from
        // earlier selections are dropped.
        if(curHaveDict.ContainsKey(slotCard.card_id) == false)
        {
            selectSlot.synPlusExp = 0;
            selectSlot.addAll = 0;

            // Spare exp is exp minus prev_exp. For example, with a spare of 3, calls set
            // synPlusExp to 1, 2 and 3; the fourth call finds 3 - 3 = 0 and marks the whole card.
            totalExp = slotCard.exp - slotCard.prev_exp;
            curPotentialUseExp = totalExp - selectSlot.synPlusExp;
            if (curPotentialUseExp <= 0)
            {
                fullExpChk = true;

                if (slotCard.model.is_main > 0)
                {
                    SoundManager.playSound(SoundManager.Ch.UI, "error_0610");
                    GameView.loadNotice(L.get("ID_PAGE_SYNTHESIS_MSG_ERROR_MSG_NO_USE_MAT_MAIN_CARD"));
                    return;
                }

                // A card can be used whole only if the player would still own more than 4 cards.
                // For example, 6 owned cards with 2 already chosen gives 4, so the card is
                // refused. A main card is refused before this check.
                if (CardData.getTotalCardCount() - curHaveDict.Count <= 4)
                {
                    SoundManager.playSound(SoundManager.Ch.UI, "error_0610");
                    GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_LEAST_CARD_HAVE_ALERT_MSG"));
                    return;
                }
            }

            // The selection slot is recorded here so that onClickRelease can restore it later.
            curHaveDict.Add(slotCard.card_id, selectSlot);
        }
        else
        {
            totalExp = slotCard.exp - slotCard.prev_exp;
            curPotentialUseExp = totalExp - selectSlot.synPlusExp;

            if (curPotentialUseExp <= 0)
            {
                fullExpChk = true;

                if (slotCard.model.is_main > 0)
                {
                    SoundManager.playSound(SoundManager.Ch.UI, "error_0610");
                    GameView.loadNotice(L.get("ID_PAGE_SYNTHESIS_MSG_ERROR_MSG_NO_USE_MAT_MAIN_CARD"));
                    return;
                }

                if (CardData.getTotalCardCount() - curHaveDict.Count <= 4)
                {
                    SoundManager.playSound(SoundManager.Ch.UI, "error_0610");
                    GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_LEAST_CARD_HAVE_ALERT_MSG"));
                    return;
                }
            }
        }

        // The material slot copies the selection slot's counters, so both show the same amount.
        // addAll = 10 is the value that onClickSynthesis encodes as whole-card use.
        if (fullExpChk == true)
        {
            selectSlot.addAll = 10;
            imptSlot.addAll = 10;
        }
        else
        {
            selectSlot.synPlusExp +=  1;
            imptSlot.synPlusExp = selectSlot.synPlusExp;
        }

        if (imptSlot.gameObject.activeSelf == false)
            imptSlot.gameObject.SetActive(true);

        // Rebuilds the material slot from the card id with synthesis exp shown and starts its
        // effect. Then the selection slot is redrawn with its bottom exp marker.
        imptSlot.Clear();
        imptSlot.Build(slotCard.card_id, 0);
        imptSlot.BuildSynthesisExp();
        imptSlot.BuildDiableNew();
        imptSlot.BuildDisableAni();
        imptSlot.onStartEffectView();

        selectSlot.BuildSynthesisExpBot();
        selectSlot.BuildDisableAni();
        selectSlot.BuildDiableNew();

        imgDetailBg.enabled = false;
        imgDetailNotice.enabled = false;
        textDetailNotice.text = string.Empty;

        BuildHaveSlotChk();
    }

    /// <summary>
    /// Hides a release button at once; releaseDelay shows it again 0.5 seconds later.
    /// </summary>
    private void viewEffectBtnRelease(GameObject objButton)
    {
        if(objButton.activeSelf == true)
        {
            objButton.SetActive(false);
        }
        
        StartCoroutine(releaseDelay(objButton));
    }

    IEnumerator releaseDelay(GameObject objButton)
    {
        yield return new WaitForSeconds(0.5f);
        if (objButton.activeSelf == false)
        {
            objButton.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the index of the material slot that holds cardId, or -1. getCardInfo gives the
    /// slot's card id, with 0 for an empty slot.
    /// </summary>
    public int getImportSlot(int cardId)
    {
        for(int i = 0; i < 5; i++)
        {
            ArmyInfoSlot curSlot = armySlot[i];
            if(cardId == curSlot.getCardInfo())
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the first material slot whose card id is 0, or -1 when all five are filled.
    /// </summary>
    public int getEmptySlot()
    {
        for (int i = 0; i < 5; i++)
        {
            ArmyInfoSlot curSlot = armySlot[i];
            if (curSlot.getCardInfo() == 0)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Recomputes the recipe's total points from the stored points plus every filled slot's
    /// getSynMakePoint. It then shows or hides each release button, sets the synthesis button and
    /// its label, and animates the gauge. this.model must be set, because its id and need_point are
    /// read without a check.
    /// </summary>
    public void BuildHaveSlotChk()
    {
        Synthesis synthesis = SynthesisData.getSynthesis(this.model.id);
        //총게이지
        int totalGauge = 0;
        if (synthesis != null)
        {
            totalGauge = synthesis.point;
        }

        int totalCnt = 0;
        for (int i = 0; i < 5; i++)
        {
            ArmyInfoSlot curSlot = armySlot[i];
            if (curSlot.getCardInfo() != 0)
            {
                totalGauge += curSlot.getSynMakePoint();

                if (btnRelease[i].gameObject.activeSelf == false)
                    viewEffectBtnRelease(btnRelease[i].gameObject);

                totalCnt++;
            }
            else
            {
                if (btnRelease[i].gameObject.activeSelf == true)
                    btnRelease[i].gameObject.SetActive(false);
            }
        }
        int mainNeedGauge = this.model.need_point;
        
        //새로 만드는 id의 넣을 게이지
        int newMakeGauge = 0;

        // Whole laps of need_point, capped at 10. For example, 150 stored plus 80 added makes 230
        // of 100, which gives 2 and the label suffix "(2)".
        int newLevelBonu = totalGauge / mainNeedGauge;
        if (newLevelBonu >= 10)
        {
            newLevelBonu = 10;
        }

        if (totalCnt > 0)
        {
            btnSynthesis.GetComponent<Image>().material = null;
            btnSynthesis.interactable = true;

            if (newLevelBonu > 0)
            {
                textBtnName.text = L.get("ID_PAGE_SYNTHESIS_MSG_BTN_NAME_NOTICE") + "(" + newLevelBonu.ToString() + ")";
            }
            else
            {
                textBtnName.text = L.get("ID_PAGE_SYNTHESIS_MSG_BTN_NAME_NOTICE");
            }
        }
        else
        {              
            btnSynthesis.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnSynthesis.interactable = false;

            textBtnName.text = L.get("ID_PAGE_SYNTHESIS_MSG_BTN_NAME_NOTICE");
        }

        // With no material chosen, the grade-specific instruction comes back in the detail area.
        if (totalCnt > 0)
        {
            imgDetailBg.enabled = false;
            imgDetailNotice.enabled = false;
            textDetailNotice.text = string.Empty;
        }
        else
        {
            imgDetailBg.enabled = true;
            imgDetailNotice.enabled = false;
            if (this.model != null)
            {
                if (this.model.card_grade == 3)
                {
                    textDetailNotice.text = L.get("ID_PAGE_SYNTHESIS_MSG_SELECT_SLOT_DETAIL_ONE");
                }
                else if (this.model.card_grade == 4)
                {
                    textDetailNotice.text = L.get("ID_PAGE_SYNTHESIS_MSG_SELECT_SLOT_DETAIL_TWO");
                }
                else if (this.model.card_grade == 5)
                {
                    textDetailNotice.text = L.get("ID_PAGE_SYNTHESIS_MSG_SELECT_SLOT_DETAIL_THREE");
                }
            }
        }

        // Target percent for the gauge. In the example above this is 230. It is capped at 1000,
        // which is ten laps, and a notice is shown when the cap is reached.
        newMakeGauge = (int)((float)totalGauge / (float)mainNeedGauge * 100);

        if (newMakeGauge >= 1000)
        {
            newMakeGauge = 1000;

            GameView.loadNotice(L.get("ID_PAGE_SYNTHESIS_MSG_OVER_TEN_ALERT_MSG"));
        }

        StartCoroutine(onGaugeAni(newMakeGauge));
    }

    /// <summary>
    /// Moves the drawn percent from curPercent to newPer. tmpNum grows by 5 × deltaTime, so the
    /// loop lasts about 0.2 seconds, and curValue moves by the same fraction of the difference. The
    /// last frame draws newPer exactly, so rounding in the loop cannot leave the gauge off target.
    /// </summary>
    IEnumerator onGaugeAni(int newPer)
    {
        int difference = newPer - curPercent;

        int viewPercent = curPercent;

        float tmpNum = 0f;
        float factor = 5f;
        float curValue = curPercent;
        while (tmpNum < 1f)
        {
            tmpNum += Time.deltaTime * factor;
            curValue += Time.deltaTime * difference * factor;
            viewPercent = (int)curValue;
            if (difference > 0)
            {
                drawGauge(viewPercent);
            }
            else
            {
                drawGauge(viewPercent, true);
            }

            textGauge.text = viewPercent + "%";
            yield return null;
        }

        drawGauge(newPer, difference <= 0);
        textGauge.text = newPer + "%";
        curPercent = newPer;
    }

    /// <summary>
    /// Draws one lap per 100%, using sprites gauge_1 to gauge_5 in turn. The front bar shows the
    /// current lap's part, and above 100% a full-width back bar shows the previous lap's sprite.
    /// When the gauge is rising, 1 is taken off, so an exact multiple such as 100 stays on its own
    /// lap at full width, not at zero width on the next lap.
    /// </summary>
    private void drawGauge(int viewPercent, bool minusChk = false)
    {
        int pensent = 0;
        if (minusChk == false)
        {
            pensent = viewPercent - 1;
        }
        else
        {
            pensent = viewPercent;
        }

        if (pensent <= 0)
        {
            pensent = 0;
        }

        // For example, a rising 230 gives 229, then lap 2, then sprite gauge_3. The back bar uses
        // gauge_2, and the front width is 30% of 710, which is 213. For 600, the lap is 5, so the
        // sprite is gauge_1 and the back bar wraps to gauge_5.
        int maxRate = pensent / 100;
        int calRate = (maxRate % 5) + 1;

        string spName = "gauge_" + calRate.ToString();

        if (viewPercent > 100)
        {
            imgGauge.enabled = true;
            imgGauge2.enabled = true;

            int calRateBack = calRate - 1;
            if (calRateBack <= 0)
            {
                calRateBack = 5;
            }

            string spName2 = "gauge_" + calRateBack.ToString();
            imgGauge.sprite = AtlasMgr.getAtlasSprite("card_main", spName2);
            rectGauge1.sizeDelta = gauge1Vecter;
        }
        else
        {
            imgGauge.enabled = false;
            imgGauge2.enabled = true;
        }

        // Front bar width: 0 draws nothing, an exact multiple of 100 draws the full 710, and
        // anything else draws the remainder as a share of 710.
        int temp = viewPercent % 100;
        if (viewPercent == 0)
        {
            gauge2Vecter.x = 0f;
        }
        else if(temp == 0)
        {
            gauge2Vecter.x = 710f;
        }
        else
        {
            gauge2Vecter.x = (((float)temp / 100f * 710f));
        }
        
        imgGauge2.sprite = AtlasMgr.getAtlasSprite("card_main", spName);
        rectGauge2.sizeDelta = gauge2Vecter;
    }

    /// <summary>
    /// Takes a material card out by its 1-based slot index. The card's counters are zeroed on the
    /// material slot and on the selection slot it came from, and that selection slot is rebuilt
    /// without synthesis markers. Then the mapping entry is removed and the totals are recomputed.
    /// The back sound plays before the index check.
    /// </summary>
    public void onClickRelease(int releaseIdx)
    {
        int sampleIdx = releaseIdx - 1;
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");

        if(releaseIdx <= 0)
        {
            return;
        }

        ArmyInfoSlot curSlot = armySlot[sampleIdx];

        Card curCard = curSlot.getCurCard();
        if (curCard == null) return;

        // The selection slot comes from the mapping that addCardOne filled when this card was
        // first added.
        ArmyInfoSlot setBackSlot = curHaveDict[curCard.card_id];
        if (setBackSlot == null) return;

        bool viewChk = true;

        if(viewChk == true)
        {
            curSlot.Clear();
            curSlot.addAll = 0;
            curSlot.synPlusExp = 0;
            curSlot.synMinExp = 0;
            if (curSlot.gameObject.activeSelf == true)
                curSlot.gameObject.SetActive(false);

            if (btnRelease[sampleIdx].gameObject.activeSelf == true)
                btnRelease[sampleIdx].gameObject.SetActive(false);

            setBackSlot.addAll = 0;
            setBackSlot.synPlusExp = 0;
            setBackSlot.synMinExp = 0;
            
            setBackSlot.Clear();
            setBackSlot.Build(curCard.card_id, 0);

            setBackSlot.BuildDisableAni();
            setBackSlot.BuildDiableNew();

            curHaveDict.Remove(curCard.card_id);
        }
        else
        {
            curSlot.Clear();
            curSlot.Build(curCard.card_id, 0);
            curSlot.BuildSynthesisExp();
            curSlot.BuildDiableNew();
            curSlot.BuildDisableAni();

            setBackSlot.BuildSynthesisExpBot();
            setBackSlot.BuildDisableAni();
            setBackSlot.BuildDiableNew();
        }

        BuildHaveSlotChk();
    }

    /// <summary>
    /// Encodes each filled material slot as "id,2,0" for whole-card use, or as "id,0,n" for n added
    /// units, and joins them with "_". For example, card 101 used whole and card 205 with 3 units
    /// give "101,2,0_205,0,3". Nothing is sent when no slot is filled.
    /// </summary>
    public void onClickSynthesis()
    {
        StringBuilder strCardArray = new StringBuilder();
        int m_exist_count = 0;
        for (int i = 0; i < 5; i++)
        {
            ArmyInfoSlot curSlot = armySlot[i];
            int cardId = curSlot.getCardInfo();
            if (cardId != 0)
            {
                if (m_exist_count > 0) strCardArray.Append("_");
                m_exist_count++;
                strCardArray.Append(cardId);

                if (curSlot.addAll >= 10)
                {
                    strCardArray.Append(",2,0");
                }
                else
                {
                    strCardArray.Append(",0,").Append(curSlot.synPlusExp);
                }

            }
        }

        if (m_exist_count <= 0) return;

        SoundManager.playSound(SoundManager.Ch.UI, "click");
        CardLogic.doSynthesis(model.id, strCardArray.ToString());
    }

    /// <summary>
    /// Hides every release button and shows each effect overlay only over a filled slot.
    /// objEffectSlots needs at least five entries, matched to the material slots by index.
    /// </summary>
    public void BuildNoReleaseBtn(CanvasGroup[] objEffectSlots)
    {
        for (int i = 0; i < 5; i++)
        {
            Button btn = btnRelease[i];
            if (btn.gameObject.activeSelf == true)
                btn.gameObject.SetActive(false);

            ArmyInfoSlot curSlot = armySlot[i];
            int cardId = curSlot.getCardInfo();
            if (cardId != 0)
            {
                objEffectSlots[i].alpha = 1f;
            }
            else
            {
                objEffectSlots[i].alpha = 0f;
            }
        }
    }
}
