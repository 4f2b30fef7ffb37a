// Stand-in for the Wwise Unity integration's AkSoundPosition (no Wwise assembly can be had here).
using UnityEngine;

public class AkSoundPosition
{
    public AkSoundPosition(Vector3 position, Vector3 forward)
    {
        Position = position;
        Forward = forward;
    }

    public Vector3 Position { get; }

    public Vector3 Forward { get; }
}
