/*
 * Synthesis recipe registered under "mixModel". procReqMix parses req_card into reqCardList and
 * reqCardCountDict; until it runs, reqCardList is null and the dictionary is empty.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

class MixModel : Bean
{
    public int id;
    public int tab;
    public string name;
    public int grade;
    public int idx;
    public string req_card;
    public int req_level;
    public int result_card;
    public int result_type;
    public int get_count;
    public int cost;

    public List<int> reqCardList;
	public Dictionary<int, int> reqCardCountDict = new Dictionary<int, int>();
    public static void init()
    {
        setBeanFieldData("mixModel", typeof(MixModel),
            new List<string>() { "id", "tab", "name", "grade", "idx", "req_card", "req_level"
                ,"result_card", "result_type", "get_count", "cost" });
    }

    /// <summary>
    /// req_card has the form "id*count id*count ...". For example, "101*2 -5*1000" gives
    /// reqCardList [101, -5] and reqCardCountDict {101:2, -5:1000}; negative ids are kept as they
    /// are. Empty input returns without touching earlier results, and an id repeated within one
    /// string throws from Dictionary.Add.
    /// </summary>
    public void procReqMix()
    {
        if (req_card == null || req_card.Length <= 0)
        {
            return;
        }
        else
        {
            reqCardList = new List<int>();
	        // Clearing lets a later call reparse into the same dictionary without duplicate-key
	        // errors from the previous parse.
	        reqCardCountDict.Clear();

            string[] data = Regex.Split(req_card, "[ ]");
            foreach (string data2 in data)
            {
                string[] data3 = Regex.Split(data2, "[*]");
                int reqCardId = int.Parse(data3[0]);
                int reqCardCount = int.Parse(data3[1]);

                if(reqCardId < 0){
                    reqCardList.Add(reqCardId);
                }else{
                    reqCardList.Add(reqCardId);
                }

				this.reqCardCountDict.Add(reqCardId, reqCardCount);
            }
        }
    }
}
