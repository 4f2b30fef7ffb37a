/*
 * The two outcomes a comparison can test for: equality or inequality.
 */
namespace Carbon.Audio.Unity.StimulusResponse
{
    public enum ComparisonType
    {
        EqualTo,
        NotEqualTo
    }
}
