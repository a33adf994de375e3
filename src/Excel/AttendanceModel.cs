/*
 * Registers the "attendance_model" element for Bean.setData; a missing period reads as 0, and
 * missing text fields read as empty strings.
 */
using System.Collections.Generic;

public class AttendanceModel : Bean
{
    public int id;
    public int period;
    public string reward;
    public string title;
    public string detail;

    public static void init()
    {
        setBeanFieldData("attendance_model", typeof(AttendanceModel),
            new List<string>() { "id", "period", "reward", "title", "detail" });
    }
}
