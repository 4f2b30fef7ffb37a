/*
 * Serves the project's events and event categories by ID once SetUp has loaded both tables, using
 * file names from the bound AudioServiceSettings, so the settings and the category reader must be
 * bound before SetUp runs. Events come from a reader built here and keyed by each event's ID,
 * while the category reader is supplied through binding. Event lookups also ask the bound Wwise
 * interface about banks, so the answer depends on which banks are loaded at the time of the call.
 */
using Carbon.Core.Services;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// The Wwise project's events and event categories. An event is known while the bank that holds it is loaded.
    /// </summary>
    public class WwiseProjectDataService
    : ISetUp
    , IUse<AudioServiceSettings>
    , IUse<WwiseInterface>
    , IUse<IAudioDatabaseReader<AudioEventCategory>>
    {
        public sealed class EventTable
        {
            internal readonly AudioDatabaseReader<WwiseProjectEvent> Reader = new AudioDatabaseReader<WwiseProjectEvent>(projectEvent => projectEvent.ID);
            internal WwiseInterface WwiseInterface;

            public WwiseProjectEvent Find(WwiseShortID eventID)
            {
                var projectEvent = Reader.Find(eventID);
                // An event the reader knows but whose bank is not loaded is treated as unknown and
                // gives null, the same as an ID the reader lacks, so one ID can give null now and
                // an event after its bank loads.
                return projectEvent != null && WwiseInterface.IsBankLoaded(projectEvent.Bank) ? projectEvent : null;
            }
        }

        private AudioServiceSettings mSettings;

        public EventTable Events { get; } = new EventTable();

        public IAudioDatabaseReader<AudioEventCategory> EventCategories { get; private set; }

        void ISetUp.SetUp()
        {
            Events.Reader.LoadIfNotLoaded(mSettings.ProjectEventsFilename);
            EventCategories.LoadIfNotLoaded(mSettings.EventCategoriesFilename);
        }

        void ISetUp.TearDown()
        {
        }

        void IUse<AudioServiceSettings>.Bind(AudioServiceSettings service) => mSettings = service;

        void IUse<AudioServiceSettings>.Unbind(AudioServiceSettings service) => mSettings = null;

        void IUse<WwiseInterface>.Bind(WwiseInterface service) => Events.WwiseInterface = service;

        void IUse<WwiseInterface>.Unbind(WwiseInterface service) => Events.WwiseInterface = null;

        void IUse<IAudioDatabaseReader<AudioEventCategory>>.Bind(IAudioDatabaseReader<AudioEventCategory> service) => EventCategories = service;

        void IUse<IAudioDatabaseReader<AudioEventCategory>>.Unbind(IAudioDatabaseReader<AudioEventCategory> service) => EventCategories = null;
    }
}
