/*
 * Guild member record registered under "player_guild"; getPlayerImage resolves the member's main
 * card to an image name.
 */
using System.Collections.Generic;

class PlayerGuild : Bean
{
    public int player_id;
    public int guild_id;
    public int player_level;
    public string player_name;
    public int grade;
    public int contribution;
    public long join_at;
    public long last_login_at;
    public int player_main;
    public long open_banquet_at;

    public static void init()
    {
        setBeanFieldData("player_guild", typeof(PlayerGuild),
                    new List<string>() { "player_id", "guild_id", "player_level", "player_name","player_main", "grade"
                        , "contribution", "join_at", "last_login_at", "open_banquet_at" });
    }

    /// <summary>
    /// player_main is a card id. A value of 0 or less, or an id that CardData.getModel does not
    /// find, returns a fixed fallback image name. Otherwise it returns the card's getImage result,
    /// which for army cards comes from the ArmyModel.
    /// </summary>
    public string getPlayerImage()
    {
        if (this.player_main <= 0)
        {
            return "s4_jwajwa";
        }
        else
        {
            CardModel card = CardData.getModel(this.player_main);
            if (card == null)
            {
                return "s4_jwajwa";
            }
            return card.getImage(0);
        }
    }
}
