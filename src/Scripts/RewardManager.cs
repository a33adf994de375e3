/*
 * Applies a server reward payload to the player, card, gift, gacha and puzzle stores and turns
 * what was gained into RewardItem lists for display. Exp and gacha points go to expList,
 * everything else to itemList. Unless a defence session is running, it then shows either a
 * level-up effect, after which onAfterItemEffect shows the held lists, or the item effects
 * straight away. rewardChkList and rewardChkSubList carry the lists between those two calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class RewardManager {
    /// <summary>
    /// Holds the cards from the latest payload. It is replaced with a new list on each call that
    /// has data and left unchanged when data is null.
    /// </summary>
    public static List<Card> cardGetList = null;

    public static void procRewardManager(Dictionary<string, object> data, int type = 1) {
        if (data == null) return;

        cardGetList = new List<Card>();

        List<RewardItem> expList = new List<RewardItem>();
        List<RewardItem> itemList = new List<RewardItem>();

        // Level before PlayerData.set, compared with level2 afterwards to detect a level-up.
        // Without a player entry both reads match and no level-up effect runs.
        int level = PlayerData.player.level;

        /* player에 대한 보상 처리 */
        if (data.ContainsKey("player")) {
            PlayerData.set(data["player"] as Player);

            // Each positive reward field becomes one RewardItem; zero or negative fields add
            // nothing.
            if (PlayerData.player.reward_exp > 0) {
                RewardItem item = new RewardItem();
                item.setExp(PlayerData.player.reward_exp);
                expList.Add(item);
            }
            if (PlayerData.player.reward_silver > 0) {
                RewardItem item = new RewardItem();
                item.setSilver(PlayerData.player.reward_silver);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_cash > 0) {
                RewardItem item = new RewardItem();
                item.setCash(PlayerData.player.reward_cash);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_atk_scroll > 0) {
                RewardItem item = new RewardItem();
                // setScroll receives 1, 2 and 3 for the atk, def and support scroll fields
                // respectively.
                item.setScroll(1, PlayerData.player.reward_atk_scroll);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_def_scroll > 0) {
                RewardItem item = new RewardItem();
                item.setScroll(2, PlayerData.player.reward_def_scroll);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_support_scroll > 0) {
                RewardItem item = new RewardItem();
                item.setScroll(3, PlayerData.player.reward_support_scroll);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_powder > 0) {
                RewardItem item = new RewardItem();
                item.setPowder(PlayerData.player.reward_powder);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_instant_ticket > 0) {
                RewardItem item = new RewardItem();
                item.setInstantTicket(PlayerData.player.reward_instant_ticket);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_medal > 0) {
                RewardItem item = new RewardItem();
                item.setMedal(PlayerData.player.reward_medal);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_tower_medal > 0) {
                RewardItem item = new RewardItem();
                item.setTowerMedal(PlayerData.player.reward_tower_medal);
                itemList.Add(item);
            }
            if (PlayerData.player.reward_ap > 0) {
                RewardItem item = new RewardItem();
                item.setAp(PlayerData.player.reward_ap);
                itemList.Add(item);
            }
        }
        int level2 = PlayerData.player.level;

        //------------------------------------
        // 카드 처리
        //------------------------------------
        if (data.ContainsKey("card_list")) {
            ArrayList arData = data["card_list"] as ArrayList;

            foreach (Card card in arData) {
                itemList.Add(card.getRewardItem());

                cardGetList.Add(card);
            }

            CardData.setList(arData);

            CardData.update();
        }
        //-------------------------------
        // 선물처리
        //-------------------------------
        if (data.ContainsKey("gift_list")) {
            ArrayList arData = data["gift_list"] as ArrayList;

            foreach (Gift gift in arData) {
                RewardItem item = new RewardItem();
                item.type = "Gift";
                item.id = gift.gift_id;
                // The shown amount is the increase, count minus org_count; for example, count 5
                // with org_count 3 shows 2.
                int amount = gift.count - gift.org_count;
                item.amount = amount;
                itemList.Add(item);
            }
            RelationData.setGiftList(arData);
            RelationData.runGiftUpdater();
        }

        //-------------------------------
        // 가챠 포인트만 처리
        //-------------------------------
        if (data.ContainsKey("player_gacha")) {
            PlayerGacha playerGacha = data["player_gacha"] as PlayerGacha;

            // reward_point goes to expList, so it counts toward the reward popup threshold below,
            // while reward_gacha_point is shown as an item.
            if (playerGacha.reward_point > 0) {
                RewardItem item = new RewardItem();
                item.setPoint(playerGacha.reward_point);
                expList.Add(item);
            }

            if (playerGacha.reward_gacha_point > 0) {
                RewardItem item = new RewardItem();
                item.setGachaPoint(playerGacha.reward_gacha_point);
                itemList.Add(item);
            }

            GachaData.setPlayerGacha(playerGacha);
        }

        //-------------------------------
        // 퍼즐 획득 리스트
        //-------------------------------
        if (data.ContainsKey("puzzle_list")) {
            ArrayList arData = data["puzzle_list"] as ArrayList;

            foreach (Puzzle puzzle in arData) {
                List<RewardItem> itemList2 = puzzle.getRewardItemList();
                if (itemList2 != null) {
                    foreach (RewardItem item in itemList2) {
                        itemList.Add(item);
                    }
                }
            }

            CollectionData.setPuzzleList(arData);
            CollectionData.puzzleUpdate();
        }

        // Every store is already updated at this point. During a defence session only the sound,
        // effects and popups are skipped, including the type 10 popup.
        if (DefenceMain.state != DefenceMain.DefenceState.None) {
            return;
        }

        SoundManager.playSound(SoundManager.Ch.UI, "good1");

        // On a level-up the effect runs first and the lists wait in the static fields;
        // rewardChkSubList then holds the exp entries followed by all items.
        if ((level2 > level)) {
            expList.AddRange(itemList);

            rewardChkList = itemList;
            rewardChkSubList = expList;

            GameView.runLevelupEffect(onAfterItemEffect);
        } else {
            GameView.showItemEffectList(itemList);
            // expList has at most two entries here, exp and gacha point, so the popup opens only
            // when both were gained. For example, exp alone shows just the item effects.
            if (expList.Count > 1) {
                expList.AddRange(itemList);
                GameView.loadPopupSimple("reward", new object[] { expList, null });
            }
        }

        if (type == 10 && itemList.Count <= 0) { // 아이템 전체 우편받기의 경우,
                                                 // 우편이 없을경우 따로 팝업
            GameView.loadPopupSimple("Base", new object[]
            {        
                L.get("ID_COMMON_CONST_MSG_POST_NORMAL_EXIST"),
                L.get("ID_POPUP_MAIL_MSG_NO_GET_MAIL_NOTICE"),
                null,
            });
        }
    }


    private static List<RewardItem> rewardChkList;
    private static List<RewardItem> rewardChkSubList;

    /// <summary>
    /// Callback passed to GameView.runLevelupEffect. It shows the held items, then the popup when
    /// the combined list has more than one entry; unlike the other branch, items count toward this,
    /// so exp plus one card opens it. Clearing the fields makes a repeated call do nothing.
    /// </summary>
    public static void onAfterItemEffect() {
        if (rewardChkList != null) {
            GameView.showItemEffectList(rewardChkList);
            if (rewardChkSubList.Count > 1) {
                GameView.loadPopupSimple("reward", new object[] { rewardChkSubList, null });
            }
            rewardChkList = null;
            rewardChkSubList = null;
        }
    }

    public static Action levelupEffectCallback;
    private static Action baCallback; 
    public RewardManager() {
    }
}
