/*
 * Queues stimulus requests and, on each update, hands them to the responses registered for their
 * ID. Post only enqueues; RespondToStimuli drains the queue in arrival order, sorts the matching
 * responses by descending priority, calls RespondTo then OnFinished on each, and releases the
 * request. SetUp must run before Post, Add, Remove or RespondToStimuli, since it creates the
 * queue, the response registry and the scratchpad. Responses are grouped in one list per stimulus
 * ID.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Carbon.Audio.Unity.StimulusResponse
{
    using Core;
    using Core.Collections;
    using Core.Services;

    public class StimulusResponseService : ISetUp, IUpdate
    {
        public const int kAlwaysRespond = -1;

        private const int kExpectedMaxStimuli = 128;

        private const int kExpectedMaxResponses = 128;

        private Queue<StimulusRequest> mStimuli;

        /// <summary>
        /// One list per stimulus ID, created on first Add and kept even after Remove empties it.
        /// </summary>
        private Dictionary<WwiseShortID, Collection<IResponse>> mResponses;

        /// <summary>
        /// Registered responses are copied here before sorting, so their registered order is
        /// unchanged and Add or Remove during a response does not disturb the running loop.
        /// </summary>
        private Collection<IResponse> mResponsesScratchpad;

        /// <summary>
        /// The queue takes over the request's context references until it is processed or
        /// ClearQueue runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Post(StimulusRequest stimulus)
        {
            mStimuli.Enqueue(stimulus);
        }

        /// <summary>
        /// Releases each queued request before dropping it, so its pooled contexts go back to their
        /// pool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearQueue()
        {
            foreach (StimulusRequest stimulus in mStimuli)
            {
                stimulus.Release();
            }

            mStimuli.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(IResponse response)
        {
            // The first response for an ID creates that ID's list with capacity 128.
            if (false == mResponses.TryGetValue(response.RespondsToStimulus, out Collection<IResponse> responses))
            {
                responses = new Collection<IResponse>(kExpectedMaxResponses);
                mResponses.Add(response.RespondsToStimulus, responses);
            }

            responses.Add(response);
        }

        /// <summary>
        /// Returns false when no list exists for the response's ID, otherwise the result of that
        /// list's Remove.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(IResponse response)
        {
            return mResponses.TryGetValue(response.RespondsToStimulus, out Collection<IResponse> responses)
                ? responses.Remove(response)
                : false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RespondToStimuli()
        {
            // Stimuli that responses Post during this loop are handled in the same call, since the
            // loop runs until the queue is empty.
            while (mStimuli.Count > 0)
            {
                StimulusRequest stimulus = mStimuli.Dequeue();
                // On a miss responses is left null, which the check below must reject before
                // reading Count.
                mResponses.TryGetValue(stimulus.Id, out Collection<IResponse> responses);

                if (responses.IsValid() && responses.Count > 0)
                {
                    mResponsesScratchpad.Clear();
                    mResponsesScratchpad.AddRange(responses);

                    // The comparison is negated so higher priorities run first, e.g. priorities 5,
                    // -1 and 10 run in the order 10, 5, -1.
                    mResponsesScratchpad.Sort((a, b) =>
                    {
                        return -a.PriorityFor(stimulus).CompareTo(b.PriorityFor(stimulus));
                    });

                    // Each response finishes, with OnFinished right after its RespondTo, before
                    // the next one starts.
                    foreach (IResponse response in mResponsesScratchpad)
                    {
                        response.RespondTo(stimulus, this);
                        response.OnFinished(stimulus, this);
                    }
                }

                // Released whether or not any response matched, so an unhandled request still
                // frees its contexts.
                stimulus.Release();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUpdate.Update()
        {
            RespondToStimuli();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.SetUp()
        {
            // Recreates the queue and scratchpad but keeps an existing registry, so responses
            // added before a repeated SetUp remain registered.
            mStimuli = new Queue<StimulusRequest>(kExpectedMaxStimuli);
            mResponses ??= new Dictionary<WwiseShortID, Collection<IResponse>>();
            mResponsesScratchpad = new Collection<IResponse>(kExpectedMaxStimuli);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.TearDown() { }
    }
}
