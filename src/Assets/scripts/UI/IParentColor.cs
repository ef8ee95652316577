namespace Library.Scripts.UI
{
    /// <summary>
    /// Exposes a read-only HSBColor; each implementer decides where it comes from.
    /// </summary>
    public interface IParentColor
    {
        HSBColor hsbColor { get; }
    }
}
