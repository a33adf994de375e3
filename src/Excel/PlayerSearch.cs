/*
 * Player search state registered under "player_search", with eight area slots each encoded as
 * "searchId,reward". getCurModelList rebuilds dictReward from those slots while collecting the
 * matching SearchModels, so getAreaReward only sees rewards after getCurModelList has run.
 * makeRemainTime sets update_remain from end_at.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

class PlayerSearch : Bean
{
    public int level;
    public int exp;
    public int search_count;
    public string search_area1;
    public string search_area2;
    public string search_area3;
    public string search_area4;
    public string search_area5;
    public string search_area6;
    public string search_area7;
    public string search_area8;
    public string army_data;
    public int search_max;
    public string area;
    public int status;
    public long end_at;
    public int update_remain;
    public int cost;

    /// <summary>
    /// Maps a search id to the reward text from its slot, rebuilt on each getCurModelList call.
    /// </summary>
    public Dictionary<int, string> dictReward = new Dictionary<int, string>();
    public static void init()
    {
        setBeanFieldData("player_search", typeof(PlayerSearch), 
            new List<string>() { "level", "exp", "search_count", "search_area1", "search_area2", "search_area3"
                , "search_area4", "search_area5", "search_area6", "search_area7", "search_area8", "army_data"
                , "search_max", "area", "status", "end_at", "cost"});
    }

    /// <summary>
    /// A non-positive end_at gives update_remain 0 instead of a countdown.
    /// </summary>
    public void makeRemainTime()
    {
        if (this.end_at > 0)
        {
            this.update_remain = ClientTime.getRemainTime(this.end_at);
        }
        else
        {
            this.update_remain = 0;
        }
    }

    public List<SearchModel> getCurModelList()
    {
        // Clearing first keeps repeated calls from throwing on ids already added. The slots are
        // then read in order 1 to 8, so the list follows slot order.
        this.dictReward.Clear();
        List<SearchModel> scl = new List<SearchModel>();

        makeList(search_area1, scl);
        makeList(search_area2, scl);
        makeList(search_area3, scl);
        makeList(search_area4, scl);
        makeList(search_area5, scl);
        makeList(search_area6, scl);
        makeList(search_area7, scl);
        makeList(search_area8, scl);
        
        return scl;
    }

    /// <summary>
    /// Null or empty slots are skipped. For "12,abc", the reward "abc" is stored under 12 even when
    /// SearchData has no model 12; in that case nothing is added to the list. Only the text before
    /// any second comma is kept as the reward, and the same id in two slots throws from
    /// Dictionary.Add.
    /// </summary>
    public void makeList(string area, List<SearchModel> listSelected)
    {
        if (area != null && area.Length > 0)
        {
            string[] data1 = Regex.Split(area, ",");
            int searchId = int.Parse(data1[0]);
            this.dictReward.Add(searchId, data1[1]);

            SearchModel model1 = SearchData.getSearchModel(searchId);
            if (model1 != null)
            {
                listSelected.Add(model1);
            }
        }     
        
    }

    /// <summary>
    /// Returns null for an id that is not in the slots read by the last getCurModelList call.
    /// </summary>
    public string getAreaReward(int searchId)
    {
        if (this.dictReward.ContainsKey(searchId))
        {
            return this.dictReward[searchId];
        }
        else
        {
            return null;
        }
    }
}
