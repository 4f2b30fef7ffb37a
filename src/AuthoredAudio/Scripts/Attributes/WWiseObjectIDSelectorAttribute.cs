/*
 * Editor-only property attribute for fields and properties, carrying a WwiseGuidType and a
 * DrawLabel flag; its uses vanish without UNITY_EDITOR.
 */
using System;
using System.Diagnostics;

namespace Carbon.Audio
{
    [Conditional("UNITY_EDITOR")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public sealed class WWiseObjectIDSelectorAttribute : UnityEngine.PropertyAttribute
    {
        public readonly WwiseGuidType GUIDType;

        public readonly bool DrawLabel;
    }
}
