using System.Collections.Generic;
using UnityEngine;

// The 52-card deck the piles are dealt from.
public class CardDeck : MonoBehaviour
{
    private List<CardDef> allCards;
    private List<CardDef> cards;

    // Builds the 52 cards in a fixed order; the deck is empty until Reset.
    public void Initialize()
    {
        allCards = new List<CardDef>();
        foreach (string symbol in CardDef.Symbols)
        {
            for (int i = 0; i < CardDef.Texts.Length; i++)
            {
                allCards.Add(new CardDef(CardDef.Texts[i], symbol, i + 2));
            }
        }
        cards = new List<CardDef>();
    }

    // Puts all 52 cards back, in the fixed order.
    public void Reset()
    {
        cards = new List<CardDef>(allCards);
    }

    // Seed -99 shuffles at random; any other seed gives the same order every time.
    public void Shuffle(int seed)
    {
        System.Random seeded = seed == -99 ? null : new System.Random(seed);
        for (int i = cards.Count - 1; i > 0; i--)
        {
            int j = seeded == null ? Random.Range(0, i + 1) : seeded.Next(i + 1);
            CardDef card = cards[i];
            cards[i] = cards[j];
            cards[j] = card;
        }
    }

    // The next card, or null when the deck is empty.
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
