using System.Runtime.CompilerServices;
namespace Carbon.Audio.Unity {
public partial class VirtualAudioListener
{
  private bool mFollowing;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LateUpdate() {
    if (this.mFollowing) {
      this.mGlobalAudioListener.MoveTo(this.CalcTargetPosition());
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void HandleFollow() {
    this.mFollowing = true;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void ClearFollow() {
    this.mFollowing = false;
  }
}
}
