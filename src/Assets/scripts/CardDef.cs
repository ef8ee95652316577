using System;

// Saved with BinaryFormatter inside GameState, so it holds no engine objects.
[Serializable]
public class CardDef
{
    public static readonly string[] Texts = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
    // In the order of CardArtManager.setupSprite's suits.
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
