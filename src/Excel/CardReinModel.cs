/*
 * Table row pairing a card grade and level with a float value, registered under "cardRein".
 */
using System.Collections.Generic;

class CardReinModel : Bean
{
    public int grade;
    public int level;
    public float data;

    public static void init()
    {
        setBeanFieldData("cardRein", typeof(CardReinModel),
            new List<string>() { "grade", "level", "data"});
    }
}
