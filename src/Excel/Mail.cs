/*
 * Mailbox entry registered under "mail". It holds title, sender, summary, detail and reward text,
 * the read and reward flags, the mail_at timestamp and is_op.
 */
using System.Collections.Generic;

public class Mail : Bean
{
    public int id;
    public int type;
    public string title;
    public string sender;
    public string summary;
    public string detail;
    public string reward;
    public int read_chk;
    public int is_reward;
    public int reward_chk;
    public long mail_at;
    public int is_op;

    public static void init()
    {
        setBeanFieldData("mail", typeof(Mail),
            new List<string>() {"id", "type", "title", "sender", "summary", "detail", "reward", "read_chk"
                , "is_reward", "reward_chk", "mail_at", "is_op" });
    }

}
