using System;

namespace Carbon.Audio.Unity
{
    public static class AudioExtensions
    {
        private const float kMinDb = -96f;

        /// <summary>
        /// A linear volume (0..1) in decibels, silence clamped to -96 dB.
        /// </summary>
        public static float DbFromLinearVolumeLevel(float linearVolumeLevel) =>
            linearVolumeLevel <= 0f ? kMinDb : Math.Max(kMinDb, 20f * MathF.Log10(linearVolumeLevel));
    }
}
