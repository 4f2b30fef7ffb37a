/*
 * Keeps a GlobalAudioListener on the same GameObject and computes two points for it. The follow
 * point is the follow object's position plus an offset, or this object's own position when there
 * is no follow object. The target point falls back to the follow point. Awake adds the listener if
 * it is missing and moves it to the target point, OnEnable and OnDisable call HandleFollow and
 * ClearFollow, and the gizmos draw both points in the editor.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
namespace Carbon.Audio.Unity {
[AddComponentMenu("Carbon/VirtualAudioListener")]
public partial class VirtualAudioListener : MonoBehaviour
{
  private static readonly Color sFollowColor = Color.green;
  private static readonly Color sTargetColor = Color.cyan;
  private static readonly Color sLineColor = Color.yellow;

  private const float kGizmoSphereScale = .25f;

  public GameObject follow;
  public Vector3 offsetFromFollow;
  public GameObject target;

  private GlobalAudioListener mGlobalAudioListener;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool HasFollow() {
    return this.follow != null;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool HasTarget()
  {
    return this.target != null;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Awake() {
    if (this.gameObject.GetComponent< GlobalAudioListener >() == null) {
      this.gameObject.AddComponent< GlobalAudioListener >();
    }
    // Fetched after the optional add, so both paths end with the component in hand.
    this.mGlobalAudioListener = this.gameObject.GetComponent< GlobalAudioListener >();
    this.mGlobalAudioListener.MoveTo(this.CalcTargetPosition());
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void OnEnable() {
    HandleFollow();
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void OnDisable() {
    ClearFollow();
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void OnDrawGizmos()
  {
    if (follow != null) {
      Gizmos.color = VirtualAudioListener.sFollowColor;
      Gizmos.DrawWireSphere(CalcFollowPosition(),
                            VirtualAudioListener.kGizmoSphereScale);
      // The green line runs from this object to its follow point.
      Gizmos.DrawLine(transform.position, CalcFollowPosition());
    }

    // Unity's bool conversion is false for a missing or destroyed object.
    if (target) {
      Gizmos.color = VirtualAudioListener.sTargetColor;
      Gizmos.DrawWireSphere(CalcTargetPosition(),
                            VirtualAudioListener.kGizmoSphereScale);
    }

    if (follow != null && target != null) {
      Gizmos.color = VirtualAudioListener.sLineColor;
      Gizmos.DrawLine(CalcFollowPosition(),
                      CalcTargetPosition());
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public Vector3 CalcFollowPosition()
  {
    if (HasFollow()) {
      return follow.transform.position + offsetFromFollow;
    }

    return transform.position;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public Vector3 CalcTargetPosition()
  {
    if (HasTarget()) {
      return target.transform.position;
    }
    // Without a target the listener aims at the follow point, which itself falls back to this
    // object's position.
    return CalcFollowPosition();
  }
}
}
