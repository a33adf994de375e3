/*
 * Card descriptor built from a code string, a Card record or a bare id; it holds the target id,
 * level and upgrade values, and later gets a UI object.
 */
using UnityEngine;
using System;

public class DefenceCard
{
    public int targetId;
    public int level;
    public int reinforce;
    public int awake;
    public GameObject go;
    public GenGroup group;
    public bool isArmy;
    public bool isBoss;

    public DefenceCard(string[] code, GenGroup group)
    {
        this.group = group;
        // A first letter of 'A' or 'B' marks an army and 'B' also marks a boss, and the rest is
        // the id: "B12" gives targetId 12 with isArmy and isBoss true.
        isArmy = code[0][0] == 'A' || code[0][0] == 'B';
        isBoss = code[0][0] == 'B' ? true : false;
        targetId = int.Parse(code[0].Substring(1));
        level = int.Parse(code[1]);
    }

    public DefenceCard(Card card)
    {
        isArmy = card.model.type.Equals("army");
        targetId = card.card_id;
        level = card.level;
        reinforce = card.reinforce;
        awake = card.awake;
    }

    public DefenceCard(int id, int lv = 1, int rf = 0)
    {
        isArmy = true;
        targetId = id;
        level = lv;
        reinforce = rf;
        awake = 0;
    }
}
