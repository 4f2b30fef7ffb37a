using System.Runtime.CompilerServices;
namespace Carbon.Audio.Unity {
public partial class VirtualAudioListener
{
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LateUpdate() {
    HandleFollow();
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void HandleFollow() {
    this.mGlobalAudioListener.MoveTo(this.CalcTargetPosition());
  }

  // Following is LateUpdate, which stops while the component is disabled: nothing else to let go.
  [MethodImpl(MethodImplOptions.NoInlining)]
  private void ClearFollow() {
  }
}
}
