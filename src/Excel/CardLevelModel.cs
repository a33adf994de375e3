/*
 * Registers the "cardLevel" element, whose rows carry a float data value with their grade and
 * level.
 */
using System.Collections.Generic;

class CardLevelModel : Bean
{
    public int grade;
    public int level;
    public float data;

    public static void init()
    {
        setBeanFieldData("cardLevel", typeof(CardLevelModel),
            new List<string>() { "grade", "level", "data"});
    }
}
