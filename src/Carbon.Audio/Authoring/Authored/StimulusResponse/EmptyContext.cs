/*
 * Null-object IContext shared through the static Empty instance: AddRef, Release and Add do
 * nothing, and every lookup fails with a default value. StimulusRequest's ID-only constructor
 * fills all three context slots with this instance, so AddRef or Release on such a request touches
 * no pool and needs no matching call.
 */
using System.Runtime.CompilerServices;

namespace Carbon.Audio.Unity.StimulusResponse
{
    using Core;

    public class EmptyContext : IContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static EmptyContext()
        {
            Empty = new EmptyContext();
        }

        public static readonly EmptyContext Empty;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRef() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Release() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add<T>(T t) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGet<T>(out T t)
        {
            t = default;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEmpty()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetTagForKey(WwiseShortID tagKey, out AudioTag tag)
        {
            tag = default;
            return false;
        }
    }
}
