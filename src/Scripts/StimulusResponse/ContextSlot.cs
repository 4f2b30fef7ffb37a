/*
 * Names the four contexts a stimulus can be read from: sender, subject, speaker and global.
 */
namespace Carbon.Audio.Unity.StimulusResponse
{
    public enum ContextSlot
    {
        Sender,
        Subject,
        Speaker,
        Global
    }
}
