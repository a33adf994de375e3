/*
 * Gacha entry definition registered under "gachaModel", carrying display text, image, cost type
 * and value, free-draw type, gacha point award and a detail link.
 */
using System.Collections.Generic;

public class GachaModel : Bean
{
    public int id;
    public int add_id;
    public int type;
    public int seq;
    public string name;
    public string desc;
    public string image;
    public string costType;
    public int value;
    public int free_type;
    public int gacha_point;
    public string detail_link;

    public static void init()
    {
        setBeanFieldData("gachaModel", typeof(GachaModel),
            new List<string>() { "id", "add_id", "type", "seq", "name", "desc", "image", "costType", "value", "free_type", "gacha_point", "detail_link" });
    }
}
