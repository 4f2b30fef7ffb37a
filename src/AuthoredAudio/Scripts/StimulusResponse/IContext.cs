/*
 * Reference-counted, releasable bag of values fetched by type that also answers audio tag lookups.
 */
namespace Carbon.Audio.Unity.StimulusResponse
{
    using Core.Pooling;

    public interface IContext : IReleasable, IAudioTagContainer
    {
        void AddRef();

        void Add<T>(T t);

        bool TryGet<T>(out T t);

        bool IsEmpty();
    }
}
