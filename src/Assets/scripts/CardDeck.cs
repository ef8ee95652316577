/*
 * Deals a deck of one card per symbol and text from the end of a working list. Initialize builds
 * the full set and leaves the working list empty, Reset refills it in build order, Shuffle mixes
 * it in place and Pop takes the last card. Pop therefore returns null until Reset has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardDeck : MonoBehaviour
{
    private List<CardDef> allCards;
    private List<CardDef> cards;

    public void Initialize()
    {
        allCards = new List<CardDef>();
        foreach (string symbol in CardDef.Symbols)
        {
            for (int i = 0; i < CardDef.Texts.Length; i++)
            {
                // Values start at 2: Texts[0] gets 2 and Texts[1] gets 3.
                allCards.Add(new CardDef(CardDef.Texts[i], symbol, i + 2));
            }
        }
        cards = new List<CardDef>();
    }

    public void Reset()
    {
        cards = new List<CardDef>(allCards);
    }

    public void Shuffle(int seed)
    {
        // A seed of -99 uses UnityEngine.Random; any other seed gives the same order each time for
        // the same starting list.
        System.Random seeded = seed == -99 ? null : new System.Random(seed);
        for (int i = cards.Count - 1; i > 0; i--)
        {
            int j = seeded == null ? Random.Range(0, i + 1) : seeded.Next(i + 1);
            CardDef card = cards[i];
            cards[i] = cards[j];
            cards[j] = card;
        }
    }

    public CardDef Pop()
    {
        if (cards.Count == 0)
        {
            return null;
        }
        CardDef card = cards[cards.Count - 1];
        cards.RemoveAt(cards.Count - 1);
        return card;
    }
}
