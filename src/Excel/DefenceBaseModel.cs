/*
 * Table row mapping an id and level to a float value, registered under "defenceBaseModel".
 */
using System.Collections.Generic;

public class DefenceBaseModel : Bean
{
    public int id;
    public int level;
    public float value;

    public static void init()
    {
        setBeanFieldData("defenceBaseModel", typeof(DefenceBaseModel),
            new List<string>() { "id", "level", "value"});
    }
}
