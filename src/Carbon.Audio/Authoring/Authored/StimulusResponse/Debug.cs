/*
 * AssertAlways throws AssertionFailedException when its condition is false; NoInlining keeps it a
 * separate stack frame.
 */
using System.Runtime.CompilerServices;

namespace Carbon.Audio.Unity.StimulusResponse
{
    using Core;

    public static class Debug
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AssertAlways(bool condition)
        {
            AssertAndThrow.That(condition);
        }
    }
}
