// Stands in for the game's server: the actions of battles, gacha, shop, iap, mail, quests, search and guild.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Server
{
    public partial class StandInServer
    {
        // ---- defence (story stages) ------------------------------------------------------------

        XElement newCrypt()
        {
            XElement crypt = Beans.create("defenceCrypt", "type", 1, "key", Guid.NewGuid().ToString("N").Substring(0, 16));
            st.set("defenceCrypt", crypt);
            return crypt;
        }

        XElement section(int id)
        {
            XElement s = st.list("section").Find("section_id", id);
            if (s == null)
            {
                s = Beans.create("section", "section_id", id, "stage_reward", "0000000000", "is_new", 1, "view_new", "0000000000");
                st.listOf("section").Add(s);
            }
            return s;
        }

        XElement stage(Req r)
        {
            return st.rows("stage", "stageModel").With("section_id", r.I("section_id")).With("type", r.I("type") == 2 ? 2 : 1).Find("idx", r.I("idx"));
        }

        Reply doDefence(Req r)
        {
            XElement model = stage(r);
            if (model == null) return Reply.error(2, "no such stage");
            Reply no = Reply.lack(P, "ap", model.I("use_ap"));
            if (no != null) return no;
            P.Set("ap", P.I("ap") - model.I("use_ap"));
            return new Reply().add(P).add(newCrypt()).add(section(r.I("section_id"))).list("card", st.deckCards(P.I("deck")));
        }

        Reply doDefenceEnd(Req r)
        {
            XElement model = stage(r);
            // paid once, for the key that doDefence issued
            XElement crypt = st.get("defenceCrypt");
            if (crypt == null || crypt.S("key") != r.S("last_key")) return Reply.error(2, "この戦闘は終了しています。");
            st.set("defenceCrypt", null);
            var rep = new Reply();
            if (r.I("result") == 1 && model != null)
            {
                XElement s = section(model.I("section_id"));
                char[] stars = s.S("stage_reward").PadRight(10, '0').ToCharArray();
                int i = model.I("idx") - 1;
                bool first = i < stars.Length && stars[i] == '0';
                if (i < stars.Length) stars[i] = '1';
                s.Set("stage_reward", new string(stars));
                advance(model);
                // the list PopupDefenceOver.setReward reads: [0] the roulette's prize, [1..4] its other slots (shown only),
                // [5] the stage's silver, [6] the first-clear reward
                P.Set("org_exp", P.I("exp"));
                st.give("e0*" + model.I("earn_exp"), rep);
                rep.rewardItems.Clear();
                string[] shown = (model.S("display_reward") + " s0*" + model.I("earn_silver")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                st.give(shown[0], rep);
                for (int k = 1; k < 5; k++)
                {
                    string tok = shown[k % shown.Length];
                    rep.rewardItems.Add(Beans.create("reward_item", "type", SHOWN_TYPES[tok[0]], "id", tok.Substring(1, tok.IndexOf('*') - 1), "amount", tok.Substring(tok.IndexOf('*') + 1)));
                }
                st.give("s0*" + model.I("earn_silver"), rep);
                if (first) st.give(model.S("first_reward"), rep);
                rep.list("section", new[] { s });
            }
            rep.add(P).add(st.get("player_gacha")).list("reward_item", rep.rewardItems);
            st.progressQuests(r.S("quest"), rep);
            return rep;
        }

        static readonly Dictionary<char, string> SHOWN_TYPES = new Dictionary<char, string> {
            { 's', "Silver" }, { 'g', "Cash" }, { 'e', "Exp" }, { 'c', "Card" }, { 'z', "Puzzle" }, { 'r', "Gift" },
            { 'D', "Scroll" }, { 'o', "MagicPowder" }, { 'k', "InstantTicket" }, { 'm', "Medal" }, { 'a', "AP" },
        };

        // the player's last stage moves on when the last open stage is cleared
        void advance(XElement model)
        {
            if (model.I("type") != 1) return;
            int sec = model.I("section_id"), idx = model.I("idx");
            if (sec != P.I("last_section") || idx < P.I("last_stage")) return;
            if (model.I("next_stage") != -1) { P.Set("last_stage", idx + 1); return; }
            XElement next = st.rows("section", "sectionModel").With("type", 1).Where(x => x.I("id") > sec).OrderBy(x => x.I("id")).FirstOrDefault();
            if (next != null) P.Set("last_section", next.I("id")).Set("last_stage", 1);
        }

        Reply doDefenceInstant(Req r)
        {
            XElement model = stage(r);
            if (model == null) return Reply.error(2, "no such stage");
            Reply no = Reply.lack(P, "ap", model.I("use_ap")) ?? Reply.lack(P, "instant_ticket", model.I("use_instant"));
            if (no != null) return no;
            var rep = new Reply();
            P.Set("ap", P.I("ap") - model.I("use_ap")).Set("instant_ticket", P.I("instant_ticket") - model.I("use_instant"));
            st.give("s0*" + model.I("earn_silver") + " e0*" + model.I("earn_exp") + " " + model.S("display_reward"), rep);
            rep.add(P);
            st.progressQuests(r.S("quest"), rep);
            return rep;
        }

        // ---- tower ---------------------------------------------------------------------------

        XElement tower { get { return st.get("player_tower"); } }

        Reply doTowerJoin(Req r)
        {
            // the tower's starting money, and one helper buff to pick from three offers ("id*value,...")
            XElement model = st.rows("tower", "towerModel").Find("id", 1);
            // a join spends the tower's req_key keys (Page_Tower shows those held and needed)
            Reply no = Reply.charge(tower, "key_point", model.I("req_key"));
            if (no != null) return no;
            string offers = string.Join(",", st.rows("tower", "towerNpcModel").Take(3).Select(x => x.I("id") + "*" + x.S("max_value")));
            tower.Set("status", 2).Set("start", 1).Set("cur_seq", 0).Set("money", model == null ? 0 : model.I("money")).Set("reward_chk", 0)
                .Set("npc_count", 1).Set("select_npc", offers);
            return new Reply().add(P).add(tower);
        }

        Reply doTowerStart(Req r)
        {
            if (st.rows("tower", "towerInfoModel").With("tower_id", 1).Find("seq", r.I("seq")) == null) return Reply.error(2, "no such floor");
            return new Reply().add(newCrypt()).add(tower).list("card", st.deckCards(P.I("deck")));
        }

        Reply doTowerEnd(Req r)
        {
            var rep = new Reply();
            int seq = r.I("seq");
            XElement info = st.rows("tower", "towerInfoModel").With("tower_id", 1).Find("seq", seq);
            if (r.I("result") == 1)
            {
                tower.Set("cur_seq", seq).Set("last_seq", Math.Max(seq, tower.I("last_seq"))).Set("money", r.I("money"));
                if (seq >= st.rows("tower", "towerInfoModel").With("tower_id", 1).Max(x => x.I("seq"))) tower.Set("status", 4);
                if (info != null) st.give("s0*" + info.I("silver") + " w0*" + info.I("medal") + " n0*" + info.I("money"), rep);
            }
            else tower.Set("status", 3);
            rep.add(P).add(tower).add(st.get("player_gacha")).list("reward_item", rep.rewardItems);
            st.progressQuests(r.S("quest"), rep);
            return rep;
        }

        Reply doTowerInit(Req r)
        {
            tower.Set("status", 0).Set("start", 0).Set("cur_seq", 0).Set("money", 0).Set("select_npc", "").Set("result_type", 0).Set("result_value", 0).Set("npc_count", 0);
            for (int i = 1; i <= 6; i++) tower.Set("buf" + i + "_type", 0).Set("buf" + i + "_value", 0);
            return new Reply().add(P).add(tower);
        }

        Reply doTowerReward(Req r)
        {
            var rep = new Reply();
            XElement model = st.rows("tower", "towerModel").Find("id", 1);
            if (model != null && tower.I("reward_chk") == 0) st.give(model.S("reward"), rep);
            tower.Set("reward_chk", 1);
            return rep.add(P).add(tower);
        }

        Reply doTowerNpc(Req r)
        {
            // sid: one of the offers in select_npc; a type 1 helper adds money, the others raise buf<buf_type-1>_value
            XElement npc = st.rows("tower", "towerNpcModel").Find("id", r.I("sid"));
            string offer = tower.S("select_npc").Split(',').FirstOrDefault(x => x.Split('*')[0] == r.S("sid"));
            if (npc == null || offer == null || tower.I("npc_count") <= 0) return Reply.error(2, "no such npc");
            string value = offer.Split('*')[1];
            float v = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            string buf = "buf" + (npc.I("buf_type") - 1);
            if (npc.I("type") == 1) tower.Inc("money", (long)v);
            else tower.Set(buf + "_type", npc.I("id")).Set(buf + "_value", tower.F(buf + "_value") + v);
            tower.Inc("npc_count", -1).Set("result_type", npc.I("id")).Set("result_value", value);
            if (tower.I("npc_count") <= 0) tower.Set("select_npc", "");
            return new Reply().add(tower);
        }

        // ---- war (PvP) -------------------------------------------------------------------------

        Reply warInfo(Req r)
        {
            // a war without times in the data: its first half runs now (time1 .. time2), so the page counts down to its end
            XElement war = st.get("war");
            if (war.I("state") == 1 && war.L("time1") == 0)
                war.Set("time1", now - 86400).Set("time2", now + 2 * 86400).Set("time3", now + 3 * 86400).Set("time4", now + 5 * 86400);
            var rep = new Reply();
            nextHalf(war, rep);
            rep.add(P).add(st.get("war")).add(st.get("player_war")).add(st.get("player_war_stat"))
                .list("player_war_stat", st.list("player_war_stat"));
            st.get("player_war").Set("status_changed", 0);   // told once
            return rep;
        }

        // state 1 the first half (to time2), 2 the pause (to time3), 3 the second half (to time4), 4 the end: each moves on when its
        // end time has passed; the second half's start tells the first's result (status_changed), the end gives the grade's medals
        void nextHalf(XElement war, Reply rep)
        {
            XElement pw = st.get("player_war");
            while (war.I("state") < 4 && war.L("time" + (war.I("state") + 1)) <= now)
            {
                war.Inc("state", 1);
                if (war.I("state") == 3) pw.Set("status", 2).Set("status_changed", 1);
                XElement grade = st.rows("war", "war_grade").Find("grade", pw.I("grade2"));
                if (war.I("state") == 4 && grade != null) st.give("m0*" + grade.I("medal"), rep);
            }
        }

        // new opponents: the stored ones move round by two, the first two become oppo1/oppo2 (the page shows the first two);
        // free once refresh_at has passed, else at once for ValueRefreshWar gems (Page_Battle); the next free one is ten minutes on
        Reply refreshOppo(Req r)
        {
            XElement pw = st.get("player_war");
            Reply no = Reply.charge(P, "cash", pw.L("refresh_at") > now ? st.list("v").Find("key", "ValueRefreshWar").I("value") : 0);
            if (no != null) return no;
            XElement stats = st.listOf("player_war_stat");
            for (int i = 0; i < 2; i++) { XElement first = stats.Elements().First(); first.Remove(); stats.Add(first); }
            pw.Set("oppo1", stats.Elements().First().I("id")).Set("oppo2", stats.Elements().ElementAtOrDefault(1).I("id")).Set("refresh_at", now + 600);
            return warInfo(r);
        }

        Reply doWar(Req r)
        {
            XElement oppo = st.list("warOppo").Find("id", r.I("target_id"));
            if (oppo == null) return Reply.error(2, "no such opponent");
            // a fight uses one BP (bp/max_bp on the page)
            Reply no = Reply.charge(st.get("player_war"), "bp", 1);
            if (no != null) return no;
            int deck = st.list("deploy").Find("idx", 3) != null ? 3 : P.I("deck");
            var cards = st.deckCards(deck);
            var theirs = st.list("oppo_card").With("owner", oppo.I("id")).ToList();
            for (int i = 0; i < 12; i++) cards.Add(i < theirs.Count ? theirs[i] : Beans.create("card", "card_id", 0));
            return new Reply().add(newCrypt()).add(oppo).list("card", cards).list("research", st.list("oppo_research"));
        }

        Reply doWarEnd(Req r)
        {
            var rep = new Reply();
            XElement pw = st.get("player_war");
            bool win = r.I("result") == 1;
            pw.Set("prev_point1", pw.I("point1"));
            if (win) { pw.Inc("point1", 10); st.give("m0*10", rep); }
            // the grade goes up when its next_point is reached
            XElement grade = st.rows("war", "war_grade").Find("grade", pw.I("grade1"));
            if (grade != null && grade.I("next_grade") > 0 && pw.I("point1") >= grade.I("next_point")) pw.Set("grade1", grade.I("next_grade"));
            XElement oppo = st.list("warOppo").Find("id", r.I("target_id"));
            XElement stat = st.list("player_war_stat").Find("id", r.I("target_id"));
            st.listOf("war_record").Add(Beans.create("war_record", "id", st.nextId(), "oppo_id", r.I("target_id"),
                "oppo_player_name", oppo == null ? "" : oppo.S("name"), "oppo_player_image", stat.S("image"), "oppo_guild_name", stat.S("guild_name"),
                "oppo_grade", stat.I("best_grade"), "oppo_best_grade", stat.I("best_grade"), "is_attack", 1, "is_win", win ? 1 : 0, "record_at", now));
            XElement item = rep.rewardItems.FirstOrDefault() ?? Beans.create("reward_item", "type", "Medal");
            rep.add(pw).add(item).add(P).add(st.get("player_gacha")).list("player_war_stat", st.list("player_war_stat"));
            st.progressQuests(r.S("quest"), rep);
            return rep;
        }

        Reply rankList(Req r)
        {
            // type 1 = war ranking, 2 = tower ranking, as stored (the client sorts them by rank); ladder packs the record as RankSlot reads it:
            // war wins * 10^13 + losses * 10^8, tower highest floor * 10^15 + rebirths * 10^10 + clears * 10^7
            return new Reply().list("rank_player", st.list(r.I("type") == 2 ? "tower_rank" : "war_rank"));
        }

        // ---- gacha ---------------------------------------------------------------------------

        Reply doGacha(Req r)
        {
            int id = r.I("id");
            XElement model = st.rows("gacha", "gachaModel").Find("id", id);
            if (model == null) return Reply.error(2, "no such gacha");
            // free: the tutorial's draw, or a free draw left of the gacha's free_type (free1, free2); else its cost in points or gems
            XElement g = st.get("player_gacha");
            bool point = model.S("costType") == "point";
            string free = "free" + model.I("free_type"), field = point ? "point1" : "cash";
            if (P.I("tutorial") > 0 && g.I(free) > 0) g.Set(free, 0);
            else if (P.I("tutorial") > 0)
            {
                Reply no = Reply.charge(point ? g : P, field, model.I("value"));
                if (no != null) return no;
            }
            int cardId = st.draw("gacha_pool", id);
            bool owned = st.card(cardId) != null;
            XElement c = st.addCard(cardId);
            c.Set("count", owned ? c.I("count") + 1 : 1);
            var rep = new Reply().list("card", new[] { c.Copy().Set("gacha", "1") }).add(P).add(g);
            st.progressQuests(r.S("quest"), rep);
            return rep;
        }

        // ---- shop ----------------------------------------------------------------------------

        Reply shopList(Req r)
        {
            // a shop's stock comes back when its refresh time has passed; the next one is half an hour on
            foreach (XElement shop in st.list("shop")) if (shop.L("refresh_at") <= now) restock(shop);
            return new Reply().list("shop", st.list("shop"));
        }

        void restock(XElement shop)
        {
            foreach (XElement item in shop.Element("item_list").Elements()) item.Set("count", item.I("stock"));
            shop.Set("refresh_at", now + 1800);
        }

        static readonly Dictionary<char, string> COSTS = new Dictionary<char, string> { { 's', "silver" }, { 'g', "cash" }, { 'm', "medal" }, { 'w', "tower_medal" } };

        /// <summary>Takes a cost "t0*N" (s silver, g cash, m medal, w tower medal) from the player; the refusal when it is short, else null.</summary>
        Reply pay(string cost)
        {
            int star = cost.IndexOf('*'), amount;
            string field;
            if (star < 1 || !COSTS.TryGetValue(cost[0], out field) || !int.TryParse(cost.Substring(star + 1), out amount)) return null;
            return Reply.charge(P, field, amount);
        }

        Reply shopBuy(Req r)
        {
            XElement shop = st.list("shop").Find("id", r.I("shop_id"));
            XElement item = shop == null ? null : shop.Element("item_list").Elements().Find("idx", r.I("idx"));
            if (item == null) return Reply.error(2, "no such item");
            if (item.I("count") <= 0) return Reply.error(2, "売り切れです。");
            Reply no = pay(item.S("cost"));
            if (no != null) return no;
            var rep = new Reply();
            st.give(item.S("reward"), rep);
            item.Inc("count", -1);
            shop.Inc("exp", item.I("exp"));
            if (shop.I("next_exp") > 0 && shop.I("exp") >= shop.I("next_exp"))
                shop.Inc("level", 1).Set("prev_exp", shop.I("next_exp")).Set("next_exp", shop.I("next_exp") + 100 * shop.I("level"));
            return rep.add(item).add(P).add(shop).list("shop", st.list("shop"));
        }

        Reply shopRefresh(Req r)
        {
            XElement shop = st.list("shop").Find("id", r.I("shop_id"));
            if (shop == null) return Reply.error(2, "no such shop");
            // the cost as the client shows it: the row of buy_count, else the dearest (type 1 silver, else cash)
            var costs = st.rows("shop", "shopCostModel").With("id", shop.I("id")).ToList();
            XElement cost = costs.Find("count", shop.I("buy_count")) ?? costs.OrderByDescending(c => c.I("cost")).FirstOrDefault();
            Reply no = cost == null ? null : pay((cost.I("type") == 1 ? "s0*" : "g0*") + cost.I("cost"));
            if (no != null) return no;
            restock(shop);
            return new Reply().add(P).add(shop);
        }

        // ---- iap -----------------------------------------------------------------------------

        XElement premium(string key)
        {
            XElement p = st.list("premium").Find("key", key);
            if (p == null) { p = Beans.create("premium", "key", key); st.listOf("premium").Add(p); }
            return p;
        }

        Reply buyIap(XElement iap, Reply rep)
        {
            st.give(iap.S("reward"), rep);
            if (iap.I("type") == 1 && iap.S("key").Length > 0)
                premium(iap.S("key")).Set("left", 30).Set("cash", iap.I("cash")).Set("possible", 1).Set("buy_at", now);
            return rep.add(P).list("premium", st.list("premium"));
        }

        Reply iapBuy(Req r)
        {
            XElement iap = st.list("iap").Find("code", r.S("data"));
            if (iap == null) return Reply.error(2, "no such item");
            // paid in gems: money, or for AP (ap1) and the tower key (key1) the cost row of the times bought (as PaySlot shows it)
            string key = iap.S("key"), count = key == "ap1" ? "ap_buy" : key == "key1" ? "key_buy" : null;
            int cost = iap.I("money");
            if (count != null)
            {
                var costs = st.rows("shop", "shopCostModel").With("id", key == "ap1" ? 10001 : 10002).ToList();
                XElement row = costs.Find("count", P.I(count)) ?? costs.OrderByDescending(c => c.I("cost")).FirstOrDefault();
                cost = row == null ? 0 : row.I("cost");
            }
            Reply no = pay("g0*" + cost);
            if (no != null) return no;
            if (count != null) P.Inc(count, 1);
            if (key == "key1") st.get("player_tower").Inc("key_point", 1);
            return buyIap(iap, new Reply()).add(st.get("player_tower"));
        }

        Reply doIap(Req r)
        {
            // the receipt is not checked: extra_data (provider none/dev), or the receipt's productId, names the item
            var product = System.Text.RegularExpressions.Regex.Match(r.S("data"), "productId[\\\\\"]*:[\\\\\"]*([^\\\\\"]+)");
            XElement iap = st.list("iap").Find("code", r.S("extra_data")) ?? st.list("iap").Find("code", product.Groups[1].Value);
            if (iap == null) return Reply.error(2, "no such item");
            XElement result = Beans.create("iap_result", "order_id", "order-" + st.nextId(), "code", iap.S("code"), "is_test", 1);
            return buyIap(iap, new Reply()).add(result);
        }

        Reply doPremium(Req r)
        {
            XElement p = premium(r.S("key"));
            var rep = new Reply();
            if (p.I("possible") > 0)
            {
                st.give("g0*" + p.I("cash"), rep);
                p.Set("possible", 0).Set("left", Math.Max(0, p.I("left") - 1));
            }
            return rep.add(P).list("premium", st.list("premium"));
        }

        // ---- mail ----------------------------------------------------------------------------

        XElement mail(Req r) { return st.list("mail").Find("id", r.I("mail_id")); }

        void countMail()
        {
            var mails = st.list("mail");
            P.Set("mail_unread", mails.Count(m => m.I("type") == 2 && m.I("read_chk") == 0))
             .Set("mail_unread_reward", mails.Count(m => m.I("type") == 1 && m.I("reward_chk") == 0));
        }

        Reply mailRead(Req r)
        {
            XElement m = mail(r);
            if (m == null) return Reply.error(2, "no such mail");
            m.Set("read_chk", 1);
            countMail();
            return new Reply().add(m);
        }

        Reply mailRewardOne(Req r)
        {
            XElement m = mail(r);
            if (m == null) return Reply.error(2, "no such mail");
            var rep = new Reply();
            if (m.I("reward_chk") == 0) st.give(m.S("reward"), rep);
            m.Set("read_chk", 1).Set("reward_chk", 1).Remove();   // a taken reward mail leaves the box, as the client drops it
            countMail();
            return rep.add(m);
        }

        Reply mailRewardAll(Req r)
        {
            var rep = new Reply();
            var done = new List<XElement>();
            foreach (XElement m in st.list("mail").With("type", 1).With("reward_chk", 0))
            {
                st.give(m.S("reward"), rep);
                m.Set("read_chk", 1).Set("reward_chk", 1).Remove();
                done.Add(m);
            }
            countMail();
            return rep.list("mail", done);
        }

        Reply mailDelOne(Req r)
        {
            XElement m = mail(r);
            if (m != null) m.Remove();
            countMail();
            return new Reply();
        }

        Reply mailSend(Req r)
        {
            st.listOf("sent_mail").Add(Beans.create("mail", "id", st.nextId(), "type", 2, "title", r.S("title"),
                "sender", P.S("name"), "summary", r.S("receiver"), "detail", r.S("msg"), "mail_at", now));
            return new Reply().add(P);
        }

        // ---- quests --------------------------------------------------------------------------

        Reply questReady(Req r)
        {
            XElement q = st.list("quest2").Find("qcode", r.S("qcode"));
            if (q == null) return Reply.error(2, "no such quest");
            if (q.I("state") < 2) q.Set("state", 2).Set("count", Math.Max(q.I("count"), q.I("max_count")));
            return new Reply().add(q);
        }

        Reply completeQuests(IEnumerable<XElement> quests, bool group)
        {
            var rep = new Reply();
            XElement last = null;
            foreach (XElement q in quests.ToList())
            {
                st.give(group ? q.S("group_reward") : q.S("reward"), rep);
                q.Set("state", group ? 4 : 3);   // 3: the quest's reward taken, 4: the group's
                if (!group && q.S("type") == "repeat") q.Set("state", 1).Set("count", 0);   // a repeat quest starts again
                XElement pq = st.get("player_quest2");
                string counter = q.S("type") == "daily" ? "daily_count" : q.S("type") == "repeat" ? "repeat_count" : "normal_count";
                if (!group) pq.Inc(counter, 1);
                last = q;
                if (group) break;   // a group's reward is given once
            }
            if (last != null) rep.add(last);
            return rep.add(st.get("player_quest2"));
        }

        Reply questComplete(Req r)
        {
            XElement q = st.list("quest2").Find("qcode", r.S("qcode"));
            if (q == null) return Reply.error(2, "no such quest");
            return completeQuests(new[] { q }, false);
        }

        Reply questCompleteGroup(Req r)
        {
            var qs = st.list("quest2").With("group_id", r.I("group_id")).ToList();
            if (qs.Count == 0) return Reply.error(2, "no such quest");
            Reply rep = completeQuests(qs, true);
            foreach (XElement q in qs) q.Set("state", 4);
            return rep;
        }

        Reply questCompleteEvent(Req r)
        {
            var qs = st.list("quest2").With("group_id", r.I("group_id")).ToList();
            Reply rep = qs.Count == 0 ? new Reply() : completeQuests(qs, true);
            foreach (XElement q in qs) q.Set("state", 4);
            XElement one = rep.root.Element("quest2");
            if (one != null) one.Remove();   // doCompleteEvent reads quest2_list, not quest2
            return rep.list("quest2", qs);
        }

        // ---- search --------------------------------------------------------------------------

        XElement search { get { return st.get("player_search"); } }

        // "sid,reward" of the area offering search sid
        string area(int sid)
        {
            for (int i = 1; i <= 8; i++)
            {
                string a = search.S("search_area" + i);
                if (a.StartsWith(sid + ",")) return a;
            }
            return sid + ",";
        }

        // new areas: the offered areas move round by one
        Reply searchRefresh(Req r)
        {
            var areas = new List<string>();
            for (int i = 1; i <= 8; i++) if (search.S("search_area" + i).Length > 0) areas.Add(search.S("search_area" + i));
            for (int i = 0; i < areas.Count; i++) search.Set("search_area" + (i + 1), areas[(i + 1) % areas.Count]);
            return new Reply().add(P).add(search);
        }

        Reply searchSelect(Req r)
        {
            search.Set("area", area(r.I("sid")));
            // the army: for each slot with a condition, an owned card of that army type (else the slot stays empty)
            XElement model = st.rows("search", "searchModel").Find("id", r.I("sid"));
            var army = new List<string>();
            for (int i = 1; i <= 4; i++)
            {
                string cond = model.S("slot_cond" + i);
                XElement pick = cond.Length == 0 ? null : st.list("card").FirstOrDefault(c => !army.Contains(c.S("card_id"))
                    && st.rows("army", "armyModel").Find("id", c.I("card_id")).S("type") == cond);
                army.Add(pick == null ? "" : pick.S("card_id"));
            }
            search.Set("army_data", string.Join(",", army));
            return new Reply().add(search);
        }

        Reply searchStart(Req r)
        {
            XElement model = st.rows("search", "searchModel").Find("id", r.I("sid"));
            if (model == null) return Reply.error(2, "no such area");
            Reply no = Reply.charge(P, "silver", model.I("silver"));
            if (no != null) return no;
            search.Set("area", area(r.I("sid"))).Set("army_data", r.S("data")).Set("status", 1)
                .Set("end_at", now + 60L * model.I("use_time")).Inc("search_count", 1);
            var rep = new Reply().add(P).add(search);
            st.progressQuests(r.S("quest"), rep);
            return rep;
        }

        Reply searchCancel(Req r)
        {
            search.Set("status", 0).Set("end_at", 0).Set("area", "").Set("army_data", "");
            return new Reply().add(search);
        }

        Reply searchComplete(Req r)
        {
            if (search.I("status") == 1)
            {
                // with cash: at once, for a tenth of the area's minutes in gems (Page_Search); else only once end_at has passed
                XElement model = st.rows("search", "searchModel").Find("id", search.S("area").Split(',')[0]);
                if (!r.has("cash") && search.L("end_at") > now) return Reply.error(2, "探索はまだ終わっていません。");
                Reply no = Reply.charge(P, "cash", r.has("cash") ? model.I("use_time") / 10 : 0);
                if (no != null) return no;
                search.Set("status", 2).Set("end_at", 0);
            }
            return new Reply().add(P).add(search);
        }

        Reply searchReward(Req r)
        {
            var rep = new Reply();
            string a = search.S("area");
            int comma = a.IndexOf(',');
            if (search.I("status") >= 2 && comma >= 0) st.give(a.Substring(comma + 1), rep);
            search.Set("status", 0).Set("end_at", 0).Set("area", "").Set("army_data", "").Inc("exp", 10);
            return rep.add(P).add(search);
        }

        // ---- guild ---------------------------------------------------------------------------

        XElement myGuild { get { return P.I("guild_id") > 0 ? st.get("guild") : null; } }

        /// <summary>The world's guilds, and the player's own when it is not one of them.</summary>
        List<XElement> allGuilds()
        {
            var l = st.list("guild");
            if (myGuild != null && l.Find("id", myGuild.I("id")) == null) l.Add(myGuild);
            return l;
        }

        Reply guildList(Req r)
        {
            string q = r.S("search");
            return new Reply().add(P).list("guild", allGuilds().Where(g => q.Length == 0 || g.S("name").Contains(q)));
        }

        Reply guildProfile(Req r)
        {
            int tid = r.I("tid");
            XElement m = members().Find("player_id", tid);
            XElement q = st.list("guild_req").Find("player_id", tid);
            XElement p;
            if (tid == P.I("id")) p = P.Copy();
            else if (m != null) p = Beans.create("player", "id", tid, "name", m.S("player_name"), "level", m.I("player_level"),
                "main", m.I("player_main"), "guild_id", P.I("guild_id"), "guild_name", P.S("guild_name"));
            else if (q != null) p = Beans.create("player", "id", tid, "name", q.S("sender"), "level", 1, "main", 1001);
            else return Reply.error(2, "no such player");
            // the profile's guild grade and deck: "cid,..." and "cid,level;..."
            var deck = tid == P.I("id") ? st.deckCards(P.I("deck")).Where(c => c.I("card_id") > 0).ToList()
                : new List<XElement> { Beans.create("card", "card_id", p.I("main"), "level", 1) };
            p.Set("param_grade", m == null ? 0 : m.I("grade")).Set("param_point", m == null ? 0 : m.I("contribution"))
                .Set("param_deploy", string.Join(",", deck.Select(c => c.S("card_id"))))
                .Set("param_deploy_level", string.Join(";", deck.Select(c => c.S("card_id") + "," + c.S("level"))));
            return new Reply().add(p);
        }

        /// <summary>The members of the player's guild: the player and the world's members of that guild.</summary>
        List<XElement> members()
        {
            var l = new List<XElement>();
            XElement own = st.get("player_guild");
            if (myGuild == null || own == null) return l;
            l.Add(own.Set("player_name", P.S("name")).Set("player_level", P.I("level")).Set("player_main", P.I("main")));
            foreach (XElement m in st.list("member").With("guild_id", P.I("guild_id"))) l.Add(m);
            return l;
        }

        Reply memberGrade(Req r, int grade)
        {
            XElement m = members().Find("player_id", r.I("tid"));
            if (m != null) m.Set("grade", grade);
            return new Reply().add(P).add(st.get("player_guild")).list("player_guild", members());
        }

        // doAuth: the master hands the guild over to member tid
        Reply guildAuth(Req r)
        {
            XElement m = members().Find("player_id", r.I("tid"));
            if (myGuild == null || m == null) return Reply.error(2, "no such member");
            m.Set("grade", 3);
            st.get("player_guild").Set("grade", 2);
            myGuild.Set("master_name", m.S("player_name"));
            return new Reply().add(P).add(st.get("player_guild")).list("player_guild", members());
        }

        Reply guildSec(Req r)
        {
            XElement m = st.list("member").Find("player_id", r.I("tid"));
            if (m != null) { m.Remove(); if (myGuild != null) myGuild.Inc("cur_member", -1); }
            return new Reply().add(myGuild).add(P).list("player_guild", members());
        }

        Reply guildAuthMaster(Req r)
        {
            if (myGuild == null) return Reply.error(2, "no guild");
            myGuild.Set("master_name", P.S("name"));
            foreach (XElement m in members().With("grade", 3)) m.Set("grade", 1);   // the old master steps down
            st.get("player_guild").Set("grade", 3);
            return new Reply().add(myGuild).add(P).add(st.get("player_guild")).list("player_guild", members());
        }

        Reply guildReqOk(Req r)
        {
            XElement q = st.list("guild_req").Find("id", r.I("msg_id"));
            if (q != null)
            {
                q.Remove();
                st.listOf("member").Add(Beans.create("player_guild", "player_id", q.I("player_id"), "guild_id", P.I("guild_id"), "player_name", q.S("sender"),
                    "player_level", 1, "player_main", 1001, "grade", 1, "join_at", now));
                if (myGuild != null) myGuild.Inc("cur_member", 1);
            }
            return new Reply().add(P).list("guild_req", st.list("guild_req"));
        }

        Reply guildReqCancel(Req r)
        {
            XElement q = st.list("guild_req").Find("id", r.I("msg_id"));
            if (q != null) q.Remove();
            return new Reply().add(P).list("guild_req", st.list("guild_req"));
        }

        Reply guildReqAllCancel(Req r)
        {
            st.listOf("guild_req").RemoveNodes();
            return new Reply().add(P).list("guild_req", new XElement[0]);
        }

        Reply joinGuild(XElement g, int grade)
        {
            st.set("guild", g);
            st.set("player_guild", Beans.create("player_guild", "player_id", P.I("id"), "guild_id", g.I("id"), "player_level", P.I("level"),
                "player_name", P.S("name"), "player_main", P.I("main"), "grade", grade, "join_at", now, "last_login_at", now));
            P.Set("guild_id", g.I("id")).Set("guild_name", g.S("name"));
            return new Reply().add(st.get("guild")).add(P).add(st.get("player_guild"));
        }

        Reply guildMake(Req r)
        {
            XElement price = st.list("v").Find("key", "ValueGuildMake");
            Reply no = price == null ? null : pay("s0*" + price.I("value"));
            if (no != null) return no;
            XElement g = Beans.create("guild", "id", st.nextId(), "name", r.S("name"), "image", "guild_1", "type", r.I("type"), "level", 1,
                "cur_member", 1, "max_member", 15, "master_name", P.S("name"), "intro", r.S("intro"), "create_at", now,
                "is_public", r.I("public"), "next_exp", 100);
            return joinGuild(g, 3);
        }

        Reply guildJoin(Req r)
        {
            XElement g = st.list("guild").Find("id", r.I("guild_id"));
            if (g == null) return Reply.error(2, "no such guild");
            return joinGuild(g.Copy().Inc("cur_member", 1), 1);
        }

        Reply guildMod(Req r)
        {
            if (myGuild == null) return Reply.error(2, "no guild");
            myGuild.Set("type", r.I("type")).Set("is_public", r.I("public")).Set("notice", r.S("notice")).Set("intro", r.S("intro"))
                .Set("image", st.rows("guild", "guildModel").Find("level", r.I("img_idx")).S("image"));
            return new Reply().add(myGuild).add(P);
        }

        Reply guildLeave(bool withGuild)
        {
            XElement g = myGuild ?? Beans.create("guild");
            st.set("guild", null);
            st.set("player_guild", null);
            st.listOf("banq").RemoveNodes();
            P.Set("guild_id", 0).Set("guild_name", "");
            var rep = new Reply();
            if (withGuild) rep.add(g.Copy().Inc("cur_member", -1));
            return rep.add(P).add(Beans.create("player_guild", "player_id", P.I("id")));
        }

        Reply addChat(Req r)
        {
            XElement pg = st.get("player_guild");
            st.listOf("chat").Add(Beans.create("chat", "idx", st.nextId(), "player_id", P.I("id"), "name", P.S("name"),
                "grade", pg == null ? 0 : pg.I("grade"), "type", 1, "msg", r.S("msg")));
            return new Reply().add(P).list("chat", st.list("chat"));
        }

        Reply openBanq(Req r)
        {
            XElement model = st.rows("buf", "bufModel").Find("id", r.I("id"));
            if (model == null) return Reply.error(2, "no such banquet");
            long end = now + (long)model.F("time");
            XElement pg = st.get("player_guild");
            // its use_point in play points; the next one once open_banquet_at has passed (BanqPopup counts down to it)
            if (pg != null && pg.L("open_banquet_at") > now) return Reply.error(2, "次の宴会はまだ開けません。");
            Reply no = Reply.charge(st.get("player_gacha"), "point1", model.I("use_point"));
            if (no != null) return no;
            XElement banq = Beans.create("banq", "id", st.nextId(), "buf_id", model.I("id"), "grade", pg == null ? 1 : pg.I("grade"), "name", P.S("name"), "count", 1,
                "max_count", Math.Max(1, model.I("count")), "join_list", P.I("id"), "end_at", end, "level", model.I("req_level"));
            st.listOf("banq").Add(banq);
            XElement buf = addBuf(model, end);
            if (pg != null) pg.Set("open_banquet_at", end);
            var rep = new Reply().add(banq).add(buf).add(P).add(st.get("player_gacha")).add(pg);
            st.progressQuests(r.S("quest"), rep);
            return rep;
        }

        Reply joinBanq(Req r)
        {
            XElement banq = st.list("banq").Find("id", r.I("bid"));
            if (banq == null) return Reply.error(2, "no such banquet");
            XElement model = st.rows("buf", "bufModel").Find("id", banq.I("buf_id"));
            Reply no = pay("s0*" + model.I("silver"));
            if (no != null) return no;
            banq.Inc("count", 1).Set("join_list", banq.S("join_list") + (banq.S("join_list").Length > 0 ? "," : "") + P.I("id"));
            var rep = new Reply().add(addBuf(model, banq.L("end_at"))).add(P).list("banq", st.list("banq")).add(st.get("player_guild"));
            st.progressQuests(r.S("quest"), rep);
            return rep;
        }

        XElement addBuf(XElement model, long end)
        {
            XElement buf = st.list("buf").Find("buf_id", model.I("id"));
            if (buf == null) { buf = Beans.create("buf", "buf_id", model.I("id")); st.listOf("buf").Add(buf); }
            return buf.Set("buf_type", model.I("type")).Set("value", model.S("value")).Set("buf_name", model.S("name")).Set("end_at", end);
        }
    }
}
