using UnityEngine;

namespace Library.Scripts.UI
{
    public interface IParentColor
    {
        Color color { get; }
        HSBColor hsbColor { get; }
        ParentColorEvent parentColorEvent { get; }
    }
}
