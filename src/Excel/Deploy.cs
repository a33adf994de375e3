/*
 * One deployment: idx plus card_list, a comma-separated list of card ids in which empty or 0
 * entries mark empty positions. The getters either drop those positions or, in getCardIdSelectIdx,
 * keep them.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class Deploy : Bean
{
    public int idx;
    public string card_list;

    public static void init()
    {
        setBeanFieldData("deploy", typeof(Deploy),
            new List<string>() {"idx", "card_list" });
    }

    /// <summary>
    /// Assigns both fields; no parsing happens until one of the getters is called.
    /// </summary>
    public void set(int idx, string card_list)
    {
        this.idx = idx;
        this.card_list = card_list;
    }

    /// <summary>
    /// Counts only positive ids, so "101,,0,205" gives 2. Empty positions and zero or negative ids
    /// are skipped.
    /// </summary>
    public int getDeployCardCount()
    {
        if (card_list == null || card_list.Length <= 0)
        {
            return 0;
        }
        string[] data1 = Regex.Split(card_list, ",");
        int count = 0;
        foreach (string data2 in data1)
        {
            int cardId = data2.Length > 0 ? int.Parse(data2) : 0;
            if (cardId > 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Applies the same filter as getDeployCardCount but returns the ids in order. For example,
    /// "101,,0,205" gives [101, 205], which loses the original positions.
    /// </summary>
    public List<int> getDeployCardList()
    {
        List<int> list = new List<int>();

        if (card_list == null || card_list.Length <= 0)
        {
            return list;
        }

        string[] data1 = Regex.Split(card_list, ",");

        foreach (string data2 in data1)
        {
            int cardId = data2.Length > 0 ? int.Parse(data2) : 0;
            if (cardId > 0)
            {
                list.Add(cardId);
            }
        }
        return list;
    }

    /// <summary>
    /// idx is one-based and keeps positions. For "101,,0,205", idx 2 gives 0 and idx 4 gives 205.
    /// An idx of 0 or beyond the entry count throws.
    /// </summary>
    public int getCardIdSelectIdx(int idx)
    {
        if (card_list == null || card_list.Length <= 0)
        {
            return 0;
        }

        string[] data = Regex.Split(card_list, ",");
        return data[idx - 1].Length > 0 ? int.Parse(data[idx - 1]) : 0;
    }

}
