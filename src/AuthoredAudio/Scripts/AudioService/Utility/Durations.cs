/*
 * Shared duration constants; ZeroFade passes a fade length of zero.
 */
namespace Carbon.Audio.Unity
{
    public static class Durations
    {
        public const int ZeroFade = 0;
    }
}
