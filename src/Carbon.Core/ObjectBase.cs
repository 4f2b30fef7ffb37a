namespace Carbon.Core
{
    // Base of asset-like objects.
    public abstract class ObjectBase
    {
        public string name { get; set; }
    }
}
