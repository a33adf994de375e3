/*
 * Guild record registered under "guild", covering ranking, win and loss counts, membership,
 * master, intro and notice text, and experience bounds. getTypeName turns the numeric type into a
 * display name.
 */
using System.Collections.Generic;

class Guild : Bean
{
    public int id;
    public string name;
    public string image;
    public int type;
    public int level;
    public int org_level;
    public int rank;
    public int win;
    public int lose;
    public int cur_member;
    public int max_member;
    public int contribution;
    public string master_name;
    public string intro;
    public string notice;
    public long create_at;
    public long ladder;
    public int is_public;

    public int next_exp;
    public int prev_exp;

    public static void init()
    {
        setBeanFieldData("guild", typeof(Guild),
            new List<string>() { "id", "name", "image", "type", "level","org_level", "rank", "win", "lose"
                , "cur_member", "max_member", "contribution", "master_name", "contribution", "master_name"
                , "intro", "notice", "create_at", "ladder", "is_public", "next_exp", "prev_exp"});
    }

    /// <summary>
    /// Returns a fixed one-character name for type 1, 2 or 3, and an empty string for any other
    /// value, including 0.
    /// </summary>
    public string getTypeName()
    {
        string rt = string.Empty;
        if (type == 1)
        {
            rt = "魏";
        }
        else if (type == 2)
        {
            rt = "蜀";
        }
        else if (type == 3)
        {
            rt = "呉";
        }
        return rt;
        
    }
}
