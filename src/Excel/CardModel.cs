/*
 * Holds one card's row of table data and derives lookup state from its encoded string fields. init
 * registers the "cardModel" bean name and field list with the Bean base. The army helpers resolve
 * an army card's type and image through CardData.getArmyModel, using the card's own id.
 * procReqAwake and procAbleTait parse req_awake and able_trait into reqLevel, reqCardList,
 * reqCardLevelDict and ableTraitList, so they must run before getReqLevelByCard or any other
 * reader of those collections.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CardModel : Bean
{
    public int id;
    public string type;
    public string name1;
    public string name2;
    public string image;
    public int cost;
    public int grade;
    public int cooltime;
    public string req_awake;
    public int cg1;
    public int cg2;
    public string desc;
    public string desc2;
    public int is_relation;
    public int is_main;
    public int buf_type;
    public float buf_value;

    public ArmyModel model;
    public int base_trait;
    public string able_trait;
    public int trait_count;

    /// <summary>
    /// Keyed by required card id; the value is the grade parsed from req_awake. Only procReqAwake
    /// fills it.
    /// </summary>
    public Dictionary<int, int> reqCardLevelDict = new Dictionary<int, int>();
    public List<TraitMainModel> ableTraitList = new List<TraitMainModel>();

    public int reqLevel;
    public bool isAbleAwake;
    public List<CardModel> reqCardList;

    public ScriptManager scriptMan;
    public int tempId;

    // 대사 위치
    public float dialogue_scale;
    public float dialogue_pos;

    /// <summary>
    /// The list names the registered fields; the derived fields declared above, such as model,
    /// reqCardList, reqLevel and isAbleAwake, are not in it.
    /// </summary>
    public static void init()
    {
        setBeanFieldData("cardModel", typeof(CardModel),
            new List<string>() { "id", "type", "name1", "name2", "image", "cost", "grade", "cooltime", "req_awake", "cg1", "cg2", "is_relation", "desc", "desc2", "is_main", "buf_type", "buf_value", "able_trait", "trait_count", "base_trait", "dialogue_scale", "dialogue_pos" });
    }

    public int getCost()
    {
        return cost;
    }

    public string getArmyTypeStr()
    {
        ArmyModel armyModel = CardData.getArmyModel(id);
        return armyModel.type;
    }

    /// <summary>
    /// Non-army cards yield 0. Army cards look up the ArmyModel with the same id as this card and
    /// convert its type string with getIntByArmyType.
    /// </summary>
    public int getArmyType()
    {
        if (type == "army")
        {
            return getIntByArmyType(CardData.getArmyModel(id).type);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Maps sword through car to 1 to 7. "skill" and any unrecognised string, including null, fall
    /// to 0, so 0 means no numbered army type.
    /// </summary>
    public int getIntByArmyType(string armyType)
    {
        int rt;

        switch (armyType)
        {
            case "sword":
                rt = 1;
                break;
            case "horse":
                rt = 2;
                break;
            case "spear":
                rt = 3;
                break;
            case "bow":
                rt = 4;
                break;
            case "magic":
                rt = 5;
                break;
            case "shield":
                rt = 6;
                break;
            case "car":
                rt = 7;
                break;
            case "skill":
                rt = 0;
                break;
            default:
                rt = 0;
                break;
        }

        return rt;
    }

    /// <summary>
    /// Parses req_awake in the form "level|id*grade id*grade ...". For example, "30|101*3 102*4"
    /// gives reqLevel 30, reqCardList holding the CardData models for 101 and 102, and
    /// reqCardLevelDict {101:3, 102:4}. On null or empty input only isAbleAwake is cleared;
    /// reqLevel, reqCardList and reqCardLevelDict keep whatever a previous call left.
    /// </summary>
    public void procReqAwake()
    {
        if (req_awake == null || req_awake.Length <= 0)
        {
            isAbleAwake = false;
        }
        else
        {
            isAbleAwake = true;
            reqCardList = new List<CardModel>();
            // Clearing first lets the method run again without Dictionary.Add throwing on ids
            // already present. A card id repeated within one string still throws.
            reqCardLevelDict.Clear();

            // A '|' must be present and the text before it must be an integer; otherwise the
            // data1[1] index or int.Parse throws.
            string[] data1 = Regex.Split(req_awake, "[|]");
            reqLevel = int.Parse(data1[0]);
            string[] data2 = Regex.Split(data1[1], "[ ]");
            foreach (string data in data2)
            {
                // Each space-separated token must be "id*grade" with numeric parts. A missing '*'
                // throws on the index, and a double space yields an empty token that fails
                // int.Parse.
                string[] data3 = Regex.Split(data, "[*]");
                int reqCardId = int.Parse(data3[0]);
                int reqCardGrade = int.Parse(data3[1]);

                CardModel model = CardData.getModel(reqCardId);
                reqCardList.Add(model);
                reqCardLevelDict.Add(reqCardId, reqCardGrade);
            }
        }
    }

    /// <summary>
    /// Army cards take the image from their ArmyModel and ignore this.image. Every other type
    /// returns the stored image field.
    /// </summary>
    public string getImage(int awake = 0)
    {
        if (this.type == "army")
        {
            ArmyModel model = CardData.getArmyModel(this.id);
            return model.image;
        }
        else
        {
            return this.image;
        }

    }

    /// <summary>
    /// Returns the grade required of cardId for awakening. It returns 0 when the card is not a
    /// requirement or when procReqAwake has not filled the dictionary yet.
    /// </summary>
    public int getReqLevelByCard(int cardId)
    {
        if (reqCardLevelDict.ContainsKey(cardId))
        {
            return reqCardLevelDict[cardId];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Rebuilds ableTraitList from comma-separated trait category codes. For example, "3,5" adds
    /// getTraitMainByCategory(3) and then (5). The list is cleared first so repeated calls don't
    /// accumulate, and an empty able_trait leaves it empty.
    /// </summary>
    public void procAbleTait()
    {
        ableTraitList.Clear();
        if (able_trait == null || able_trait.Length <= 0)
        {
            return;
        }

        string[] data = Regex.Split(able_trait, "[,]");
        foreach (string traitCode in data)
        {
            int code = int.Parse(traitCode);
            TraitMainModel model = CardData.getTraitMainByCategory(code);
            ableTraitList.Add(model);
        }
    }
}
