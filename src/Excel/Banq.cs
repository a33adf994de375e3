/*
 * Registers the "banq" element and adds lookups on a row: getModel finds the BufModel for buf_id
 * through PlayerData, and getValueToString shows that model's value times 100.
 */
using System.Collections.Generic;

public class Banq : Bean
{
    public int id;
    public int buf_id;
    public int grade;
    public string name;
    public int count;
    public int max_count;
    public string join_list;
    public long end_at;

    public static void init()
    {
        setBeanFieldData("banq", typeof(Banq),
            new List<string>() { "id", "buf_id", "grade", "name", "count", "max_count", "join_list", "end_at" });
    }

    public BufModel getModel()
    {
        return PlayerData.getBufModel(buf_id);
    }

    public string getValueToString()
    {
        // The cast truncates, so a value of 0.125 gives "12".
        return ((int)(getModel().value * 100)).ToString();
    }

    // join_list: the ids of the players who joined, comma separated
    public bool chkIn(int playerId)
    {
        // Whole entries are compared, so id 1 does not match "12", and an empty join_list splits
        // to one empty entry that matches no id.
        foreach (string one in join_list.Split(','))
        {
            if (one == playerId.ToString())
            {
                return true;
            }
        }
        return false;
    }
}
