// Stand-in for Unity's UnityEngine.Color (no Unity assembly can be had here).
using System.Globalization;

namespace UnityEngine;

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public Color(float r, float g, float b) : this(r, g, b, 1f)
    {
    }

    public static Color green => new Color(0f, 1f, 0f, 1f);
    public static Color cyan => new Color(0f, 1f, 1f, 1f);
    public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
    public static Color red => new Color(1f, 0f, 0f, 1f);
    public static Color white => new Color(1f, 1f, 1f, 1f);

    // As Unity: equal when the difference, taken as a 4-vector, is below 1e-5 in length.
    public static bool operator ==(Color lhs, Color rhs)
    {
        float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
        return dr * dr + dg * dg + db * db + da * da < 1e-5f * 1e-5f;
    }

    public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);
    public override bool Equals(object other) => other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
    public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}
