/*
 * Shows one material slot on the mix page and reports the player's picks through a callback. Init
 * caches child components by path and must run before Clear or Build. Build either shows a card
 * from CardData, or marks an empty slot that asks for a card of a given grade. BuildMix then shows
 * whether the requirement is met. onClick either passes slot index, grade and needed count to the
 * callback from setSelectCall, or opens an info popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using UnityEngine.EventSystems;

public class MixMatSlot : MonoBehaviour {
    public Sprite[] spriteGradeBg;
    public Sprite[] spriteFrame;
    public Sprite[] spriteArmyIcon;

    private Image imgGradeBg;
    private Image imgframe;
    private RawImage imgChar;
    private Image imgArmy;
    private Text textCost;
    private Text textCost2;
    private Text textName;

    private Image imgCondLess;      //발동 조건 불가
    private Image imgCondOk;	    //발동 조건 가능
    private Image imgCondEmpty;	    //발동 조건 비활성
    private Text textCondMsg;	    //발동 조건 텍스트

    private Image imgRein1;
    private Image imgRein2;
    private Text textCardSelect;
    private Text textSelectNotice;
    private Text textReqLevel;

    private Action<int, int, int> callbackMixSelect;

    private int slotIdx;

    private int curCardId;
    private CardModel curModel;
    private Card curCard;

    /// <summary>
    /// The grade an empty slot asks for, set from the absolute value of the id given to Build. It
    /// is passed to the select callback.
    /// </summary>
    private int destCardGrade;
    /// <summary>
    /// Set true only on the empty-slot path of Build. The card path leaves it as it was.
    /// </summary>
    private bool selectable;
    private int reqNeedCount;

    /// <summary>
    /// When false, onClick does nothing. setClickable changes it, and each Build call sets it back
    /// to true.
    /// </summary>
    private bool clickable = true;

    //초기화
    public void Init() {
        // Each lookup expects the named child to exist. Clear and Build use these references
        // without checks.
        imgGradeBg = transform.Find("img_grade").gameObject.GetComponent<Image>();
        imgframe = transform.Find("img_frame").gameObject.GetComponent<Image>();
        imgChar = transform.Find("img_char").gameObject.GetComponent<RawImage>();
        imgArmy = transform.Find("img_army").gameObject.GetComponent<Image>();
        textCost = transform.Find("text_cost_1").gameObject.GetComponent<Text>();
        textCost2 = transform.Find("text_cost_2").gameObject.GetComponent<Text>();
        textName = transform.Find("text_name").gameObject.GetComponent<Text>();

        imgRein1 = transform.Find("img_reinforce1").gameObject.GetComponent<Image>();
        imgRein2 = transform.Find("img_reinforce2").gameObject.GetComponent<Image>();

        imgCondLess = transform.Find("img_new_plate_no").gameObject.GetComponent<Image>();
        imgCondOk = transform.Find("img_new_plate_ok").gameObject.GetComponent<Image>();
        imgCondEmpty = transform.Find("img_new_plate").gameObject.GetComponent<Image>();
        textCondMsg = transform.Find("조합/text_msg").gameObject.GetComponent<Text>();
        textCardSelect = transform.Find("조합/text_select").gameObject.GetComponent<Text>();
        textSelectNotice = transform.Find("조합/text_notice").gameObject.GetComponent<Text>();

        textReqLevel = transform.Find("text_req_level").gameObject.GetComponent<Text>();
    }

    //클리어
    public void Clear() {
        curModel = null;
        curCard = null;

        // Index 0 of both sprite arrays is the empty look. Clear also nulls curModel, which
        // BuildMix tests to tell a card slot from an empty one.
        imgGradeBg.sprite = spriteGradeBg[0];
        imgframe.sprite = spriteFrame[0];
        imgChar.enabled = false;
        imgArmy.enabled = false;
        textCost.text = string.Empty;
        textCost2.text = string.Empty;
        textName.text = string.Empty;

        imgCondLess.enabled = false;
        imgCondOk.enabled = false;
        imgCondEmpty.enabled = false;
        textCondMsg.text = string.Empty;

        imgRein1.enabled = false;
        imgRein2.enabled = false;
        textCardSelect.enabled = false;

        textSelectNotice.text = string.Empty;

        textReqLevel.text = string.Empty;
    }

    public int getCardDeploy() {
        // Returns 0 after Clear, or when Build got an id without a model.
        if (curModel != null) {
            return curModel.id;
        } else {
            return 0;
        }
    }

    public bool chkReq(int reqCount) {
        // The check passes only when the card is owned, its real count reaches reqCount and
        // reinforce is at least 5. A card with reinforce 4 fails whatever its count.
        if (curCard != null && curCard.getRealCount() >= reqCount && curCard.reinforce >= 5) {
            return true;
        } else {
            return false;
        }
    }

    //빌드
    public void Build(int cardId) {
        // A zero or negative id marks an empty slot that asks for grade abs(id), so -3 asks for
        // grade 3. This path returns before touching curModel or the visuals, so Clear should run
        // first if the slot held a card.
        if(cardId <= 0) {
            curCardId = cardId;
            selectable = true;
            destCardGrade = Mathf.Abs(curCardId);

            clickable = true;
            return;
        }

        clickable = true;

        curCardId = cardId;

        imgCondLess.enabled = false;
        imgCondOk.enabled = false;
        textCondMsg.text = string.Empty;
        curModel = CardData.getModel(cardId);

        // An id without a model returns with only the condition plates cleared, and the rest of
        // the slot is left as it was.
        if(curModel == null) {
            return;
        }

        curCardId = cardId;
        curCard = CardData.get(cardId);

        StringBuilder sbLevel = new StringBuilder();

        // curCard is null for a card the player does not own, and such a card is shown as LV 1.
        if (curCard != null && curCard.level > 0) {
            sbLevel.Append("LV ").Append(curCard.level);
        } else {
            sbLevel.Append("LV 1");
        }
        textName.text = sbLevel.ToString();

        var cost = curModel.getCost();

        StringBuilder sb = new StringBuilder();

        sb.Append("<color=#643e07>")
                          .Append(cost.ToString())
                          .Append("</color>");

        // Two-digit costs go to text_cost_1 and one-digit costs go to text_cost_2. A cost of 12
        // fills the first and a cost of 7 fills the second.
        if(cost >= 10) {
            textCost.text = sb.ToString();
            textCost2.text = string.Empty;
        } else {
            textCost.text = string.Empty;
            textCost2.text = sb.ToString();
        }

        imgArmy.enabled = true;
        // Both branches use the army type directly as the index, so spriteArmyIcon needs an entry
        // for the largest army type.
        if (curModel.getArmyType() == 0) {
            imgArmy.sprite = spriteArmyIcon[0];
        } else {
            imgArmy.sprite = spriteArmyIcon[curModel.getArmyType()];
        }

        // grade is used as a 1-based index, so it must run from 1 to the length of the sprite
        // arrays.
        imgframe.sprite = spriteFrame[curModel.grade - 1];
        imgframe.enabled = true;

        TextureLoader.reqCount++;
        TextureLoader.request("CardBase", curModel.image, ImageLoader.procImgMain, imgChar, "png");

        imgGradeBg.sprite = spriteGradeBg[curModel.grade - 1];
        imgGradeBg.enabled = true;

        imgRein1.enabled = false;
        imgRein2.enabled = false;
    }

    public int getNeedCount() {
        return reqNeedCount;
    }

    public void setClickable(bool chk) {
        clickable = chk;
    }

    //합성용으로 빌드
    public void BuildMix(int reqCount) {
        // Only an id of exactly 0 is skipped. Negative ids from an empty slot still get the grade
        // notice.
        if(curCardId == 0) {
            return;
        }

        // Kept for getNeedCount and passed to the callback by onClick.
        reqNeedCount = reqCount;

        imgCondLess.enabled = false;    //발동 조건 불가
        imgCondOk.enabled = false;	    //발동 조건 가능
        imgCondEmpty.enabled = false;	//발동 조건 비활성
        textCardSelect.enabled = false;

        // A slot with a model shows the OK plate when the owned card has reinforce 5 or more. A
        // missing card or lower reinforce shows the not-met plate.
        if (curModel != null) {
            var card = CardData.get(curCardId);

            if(card == null) {
                imgCondLess.enabled = true;
                textCondMsg.text = L.get("ID_PAGE_MIX_MSG_MIX_MAT_FULL_REIN_NO");
            } else {
                if (card.reinforce >= 5) {
                    imgCondOk.enabled = true;
                    
                    textCondMsg.text = L.get("ID_PAGE_MIX_MSG_MIX_MAT_FULL_REIN_OK");
                } else {
                    imgCondLess.enabled = true;
                    textCondMsg.text = L.get("ID_PAGE_MIX_MSG_MIX_MAT_FULL_REIN_NO");
                }
            }

        } else {
            string destCardGradeName = null;

            // Grades 1 to 5 map to N, HN, R, SR and SSR. Any other grade leaves the label null.
            if (destCardGrade == 1) {
                destCardGradeName = "N";
            } else if(destCardGrade == 2) {
                destCardGradeName = "HN";
            } else if (destCardGrade == 3) {
                destCardGradeName = "R";
            } else if (destCardGrade == 4) {
                destCardGradeName = "SR";
            } else if (destCardGrade == 5) {
                destCardGradeName = "SSR";
            }

            // The KO locale fills the notice with the grade number and other locales use the
            // label. After Build(-4), KO shows 4 and other locales show SR.
            if (Setting.locale.Equals("KO")) {
                textSelectNotice.text = L.get("ID_PAGE_MIX_MSG_MIX_MAT_DETAIL_REIN_NOTICE", new string[] { Mathf.Abs(destCardGrade).ToString() });
                imgCondEmpty.enabled = true;
            } else {
                textSelectNotice.text = L.get("ID_PAGE_MIX_MSG_MIX_MAT_DETAIL_REIN_NOTICE", new string[] { destCardGradeName });
                imgCondEmpty.enabled = true;
            }

            textCardSelect.enabled = true;
        }
    }

    public void onClick() {
        if (!clickable) {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        // An owned card calls the callback when the slot is selectable and opens an info popup
        // otherwise. An unowned card acts only when the slot is selectable.
        if (curCard != null) {
            if (selectable) {
                callbackMixSelect(slotIdx, destCardGrade, reqNeedCount);
            } else {
                // The popup gets a new Card that carries only the id and a link of 100, not the
                // owned card. Army cards open CardInfo and every other type opens artifice_info.
                Card card = new Card();
                card.card_id = curCard.card_id;
                card.link = 100;
                if (curCard.model.type == "army") {
                    GameView.loadPopupSimple("CardInfo", new object[] { card });
                } else {
                    GameView.loadPopupSimple("artifice_info", new object[] { card });
                }
            }
        } else {
            if (selectable) {
                callbackMixSelect(slotIdx, destCardGrade, reqNeedCount);
            }
        }
    }

    public void End() {
    }

    public void setSlotIdx(int idx) {
        slotIdx = idx;
    }

    public void setReqLevel(string reqLevel) {
        textReqLevel.text = reqLevel;
    }

    public void setSelectCall(Action<int, int, int> selectCallback) {
        callbackMixSelect = selectCallback;
    }

    /// <summary>
    /// Nulling the delegate drops this slot's reference to whatever registered it.
    /// </summary>
    private void OnDestroy() {
        callbackMixSelect = null;
    }
}
