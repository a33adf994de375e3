/*
 * A card row from the "card" element, plus client-only fields that setData leaves alone. Every
 * call looks up by card_id in CardData: the model property, getArmyModel for army cards and
 * getTraitModel for trait ids. procTraitStr must run after trait_str is set before traitChkDic
 * reflects it.
 */
using System.Collections.Generic;

public class Card : Bean
{
    public int card_id;
    public int level;
    public int exp;
    public int prev_exp;
    public int next_exp;
    public int nnext_exp;
    public int old_exp;
    public int reinforce;
    public int up_cost;
    public int relation_level;
    public int relation_exp;
    public int relation_prev;
    public int relation_next;
    public int link;
    public int count;
    public int status;
    public int trait_type;
    public int trait1;
    public int trait2;
    public int trait3;
    public int trait4;
    public string trait_str;
    public int awake;
    public int is_fav;
    public string gacha;
    public int synthesis;
    public int syn_reward;

    // client side
    public int is_new;
    public int gacha_count;
    public Dictionary<int, TraitModel> traitChkDic = new Dictionary<int, TraitModel>();

    public CardModel model
    {
        // Nothing is cached; each read asks CardData again.
        get { return CardData.getModel(card_id); }
    }

    public static void init()
    {
        setBeanFieldData("card", typeof(Card),
            new List<string>() { "card_id", "level", "exp", "prev_exp", "next_exp", "nnext_exp", "old_exp", "reinforce", "up_cost"
                , "relation_level", "relation_exp", "relation_prev", "relation_next", "link", "count", "status", "trait_type"
                , "trait1", "trait2", "trait3", "trait4", "trait_str", "awake", "is_fav", "gacha", "synthesis", "syn_reward" });
    }

    // an awakened card is one grade up (CardData.getCardGrade: a card not held has its model's grade)
    public int getGrade()
    {
        // For example, model grade 3 with awake 1 gives 4.
        return model.grade + awake;
    }

    public string getImage()
    {
        return model.image;
    }

    public string getArmyType()
    {
        // Any other model type gives null without reaching getArmyModel.
        if (model.type == "army")
        {
            return CardData.getArmyModel(card_id).type;
        }
        return null;
    }

    // how many of this card are held
    public int getRealCount()
    {
        return count;
    }

    public RewardItem getRewardItem()
    {
        // Card id 105 gives "c105*1".
        return new RewardItem("c" + card_id + "*1");
    }

    // status: bit 0 = traits made, bit (idx + 1) = last slot idx unlocked
    public int getSatusLockInfo(int idx)
    {
        // With idx 2, status 9 (binary 1001) shifts right by 3 and gives 1, while status 5 (binary
        // 101) gives 0.
        return (status >> (idx + 1)) & 1;
    }

    // trait_str: the six chosen trait ids, comma separated
    public void procTraitStr()
    {
        traitChkDic.Clear();
        // A null trait_str gives no ids, so all six slots become null.
        string[] ids = (trait_str == null) ? new string[0] : trait_str.Split(',');
        for (int i = 0; i < 6; i++)
        {
            int id = 0;
            if (i < ids.Length)
            {
                // An entry that is not a number leaves id 0, so its slot is null; entries past the
                // sixth are ignored.
                int.TryParse(ids[i], out id);
            }
            // Keys 1 to 6 are always present, even when their value is null.
            traitChkDic[i + 1] = (id > 0) ? CardData.getTraitModel(id) : null;
        }
    }
}
