using System;

// One playing card. Saved with BinaryFormatter inside GameState, so it holds no engine objects.
[Serializable]
public class CardDef
{
    // Value is the index in Texts plus 2 (Ace high, 14).
    public static readonly string[] Texts = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
    // Suit is the index in Symbols: the order CardArtManager.setupSprite draws them (suit 0, 1, 2, 3 -> suit sprite 2, 0, 8, 3,
    // the suit sprites lying in the collection in alphabetical order: Clubs, Diamonds, Hearts, Spades).
    public static readonly string[] Symbols = { "Diamonds", "Clubs", "Spades", "Hearts" };

    public string Text;
    public string Symbol;
    public int Pattern;
    public int Suit;
    public int Value;
    public int Row = -99; // -99: not dealt to a row yet; -1: the bonus card; 0..2: bottom to top
    public string Pile;
    public bool revealed;
    public bool partOfHand;

    public CardDef(string text, string symbol, int pattern)
    {
        Text = text;
        Symbol = symbol;
        Pattern = pattern;
        Suit = Array.IndexOf(Symbols, symbol);
        Value = Array.IndexOf(Texts, text) + 2;
    }
}
