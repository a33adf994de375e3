/*
 * Notice entry registered under "noticeModel": id, sort order, title, detail text and write_at
 * timestamp.
 */
using System.Collections.Generic;

class NoticeModel : Bean
{
    public int id;
    public int order;
    public string title;
    public string detail;
    public long write_at;
    public static void init()
    {
        setBeanFieldData("noticeModel", typeof(NoticeModel),
            new List<string>() { "id", "order", "title", "detail", "write_at" });
    }

}
