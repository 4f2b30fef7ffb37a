namespace Carbon.Audio
{
    /// <summary>
    /// The kind of Wwise object a GUID selector picks.
    /// </summary>
    public enum WwiseGuidType
    {
        None,
        Event,
        Bank,
        Switch,
        State,
        Parameter
    }
}
