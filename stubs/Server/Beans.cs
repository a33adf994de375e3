// Stands in for the game's server: the bean field table, read off the client's setBeanFieldData lists.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Server
{
    /// <summary>
    /// Every registered bean element with its fields in the client's setBeanFieldData order (":s" string, ":L" long,
    /// ":f" float, else int). Ten beans written for the stand-in (card ... attendance_model) also carry, after their
    /// registered fields, the fields first agreed for them; the client reads only the registered ones.
    /// </summary>
    public static class Beans
    {
        const string TABLE = @"
        armyModel id type:s grade image:s name1:s name2:s desc:s desc2:s npc_desc:s player_desc:s action_type:s summon_unit speed:f attack_speed:f range:f scale:f atk_base:f atk_table def_base:f def_table hp_base:f hp_table trait trait2 trait3 awake level category trait_count base_trait is_main is_relation
        attendance id aid idx reward_at:L
        attendance_item id aid idx reward:s title:s
        attendance_model id period reward:s title:s detail:s
        banq id buf_id grade name:s count max_count join_list:s end_at:L level
        buf buf_id buf_type value:f buf_name:s end_at:L
        bufModel id type value:f req_level use_point name:s effect:s image:s count time:f silver name1:s name2:s
        buf_card card_id buf_id end_at:L type value:f
        card card_id level exp prev_exp next_exp nnext_exp old_exp reinforce up_cost relation_level relation_exp relation_prev relation_next link count status trait_type trait1 trait2 trait3 trait4 trait_str:s awake is_fav gacha:s synthesis syn_reward
        cardLevel grade level data:f
        cardModel id type:s name1:s name2:s image:s cost grade cooltime req_awake:s cg1 cg2 is_relation desc:s desc2:s is_main buf_type buf_value:f able_trait:s trait_count base_trait dialogue_scale:f dialogue_pos:f
        cardRein grade level data:f
        chat idx player_id name:s grade type msg:s
        client link:s version:s time:L platform_name:s
        collection type:s idx collect_data:s chk_reward
        collectionModel type:s idx name:s data:s reward:s
        defenceBaseModel id level value:f
        defenceCrypt type key:s
        deploy idx card_list:s
        event id name:s title:s detail:s type:s repeat:s value1:s value2:s banner1:s banner2:s start_at:L end_at:L
        event_model id sub_id type:s start_at:L end_at:L title:s banner:s detail:s link:s
        gachaModel id add_id type seq name:s desc:s image:s costType:s value free_type gacha_point detail_link:s
        gift gift_id count org_count
        giftModel id grade name:s desc:s image:s
        gradeModel grade max_level
        guild id name:s image:s type level org_level rank win lose cur_member max_member contribution master_name:s contribution master_name:s intro:s notice:s create_at:L ladder:L is_public next_exp prev_exp
        guildModel level next_exp member_count image:s
        guild_req id guild_id player_id sender:s title:s send_at:L
        iap seq code:s type key:s order title:s sub_title:s image:s desc:s warning:s ccode:s money cash reward:s
        iap_result order_id:s code:s is_test
        item shop_item_id idx exp count is_permanent name:s desc:s reward:s cost:s
        mail id type title:s sender:s summary:s detail:s reward:s read_chk is_reward reward_chk mail_at:L is_op
        mapModel id section_id idx type name:s desc:s x y
        mixModel id tab name:s grade idx req_card:s req_level result_card result_type get_count cost
        noticeModel id order title:s detail:s write_at:L
        player id name:s level exp org_exp prev_exp next_exp cash medal silver ap ap_update_at:L reward_silver reward_exp reward_medal reward_cash guild_id guild_name:s wei_count shu_count wu_count param_grade param_point param_rank param_deploy:s param_deploy_level:s last_section last_stage tutorial deck mail_unread mail_unread_chk mail_unread_reward main first_cash:s tower_medal org_tower_medal reward_tower_medal max_ap last_hard_section last_hard_stage cur_week day_init_at:L atk_scroll def_scroll support_scroll reward_atk_scroll reward_def_scroll reward_support_scroll reward_powder powder instant_ticket reward_instant_ticket reward_ap war_rank tower_rank war_ladder:L tower_ladder:L ap_buy key_buy
        player_attendance atype_id atype_idx atype_status atype_reward_at:L atype_able btype_id btype_idx btype_status btype_reward_at:L btype_able
        player_gacha point1 free1 free2 refresh1_at:L refresh2_at:L reward_point gacha_point reward_gacha_point
        player_guild player_id guild_id player_level player_name:s player_main grade contribution join_at:L last_login_at:L open_banquet_at:L
        player_quest2 normal_count repeat_count tutorial1_count tutorial2_count hero_count daily_count
        player_search level exp search_count search_area1:s search_area2:s search_area3:s search_area4:s search_area5:s search_area6:s search_area7:s search_area8:s army_data:s search_max area:s status end_at:L cost
        player_tower status start last_seq cur_seq key_point reward_chk money org_money init_at:L ladder:L npc_count select_npc:s buf1_type buf1_value:f buf2_type buf2_value:f buf3_type buf3_value:f buf4_type buf4_value:f buf5_type buf5_value:f buf6_type buf6_value:f result_type result_value:f
        player_war status grade1 grade2 point1 prev_point1 prev_grade_point1 next_grade_point1 point2 prev_point2 prev_grade_point2 next_grade_point2 oppo1 oppo2 prev_grade status_changed bp max_bp bp_update_at:L refresh_at:L
        player_war_stat id name:s image:s guild_name:s best_grade best_war_key:s
        premium key:s left cash possible buy_at:L
        puzzle puzzle_id puzle_data:s reward_puzzle:s new_chk
        puzzleModel id chapter name:s effect_desc:s image:s count effect:f effect2:f count2 effect_desc2:s title:s buf_type
        quest2 group_id type:s idx state count name:s detail:s reward:s silver exp cond:s cond_type:s end_type:s value1 value2 max_count group_req group_reward:s group_count qcode script1 script2
        quest2Model group_id idx name:s group_name:s detail:s reward:s group_reward:s script1 script2
        rank_item id rank name:s value:L
        rank_player id name:s level guild_name:s rank ladder:L img_main
        relationModel type:s level buf_id req_data:s effect_str:s inc_atk inc_def inc_hp gift:s gift_name:s
        research research_id level
        researchModel level type research_id name:s effect_name:s desc:s next_cost effect:f req_level buf_type
        reward_item type:s id amount
        scriptModel card_id type idx req_level dialog:s state:s pos:s imo
        scriptQuestModel id image:s msg:s
        searchModel id name:s image:s difficult use_time slot_cond1:s slot_cond2:s slot_cond3:s slot_cond4:s slot_desc1:s slot_desc2:s slot_desc3:s slot_desc4:s silver
        section section_id stage_reward:s is_new view_new:s
        sectionModel id type name:s desc:s image:s map_info:s map_id map_x map_y idx puzzle_id req_section
        shop id idx name:s type:s type_id level exp prev_exp next_exp refresh_at:L new_item:s buy_count detail_link:s
        shopCostModel id count type cost
        skillModel id awake image:s type:s type2:s target:s target_sub:s target_num effect:s effect2:s effect_range:f big_image:s desc:s duration:f w_duration base_num:f w_base base_num2:f w_base2 summon_unit detail:s next_detail:s
        stageModel section_id type defence_type idx name:s desc:s use_ap image:s puzzle:s reward:s first_reward:s story:s npc_main map_tile map_length map_time clear_cond:s enemy_castle:s gen_script:s earn_silver display_reward:s next_stage story_end:s castle_id img_map:s monster:s req_level earn_exp use_instant story2:s
        storyModel id idx data:s
        synthesis synthesis_id point
        synthesisModel id tab order name:s card_grade card_type:s req_grade need_point
        tipModel id level detail:s img
        towerInfoModel tower_id seq name:s monster:s npc_type npc_id map_tile map_length enemy_castle gen_script:s money medal silver
        towerModel id money name:s reward:s req_key intro:s notice:s last reward_name:s
        towerNpcModel id name:s desc:s type buf_type image:s max_value:f
        traitMainModel id category title:s name:s trait_id atk_scroll def_scroll support_scroll silver
        traitModel id name:s image:s desc:s check:s cond:s cond_value:f type:s target:s effect1:s value1:f effect2:s value2:f duration:f max_nest max_apply category
        v key:s value:s type:s
        war key:s state time1:L time2:L time3:L time4:L
        warOppo id name:s level char_main war_key:s type
        war_grade grade next_point medal next_grade reward_grade
        war_record id oppo_id oppo_player_name:s oppo_player_image:s oppo_guild_name:s oppo_grade oppo_best_grade is_attack is_win record_at:L
        weightModel id level value:f
";
        static readonly Dictionary<string, List<KeyValuePair<string, string>>> fields = load();

        static Dictionary<string, List<KeyValuePair<string, string>>> load()
        {
            var d = new Dictionary<string, List<KeyValuePair<string, string>>>();
            foreach (string line in TABLE.Split('\n'))
            {
                string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                var list = new List<KeyValuePair<string, string>>();
                var seen = new HashSet<string>();
                for (int i = 1; i < w.Length; i++)
                {
                    string[] p = w[i].Split(':');
                    if (!seen.Add(p[0])) continue; // Guild lists two fields twice; an attribute appears once
                    list.Add(new KeyValuePair<string, string>(p[0], p.Length > 1 && p[1] == "s" ? "" : "0"));
                }
                d[w[0]] = list;
            }
            return d;
        }

        public static bool known(string element) { return fields.ContainsKey(element); }

        public static IEnumerable<string> fieldNames(string element)
        {
            foreach (var f in fields[element]) yield return f.Key;
        }

        /// <summary>A copy of src as bean `element`: every registered field in order (src's value, else "" or 0), then its nested *_list children.</summary>
        public static XElement make(string element, XElement src)
        {
            var e = new XElement(element);
            foreach (var f in fields[element])
            {
                XAttribute a = src == null ? null : src.Attribute(f.Key);
                e.SetAttributeValue(f.Key, a != null ? a.Value : f.Value);
            }
            if (src != null)
                foreach (XElement child in src.Elements())
                {
                    string n = child.Name.LocalName;
                    if (!n.EndsWith("_list")) continue;
                    string item = n.Substring(0, n.Length - 5);
                    var list = new XElement(n);
                    foreach (XElement one in child.Elements()) list.Add(make(item, one));
                    e.Add(list);
                }
            return e;
        }

        /// <summary>A new bean with default values overlaid by the given name/value pairs.</summary>
        public static XElement create(string element, params object[] pairs)
        {
            XElement e = make(element, null);
            for (int i = 0; i + 1 < pairs.Length; i += 2) e.SetAttributeValue((string)pairs[i], Convert.ToString(pairs[i + 1], System.Globalization.CultureInfo.InvariantCulture));
            return e;
        }
    }
}
