using UnityEngine;

namespace Library.Scripts.UI
{
    // A colour source that ChildColor components follow.
    public interface IParentColor
    {
        Color color { get; }
        HSBColor hsbColor { get; }
        ParentColorEvent parentColorEvent { get; }
    }
}
