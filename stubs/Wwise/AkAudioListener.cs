// Stand-in for the Wwise Unity integration's AkAudioListener component (no Wwise assembly can be had here).
public class AkAudioListener : UnityEngine.MonoBehaviour
{
}
