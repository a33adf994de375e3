/*
 * Row type for the "attendance" element; Bean.setData fills the four listed fields from XML.
 */
using System.Collections.Generic;

public class Attendance : Bean
{
    public int id;
    public int aid;
    public int idx;
    public long reward_at;

    public static void init()
    {
        setBeanFieldData("attendance", typeof(Attendance),
            new List<string>() { "id", "aid", "idx", "reward_at" });
    }
}
