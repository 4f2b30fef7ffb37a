/*
 * Awake first fills the pools used by the speech and stimulus code. It then registers the audio
 * services, and the services they rely on, with ServiceFacade, and calls SetUp once after the last
 * registration. Each frame's Update is forwarded to ServiceFacade.Update. OnDestroy tears the
 * services down before shutting the stimulus-context and release-callback pools.
 */
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using Carbon.Core.Services;
using Carbon.Platform;
using Carbon.Platform.Shared;
using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The component Unity calls: builds, sets up, updates and tears down the audio services.
    /// </summary>
    [AddComponentMenu("Carbon/AudioBootstrap")]
    public class AudioBootstrap : MonoBehaviour
    {
        public void Awake()
        {
            // Runs before any service is constructed. The three speech pools take their sizes and
            // growth amounts from SpeechConstants, and the other two are initialised without
            // arguments.
            InitializePools();

            var settings = new AudioServiceSettings();
            ServiceFacade.Register(settings);
            ServiceFacade.Register(new WwiseInterface());
            ServiceFacade.Register<IAudioDatabaseKeyValuesReader>(new AudioDatabaseKeyValuesReader());
            // Each reader gets the selector its records are keyed by, and the event-properties
            // reader also gets their tags. Speech line sets are keyed by FileID rather than an ID.
            ServiceFacade.Register<IAudioDatabaseReader<AudioEventProperties>>(
                new AudioDatabaseReader<AudioEventProperties>(properties => properties.ID, properties => properties.Tags));
            ServiceFacade.Register<IAudioDatabaseReader<AudioEventCategory>>(new AudioDatabaseReader<AudioEventCategory>(category => category.ID));
            ServiceFacade.Register<IAudioDatabaseReader<SpeechEventProperties>>(new AudioDatabaseReader<SpeechEventProperties>(properties => properties.ID));
            ServiceFacade.Register<IAudioDatabaseReader<SpeechLineSet>>(new AudioDatabaseReader<SpeechLineSet>(lineSet => lineSet.FileID));
            ServiceFacade.Register(new WwiseProjectDataService());
            ServiceFacade.Register(new ExternalAudioSourcesMetadataService());
            ServiceFacade.Register(new WwiseNameService());
            ServiceFacade.Register<IEventSystem>(new EventSystem());
            ServiceFacade.Register<ILanguagePackService>(new LanguagePackService());
            ServiceFacade.Register<IBuildMonitorService>(new BuildMonitorService());
            ServiceFacade.Register(new SpawnPoolManager());

            // One instance registered twice, under its own type and under IAudioService, so both
            // lookups give the same object.
            var audioService = new AudioService();
            ServiceFacade.Register(audioService);
            ServiceFacade.Register<IAudioService>(audioService);
            ServiceFacade.Register(new SpeechService());
            ServiceFacade.Register(new StimulusResponseService());

            // Called once, after every service above is registered.
            ServiceFacade.SetUp();
        }

        public void Update()
        {
            ServiceFacade.Update();
        }

        public void OnDestroy()
        {
            // Teardown of the services comes before the two pools are shut.
            ServiceFacade.TearDown();
            StimulusContext.ShutdownPool();
            ReleaseObjectCallback.ShutdownPool();
        }

        private static void InitializePools()
        {
            SpeechObject.InitializePool(SpeechConstants.kSpeechObjectPoolSize, SpeechConstants.kSpeechObjectGrowthAmount);
            QueuedSpeechRequest.InitializePool(SpeechConstants.kQueuedSpeechRequestPoolSize, SpeechConstants.kQueuedSpeechRequestGrowthAmount);
            QueuedSpeechRequestCallback.InitializePool(SpeechConstants.kQueuedSpeechRequestCallbackPoolSize,
                                                       SpeechConstants.kQueuedSpeechRequestCallbackGrowthAmount);
            ReleaseObjectCallback.InitializePool();
            StimulusContext.InitializePool();
        }
    }
}
