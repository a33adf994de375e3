/*
 * Registered as "defenceCrypt", holding an integer type and a string key that are exposed through
 * plain getters.
 */
using System.Collections.Generic;

class DefenceCrypt : Bean
{
    public int type;
    public string key;

    public static void init()
    {
        setBeanFieldData("defenceCrypt", typeof(DefenceCrypt),
            new List<string>() { "type", "key"});
    }

    public int getType()
    {
        return type;
    }

    public string getKey()
    {
        return key;
    }
}
