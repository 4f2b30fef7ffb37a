namespace Carbon.Audio.Unity
{
    /// <summary>
    /// How long a posted event's instance lives: destroyed when it ends, or kept.
    /// </summary>
    public enum LifetimeType
    {
        Destroyable,
        Persistent
    }
}
