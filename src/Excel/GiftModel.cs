/*
 * Gift definition registered under "giftModel" with id, grade, name, description and image name.
 */
using System.Collections.Generic;

public class GiftModel : Bean
{
    public int id;
    public int grade;
    public string name;
    public string desc;
    public string image;
    public static void init()
    {
        setBeanFieldData("giftModel", typeof(GiftModel),
            new List<string>() { "id", "grade", "name", "desc", "image"});
    }
}
