/*
 * Joins a path onto Unity's streaming assets folder path.
 */
namespace Carbon.Core.Unity
{
    public static class Path
    {
        public static string ExpandWithStreamingAssets(string path) => System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, path);
    }
}
