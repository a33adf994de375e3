// Stands in for the game's server: the one player's state and the model data, loaded from the data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Server
{
    /// <summary>
    /// The state in memory. `root` holds the children of data/player.xml and data/world.xml: single beans
    /// (player, player_gacha, ...) and lists (card_list, mail_list, ...), each bean an element with attributes.
    /// `models` holds data/models/K.xml for every ModelLoader key K.
    /// </summary>
    public class State
    {
        public static readonly string[] MODEL_KEYS = {
            "card", "gacha", "section", "stage", "story", "puzzle", "research", "army", "trait", "skill",
            "collection", "guild", "buf", "defenceBase", "script", "gift", "relation", "war", "weight", "mix",
            "map", "tower", "search", "notice", "quest2", "shop", "synthesis", "tip" };

        public readonly string dataDir;
        /// <summary>A second data set (or null): a folder whose files (player.xml, world.xml, models/K.xml) take the place of dataDir's.</summary>
        public readonly string setDir;
        public readonly XElement root = new XElement("state");
        public readonly Dictionary<string, XElement> models = new Dictionary<string, XElement>();
        int serial = 1000;

        public State(string dataDir, string setDir = null)
        {
            this.dataDir = dataDir;
            this.setDir = setDir;
            foreach (string f in new[] { "player.xml", "world.xml" })
                foreach (XElement e in XElement.Load(file(f)).Elements()) root.Add(new XElement(e));
            foreach (string k in MODEL_KEYS) models[k] = XElement.Load(modelPath(k));
        }

        string file(string f)
        {
            string p = setDir == null ? null : Path.Combine(setDir, f);
            return p != null && File.Exists(p) ? p : Path.Combine(dataDir, f);
        }

        public string modelPath(string key) { return file(Path.Combine("models", key + ".xml")); }

        public static long now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        public int nextId() { return ++serial; }

        // ---- access -------------------------------------------------------------------------

        /// <summary>A single bean of the state (player, player_gacha, player_tower, ...), or null.</summary>
        public XElement get(string name) { return root.Element(name); }

        public XElement player { get { return get("player"); } }

        /// <summary>Sets (or removes, with null) a single bean.</summary>
        public void set(string name, XElement bean)
        {
            XElement old = get(name);
            if (old != null) old.Remove();
            if (bean != null) root.Add(new XElement(name, bean.Attributes(), bean.Elements()));
        }

        /// <summary>The element that holds list `name`_list (made when missing).</summary>
        public XElement listOf(string name)
        {
            XElement l = root.Element(name + "_list");
            if (l == null) { l = new XElement(name + "_list"); root.Add(l); }
            return l;
        }

        /// <summary>The beans of list `name`_list, e.g. list("card").</summary>
        public List<XElement> list(string name) { return listOf(name).Elements().ToList(); }

        /// <summary>The rows of a model list, e.g. rows("card", "cardModel").</summary>
        public IEnumerable<XElement> rows(string key, string element)
        {
            XElement l = models[key].Element(element + "_list");
            return l == null ? Enumerable.Empty<XElement>() : l.Elements();
        }

        public XElement card(int id) { return list("card").Find("card_id", id); }

        public XElement cardModel(int id) { return rows("card", "cardModel").Find("id", id); }

        /// <summary>The player's card `id`, made (level 1) and added to card_list when not owned.</summary>
        public XElement addCard(int id)
        {
            XElement c = card(id);
            if (c != null) return c;
            c = Beans.create("card", "card_id", id, "level", 1, "next_exp", 100, "nnext_exp", 200,
                "relation_level", 1, "relation_next", 100, "up_cost", 100);
            listOf("card").Add(c);
            return c;
        }

        /// <summary>The next card id of pool `id` in list `pool`_list (world.xml: gacha_pool, synthesis_pool), in turn.</summary>
        public int draw(string pool, int id)
        {
            XElement p = list(pool).Find("id", id) ?? list(pool).First();
            string[] ids = p.S("cards").Split(',');
            int next = p.I("next") % ids.Length;
            p.Set("next", next + 1);
            return int.Parse(ids[next]);
        }

        /// <summary>The 12 deploy slots of deck `idx` as cards; an empty slot is a card with card_id 0.</summary>
        public List<XElement> deckCards(int idx)
        {
            XElement d = list("deploy").Find("idx", idx);
            string[] ids = (d == null ? "" : d.S("card_list")).Split(',');
            var cards = new List<XElement>();
            for (int i = 0; i < 12; i++)
            {
                int id = 0;
                if (i < ids.Length) int.TryParse(ids[i], out id);
                cards.Add(id > 0 && card(id) != null ? card(id) : Beans.create("card", "card_id", 0));
            }
            return cards;
        }

        // ---- rewards -------------------------------------------------------------------------

        static readonly Dictionary<char, string[]> PLAYER_REWARD = new Dictionary<char, string[]> {
            { 's', new[] { "Silver", "silver", "reward_silver" } },
            { 'g', new[] { "Cash", "cash", "reward_cash" } },
            { 'a', new[] { "AP", "ap", "reward_ap" } },
            { 'e', new[] { "Exp", "exp", "reward_exp" } },
            { 'm', new[] { "Medal", "medal", "reward_medal" } },
            { 'w', new[] { "TowerMedal", "tower_medal", "reward_tower_medal" } },
            { 'o', new[] { "MagicPowder", "powder", "reward_powder" } },
            { 'k', new[] { "InstantTicket", "instant_ticket", "reward_instant_ticket" } },
        };
        static readonly string[] SCROLLS = { "", "atk_scroll", "def_scroll", "support_scroll" };

        /// <summary>
        /// Adds reward strings (`t<id>*<amount>`, separated by spaces or commas) to the state, and to the reply:
        /// player reward_* fields, card_list, gift_list, puzzle_list, player_gacha, and reward_item beans.
        /// </summary>
        public void give(string rewards, Reply r)
        {
            if (string.IsNullOrEmpty(rewards)) return;
            foreach (string tok in rewards.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int star = tok.IndexOf('*');
                if (star < 1) continue;
                int id, amount;
                int.TryParse(tok.Substring(1, star - 1), out id);
                int.TryParse(tok.Substring(star + 1), out amount);
                char t = tok[0];
                string type = t.ToString();
                string[] pr;
                if (PLAYER_REWARD.TryGetValue(t, out pr))
                {
                    type = pr[0];
                    player.Inc(pr[1], amount);
                    reward(r, pr[2], amount);
                    if (t == 'e') levelUp();
                }
                else if (t == 'D' && id >= 1 && id <= 3)
                {
                    type = "Scroll";
                    player.Inc(SCROLLS[id], amount);
                    reward(r, "reward_" + SCROLLS[id], amount);
                }
                else if (t == 'p' || t == 'P')
                {
                    type = t == 'p' ? "Point" : "GachaPoint";
                    XElement g = get("player_gacha");
                    g.Inc(t == 'p' ? "point1" : "gacha_point", amount);
                    if (t == 'P') g.Set("reward_gacha_point", amount);
                    r.add(g);
                    if (t == 'P') g.Set("reward_gacha_point", 0);
                }
                else if (t == 'c' || t == 'C')
                {
                    type = t == 'c' ? "Card" : "GachaCard";
                    if (cardModel(id) != null) r.append("card", addCard(id));
                }
                else if (t == 'r')
                {
                    type = "Gift";
                    XElement g = list("gift").Find("gift_id", id);
                    if (g == null) { g = Beans.create("gift", "gift_id", id); listOf("gift").Add(g); }
                    g.Set("org_count", g.I("count")).Inc("count", amount);
                    r.append("gift", g);
                }
                else if (t == 'z')
                {
                    type = "Puzzle";
                    XElement pz = list("puzzle").Find("puzzle_id", id);
                    if (pz == null) { pz = Beans.create("puzzle", "puzzle_id", id, "puzle_data", "000000000"); listOf("puzzle").Add(pz); }
                    char[] data = pz.S("puzle_data").ToCharArray();
                    int at = amount >= 1 && amount <= data.Length ? amount - 1 : Array.IndexOf(data, '0');
                    if (at >= 0) data[at] = '1';
                    pz.Set("puzle_data", new string(data));
                    if (!pz.S("puzle_data").Contains('0') && pz.I("new_chk") == 0) pz.Set("new_chk", 1);
                    r.append("puzzle", pz);
                }
                else if (t == 'n')
                {
                    type = "Money";
                    get("player_tower").Inc("money", amount);
                }
                r.rewardItems.Add(Beans.create("reward_item", "type", type, "id", id, "amount", amount));
            }
        }

        /// <summary>The player's level rises while exp reaches next_exp; the next level asks 100 × that level more.</summary>
        void levelUp()
        {
            while (player.I("next_exp") > 0 && player.I("exp") >= player.I("next_exp"))
                player.Inc("level", 1).Set("prev_exp", player.I("next_exp")).Set("next_exp", player.I("next_exp") + 100 * (player.I("level") + 1));
        }

        static void reward(Reply r, string field, int amount)
        {
            int v;
            r.rewards.TryGetValue(field, out v);
            r.rewards[field] = v + amount;
        }

        // ---- quests --------------------------------------------------------------------------

        /// <summary>The `quest=` parameter: comma-joined qcodes whose count goes up by one (state 2 at max_count).</summary>
        public void progressQuests(string qcodes, Reply r)
        {
            if (string.IsNullOrEmpty(qcodes)) return;
            var changed = new List<XElement>();
            foreach (string s in qcodes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XElement q = list("quest2").Find("qcode", s.Trim());
                if (q == null || q.I("state") != 1) continue;
                q.Inc("count", 1);
                if (q.I("count") >= q.I("max_count")) q.Set("state", 2);
                changed.Add(q);
            }
            if (changed.Count > 0) r.list("quest2", changed);
        }
    }
}
