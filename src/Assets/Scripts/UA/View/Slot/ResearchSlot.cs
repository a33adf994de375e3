/*
 * Shows one research entry as a UI slot and lets the player start its next level. Build looks up
 * the player's stored level for the given research id and replaces the passed model with the model
 * for that level. It then fills the icon, name, current and next effect, price and lock text, and
 * sets canClick, which onClickInfo checks before it charges silver or opens a shortage popup.
 * Clear and OnEnd reset the slot. playCompleteEffect runs a short coroutine that shows the success
 * object and animates the effect rising from the previous level's value to the current one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ResearchSlot : MonoBehaviour {

    new public RawImage imgIcon;
    new public Text textName;
    new public Text textDesc1;
    new public Text textDesc2;
    public Button btnResearch;
    public Text textLock;
    public Text textPrice;
    public Text textLabel;
    public GameObject objEffectSuccess;
    public NumberEffect numEffect;

    private ResearchModel model;
    private Research research;

    System.Action<int> callback;

    /// <summary>
    /// Only Build sets this true, and only when a next level exists and the player's level meets
    /// req_level; onClickInfo does nothing while it is false.
    /// </summary>
    private bool canClick;

    public void OnEnd() {
        Clear();
        callback = null;
    }

    public void OnStart() {

    }

    /// <summary>
    /// Resets every text, hides the icon and the success effect, and drops model and research, so
    /// the slot stays unclickable until the next Build.
    /// </summary>
    public void Clear() {
        imgIcon.enabled = false;
        textName.text = string.Empty;
        textDesc1.text = string.Empty;
        textDesc2.text = string.Empty;
        textLock.text = string.Empty;
        textPrice.text = string.Empty;
        textLabel.text = string.Empty;

        model = null;
        research = null;
        canClick = false;

        objEffectSuccess.SetActive(false);
        numEffect.Clear();
    }

    public void Build(ResearchModel researchModel) {
        int curLevel = 0;
        // A null result means the player has not researched this id yet, so the level stays 0.
        research = ResearchData.getPlayerResearch(researchModel.research_id);
        TextureLoader.reqCount++;
        TextureLoader.request("Research", researchModel.research_id.ToString(), ImageLoader.procImgMain, imgIcon, "jpg");
        imgIcon.enabled = true;

        if (research != null) {
            curLevel = research.level;
        }

        // Only research_id is read from the argument. The slot keeps the model for the player's
        // current level, so later reads of next_cost and req_level refer to that level.
        model = ResearchData.getResearchModel(researchModel.research_id, curLevel);
        textName.text = "<color=#0b25ac>" + "LV " + curLevel + "</color> " + model.name;

        ResearchModel nextModel = model.getNextModel();

        // Set here and cleared again in the max and locked branches, so the level label only stays
        // when the button is usable.
        textLabel.text = L.get("ID_COMMON_CONST_MSG_RESEARCH_BTN_LEVEL_LABEL");

        if (nextModel == null) {

            // Percentage effects are scaled by 100, so an effect of 0.05 shows as +5%; for
            // buf_type 109 the value is shown without the leading plus.
            if (model.chkPercentage() == true) {

                if (model.buf_type == 109) {
                    textDesc1.text = "" + model.effect_name;
                    textDesc2.text = L.get("ID_COMMON_RESEARCH_MSG_CUR_NEXT_VALUE", new string[] { (model.effect * 100f) + "%", string.Empty });
                }
                else {
                    textDesc1.text = "" + model.effect_name;
                    textDesc2.text = L.get("ID_COMMON_RESEARCH_MSG_CUR_NEXT_VALUE", new string[] { "+" + (model.effect * 100f) + "%", string.Empty });
                }
            }
            else {
                textDesc1.text = model.effect_name + "+" + model.effect;
                textDesc2.text = L.get("ID_COMMON_RESEARCH_MSG_CUR_NEXT_VALUE", new string[] { "+" + model.effect, string.Empty });
            }

            // No next model means the research is at max level: the button is greyed and disabled
            // and the price reads MAX.
            canClick = false;

            textPrice.text = "MAX";
            btnResearch.interactable = false;
            btnResearch.GetComponent<Image>().material = ImageLoader.grayMaterial;
            textLabel.text = string.Empty;

            textLock.text = L.get("ID_COMMON_CONST_MSG_RESEARCH_BTN_NAME_LABEL");
        }
        else {
            if (model.chkPercentage() == true) {

                if (model.buf_type == 109) {
                    textDesc1.text = "" + model.effect_name;
                    textDesc2.text = L.get("ID_COMMON_RESEARCH_MSG_CUR_NEXT_VALUE",
                                            new string[] { (model.effect * 100f) + "%",
                                                           (nextModel.effect * 100f) + "%" });
                }
                else {
                    textDesc1.text = "" + model.effect_name;
                    textDesc2.text = L.get("ID_COMMON_RESEARCH_MSG_CUR_NEXT_VALUE",
                                            new string[] { "+" + (model.effect * 100f) + "%",
                                                           "+" + (nextModel.effect * 100f) + "%" });
                }
            }
            else {
                textDesc1.text = model.effect_name;
                textDesc2.text = L.get("ID_COMMON_RESEARCH_MSG_CUR_NEXT_VALUE", 
                                                new string[] { "+" + model.effect, "+" + nextModel.effect});
            }

            textPrice.text = Number.commaInt(model.next_cost);

            // A player level below req_level locks the button and shows the required level;
            // otherwise the grey material is removed and clicks are allowed.
            if (model.req_level > PlayerData.player.level) {
                canClick = false;
                btnResearch.interactable = false;
                btnResearch.GetComponent<Image>().material = ImageLoader.grayMaterial;
                textLabel.text = string.Empty;
                textLock.text = L.get("ID_COMMON_CONST_MSG_RESEARCH_LOCK_COND_LABEL", new string[] { model.req_level.ToString() });
            }
            else {
                canClick = true;
                btnResearch.interactable = true;
                btnResearch.GetComponent<Image>().material = null;
                textLock.text = string.Empty;
            }
        }
    }

    public void setCallback(System.Action<int> callback) {
        this.callback = callback;
    }

    public void onClickInfo() {
        if (canClick == false)
            return;

        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (model != null) {

            ResearchModel nextModel = model.getNextModel();
            // A purchase needs a next level. When next_cost exceeds the player's silver, a
            // Decision popup opens with a title, a detail text and GameView.gotoShop as its
            // action, and no research starts.
            if (nextModel != null) {
                // 마스터리 리서치 넘김
                if (model.next_cost > PlayerData.player.silver) {
                    GameView.loadPopupSimple("Decision",
                                new object[] {
                                    L.get("ID_COMMON_CONST_MSG_POPUP_DECISION_TITLE_NOT_ENOUGH_SILVER"),
                                    L.get("ID_COMMON_CONST_MSG_POPUP_DECISION_DETAIL_NOT_ENOUGH_SILVER"),
                                    (System.Action)GameView.gotoShop
                                });
                    return;
                }
                PlayerLogic.doResearch(model.research_id);
            }
        }
    }

    /// <summary>
    /// Plays the level-up sound and starts the effect coroutine; it needs a prior Build, because
    /// the coroutine reads research.
    /// </summary>
    public void playCompleteEffect() {
        SoundManager.playSound(SoundManager.Ch.UI, "research_levelup");
        StartCoroutine(playAndStop());
    }

    /// <summary>
    /// Waits 0.8 s after showing the success object, then reads the player's level again and
    /// compares the model at that level with the one below it. With percentage effects of 0.05 and
    /// 0.08, prevValue is 5, curValue is 8 and the number effect is built with 3; the int cast
    /// drops any fraction. The success object is hidden 0.2 s after the number animation starts.
    /// </summary>
    IEnumerator playAndStop() {
        objEffectSuccess.SetActive(true);

        yield return new WaitForSeconds(0.8f);

        Research lastResearch = ResearchData.getPlayerResearch(research.research_id);
        int level = lastResearch.level;
        ResearchModel curModel = ResearchData.getResearchModel(research.research_id, level);
        ResearchModel prevModel = ResearchData.getResearchModel(research.research_id, level-1);

        float prevValue = 0f;
        float curValue = 0f;
        float midValue = 0f;

        if (curModel.chkPercentage() == true) {
            curValue = curModel.effect * 100f;
            prevValue = prevModel.effect * 100f;
        }
        else {
            curValue = curModel.effect;
            prevValue = prevModel.effect;
        }
        midValue = curValue - prevValue;

        numEffect.Build((int)(midValue), 0);
        numEffect.EffectStart(null, prevValue, curValue, 1.5f, 0f);

        yield return new WaitForSeconds(0.2f);

        objEffectSuccess.SetActive(false);
    }
}
