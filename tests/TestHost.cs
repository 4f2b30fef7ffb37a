using System;
using Carbon.Audio.Unity;
using Carbon.Core.Services;
using StandIns;
using UnityEngine;

namespace Carbon.Audio.Tests
{
    /// <summary>
    /// Starts the audio services the way Unity does (a GameObject with the AudioBootstrap component) and runs frames.
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        public readonly GameObject Root;

        /// <summary>
        /// Static engine and host state is reset before the root is created, so a test never sees
        /// listeners, objects or connections left by an earlier one.
        /// </summary>
        public TestHost()
        {
            UnityHost.Reset();
            AkSoundEngine.Term();
            AkWaapiClient.Reset();
            Root = new GameObject("Audio");
            Root.AddComponent<AudioBootstrap>();
        }

        public AudioService Audio => ServiceFacade.Get<AudioService>();

        public AudioServiceSettings Settings => ServiceFacade.Get<AudioServiceSettings>();

        public SpeechService Speech => ServiceFacade.Get<SpeechService>();

        /// <summary>Runs frames: the player loop (which updates the services), then the sound engine's render.</summary>
        public void Frames(int count = 1, float deltaTime = 1f / 60f)
        {
            for (var i = 0; i < count; ++i)
            {
                // The player loop runs before the render so positions pushed by the services this
                // frame are what the engine hears.
                UnityHost.RunFrame(deltaTime);
                AkSoundEngine.RenderAudio();
            }
        }

        /// <summary>
        /// Destroys the root before resetting, so its components tear down against the live engine.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(Root);
            UnityHost.Reset();
            AkSoundEngine.Term();
            AkWaapiClient.Reset();
        }
    }
}
