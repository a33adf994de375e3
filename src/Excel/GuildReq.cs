/*
 * Guild request record registered under "guild_req", holding the target guild, the requesting
 * player, the sender name, a title and the send_at timestamp.
 */
using System.Collections.Generic;

class GuildReq : Bean
{
    public int id;
    public int guild_id;
    public int player_id;
    public string sender;
    public string title;
    public long send_at;

    public static void init()
    {
        setBeanFieldData("guild_req", typeof(GuildReq),
                    new List<string>() { "id", "guild_id", "player_id", "sender", "title", "send_at" });
    }

}
