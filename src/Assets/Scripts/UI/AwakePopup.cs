/*
 * Shows a card awakening screen. On enable it takes a Card from the popup data and lists the cards
 * it requires in character slots. It also shows the level requirement, the current and next grade,
 * and stats, and decides whether awakening is allowed. onClickAwake sends the request only when
 * the card's own level and every required card's level meet their thresholds; startEffect is
 * passed as the completion callback. startEffect runs a timed three-step animation in a coroutine,
 * and isPlay blocks closing until it ends. OnEnable runs onInit before Build because Build uses
 * the component references onInit caches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AwakePopup : MonoBehaviour {
    private Popup basePopup;
    public RawImage imgChar;

    public GameObject[] charSlotList;
    /// <summary>
    /// Cached CharMain components, a fixed array of five filled from charSlotList on the first
    /// enable.
    /// </summary>
    private CharMain[] charMainList;

    public Text textReqLevel;
    public Text textReqLevelNum;
    public Text textReqLevelDesc;
    public RawImage imgReqLevelOk;
    public RawImage imgReqLevelLess;

    public Text[] textSlotReqLevel;

    public GameObject preGradePanel;
    private GradePanel prePanel;

    public GameObject afterGradePanel;
    private GradePanel afterPanel;

    public Text textAtk;
    public Text textAtkBonus;
    public Text textHp;
    public Text textHpBonus;
    public Text textDef;
    public Text textDefBonus;
    public Text textSpd;
    public Text textMove;
    public Text textRange;

    public Text textDesc1;
    public Text textDesc2;

    public Button btnAwake;

    // Effect Panel
    public GameObject objEffect;
    public GameObject objBg;
    public GameObject objChar;
    public GameObject objAni;
    public GameObject objLight;
    public GameObject objDesc;
    public Image aniLight;
    public Image aniEffect;
    public Text textGrade;
    public RawImage imgEffectChar;

    /// <summary>
    /// Card being awakened, cleared by onInit and then read from data[0] on each enable.
    /// </summary>
    private Card selectCard;

    /// <summary>
    /// True while the awakening animation plays; onClose ignores clicks while it is set.
    /// </summary>
    private bool isPlay;

    /// <summary>
    /// Result of Build's two requirement checks; reset on every enable.
    /// </summary>
    private bool isAwake;

    private void onStart() {
        if (basePopup == null) {
            basePopup = this.GetComponent<Popup>();
        }

        initEffect();
        isPlay = false;
    }

    private void initEffect() {
        textGrade.text = string.Empty;
        objBg.SetActive(false);
        objChar.SetActive(false);
        objAni.SetActive(false);
        objLight.SetActive(false);
        objDesc.SetActive(false);
        objEffect.SetActive(false);
    }

    private void onInit() {
        if (charMainList == null) {
            // The fixed length of 5 means charSlotList may hold at most five entries, and Build
            // expects at most five required cards.
            charMainList = new CharMain[5];
            int cnt = charSlotList.Length;
            for (int i = 0; i < cnt; i++) {
                charMainList[i] = charSlotList[i].GetComponent<CharMain>();
            }
        }
        if (prePanel == null) {
            prePanel = preGradePanel.GetComponent<GradePanel>();
        }

        if (afterPanel == null) {
            afterPanel = afterGradePanel.GetComponent<GradePanel>();
        }

        textDesc1.text = string.Empty;
        textDesc2.text = string.Empty;
        selectCard = null;
    }

    private void OnEnable() {
        imgChar.enabled = false;
        isAwake = false;
        onInit();
        onStart();

        object[] data = basePopup.getData().data;
        // A non-Card value gives null here, and Build then fails when it reads selectCard.model.
        selectCard = data[0] as Card;

        Build();
    }

    private void Build() {
        // Every slot is reset first, so slots without a required card stay empty.
        foreach(CharMain m in charMainList) {
            m.initCard();
        }
        Player p = PlayerData.get();

        CardModel model = selectCard.model;

        textReqLevelNum.text = model.reqLevel.ToString();

        TextureLoader.request("CharacterMain", selectCard.getImage() + "_main", ImageLoader.procImgMain, this.imgChar, "png");
        imgChar.enabled = true;
        bool isReqLevelOk = false;
        // The card's own level is compared with the model's reqLevel; equal counts as met.
        if (selectCard.level >= model.reqLevel) {
            imgReqLevelOk.enabled = true;
            imgReqLevelLess.enabled = false;
            textReqLevelDesc.text = "OK";
            isReqLevelOk = true;
        } else {
            imgReqLevelOk.enabled = false;
            imgReqLevelLess.enabled = true;
            textReqLevelDesc.text = L.get("ID_COMMON_CONST_MSG_AWAKE_REQ_LEVEL_LESS");
        }

        ArmyModel curModel = CardData.getArmyModel(selectCard.card_id);
        ArmyModel awakeModel = CardData.getArmyModel(selectCard.card_id);

        bool isLevelOk = true;
        int count = 0;

        List<Card> checkList = new List<Card>();
        List<CardModel> reqList = model.reqCardList;

        // Required cards the player does not own become level-0 placeholders and fail the level
        // check at once.
        foreach (CardModel r in reqList) {
            Card c = CardData.get(r.id);
            if (c != null) {
                checkList.Add(c);
            } else {
                c = new Card();
                c.card_id = r.id;
                c.level = 0;
                checkList.Add(c);

                if (isLevelOk) {
                    isLevelOk = false;
                }
            }
        }

        if (checkList != null) {
            count = checkList.Count;
        }
        int i = 0;
        foreach (Card c in checkList) {            
            CharMain charMain = charMainList[i];

            // Each required card has its own threshold from the model. A single card below it
            // clears isLevelOk; for example, threshold 30 with an owned level of 25 fails.
            int gradeReqLevel = model.getReqLevelByCard(c.card_id); 
            charMain.reqAwakeLevel = gradeReqLevel;
            charMain.setCard(i + 1, c, 1);
            if (c.level < gradeReqLevel && isLevelOk) {
                isLevelOk = false;
            }
            charMain.updateCard();
            charMain.setStatusDeploy(false);
            charMain.procAwake();

            textSlotReqLevel[i].text = L.get("ID_COMMON_CONST_MSG_RESEARCH_BTN_NAME2") + gradeReqLevel;
            i++;
        }

        // 각성에냐아니냐 단계별 이미지 표시
        prePanel.setData(model.grade);
        // The "after" panel simply shows the current grade plus one.
        afterPanel.setData(model.grade + 1);

        // 기본 데이터 표시
        textAtk.text = curModel.getAttack(selectCard.level, 0).ToString();
        textDef.text = curModel.getDefence(selectCard.level, 0).ToString();
        textHp.text = curModel.getHp(selectCard.level, 0).ToString();

        // 각성 후 증가되는 값 표시
        // 기본포함 각성 후의 값
        float atkAwake = awakeModel.getAttack(selectCard.level, 0) - curModel.getAttack(selectCard.level, 0);
        float defAwake = awakeModel.getDefence(selectCard.level, 0) - curModel.getDefence(selectCard.level, 0);
        float hpAwake = awakeModel.getHp(selectCard.level, 0) - curModel.getHp(selectCard.level, 0);

        textAtkBonus.text = "+" + (int)atkAwake;
        textDefBonus.text = "+" + (int)defAwake;
        textHpBonus.text = "+"  + (int)hpAwake;
        textSpd.text = curModel.attack_speed.ToString();
        textMove.text = curModel.speed.ToString();
        textRange.text = curModel.range.ToString();

        // Awakening is allowed only when both the card's own level check and the required-card
        // check pass.
        if (isReqLevelOk && isLevelOk) {
            isAwake = true;
        }
        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        if (isPlay)
        {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        basePopup.closePopup();
    }

    private void onEnd() {
    }

    public void onClickAwake() {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // When the requirements are not met, a notice is shown and no request is sent.
        if (!isAwake) {
            GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_AWAKE_REQ_NO_COND"));
            return;
        }

        // startEffect is handed to CardLogic.awake as its callback and receives a Card.
        CardLogic.awake(selectCard.card_id, startEffect);
    }

    public void startEffect(Card card) {
        initEffect();
        objEffect.SetActive(true);
        isPlay = true;

        objBg.SetActive(true);
        objChar.SetActive(true);

        TextureLoader.request("Character", card.getImage() + "_full" , ImageLoader.procImgMain, imgEffectChar, "png");

        imgEffectChar.enabled = true;

        // txtGrade is indexed by grade minus one, so grade 1 maps to index 0 and a grade of 0
        // would be out of range.
        textGrade.text = ConstMsg.getCardNameByGrade(ConstMsg.txtGrade[card.getGrade() -1], card.getGrade());
        StartCoroutine(startAni());
    }

    /// <summary>
    /// The steps run in a fixed order with waits of 1.0, 0.8 and 1.5 seconds, about 3.3 seconds
    /// before closing is allowed again. Rebind restarts each Animator from its initial state.
    /// </summary>
    IEnumerator startAni() {
        // 빛 효과
        objAni.SetActive(true);
        aniEffect.gameObject.GetComponent<Animator>().Rebind();
        yield return new WaitForSeconds(1.0f);

        // 캐릭터 주변 빛
        objLight.SetActive(true);
        aniLight.gameObject.GetComponent<Animator>().Rebind();
        yield return new WaitForSeconds(0.8f);

        // 문구 출력 및 등급 표시
        objDesc.SetActive(true);
        objDesc.GetComponent<Animator>().Rebind();
        yield return new WaitForSeconds(1.5f);

        isPlay = false;
    }
}
