// Stand-in for the Wwise Unity integration's AkWaapiClient: records what it is sent (no authoring tool can be had here).
using System.Collections.Generic;

public static class AkWaapiClient
{
    private static readonly List<(string Uri, string Args)> sCalls = new List<(string Uri, string Args)>();
    private static bool sConnected;

    public static string ConnectedAddress { get; private set; }
    public static IReadOnlyList<(string Uri, string Args)> Calls => sCalls;

    /// <summary>
    /// Always succeeds without contacting anything, whereas a real WAAPI connection fails when no
    /// authoring tool is listening.
    /// </summary>
    public static bool Connect(string uri, uint port)
    {
        (ConnectedAddress, sConnected) = ($"{uri}:{port}", true);
        return true;
    }

    public static bool IsConnected() => sConnected;
    public static void Disconnect() => sConnected = false;

    public static bool Call(string uri, string args, string options, out string result)
    {
        if (sConnected)
        {
            sCalls.Add((uri, args));
        }
        result = sConnected ? "{}" : "";
        return sConnected;
    }

    public static void Reset()
    {
        Disconnect();
        ConnectedAddress = null;
        sCalls.Clear();
    }
}
