/*
 * Runs a card deck as static state split across three stores: the visible hand slots, a fixed ring
 * of reserve entries, and a queue of cards waiting to fill emptied slots. setDeck must run first,
 * because it builds every store and splits the given cards among them. playHand spends money and
 * empties a slot, moves one reserve card into the queue and parks the played card in its place.
 * update then refills one emptied slot per REFILL_TIME from that queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DefenceDeck
{
    private static Dictionary<int, DefenceCard> entry;
    private static Queue<int> emptyQ;
    private static int entryCount;
    private static int nextCardNum;
    public static Dictionary<int, DefenceCard> hand = null;
    public static Queue<DefenceCard> q;
    private static float timer;
    private const float REFILL_TIME = 1.0f;

    /// <summary>
    /// Outside the tutorial the caller's list is shuffled in place with a Fisher–Yates pass, so its
    /// order changes; tutorial decks keep the order they were given.
    /// </summary>
    public static void setDeck(List<DefenceCard> cards)
    {
        if (!InterDefence.isTutorial)
        {
            var rand = new System.Random();
            int count = cards.Count;
            while (count > 1)
            {
                count--;
                int value = rand.Next(count + 1);
                var tcd = cards[value];
                cards[value] = cards[count];
                cards[count] = tcd;
            }
        }

        hand = new Dictionary<int, DefenceCard>();
        entry = new Dictionary<int, DefenceCard>();
        q = new Queue<DefenceCard>();
        emptyQ = new Queue<int>();
        int fixedCardCount = cards.Count;
        int handCount = fixedCardCount - 2;
        nextCardNum = 0;
        if (handCount > 5) handCount = 5;
        // The hand gets up to five cards but leaves at least two outside it; the last card seeds
        // the queue and the cards in between become reserve entries. With 8 cards, handCount is 6
        // capped to 5, entryCount is 8-1-5=2, indices 5 and 6 become entries 0 and 1, and index 7
        // is queued.
        entryCount = fixedCardCount - 1 - handCount;
        for (int i = 0; i < fixedCardCount; i++)
        {
            if (i < handCount) hand.Add(i, cards[i]);
            else if (i < fixedCardCount - 1) entry.Add(i - handCount, cards[i]);
            else q.Enqueue(cards[i]);
        }
    }

    public static DefenceCard playHand(int idx)
    {
        if (!hand.ContainsKey(idx)) return null;
        DefenceCard a = hand[idx];
        if (a == null) return null;
        // A locked card (one still fading out after play, or not yet unlocked) cannot be played.
        if(a.go.GetComponent<DefenceCardObject>().getLockState()) return null;
        if (InterDefence.isTutorial && DefenceMain.state == DefenceMain.DefenceState.TutorialPause)
        {
            if (DTutorialControl.checkTutorialUseCard(a.targetId))
            {
                DTutorialControl.tutorialAction(DTutorialControl.ActionType.UseCard, a.targetId);
            }
            else
            {
                return null;
            }
        }
        int cost = CardData.getModel(a.targetId).cost;
        // On failure the card shakes and an error sound plays, and no money is taken.
        if (DefenceMain.base1.money < cost || DefenceMain.isMaxObjectNum())
        {
            iTween.ShakePosition(a.go, new Vector3(5f, 0, 0), 0.5f);
            SoundManager.playDefenceEffect(SoundManager.Ch.UI, "error_001");
            return null;
        }

        DefenceMain.base1.money -= cost;
        hand[idx] = null;
        a.go.GetComponent<DefenceCardObject>().fadeChild(0, 0.2f);
        // The slot is marked empty, the next reserve card in rotation goes to the queue, and the
        // played card takes that reserve place, so it comes back later. Each play adds one slot to
        // emptyQ and one card to q, and each refill removes one of each, so within these methods q
        // stays one card ahead of emptyQ.
        emptyQ.Enqueue(idx);
        int temp = nextCardNum % entryCount;
        q.Enqueue(entry[temp]);
        entry[temp] = a;
        nextCardNum++;
        return a;
    }

    public static void update(float time)
    {
        // The timer counts down only while positive, so after a quiet spell the first emptied slot
        // refills on the next update, and later ones wait REFILL_TIME each.
        if (timer > 0) timer -= time;
        if (emptyQ.Count == 0) return;
        if (timer <= 0)
        {
            int request = emptyQ.Dequeue();
            DefenceCard nextCard = q.Dequeue();
            DefenceUI.fillHand(request, nextCard);
            hand[request] = nextCard;
            timer = REFILL_TIME;
        }
    }

    public static void refreshCard()
    {
        var enumer = hand.Values.GetEnumerator();
        while(enumer.MoveNext()) {
            var card = enumer.Current;
            // Slots emptied by playHand and not yet refilled hold null.
            if (card == null) continue;
            card.go.GetComponent<DefenceCardObject>().checkCooltime();
        }
    }
}
