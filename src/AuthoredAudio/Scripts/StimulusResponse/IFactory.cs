/*
 * Generic contract for anything that creates a T on request.
 */
namespace Carbon.Audio.Unity.StimulusResponse
{
    public interface IFactory<T>
    {
        T Create();
    }
}
