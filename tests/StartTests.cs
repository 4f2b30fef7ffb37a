/*
 * Runs one full service lifecycle, started only by the AudioBootstrap component that TestHost
 * adds. The services are registered and set up, and an event posted on the 2D audio object is
 * playing after one frame. Destroying the host's root GameObject removes the services by the next
 * frame.
 */
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Services;
using Xunit;

namespace Carbon.Audio.Tests
{
    public class StartTests
    {
        [Fact]
        public void BootstrapSetsUpEveryServiceUpdatesThemEachFrameAndTearsThemDown()
        {
            var host = new TestHost();
            Assert.NotNull(host.Audio.ProjectData);
            Assert.Same(host.Audio, ServiceFacade.Get<IAudioService>());
            Assert.Equal(0, host.Speech.NumQueuedRequests);
            Assert.True(ServiceFacade.TryGet(out StimulusResponseService _));
            Assert.True(host.Audio.QueryNumRegisteredObjects() > 0);

            host.Audio.LoadBank("Main");
            host.Audio.PostEvent(new WwiseShortID("Play_Footstep"), host.Audio.AudioObject2D);
            // PostEvent only records the request. It becomes a playing event once a frame has run.
            Assert.True(host.Audio.HasRequestedEvents(host.Audio.AudioObject2D));
            host.Frames();
            Assert.Equal(1, host.Audio.AudioObject2D.NumPlayingEvents);

            // The destroy takes effect with the next frame, after which AudioService is no longer
            // in the facade.
            UnityEngine.Object.Destroy(host.Root);
            host.Frames();
            Assert.False(ServiceFacade.TryGet(out AudioService _));
            host.Dispose();
        }
    }
}
