// Stand-in for Unity's UnityEngine.Matrix4x4 (no Unity assembly can be had here).
using System;

namespace UnityEngine;

public struct Matrix4x4
{
    public float m00, m10, m20, m30;
    public float m01, m11, m21, m31;
    public float m02, m12, m22, m32;
    public float m03, m13, m23, m33;

    public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

    /// <summary>
    /// Exact per-element comparison here, whereas Unity's == compares the four columns as Vector4
    /// values, which tolerates tiny differences.
    /// </summary>
    public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs) => lhs.Equals(rhs);
    public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs) => !lhs.Equals(rhs);

    public override bool Equals(object other)
    {
        return other is Matrix4x4 m
            && m00 == m.m00 && m10 == m.m10 && m20 == m.m20 && m30 == m.m30
            && m01 == m.m01 && m11 == m.m11 && m21 == m.m21 && m31 == m.m31
            && m02 == m.m02 && m12 == m.m12 && m22 == m.m22 && m32 == m.m32
            && m03 == m.m03 && m13 == m.m13 && m23 == m.m23 && m33 == m.m33;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(HashCode.Combine(m00, m10, m20, m30), HashCode.Combine(m01, m11, m21, m31),
            HashCode.Combine(m02, m12, m22, m32), HashCode.Combine(m03, m13, m23, m33));
    }
}
