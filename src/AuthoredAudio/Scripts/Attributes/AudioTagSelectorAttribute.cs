/*
 * Editor-only property attribute for fields and properties; because of Conditional, its uses
 * survive only where UNITY_EDITOR is defined.
 */
using System;
using System.Diagnostics;

namespace Carbon.Audio
{
    [Conditional("UNITY_EDITOR")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public sealed class AudioTagSelectorAttribute : UnityEngine.PropertyAttribute
    {
        public readonly WwiseShortID RestrictToKey;
    }
}
