/*
 * Shows one step of the tutorial quest chain and routes its go button. Build compares this slot's
 * step idx with the player's current quest idx so that procBtn can style the slot as done, current
 * or locked; chkEffect picks an animation mode. Slots coordinate through single-shot hooks on
 * Quest2Data: a mode 2 current slot registers its unlock animation in onTutoNextAfterEffect, and a
 * mode 1 slot fires that hook from startAni. The unlock animation then fires
 * onTutoLastAfterEffect. Each hook is cleared after it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

class TutoSlot : MonoBehaviour {
    public RawImage imgBg;
    public RawImage imgOver;

    public Text textName;
    public ShopListItem shopItem;
    public GameObject objEffectJap;
    public GameObject objEffectKor;
    public Text textDetail;
    public Button btnGo;

    public Image imgLock;
    public GameObject objopenLockEffect;
    public GameObject objCover;

    /// <summary>
    /// Step index of the model this slot shows; quest holds the player's current quest, which it is
    /// compared against.
    /// </summary>
    private int idx;
    private Quest2 quest;

    /// <summary>
    /// A value of 1 means startAni still has to fire the shared next-step hook; Build resets it to
    /// 0 for quests in state 3.
    /// </summary>
    private int statusEffect;

    private bool click = true;

    public void Build(Quest2 quest, Quest2Model model, int chkEffect = 0) {
        Clear();

        click = true;

        statusEffect = 0;
        

        this.quest = quest;

        idx = model.idx;

        statusEffect = chkEffect;

        if (quest.idx == idx) {
            imgBg.enabled = false;
            imgOver.enabled = true;
        } else {
            imgBg.enabled = true;
            imgOver.enabled = false;
        }

        textName.text = model.name;

        // The detail text stores line breaks as a literal backslash followed by n, which are
        // turned into real newlines here.
        textDetail.text = model.detail.Replace("\\n", "\n");

        RewardItem item = new RewardItem(model.reward);
        shopItem.BuildEffectSimple(item);

        // State 3 quests skip every animation mode. In mode 2, only a quest in state 1 keeps the
        // lock and registers the unlock animation; any other state draws the normal buttons.
        if (quest.state == 3) {
            statusEffect = 0;
            procBtn();
        } else {
            if (chkEffect == 0) {
                procBtn();
            } else if (chkEffect == 1) { 
                click = false;
                procBtn(chkEffect);
            } else if (chkEffect == 2) {
                if (quest.state == 1) {
                    procBtn(chkEffect);
                    Quest2Data.onTutoNextAfterEffect = onOpenComplete;
                } else {
                    procBtn();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless Build ran in mode 1; statusEffect is then reset so the hook fires at
    /// most once per Build.
    /// </summary>
    public void startAni() {
        if (statusEffect == 1) {
            onStartComplete();
            statusEffect = 0;
        }
    }

    /// <summary>
    /// States 3 and 4, and any step before the current quest, get the cover, a grey disabled button
    /// and a stamp: objEffectJap when Setting.locale is "JP", objEffectKor otherwise. The current
    /// step is enabled unless mode 2 keeps it locked for the unlock animation, and later steps stay
    /// locked. For example, current quest idx 4 makes slot 3 done, slot 4 active and slot 5 locked.
    /// </summary>
    public void procBtn(int chkEffect = 0) {
        if (quest.state == 3 || quest.state == 4) {
            objCover.SetActive(true);
            if (Setting.locale.Equals("JP")) {
                objEffectJap.SetActive(true);
            } else {
                objEffectKor.SetActive(true);
            }

            btnGo.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnGo.interactable = false;
            imgLock.enabled = false;
            shopItem.setClick(true);
        } else if (quest.idx > idx) {
            objCover.SetActive(true);
            if (Setting.locale.Equals("JP")) {
                objEffectJap.SetActive(true);
            } else {
                objEffectKor.SetActive(true);
            }

            btnGo.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnGo.interactable = false;
            imgLock.enabled = false;
            shopItem.setClick(true);
        } else if (quest.idx == idx) {
            if (chkEffect == 2) {
                imgLock.enabled = true;
                shopItem.setClick(false);
                btnGo.interactable = false;
                btnGo.GetComponent<Image>().material = ImageLoader.grayMaterial;
            } else {
                imgLock.enabled = false;
                shopItem.setClick(true);
                btnGo.interactable = true;
                btnGo.GetComponent<Image>().material = null;
            }
            
        } else {
            btnGo.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnGo.interactable = false;
            imgLock.enabled = true;
            shopItem.setClick(false);
        }

        click = true;
    }

    public void onStartComplete() {
        StartCoroutine(onCompleteEffect());
    }

    public void onOpenComplete() {
        StartCoroutine(onOpenEffect());
    }

    IEnumerator onCompleteEffect() {
        if (Quest2Data.onTutoNextAfterEffect != null) {
            Quest2Data.onTutoNextAfterEffect();
            Quest2Data.onTutoNextAfterEffect = null;
        }
        yield return null;
    }

    /// <summary>
    /// Shows the unlock effect, removes the lock after 0.5 s and hides the effect after another 0.4
    /// s. It then redraws the button in mode 0 so the current step becomes clickable before the
    /// last hook runs.
    /// </summary>
    IEnumerator onOpenEffect() {
        objopenLockEffect.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        imgLock.enabled = false;

        yield return new WaitForSeconds(0.4f);

        objopenLockEffect.SetActive(false);

        procBtn();

        if (Quest2Data.onTutoLastAfterEffect != null) {
            Quest2Data.onTutoLastAfterEffect();
            Quest2Data.onTutoLastAfterEffect = null;
        }
    }



    public void Clear() {
        imgBg.enabled = false;
        imgOver.enabled = false;

        imgLock.enabled = false;
        objopenLockEffect.SetActive(false);

        textName.text = string.Empty;
        shopItem.Clear();
        objEffectJap.SetActive(false);
        objEffectKor.SetActive(false);

        textDetail.text = string.Empty;

        objCover.SetActive(false);
    }

    public void Destroy() {

    }

    /// <summary>
    /// Ignored until Build sets quest. The tutorial close callback runs before navigation, and the
    /// page is chosen from the quest condition; several conditions share a page, such as dungeon
    /// and player-level goals both opening "stage". An unlisted condition only closes the tutorial.
    /// </summary>
    public void onGoClick() {
        if(quest == null) {
            
            return;
        }
        
        if (!click) {
            return;

        }
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (Quest2Data.tutoCloseCallback != null) {
            Quest2Data.tutoCloseCallback();
        }

        if (quest.cond == "do_dungeon_fix") {
            GameView.loadPage("stage", true);
        } else if (quest.cond == "reach_card_level") {
            GameView.loadPage("card_info", true);
        } else if (quest.cond == "reach_deploy") {

            GameView.loadPage("card_info", true);
        } else if (quest.cond == "reach_player_level") {
            GameView.loadPage("stage", true);
        } else if (quest.cond == "do_gacha") {
            GameView.loadPage("gacha", true);
        } else if (quest.cond == "reach_card_relation") {

            GameView.loadPage("relation", true);
        } else if (quest.cond == "reach_guild_level") {

            GameView.loadPage("guild", true);
        } else if (quest.cond == "do_banq") {

            GameView.loadPage("guild", true);
        } else if (quest.cond == "do_battle") {
            GameView.loadPage("battle", true);
            
        } else if (quest.cond == "reach_tower_level") {
            GameView.loadPage("tower", true);
        } else if (quest.cond == "reach_card_reinforce") {
            GameView.loadPage("card_info", true);
        } else if (quest.cond == "reach_puzzle_count") {
            GameView.loadPage("stage", true);
        } else if (quest.cond == "do_search") {
            GameView.loadPage("search", true);
        } else if (quest.cond == "do_dungeon_story") {
            GameView.loadPage("stage", true);
        } else if (quest.cond == "do_dungeon_dow") {
            GameView.loadPage("stage", true);
        } else if (quest.cond == "do_tower") {
            GameView.loadPage("tower", true);
        } else if (quest.cond == "reach_quest2_count") {
            GameView.loadPage("stage", true);
        } else if (quest.cond == "reach_card_reinforce_max") {
            GameView.loadPage("card_info", true);
        }

    }
}
