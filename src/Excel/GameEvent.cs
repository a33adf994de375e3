/*
 * Event record registered under "event". The banner textures and update_remain are not in the
 * registered list; makeRemainTime computes update_remain from end_at.
 */
using System.Collections.Generic;
using UnityEngine;

class GameEvent : Bean
{
    public Texture2D imgBanner1;
    public Texture2D imgBanner2;
    public int id;
    public string name;
    public string title;
    public string detail;
    public string type;
    public string repeat;
    public string value1;
    public string value2;
    public string banner1;
    public string banner2;
    public long start_at;
    public long end_at;
    public long update_remain;
    public static void init()
    {
        setBeanFieldData("event", typeof(GameEvent),
            new List<string>() {"id", "name", "title", "detail", "type", "repeat", "value1", "value2", "banner1","banner2", "start_at", "end_at" });
    }

    /// <summary>
    /// Calls ClientTime.getRemainTime only when end_at is positive; an end_at of 0 or less sets
    /// update_remain to 0.
    /// </summary>
    public void makeRemainTime()
    {
        if (this.end_at > 0)
        {
            this.update_remain = ClientTime.getRemainTime(this.end_at);
        }
        else
        {
            this.update_remain = 0L;
        }
    }
}
