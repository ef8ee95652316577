/*
 * Medal kinds; Gold is 0, so it is the default value.
 */
namespace Library.Scripts.Utils
{
    public enum MedalType
    {
        Gold,
        Silver,
        Bronze,
        Combined
    }
}
