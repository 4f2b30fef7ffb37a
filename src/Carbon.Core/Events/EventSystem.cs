/*
 * Routes published values to the handlers subscribed for exactly the same static type T, calling
 * them in subscription order. Publishing a type with no subscribers does nothing. A handler
 * subscribed twice runs twice, and one Unsubscribe removes a single copy of it.
 */
using System;
using System.Collections.Generic;

namespace Carbon.Core.Events
{
    public delegate void EventHandler<T>(T ev);

    public interface IEventSystem
    {
        void Subscribe<T>(EventHandler<T> handler);

        void Unsubscribe<T>(EventHandler<T> handler);

        void Publish<T>(T ev);
    }

    public class EventSystem : IEventSystem
    {
        private readonly Dictionary<Type, List<Delegate>> mHandlers = new Dictionary<Type, List<Delegate>>();

        public void Subscribe<T>(EventHandler<T> handler)
        {
            // The list for a type is created on its first subscription and kept afterwards, even
            // once it is empty.
            if (!mHandlers.TryGetValue(typeof(T), out var handlers))
            {
                handlers = new List<Delegate>();
                mHandlers[typeof(T)] = handlers;
            }

            handlers.Add(handler);
        }

        public void Unsubscribe<T>(EventHandler<T> handler)
        {
            if (mHandlers.TryGetValue(typeof(T), out var handlers))
            {
                handlers.Remove(handler);
            }
        }

        public void Publish<T>(T ev)
        {
            if (mHandlers.TryGetValue(typeof(T), out var handlers))
            {
                // A snapshot, so handlers may subscribe or unsubscribe while it runs.
                foreach (var handler in handlers.ToArray())
                {
                    ((EventHandler<T>)handler)(ev);
                }
            }
        }
    }
}
