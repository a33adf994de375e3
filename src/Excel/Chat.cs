/*
 * Chat line record registered under "chat"; getCardMsg turns a card-acquisition message into
 * localized display text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

class Chat : Bean
{
    public int idx;
    public int player_id;
    public string name;
    public int grade;
    public int type;
    public string msg;

    public static void init()
    {
        setBeanFieldData("chat", typeof(Chat),
                    new List<string>() { "idx", "player_id", "name", "grade"
                        , "type", "msg" });
    }

    /// <summary>
    /// msg must look like "source_cardId", for example "gacha_1203". The source picks one of four
    /// localized labels, the card's name is formatted by its grade, and the sender name is wrapped
    /// in a color tag; all three then fill the detail template. An unknown source leaves the label
    /// null, and a missing '_' or a non-numeric id throws.
    /// </summary>
    public string getCardMsg()
    {
        string[] data1 = Regex.Split(msg, "[_]");

        string msg1 = null;
        string msg2 = null;
        string msg3 = null;

        if (data1[0].Equals("tower"))
        {
            msg2 = L.get("ID_PAGE_COMMON_MSG_CARD_GET_TYPE_TOWER");
        }
        else if (data1[0].Equals("shop"))
        {
            msg2 = L.get("ID_PAGE_COMMON_MSG_CARD_GET_TYPE_SHOP");
        }
        else if (data1[0].Equals("gacha"))
        {
            msg2 = L.get("ID_PAGE_COMMON_MSG_CARD_GET_TYPE_GACHA");
        }
        else if (data1[0].Equals("synthesis"))
        {
            msg2 = L.get("ID_PAGE_COMMON_MSG_CARD_GET_TYPE_SYNTHESIS");
        }

        int cardId = int.Parse(data1[1]);
        CardModel card = CardData.getModel(cardId);
        msg3 = ConstMsg.getCardNameByGrade(card.name1, card.grade);

        string msg4 = "<color=#041a49>" + name + "</color>";

        msg1 = L.get("ID_PAGE_COMMON_MSG_CARD_GET_MSG_DETAIL_MAIN", msg4, msg2, msg3);
        return msg1;
    }
}
