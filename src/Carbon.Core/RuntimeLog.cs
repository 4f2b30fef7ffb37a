/*
 * Writes Unity log lines. Detail messages appear only while DetailEnabled is set, prefixed with
 * the context string or the context's type name.
 */
namespace Carbon.Core
{
    public static class RuntimeLog
    {
        public static bool DetailEnabled { get; set; }

        public static void Detail(object context, string message)
        {
            if (DetailEnabled)
            {
                var name = context as string ?? context?.GetType().Name;
                UnityEngine.Debug.Log($"[{name}] {message}");
            }
        }

        public static void Warning(string message)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }
}
