/*
 * Sets the audio service's listener position, looking the service up through the facade on each
 * call.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Services;
using UnityEngine;
namespace Carbon.Audio.Unity {
public class GlobalAudioListener : MonoBehaviour
{
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void MoveTo(Vector3 position) {
    ServiceFacade.Get<IAudioService>().Listener.Position = position;
  }
}
}
