/*
 * Identifies a stimulus by WwiseShortID and carries three contexts: sender, subject and global.
 * The four-argument constructor takes one reference on each context, and copies of the struct
 * share those references, so together they need exactly one Release unless AddRef was called for
 * another holder. StimulusResponseService makes that Release after responding. Equality and
 * hashing use only Id, never the contexts.
 */
using System.Runtime.CompilerServices;

namespace Carbon.Audio.Unity.StimulusResponse
{
    using Core;

    public struct StimulusRequest : System.IEquatable<StimulusRequest>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static StimulusRequest()
        {
            // None uses the ID-only constructor, so all its contexts are EmptyContext.Empty and
            // releasing it does nothing.
            None = new StimulusRequest(WwiseShortID.None);
        }

        public static readonly StimulusRequest None;

        /// <summary>
        /// All three contexts must be non-null; each gets one AddRef, e.g. a fresh StimulusContext
        /// goes from 0 to 1 and returns to its pool when this request is released.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StimulusRequest(WwiseShortID id, IContext senderContext, IContext subjectContext, IContext globalContext)
        {
            Id = id;

            SenderContext = senderContext;
            GlobalContext = globalContext;
            SubjectContext = subjectContext;

            senderContext.AddRef();
            globalContext.AddRef();
            subjectContext.AddRef();
        }

        /// <summary>
        /// Takes no references, since EmptyContext ignores reference counting; Release on the
        /// result is a no-op.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StimulusRequest(WwiseShortID id)
        {
            Id = id;

            SenderContext = EmptyContext.Empty;
            GlobalContext = EmptyContext.Empty;
            SubjectContext = EmptyContext.Empty;
        }

        /// <summary>
        /// Call once for each extra holder that will later call Release, such as a copy kept beyond
        /// the service's own release.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRef()
        {
            SenderContext.AddRef();
            GlobalContext.AddRef();
            SubjectContext.AddRef();
        }

        /// <summary>
        /// Drops one reference from each context; one context passed in two slots is released
        /// twice, matching its two AddRef calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Release()
        {
            SenderContext.Release();
            GlobalContext.Release();
            SubjectContext.Release();
        }

        /// <summary>
        /// Writable, unlike the contexts, and the sole basis of equality and hashing.
        /// </summary>
        public WwiseShortID Id;

        public readonly IContext SenderContext;
        public readonly IContext GlobalContext;
        public readonly IContext SubjectContext;

        /// <summary>
        /// Two requests with the same Id but different contexts compare equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(StimulusRequest a, StimulusRequest b)
        {
            return a.Id == b.Id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(StimulusRequest a, StimulusRequest b)
        {
            return a.Id != b.Id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object o)
        {
            if (o is StimulusRequest s)
            {
                return Equals(s);
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(StimulusRequest o)
        {
            return o.Id == Id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
