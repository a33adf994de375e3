/*
 * Shows one card's details in a popup and lets the player level it up. OnEnable reads the card
 * from the Popup's data, subscribes BuildPopup to CardData.updater and draws once; OnDisable
 * unsubscribes. BuildPopup fills the image, level, grade, cost, experience, silver and skill texts
 * and sets the level-up button's state. onLevelup sends the request through CardLogic, and any
 * redraw afterwards comes through the updater subscription.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 책략 카드 정보 팝업 (artifice_info). data : Card, [info] (info가 있으면 레벨업 없음)
/// </summary>
public class ArtificeInfoPopup : MonoBehaviour
{
    public RawImage imgChar = null;
    public Text title = null;
    public Text textGrade = null;
    public Text textCost = null;
    public Text txtLevel = null;
    public Text txtExp = null;
    public Text txtSilver = null;
    public Text textDesc = null;
    public Text textSkill = null;
    public Button btnLevelup = null;

    private Popup basePopup = null;
    private Card selectCard = null;
    private int info = 0;

    void OnEnable()
    {
        if (basePopup == null)
        {
            basePopup = GetComponent<Popup>();
        }

        object[] param = basePopup.getData().data;
        selectCard = param[0] as Card;
        // Any second parameter sets info to 1, whatever its value, and that hides the level-up
        // button.
        info = (param.Length > 1) ? 1 : 0;

        // A missing card returns before subscribing, so the popup stays undrawn.
        if (selectCard == null)
        {
            return;
        }

        CardData.updater += BuildPopup;
        BuildPopup();
    }

    void OnDisable()
    {
        CardData.updater -= BuildPopup;
    }

    private void BuildPopup()
    {
        // A card with link 100 is drawn as given, at level 1 and with no level-up button. Other
        // cards are re-read from CardData by id so each rebuild shows current data. An unknown id
        // falls back to a blank Card that holds only the id.
        if (selectCard.link != 100)
        {
            int cardid = selectCard.card_id;
            selectCard = CardData.get(cardid);
            if (selectCard == null)
            {
                selectCard = new Card();
                selectCard.card_id = cardid;
            }
        }

        CardModel model = selectCard.model;
        int level = (selectCard.link != 100) ? selectCard.level : 1;

        TextureLoader.request("CardBase", model.getImage(0), ImageLoader.procImgMain, imgChar, "png");

        title.text = "LV " + level + " " + model.name1;
        textGrade.text = ConstMsg.getCardGradeNameColor(ConstMsg.txtGrade[model.grade - 1], model.grade);
        textCost.text = model.getCost().ToString();
        txtLevel.text = L.get("ID_POPUP_ARMY_DETAIL_MSG_LEVEL_NOTICE") + " " + level;

        // A next_exp of -1 marks the top level: only the experience gained since the previous
        // level is shown, and silver reads "MAX".
        if (selectCard.next_exp == -1)
        {
            txtExp.text = (selectCard.exp - selectCard.prev_exp).ToString();
            txtSilver.text = "MAX";
        }
        else
        {
            // Both values are relative to the current level, e.g. exp 150, prev_exp 100, next_exp
            // 200 gives "50/100".
            txtExp.text = (selectCard.exp - selectCard.prev_exp) + "/" + (selectCard.next_exp - selectCard.prev_exp);
            txtSilver.text = Number.commaInt(selectCard.up_cost);
        }

        SkillModel skill = CardData.getSkillModel(selectCard.card_id, selectCard.awake);
        textDesc.text = skill.desc;
        // True only when base_num lies strictly between 0 and 1; the effect number it selects
        // replaces "$0" in the detail text.
        bool required = (skill.base_num > 0f && skill.base_num < 1f);
        textSkill.text = skill.detail.Replace("$0", skill.getEffectNumType(level, required).ToString());

        // E.g. exp 200 with next_exp 200 enables the button; exp 199 leaves it gray and not
        // clickable.
        bool able = selectCard.next_exp != -1 && selectCard.exp > 0 && selectCard.exp >= selectCard.next_exp;
        btnLevelup.gameObject.SetActive(info == 0 && selectCard.link != 100);
        btnLevelup.interactable = able;
        btnLevelup.GetComponent<Image>().material = able ? null : ImageLoader.grayMaterial;

        CardData.chkCardOneNewSave(selectCard.card_id);
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }

    public void onLevelup()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (selectCard != null)
        {
            CardLogic.levelup(selectCard.card_id, onEffect);
        }
    }

    private void onEffect(Card levelupCard)
    {
        SoundManager.playSound(SoundManager.Ch.UI, "card_levelup");
    }
}
