/*
 * Player collection progress registered under "collection". collect_data is a string of digits,
 * one count per slot, read either one slot at a time or summed.
 */
using System;
using System.Collections.Generic;

public class Collection : Bean
{
    public string type;
    public int idx;
    public string collect_data;
    public int chk_reward;

    public static void init()
    {
        setBeanFieldData("collection", typeof(Collection),
            new List<string>() { "type", "idx", "collect_data", "chk_reward" });
    }

    /// <summary>
    /// Reads the digit at zero-based idx, so "0120" at idx 2 gives 2. Empty or null data gives 0,
    /// and an idx past the end throws.
    /// </summary>
    public int getCollectionDataAt(int idx)
    {
        if (collect_data == null || collect_data.Length <= 0)
        {
            return 0;
        }

        char[] charArr = collect_data.ToCharArray();
        char chrX = charArr[idx];
        int x = (Int32)Char.GetNumericValue(chrX);
        return x;
    }

    /// <summary>
    /// Adds up every digit, so "0120" gives 3. Empty or null data gives 0.
    /// </summary>
    public int getCardTotal()
    {
        if (collect_data == null || collect_data.Length <= 0)
        {
            return 0;
        }

        int cardTotal = 0;
        char[] charArr = collect_data.ToCharArray();
        foreach (char chr in charArr)
        {
            int count = (Int32)Char.GetNumericValue(chr);
            cardTotal += count;
        }
        return cardTotal;
    }
}
