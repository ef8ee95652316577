// Stand-in for the community script HSBColor (Unify wiki): a colour as hue, saturation, brightness and alpha, all 0..1.
using System;
using UnityEngine;

/// <summary>
/// Only the Color constructor and ToColor are here; the wiki script also has constructors taking
/// the components, plus FromColor and Lerp.
/// </summary>
[Serializable]
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(Color col)
    {
        float max = Math.Max(col.r, Math.Max(col.g, col.b));
        float d = max - Math.Min(col.r, Math.Min(col.g, col.b));
        h = 0f;
        if (d > 0f)
        {
            if (max == col.r)
            {
                h = (col.g - col.b) / d + (col.g < col.b ? 6f : 0f);
            }
            else if (max == col.g)
            {
                h = (col.b - col.r) / d + 2f;
            }
            else
            {
                h = (col.r - col.g) / d + 4f;
            }
            h /= 6f;
        }
        s = max > 0f ? d / max : 0f;
        b = max;
        a = col.a;
    }

    public Color ToColor()
    {
        float h6 = (h - (float)Math.Floor(h)) * 6f;
        int i = (int)h6 % 6;
        float f = h6 - (int)h6;
        float p = b * (1f - s), q = b * (1f - s * f), t = b * (1f - s * (1f - f));
        switch (i)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}
