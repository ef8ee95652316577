namespace Library.Scripts.Utils
{
    // The tournament medals; Combined stands for all three.
    public enum MedalType
    {
        Gold,
        Silver,
        Bronze,
        Combined
    }
}
