/*
 * Three play modes; None is zero, so default(PlayFlags) is None.
 */
namespace Carbon.Audio.Unity
{
    public enum PlayFlags
    {
        None,
        Interrupt,
        Transfer
    }
}
