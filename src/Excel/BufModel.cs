/*
 * Registers the eleven "bufModel" fields. value and time are floats parsed with the invariant
 * culture, so a dot is the decimal mark.
 */
using System.Collections.Generic;

public class BufModel : Bean
{
    public int id;
    public int type;
    public float value;
    public int req_level;
    public int use_point;
    public string name;
    public string effect;
    public string image;
    public int count;
    public float time;
    public int silver;

    public static void init()
    {
        setBeanFieldData("bufModel", typeof(BufModel),
            new List<string>() { "id", "type", "value", "req_level", "use_point", "name", "effect", "image", "count", "time", "silver" });
    }
}
