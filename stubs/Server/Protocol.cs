// Stands in for the game's server: a request's parameters, a reply's XML, and attribute helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Server
{
    /// <summary>One request: the action and its parameters (query string, or the POST body of iap/doIap).</summary>
    public class Req
    {
        public string action;
        public Dictionary<string, string> p = new Dictionary<string, string>();

        public Req(string action, string query, string body)
        {
            this.action = action;
            parse(query);
            parse(body);
        }

        // Tolerant: "&instant0" (no '='), empty values, raw commas, '+' for a space.
        void parse(string s)
        {
            if (string.IsNullOrEmpty(s)) return;
            foreach (string part in s.Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string k = eq < 0 ? part : part.Substring(0, eq);
                string v = eq < 0 ? "" : part.Substring(eq + 1);
                p[unescape(k)] = unescape(v);
            }
        }

        static string unescape(string s)
        {
            s = s.Replace('+', ' ');
            try { return Uri.UnescapeDataString(s); } catch { return s; }
        }

        public string S(string k) { string v; return p.TryGetValue(k, out v) ? v : ""; }

        public int I(string k, int def = 0)
        {
            double d;
            return double.TryParse(S(k), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : def;
        }

        public bool has(string k) { return p.ContainsKey(k); }
    }

    /// <summary>A reply: root `r`, one child per bean or x_list; at most one child of a name; errors as message.</summary>
    public class Reply
    {
        public readonly XElement root = new XElement("r");
        public readonly Dictionary<string, int> rewards = new Dictionary<string, int>();   // player.reward_* of this reply
        public readonly List<XElement> rewardItems = new List<XElement>();                // reward_item beans of this reply

        public static Reply error(int type, string text)
        {
            var r = new Reply();
            r.root.Add(new XElement("message", new XAttribute("type", type), text));
            return r;
        }

        // the player's fields that a cost is taken from, by name; silver, ap and cash get the client's codes 5, 6 and 7 (its OK opens the shop)
        static readonly Dictionary<string, string> NAMES = new Dictionary<string, string> {
            { "silver", "シルバー" }, { "ap", "AP" }, { "cash", "ダイヤ" }, { "point1", "プレイポイント" }, { "medal", "メダル" },
            { "tower_medal", "塔メダル" }, { "instant_ticket", "即時完了券" }, { "key_point", "塔の鍵" }, { "bp", "BP" }, { "powder", "魔法の粉" },
            { "atk_scroll", "攻撃の書" }, { "def_scroll", "防御の書" }, { "support_scroll", "応援の書" } };
        static readonly List<string> SHOP = new List<string> { "silver", "ap", "cash" };

        /// <summary>The refusal of a cost that the player's `field` (silver, ap, cash, point1, key_point, ...) is short of.</summary>
        public static Reply lack(string field)
        {
            int code = SHOP.IndexOf(field) + 5;
            return code >= 5 ? error(code, NAMES[field] + "が足りません。\\nショップへ移動しますか？") : error(2, NAMES[field] + "が足りません。");
        }

        /// <summary>The refusal when bean's `field` holds less than amount, else null.</summary>
        public static Reply lack(XElement bean, string field, long amount) { return bean.L(field) < amount ? lack(field) : null; }

        /// <summary>Takes amount from bean's `field`; when it holds less, takes nothing and gives the refusal (else null).</summary>
        public static Reply charge(XElement bean, string field, long amount)
        {
            Reply no = lack(bean, field, amount);
            if (no == null) bean.Inc(field, -amount);
            return no;
        }

        public bool isError { get { return root.Element("message") != null; } }

        void put(XElement child)
        {
            XElement old = root.Element(child.Name);
            if (old != null) old.ReplaceWith(child); else root.Add(child);
        }

        /// <summary>One bean; its element name is the bean name.</summary>
        public Reply add(XElement bean)
        {
            if (bean != null) put(Beans.make(bean.Name.LocalName, bean));
            return this;
        }

        /// <summary>A bean under another registered element name.</summary>
        public Reply add(string element, XElement bean)
        {
            if (bean != null) put(Beans.make(element, bean));
            return this;
        }

        /// <summary>&lt;element_list&gt; of beans of that element.</summary>
        public Reply list(string element, IEnumerable<XElement> beans)
        {
            var l = new XElement(element + "_list");
            foreach (XElement b in beans) l.Add(Beans.make(element, b));
            put(l);
            return this;
        }

        /// <summary>Adds one bean to &lt;element_list&gt; (made when missing); a bean with the same first field is replaced.</summary>
        public Reply append(string element, XElement bean)
        {
            XElement l = root.Element(element + "_list");
            if (l == null) { l = new XElement(element + "_list"); root.Add(l); }
            XElement b = Beans.make(element, bean);
            XAttribute key = b.FirstAttribute;
            XElement old = l.Elements().FirstOrDefault(x => x.FirstAttribute != null && x.FirstAttribute.Value == key.Value);
            if (old != null) old.ReplaceWith(b); else l.Add(b);
            return this;
        }

        public bool has(string name) { return root.Element(name) != null; }

        public override string ToString() { return root.ToString(SaveOptions.DisableFormatting); }
    }

    /// <summary>Attribute helpers on beans kept as XElements.</summary>
    public static class Xml
    {
        public static string S(this XElement e, string a)
        {
            XAttribute x = e == null ? null : e.Attribute(a);
            return x == null ? "" : x.Value;
        }

        public static long L(this XElement e, string a)
        {
            double d;
            return double.TryParse(e.S(a), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (long)d : 0;
        }

        public static int I(this XElement e, string a) { return (int)e.L(a); }

        public static float F(this XElement e, string a)
        {
            float f;
            return float.TryParse(e.S(a), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
        }

        public static XElement Set(this XElement e, string a, object v)
        {
            e.SetAttributeValue(a, Convert.ToString(v, CultureInfo.InvariantCulture));
            return e;
        }

        public static XElement Inc(this XElement e, string a, long v) { return e.Set(a, e.L(a) + v); }

        public static XElement Copy(this XElement e) { return new XElement(e); }

        public static IEnumerable<XElement> With(this IEnumerable<XElement> l, string a, object v)
        {
            string s = Convert.ToString(v, CultureInfo.InvariantCulture);
            return l.Where(x => x.S(a) == s);
        }

        public static XElement Find(this IEnumerable<XElement> l, string a, object v) { return l.With(a, v).FirstOrDefault(); }
    }
}
