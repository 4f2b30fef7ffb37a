/*
 * Predicate evaluated against a stimulus, together with its speaker and request contexts.
 */
namespace Carbon.Audio.Unity.StimulusResponse
{
    public interface ICondition
    {
        bool IsTrueFor(Stimulus stimulus);
    }
}
