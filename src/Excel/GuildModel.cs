/*
 * Per-level guild table row registered under "guildModel": experience for the next level, member
 * count and image.
 */
using System.Collections.Generic;

class GuildModel : Bean
{
    public int level;
    public int next_exp;
    public int member_count;
    public string image;
        
    public static void init()
    {
        setBeanFieldData("guildModel", typeof(GuildModel),
                    new List<string>() { "level", "next_exp", "member_count", "image" });
    }
}
