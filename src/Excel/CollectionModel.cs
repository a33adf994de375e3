/*
 * Collection definition registered under "collectionModel"; data lists member entries separated by
 * single spaces.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CollectionModel : Bean
{
    public string type;
    public int idx;
    public string name;
    public string data;
    public string reward;

    public static void init()
    {
        setBeanFieldData("collectionModel", typeof(CollectionModel),
                    new List<string>() { "type", "idx", "name", "data", "reward" });
    }

    /// <summary>
    /// Counts space-separated entries, so "11 12 13" gives 3. An empty string still splits into one
    /// element and gives 1.
    /// </summary>
    public int getMaxCount()
    {
        string[] data1 = Regex.Split(data, "[ ]");
        return data1.Length;
    }
}
