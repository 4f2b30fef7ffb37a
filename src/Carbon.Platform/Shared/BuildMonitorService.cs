/*
 * Publishes build-batch completion through an interface that only allows subscribing;
 * CompleteBatch raises it for the current subscribers.
 */
using System;

namespace Carbon.Platform.Shared
{
    public interface IBuildMonitorService
    {
        event Action BatchOnBuildCompleted;
    }

    public class BuildMonitorService : IBuildMonitorService
    {
        public event Action BatchOnBuildCompleted;

        public void CompleteBatch() => BatchOnBuildCompleted?.Invoke();
    }
}
