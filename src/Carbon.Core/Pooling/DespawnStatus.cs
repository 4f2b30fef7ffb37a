/*
 * Whether a pooled audio object is in use; AudioObjectInternal.IsBound checks for Active.
 */
namespace Carbon.Core.Pooling
{
    public enum DespawnStatus
    {
        Active,
        Despawned
    }
}
