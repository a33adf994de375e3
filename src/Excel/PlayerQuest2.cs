/*
 * Quest counters registered under "player_quest2", one per category: normal, repeat, two tutorial
 * sets, hero and daily.
 */
using System.Collections.Generic;

class PlayerQuest2 : Bean
{
    public int normal_count;
    public int repeat_count;
    public int tutorial1_count;
    public int tutorial2_count;
    public int hero_count;
    public int daily_count;
    public static void init()
    {
        setBeanFieldData("player_quest2", typeof(PlayerQuest2),
            new List<string>() { "normal_count", "repeat_count", "tutorial1_count", "tutorial2_count", "hero_count", "daily_count"});
    }

}
