/*
 * Holds a player's account state, registered under "player": currencies, AP, guild, faction
 * counts, stage progress, scrolls, rankings, premium purchase slots and the reward_* amounts.
 * makeRemainTime derives countdowns from the stored timestamps. updatePremium copies PlayerIap
 * rows into the two premium slot groups, and the other helpers decode small values for display.
 * ap_update_remain, day_init_remain and the premium fields are not in the registered list and are
 * set by these methods.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Player : Bean
{
    public int id;
    public string name;
    public int level;
    public int exp;
    public int org_exp;
    public int next_exp;
    public int prev_exp;
    public int cash;
    public int silver;
    public int medal;
    public int ap;
    public long ap_update_at;
    public int ap_update_remain;
    public int reward_silver;
    public int reward_exp;
    public int reward_cash;
    public int reward_medal;
    public int guild_id;
    public string guild_name;
    public int wei_count;
    public int shu_count;
    public int wu_count;
    public int param_grade;
    public int param_point;
    public int param_rank;
    public string param_deploy;
    public string param_deploy_level;
    public int tutorial;
    public int last_stage;
    public int last_section;
    public int last_hard_stage;
    public int last_hard_section;
    public int deck;
    public int mail_unread;
    public int mail_unread_chk;
    public int mail_unread_reward;
    public int main;
    public int premium;
    public int premiumCash;
    public int premiumPoss;
    public long premiumAt;
    public int premium2;
    public int premiumCash2;
    public int premiumPoss2;
    public long premiumAt2;

    public string first_cash;
    public int org_tower_medal;
    public int tower_medal;
    public int reward_tower_medal;
    public int reward_atk_scroll;
    public int reward_def_scroll;
    public int reward_support_scroll;

    public int reward_powder;
    public int reward_instant_ticket;

    public int reward_ap;
    public int max_ap;
    public int cur_week;
    public long day_init_at;
    public int day_init_remain;
    public int atk_scroll; // 공격 진영 스킬 주문서
    public int def_scroll; // 수비 진영 스킬 주문서
    public int support_scroll;// 응원 진영 스킬 주문서
    public int powder; // 가루
    public int instant_ticket; // 즉시 완료권
    public int war_rank;
    public int tower_rank;
    public long war_ladder;
    public long tower_ladder;
    public int ap_buy;
    public int key_buy;

    public static void init()
    {
        setBeanFieldData("player", typeof(Player),
            new List<string>() { "id", "name", "level", "exp", "org_exp", "prev_exp", "next_exp", "cash", "medal", "silver", "ap", "ap_update_at"
                , "reward_silver", "reward_exp", "reward_medal", "reward_cash", "guild_id", "guild_name"
                , "wei_count", "shu_count", "wu_count", "param_grade", "param_point", "param_rank"
                , "param_deploy", "param_deploy_level", "last_section", "last_stage", "tutorial", "deck"
                , "mail_unread", "mail_unread_chk", "mail_unread_reward", "main", "first_cash", "tower_medal", "org_tower_medal", "reward_tower_medal", "max_ap", "last_hard_section", "last_hard_stage", "cur_week", "day_init_at", "atk_scroll", "def_scroll" ,"support_scroll","reward_atk_scroll","reward_def_scroll","reward_support_scroll","reward_powder","powder", "instant_ticket", "reward_instant_ticket", "reward_ap", "war_rank", "tower_rank", "war_ladder", "tower_ladder", "ap_buy", "key_buy" });
    }

    /// <summary>
    /// ap_update_remain is -1 whenever there is nothing to count down: AP at or above max_ap, no
    /// positive ap_update_at, or a computed value of 0 or less. Otherwise it is the "TimeAP" value
    /// plus ClientTime.getRemainTime(ap_update_at). For example, TimeAP 300 and a remain of -120
    /// give 180, while a remain of -300 gives 0 and therefore -1.
    /// </summary>
    public void makeRemainTime()
    {
        if (this.ap >= this.max_ap)
        {
            this.ap_update_remain = -1;
        }
        else if (this.ap_update_at > 0)
        {
            this.ap_update_remain = ClientTime.getRemainTime(this.ap_update_at);
            int apTime = Value.getValueInt("TimeAP");
            int result = apTime+this.ap_update_remain;
            if (result <= 0)
            {
                this.ap_update_remain = -1;
            }
            else
            {
                this.ap_update_remain = result;
            }
        }
        else
        {
            this.ap_update_remain = -1;
        }

        // day_init_remain is refreshed only for a positive day_init_at; otherwise it keeps its
        // previous value.
        if(day_init_at > 0)
        {
            day_init_remain = ClientTime.getRemainTime(day_init_at);
        }
    }

    // 1 : wei, 2 : shu, 3 : wu
    public int getTypeLeast()
    {
        // Picks the faction with the smallest count using strict comparisons, so ties favour the
        // lower type. For example, wei 3, shu 3, wu 2 gives 3, and all-equal counts give 1.
        int type = 1;

        int least = this.wei_count;

        if (least > this.shu_count)
        {
            type = 2;
            least = this.shu_count;
        }

        if (least > this.wu_count)
        {
            type = 3;
        }

        return type;
    }

    public string getGuildName()
    {
        // A null or empty guild_name is replaced by the localized no-guild text.
        if (guild_name == null || guild_name.Length <= 0)
        {
            return L.get("ID_COMMON_CONST_MSG_GUILD_NONE");
        }
        return guild_name;
    }

    /// <summary>
    /// Each PlayerIap with key "premium1" fills premium, premiumCash, premiumPoss and premiumAt,
    /// and "premium2" fills the matching *2 fields. Other keys are ignored, and a later entry with
    /// the same key overwrites an earlier one. A null or empty list leaves every slot unchanged.
    /// </summary>
    public void updatePremium(ArrayList data)
    {
        if (data == null || data.Count <= 0)
        {
            return;
        }

        foreach (object obj in data)
        {
            PlayerIap iap = obj as PlayerIap;
            if (iap.key.Equals("premium1"))
            {
                this.premium = iap.left;
                this.premiumCash = iap.cash;
                this.premiumPoss = iap.possible;
                this.premiumAt = iap.buy_at;
            }
            if (iap.key.Equals("premium2"))
            {
                this.premium2 = iap.left;
                this.premiumCash2 = iap.cash;
                this.premiumPoss2 = iap.possible;
                this.premiumAt2 = iap.buy_at;
            }
        }
    }

    /// <summary>
    /// first_cash is a digit string read with a one-based idx, so for "0101", idx 2 gives 1. An
    /// empty or null first_cash gives 0, and an idx of 0 or past the end throws.
    /// </summary>
    public int getFirstCashOne(int idx)
    {
        if (first_cash == null || first_cash.Length <= 0)
        {
            return 0;
        }

        char[] charArr = first_cash.ToCharArray();
        char chrX = charArr[idx-1];
        int x = (Int32)Char.GetNumericValue(chrX);
        return x;
    }
}
