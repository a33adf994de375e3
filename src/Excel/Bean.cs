/*
 * Registers row types against XML element names and fills their public fields by reflection. Each
 * type's init() calls setBeanFieldData, which stores the pair both ways along with the fields to
 * read. setData then reads each field from an attribute of the same name, or else from a child
 * element's text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

public class Bean
{
    // xml element name <-> bean type, filled by each bean's init()
    public static TypeDict xmlTypeDict = new TypeDict();
    public static Dictionary<Type, string> revTypeDict = new Dictionary<Type, string>();

    private static Dictionary<Type, List<FieldInfo>> fieldDict = new Dictionary<Type, List<FieldInfo>>();

    // an element name no bean registered gives null, as GameData.xmlToData checks
    public class TypeDict : Dictionary<string, Type>
    {
        public new Type this[string key]
        {
            get { Type t; TryGetValue(key, out t); return t; }
            set { base[key] = value; }
        }
    }

    public static void setBeanFieldData(string element, Type type, List<string> fields)
    {
        xmlTypeDict[element] = type;
        revTypeDict[type] = element;

        List<FieldInfo> list = new List<FieldInfo>();
        foreach (string name in fields)
        {
            FieldInfo info = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            // A name with no public instance field of that exact spelling is skipped silently, and
            // a repeated name is added only once.
            if (info != null && !list.Contains(info))
            {
                list.Add(info);
            }
        }
        fieldDict[type] = list;
    }

    public virtual void setData(XmlNode node)
    {
        List<FieldInfo> list;
        // A null node, or a type whose init() never ran, leaves every field as it was.
        if (node == null || !fieldDict.TryGetValue(GetType(), out list))
        {
            return;
        }
        // A listed field of any type other than the four below is read but not set.
        foreach (FieldInfo info in list)
        {
            string str = getValue(node, info.Name);
            if (info.FieldType == typeof(string))
            {
                // A missing value becomes an empty string, never null.
                info.SetValue(this, str == null ? string.Empty : str);
            }
            else if (info.FieldType == typeof(int))
            {
                // The text is parsed as a double and truncated toward zero, so "12.7" gives 12 and
                // "-3.9" gives -3; empty or missing gives 0, and other text throws.
                info.SetValue(this, string.IsNullOrEmpty(str) ? 0 : (int)double.Parse(str, CultureInfo.InvariantCulture));
            }
            else if (info.FieldType == typeof(long))
            {
                // The text is parsed directly, so a decimal such as "12.7" throws here, unlike the
                // int case.
                info.SetValue(this, string.IsNullOrEmpty(str) ? 0L : long.Parse(str, CultureInfo.InvariantCulture));
            }
            else if (info.FieldType == typeof(float))
            {
                info.SetValue(this, string.IsNullOrEmpty(str) ? 0f : float.Parse(str, CultureInfo.InvariantCulture));
            }
        }
    }

    // attribute, else a child element's text
    private static string getValue(XmlNode node, string name)
    {
        if (node.Attributes != null)
        {
            XmlAttribute attr = node.Attributes[name];
            if (attr != null)
            {
                return attr.Value;
            }
        }
        XmlNode child = node[name];
        return child == null ? null : child.InnerText;
    }
}
