/*
 * An interface with one Release method, for objects that can be let go.
 */
namespace Carbon.Core.Pooling
{
    public interface IReleasable
    {
        void Release();
    }
}
