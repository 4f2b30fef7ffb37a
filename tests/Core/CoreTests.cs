/*
 * Exercises the core library through small private fixtures: a type ordered by rank for sorted
 * insertion, pooled and releasable types that count their callbacks, and a log service with a
 * player that binds to it through IUse<ILog>. Each fact builds its own objects and checks results
 * by order or by identity, because a pool must hand back the very instance that was given back to
 * it. The service-facade fact works on the static ServiceFacade and ends by tearing it down. The
 * pooled-object fact sets up a static per-type pool and ends by shutting it down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using Carbon.Core.Services;
using Xunit;

namespace Carbon.Audio.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Compares by Rank alone and never looks at Tag, so Tag shows which of several
        /// equal-ranked items went in first.
        /// </summary>
        private sealed class Ranked : IComparable<Ranked>
        {
            public int Rank;
            public string Tag;

            public int CompareTo(Ranked other) => Rank.CompareTo(other.Rank);
        }

        /// <summary>
        /// Counts the calls the pool base makes to OnReturnToPool, so the test can see that
        /// ReturnToPool goes through that hook.
        /// </summary>
        private sealed class Pooled : StaticallyPooledObjectBase<Pooled>
        {
            public int Returns;

            protected override void OnReturnToPool() => ++Returns;
        }

        /// <summary>
        /// Counts Release calls so a test can see whether a container released it, and how many
        /// times.
        /// </summary>
        private sealed class Releasable : IReleasable
        {
            public int Releases;

            public void Release() => ++Releases;
        }

        private interface ILog
        {
            List<string> Lines { get; }
        }

        /// <summary>
        /// The facade test registers it both as ILog and as itself. SetUp and TearDown write to the
        /// same Lines list that Player writes to, so that list records the relative order of both
        /// services.
        /// </summary>
        private sealed class Log : ILog, ISetUp
        {
            public List<string> Lines { get; } = new List<string>();

            public void SetUp() => Lines.Add("log up");

            public void TearDown() => Lines.Add("log down");
        }

        /// <summary>
        /// Every lifecycle method writes through Bound. SetUp, Update and TearDown would throw a
        /// NullReferenceException if the log were not bound before SetUp or were unbound before
        /// TearDown.
        /// </summary>
        private sealed class Player : IUse<ILog>, ISetUp, IUpdate
        {
            public ILog Bound;

            void IUse<ILog>.Bind(ILog service) => Bound = service;

            void IUse<ILog>.Unbind(ILog service) => Bound = null;

            public void SetUp() => Bound.Lines.Add("player up");

            public void TearDown() => Bound.Lines.Add("player down");

            public void Update() => Bound.Lines.Add("player update");
        }

        [Fact]
        public void CollectionInsertBinaryKeepsOrderWithEqualItemsAfterExistingOnes()
        {
            var items = new Collection<Ranked>();
            // Ranks 2,1,2,3,2,0 are tagged a to f. Sorted, this gives f(0), then b(1), then the
            // rank-2 items a, c, e in insertion order, then d(3). That is the "fbaced" asserted
            // below.
            foreach (var (rank, tag) in new[] { (2, "a"), (1, "b"), (2, "c"), (3, "d"), (2, "e"), (0, "f") })
            {
                items.InsertBinary(new Ranked { Rank = rank, Tag = tag });
            }

            Assert.Equal("fbaced", string.Concat(items.Select(item => item.Tag)));
        }

        [Fact]
        public void CollectionRemovesRangesAndMatchesAndAppendsOnlyOnce()
        {
            var items = new Collection<int>();
            items.AddRange(new[] { 0, 1, 2, 3, 4, 5, 6 });

            // With arguments 1 and 2, the items at indices 1 and 2 go, leaving 0,3,4,5,6.
            items.RemoveAtRange(1, 2);
            Assert.Equal(new[] { 0, 3, 4, 5, 6 }, items);
            // RemoveIf returns how many items it removed: 0, 4 and 6 are even, so 3.
            Assert.Equal(3, items.RemoveIf(item => item % 2 == 0));
            Assert.Equal(new[] { 3, 5 }, items);
            // AppendOnce returns false and adds nothing when the value is already present.
            Assert.False(items.AppendOnce(5));
            Assert.True(items.AppendOnce(7));
            Assert.Equal(new[] { 3, 5, 7 }, items);

            items.Clear();
            // Last on the cleared collection throws InvalidOperationException, which confirms that
            // Clear left it empty.
            Assert.Throws<InvalidOperationException>(() => items.Last());
        }

        [Fact]
        public void StackPoolReusesReleasedItemsAndGrowsWhenEmptyWithEitherConstructor()
        {
            // The two constructor orders are checked to behave alike. Each has an initial size of
            // 2, a factory, and a growth of 3, given once as a delegate and once as a value.
            var pools = new[]
            {
                new StackPool<object>(2, () => new object(), () => 3),
                new StackPool<object>(() => new object(), 2, 3),
            };
            foreach (var pool in pools)
            {
                // EnsurePopulated fills the pool to its initial size, so Count reports the 2 idle
                // items.
                pool.EnsurePopulated();
                Assert.Equal(2, pool.Count);

                // Return followed by Get, and Release followed by Reserve, each hand out the same
                // instance that was just given back.
                var item = pool.Reserve();
                pool.Return(item);
                Assert.Same(item, pool.Get());
                pool.Release(item);
                Assert.Same(item, pool.Reserve());

                // Now two items are out and none are idle. The next Reserve has to grow by 3, hand
                // one out and leave 2 idle, which the Count check confirms.
                pool.Reserve();
                Assert.Equal(0, pool.Count);
                Assert.NotNull(pool.Reserve());
                Assert.Equal(2, pool.Count);
            }

            // A pool with zero initial size and zero growth still hands out an item on Reserve.
            var noGrowth = new StackPool<object>(() => new object(), 0, 0);
            Assert.NotNull(noGrowth.Reserve());
        }

        [Fact]
        public void StaticallyPooledObjectReturnsThroughOnReturnToPoolAndIsReservedAgain()
        {
            // The pool is static per Pooled type, so this fact sets it up here and shuts it down
            // at the end.
            Pooled.InitializePool(1, 1);
            var pooled = Pooled.Reserve();

            pooled.ReturnToPool();
            Assert.Equal(1, pooled.Returns);
            Assert.Same(pooled, Pooled.Reserve());

            Pooled.ShutdownPool();
            // After ShutdownPool, Reserve throws NullReferenceException, so the pool must be
            // initialised again before further use.
            Assert.Throws<NullReferenceException>(() => Pooled.Reserve());
        }

        [Fact]
        public void ObjectPoolContainsAndListsOnlySpawnedItems()
        {
            var pool = new ObjectPool<Releasable>();
            pool.Init(() => new Releasable(), 1, 4);
            // Spawn and Create both count as spawned. After first is despawned, only second is
            // reported by Contains and All, and the next Spawn reuses first.
            var first = pool.Spawn();
            var second = pool.Create();

            pool.Despawn(first);
            Assert.False(pool.Contains(first));
            Assert.True(pool.Contains(second));
            Assert.Equal(new[] { second }, pool.All);
            Assert.Same(first, pool.Spawn());
        }

        [Fact]
        public void TypedObjectCollectionFindsByExactThenAssignableTypeAndAppliesToMatches()
        {
            // The second string replaces the first, which is why TryGet yields "second".
            var objects = new TypedObjectCollection(2);
            var releasable = new Releasable();
            objects.Set("first");
            objects.Set("second");
            // The object is stored under the interface, yet TryGet for the concrete Releasable
            // still finds it. A type with nothing assignable to it, such as Uri, returns false.
            objects.Set<IReleasable>(releasable);

            Assert.True(objects.TryGet(out string text));
            Assert.Equal("second", text);
            Assert.True(objects.TryGet(out Releasable concrete));
            Assert.Same(releasable, concrete);
            Assert.False(objects.TryGet(out Uri _));

            var scratchpad = new Collection<IReleasable>();
            // After Apply, Release has run once on the stored item and the scratchpad is empty
            // again.
            objects.Apply(scratchpad, item => item.Release());
            Assert.Equal(1, releasable.Releases);
            Assert.True(scratchpad.IsEmpty());
        }

        [Fact]
        public void ServiceFacadeBindsAndSetsUpDependenciesFirstAndTearsDownInReverse()
        {
            var player = new Player();
            var log = new Log();
            // The player is registered before the log it uses, and the log is registered twice.
            // Yet the expected lines show the log set up first and only once, with teardown in
            // reverse order.
            ServiceFacade.Register(player);
            ServiceFacade.Register<ILog>(log);
            ServiceFacade.Register(log);

            ServiceFacade.SetUp();
            Assert.Same(log, player.Bound);
            ServiceFacade.Update();
            ServiceFacade.TearDown();

            Assert.Equal(new[] { "log up", "player up", "player update", "player down", "log down" }, log.Lines);
            Assert.Null(player.Bound);
            // After TearDown the ILog registration is gone. Get reports the missing service with
            // an InvalidOperationException whose message names the requested type.
            var missing = Assert.Throws<InvalidOperationException>(() => ServiceFacade.Get<ILog>());
            Assert.Contains(nameof(ILog), missing.Message);
        }

        [Fact]
        public void EventSystemPublishesToSubscribersUntilUnsubscribed()
        {
            var events = new EventSystem();
            var received = new List<int>();
            // Fully qualified because the using System directive also brings in
            // System.EventHandler<T>.
            Carbon.Core.Events.EventHandler<int> handler = received.Add;
            events.Subscribe(handler);

            // Publishing a string reaches no int subscriber, and the 2 comes after Unsubscribe, so
            // only 1 arrives.
            events.Publish(1);
            events.Publish("other type");
            events.Unsubscribe(handler);
            events.Publish(2);

            Assert.Equal(new[] { 1 }, received);
        }

        [Fact]
        public void ConfigFloatVarGroupRaisesWithTheChangedVar()
        {
            // The group raises with the member var that changed. Setting music to 0.5 twice raises
            // once, so assigning an unchanged value raises nothing.
            var master = new ConfigFloatVar("master", 1f);
            var music = new ConfigFloatVar("music", 1f);
            var group = new ConfigFloatVarGroup(master, music);
            var changed = new List<ConfigFloatVar>();
            group.ActionIfChanged += changed.Add;

            music.Value = 0.5f;
            music.Value = 0.5f;

            Assert.Equal(new[] { music }, changed);
        }
    }
}
