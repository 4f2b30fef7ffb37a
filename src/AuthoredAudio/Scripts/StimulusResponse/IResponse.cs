/*
 * Handler registered for one stimulus ID; the service ranks handlers by PriorityFor, then calls
 * RespondTo followed by OnFinished on each.
 */
namespace Carbon.Audio.Unity.StimulusResponse
{
    using Core;

    public interface IResponse
    {
        Name Name { get; }

        WwiseShortID RespondsToStimulus { get; }

        int PriorityFor(StimulusRequest stimulus);

        void RespondTo(StimulusRequest stimulus, StimulusResponseService srs);

        void OnFinished(StimulusRequest stimulus, StimulusResponseService srs);
    }
}
