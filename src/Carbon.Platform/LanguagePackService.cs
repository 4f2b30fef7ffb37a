/*
 * Exposes a settable asset pack file id through a read-only interface.
 */
namespace Carbon.Platform
{
    public interface ILanguagePackService
    {
        uint AssetPackFileId { get; }
    }

    public class LanguagePackService : ILanguagePackService
    {
        public uint AssetPackFileId { get; set; }
    }
}
