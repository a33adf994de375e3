/*
 * Registers the "attendance_item" element; Bean.setData fills these five fields, and a missing
 * reward or title reads as empty.
 */
using System.Collections.Generic;

public class AttendanceItem : Bean
{
    public int id;
    public int aid;
    public int idx;
    public string reward;
    public string title;

    public static void init()
    {
        setBeanFieldData("attendance_item", typeof(AttendanceItem),
            new List<string>() { "id", "aid", "idx", "reward", "title" });
    }
}
