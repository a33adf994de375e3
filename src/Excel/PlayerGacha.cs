/*
 * Player gacha state registered under "player_gacha": point and free-draw counters, two refresh
 * timestamps and gacha point values. makeRemainTime turns the timestamps into refresh1_remain and
 * refresh2_remain, which are not registered.
 */
using System.Collections.Generic;

public class PlayerGacha : Bean
{
    public int point1;
    public int free1;
    public int free2;
    public long refresh1_at;
    public long refresh2_at;
    public int refresh1_remain;
    public int refresh2_remain;
    public int reward_point;
    public int gacha_point;
    public int reward_gacha_point;
    
    public static void init()
    {
        setBeanFieldData("player_gacha", typeof(PlayerGacha),
            new List<string>() { "point1", "free1", "free2", "refresh1_at", "refresh2_at", "reward_point", "gacha_point", "reward_gacha_point"});
    }

    /// <summary>
    /// Each countdown is recomputed only when its own timestamp is positive. A zero timestamp
    /// leaves the previous refresh*_remain value, which starts at 0.
    /// </summary>
    public void makeRemainTime()
    {
        
        if (this.refresh1_at > 0)
        {
            this.refresh1_remain = ClientTime.getRemainTime(this.refresh1_at);
        }
        if (this.refresh2_at > 0)
        {
            this.refresh2_remain = ClientTime.getRemainTime(this.refresh2_at);
        }


    }
}
