/*
 * Wraps a drawn Card with its count for a gacha result. The getters read image, grade and name
 * from card.model.
 */
using UnityEngine;
using System;

class GachaCard
{
    public Card card;
    public int count;
    public int order;
    public int viewCardIdx;

    public GachaCard()
    {
    }

    public GachaCard(Card card, int count)
    {
        this.card = card;
        this.count = count;
        // Unity's integer Random.Range excludes the upper bound, so order falls between 0 and 14.
        this.order = UnityEngine.Random.Range(0, 15);
    }
    public string getImage()
    {
        return card.model.image;
    }
    public int getGrade()
    {
        return card.model.grade;
    }
    public string getName()
    {
        return card.model.name1;
    }
}
