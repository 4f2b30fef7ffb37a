/*
 * Pairs a stimulus request with the context of the speaker considering it, so a condition can read
 * any of four context slots through one value. The global, sender and subject slots come from the
 * request, the speaker slot from this struct. Equality and hashing look only at the request, which
 * itself compares by ID, so two stimuli with different speakers but the same request ID are equal.
 */
using System.Runtime.CompilerServices;

namespace Carbon.Audio.Unity.StimulusResponse
{
    public struct Stimulus : System.IEquatable<Stimulus>
    {
        private StimulusRequest mStimulusRequest;

        /// <summary>
        /// Kept apart from the request's three contexts because it belongs to whoever evaluates the
        /// stimulus, not to the sender.
        /// </summary>
        private IContext mSpeakerContext;

        public StimulusRequest StimulusRequest
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return mStimulusRequest; }
            [MethodImpl(MethodImplOptions.NoInlining)] private set { mStimulusRequest = value; }
        }

        public IContext SpeakerContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return mSpeakerContext; }
            [MethodImpl(MethodImplOptions.NoInlining)] private set { mSpeakerContext = value; }
        }

        /// <summary>
        /// Stores both values as given; unlike StimulusRequest's four-argument constructor, it
        /// calls no AddRef on the speaker context.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stimulus(StimulusRequest stimulusRequest, IContext speakerContext)
        {
            mStimulusRequest = stimulusRequest;
            mSpeakerContext = speakerContext;
        }

        /// <summary>
        /// The result is the chosen context's TryGet, so a slot holding EmptyContext.Empty always
        /// yields false with t set to default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetFromContext<T>(ContextSlot slot, out T t)
        {
            switch (slot)
            {
                case ContextSlot.Global:
                    {
                        return StimulusRequest.GlobalContext.TryGet(out t);
                    }
                case ContextSlot.Sender:
                    {
                        return StimulusRequest.SenderContext.TryGet(out t);
                    }
                case ContextSlot.Speaker:
                    {
                        return SpeakerContext.TryGet(out t);
                    }
                case ContextSlot.Subject:
                    {
                        return StimulusRequest.SubjectContext.TryGet(out t);
                    }
            }

            // Reached only for a slot value outside the four named members, e.g. a ContextSlot
            // cast from the int 7.
            t = default;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IContext GetContext(ContextSlot slot)
        {
            switch (slot)
            {
                case ContextSlot.Global:
                    {
                        return StimulusRequest.GlobalContext;
                    }
                case ContextSlot.Sender:
                    {
                        return StimulusRequest.SenderContext;
                    }
                case ContextSlot.Speaker:
                    {
                        return SpeakerContext;
                    }
                case ContextSlot.Subject:
                    {
                        return StimulusRequest.SubjectContext;
                    }
            }

            // A slot outside the four named members yields null, since IContext is a reference
            // type.
            return default;
        }

        /// <summary>
        /// Delegates to StimulusRequest's operator, which compares only IDs; SpeakerContext plays
        /// no part.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(Stimulus a, Stimulus b)
        {
            return a.StimulusRequest == b.StimulusRequest;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(Stimulus a, Stimulus b)
        {
            return a.StimulusRequest != b.StimulusRequest;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object o)
        {
            if (o is Stimulus s)
            {
                return Equals(s);
            }

            return false;
        }

        /// <summary>
        /// Matches the operators: requests with equal IDs make equal stimuli even when their
        /// speakers differ.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Stimulus o)
        {
            return o.StimulusRequest == StimulusRequest;
        }

        /// <summary>
        /// Hashes the request, and so only its ID, keeping hashing consistent with Equals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return StimulusRequest.GetHashCode();
        }
    }
}
