/*
 * Covers the stimulus-response service and its pooled contexts inside a TestHost. A request
 * carries sender, subject and global StimulusContext objects reserved from a pool. Posting only
 * queues it, and the next frame or RespondToStimuli runs the matching responses. The contexts then
 * go back to the pool, which the tests see when reserving again yields the same instances. The
 * Response fixture logs when it answers and when it finishes, and a context's reference count
 * decides when it releases what it holds.
 */
using System.Collections.Generic;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Pooling;
using Carbon.Core.Services;
using Xunit;

namespace Carbon.Audio.Tests
{
    public class StimulusResponseTests
    {
        /// <summary>
        /// Answers only the stimulus named by its second argument, with a fixed priority. It logs
        /// the sender string read from the request's sender context, then logs when it finishes.
        /// </summary>
        private sealed class Response(string name, string stimulus, int priority, List<string> log) : IResponse
        {
            public Name Name => new Name(name);

            public WwiseShortID RespondsToStimulus => new WwiseShortID(stimulus);

            public int PriorityFor(StimulusRequest request) => priority;

            public void RespondTo(StimulusRequest request, StimulusResponseService srs)
            {
                request.SenderContext.TryGet(out string sender);
                log.Add($"{name} responds to {sender}");
            }

            public void OnFinished(StimulusRequest request, StimulusResponseService srs) => log.Add($"{name} finished");
        }

        /// <summary>
        /// Counts Release calls so a test can see when a context releases what it holds.
        /// </summary>
        private sealed class Releasable : IReleasable
        {
            public int Releases;

            public void Release() => ++Releases;
        }

        private static readonly WwiseShortID kGreet = new WwiseShortID("Greet");

        [Fact]
        public void TheNextFrameRunsThePostedStimulusResponsesByDescendingPriorityThenGivesTheContextsBack()
        {
            using var host = new TestHost();
            var srs = ServiceFacade.Get<StimulusResponseService>();
            var log = new List<string>();
            // Two responses to Greet with priorities 1 and 5, plus one to Flee that is expected
            // never to run.
            srs.Add(new Response("low", "Greet", 1, log));
            srs.Add(new Response("high", "Greet", 5, log));
            srs.Add(new Response("other", "Flee", 9, log));
            var sender = StimulusContext.Reserve();
            var subject = StimulusContext.Reserve();
            var global = StimulusContext.Reserve();
            sender.Add("hero");

            srs.Post(new StimulusRequest(kGreet, sender, subject, global));
            Assert.Empty(log);
            host.Frames();

            // The higher priority runs first, and each response finishes before the next one
            // responds.
            Assert.Equal(new[] { "high responds to hero", "high finished", "low responds to hero", "low finished" }, log);
            // The sender context was emptied when it was given back.
            Assert.True(sender.IsEmpty());
            // Reserving three times yields subject, global and sender, so all three went back to
            // the pool after the frame.
            Assert.Equal(new[] { subject, global, sender },
                         new[] { StimulusContext.Reserve(), StimulusContext.Reserve(), StimulusContext.Reserve() });
        }

        [Fact]
        public void ClearedAndUnansweredStimuliGiveTheirContextsBack()
        {
            using var host = new TestHost();
            var srs = ServiceFacade.Get<StimulusResponseService>();
            var log = new List<string>();
            var response = new Response("high", "Greet", 5, log);
            srs.Add(response);
            var context = StimulusContext.Reserve();

            // A single context fills all three slots. After ClearQueue, nothing answers, and the
            // context is back in the pool.
            srs.Post(new StimulusRequest(kGreet, context, context, context));
            srs.ClearQueue();
            srs.RespondToStimuli();
            Assert.Empty(log);
            Assert.Same(context, StimulusContext.Reserve());

            // Remove reports whether the response was registered.
            Assert.True(srs.Remove(response));
            Assert.False(srs.Remove(new Response("other", "Flee", 9, log)));
            // With no response left for Greet, the stimulus still gives its context back.
            // EmptyContext is accepted in the other slots.
            srs.Post(new StimulusRequest(kGreet, context, EmptyContext.Empty, EmptyContext.Empty));
            srs.RespondToStimuli();
            Assert.Empty(log);
            Assert.Same(context, StimulusContext.Reserve());
        }

        [Fact]
        public void TheLastReleaseReleasesHeldObjectsClearsHeldTagsAndReturnsToThePool()
        {
            using var host = new TestHost();
            var context = StimulusContext.Reserve();
            var releasable = new Releasable();
            var tags = new AudioTagCollection();
            tags.Push(new WwiseShortID("Mood"), new WwiseShortID("Calm"));
            context.Add("hero");
            context.Add(releasable);
            context.Add(tags);

            Assert.True(context.TryGet(out string name));
            Assert.Equal("hero", name);
            Assert.True(context.TryGet(out IReleasable held));
            Assert.Same(releasable, held);
            Assert.False(context.TryGet(out int _));
            Assert.True(context.TryGetTagForKey(new WwiseShortID("Mood"), out var tag));
            Assert.Equal(new WwiseShortID("Calm"), tag.Value);
            Assert.False(context.TryGetTagForKey(new WwiseShortID("Weather"), out _));

            // Two AddRef calls are matched by two Release calls, so the count reaches zero only on
            // the second Release. That release runs Release on the held object and clears the held
            // tags. A third Release fails with AssertionFailedException.
            context.AddRef();
            context.AddRef();
            context.Release();
            Assert.Equal((0, 1), (releasable.Releases, tags.Count));
            context.Release();
            Assert.Equal((1, 0), (releasable.Releases, tags.Count));
            Assert.Throws<AssertionFailedException>(context.Release);

            // The released context is the next one reserved, and it comes back empty.
            Assert.Same(context, StimulusContext.Reserve());
            Assert.True(context.IsEmpty());
        }

        [Fact]
        public void EmptyContextAnswersEmpty()
        {
            // EmptyContext ignores Add and answers every lookup as missing, returning
            // AudioTag.InvalidTag for tags.
            var empty = EmptyContext.Empty;
            empty.Add("hero");

            Assert.True(empty.IsEmpty());
            Assert.False(empty.TryGet(out string _));
            Assert.False(empty.TryGetTagForKey(new WwiseShortID("Mood"), out var tag));
            Assert.Equal(AudioTag.InvalidTag, tag);
        }

        /// <summary>
        /// Sender, Subject and Global map to the request's three contexts, and Speaker maps to the
        /// extra context passed to Stimulus. Each context holds its own index as an int, which
        /// shows which one was read.
        /// </summary>
        [Theory]
        [InlineData(ContextSlot.Sender, 0)]
        [InlineData(ContextSlot.Subject, 1)]
        [InlineData(ContextSlot.Global, 2)]
        [InlineData(ContextSlot.Speaker, 3)]
        public void AStimulusReadsEachSlotFromItsContext(ContextSlot slot, int index)
        {
            using var host = new TestHost();
            var contexts = new StimulusContext[4];
            for (var i = 0; i < contexts.Length; ++i)
            {
                contexts[i] = StimulusContext.Reserve();
                contexts[i].Add(i);
            }

            var stimulus = new Stimulus(new StimulusRequest(kGreet, contexts[0], contexts[1], contexts[2]), contexts[3]);

            Assert.Same(contexts[index], stimulus.GetContext(slot));
            Assert.True(stimulus.TryGetFromContext(slot, out int value));
            Assert.Equal(index, value);
        }
    }
}
