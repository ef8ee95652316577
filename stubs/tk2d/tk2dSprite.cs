// Stand-in for 2D Toolkit (tk2d): sprites that hold a sprite id, colour and sorting order (nothing is drawn),
// and the two cameras the scenes reference.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    // The sprite collection: each name gets one stable id, above the small raw ids the game passes directly.
    static readonly List<string> names = new List<string>();
    const int FirstNamedId = 100;

    [SerializeField] protected int _spriteId;
    [SerializeField] protected Color _color = Color.white;
    [SerializeField] protected int _sortingOrder;

    public int spriteId
    {
        get { return _spriteId; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public int SortingOrder
    {
        get { return _sortingOrder; }
        set { _sortingOrder = value; }
    }

    // The name the current sprite was chosen by; null for a raw id.
    public string CurrentSpriteName
    {
        get { int i = _spriteId - FirstNamedId; return i >= 0 && i < names.Count ? names[i] : null; }
    }

    public int GetSpriteIdByName(string name)
    {
        int i = names.IndexOf(name);
        if (i < 0)
        {
            names.Add(name);
            i = names.Count - 1;
        }
        return FirstNamedId + i;
    }

    public void SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
    }

    public bool SetSprite(string spriteName)
    {
        SetSprite(GetSpriteIdByName(spriteName));
        return true;
    }

    // Local bounds of a one-unit sprite.
    public Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dCamera : MonoBehaviour
{
}

public class tk2dCameraAnchor : MonoBehaviour
{
}

namespace tk2dRuntime.TileMap
{
    // Statistics.cs imports tk2dRuntime and tk2dRuntime.TileMap; a namespace only exists for another assembly if it holds a type.
    internal static class NamespaceMarker
    {
    }
}
