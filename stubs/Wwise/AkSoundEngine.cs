// Stand-in for the Wwise sound engine (AkSoundEngine): does the engine's bookkeeping for real, plays no sound.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class AkSoundEngine
{
    public const uint AK_INVALID_PLAYING_ID = 0;

    private sealed class PlayingEvent
    {
        public uint PlayingID, EventID, Flags, ExternalFileID;
        public ulong GameObjID;
        public float Length, EndTime;
        public AkCallbackManager.EventCallback Callback;
        public object Cookie;
        public bool DurationSent;

        public bool Wants(AkCallbackType type) => (Flags & (uint)type) != 0 && Callback != null;
    }

    private static readonly Dictionary<ulong, string> sObjects = new Dictionary<ulong, string>();
    private static readonly Dictionary<uint, Dictionary<uint, float>> sBanks = new Dictionary<uint, Dictionary<uint, float>>();
    private static readonly List<PlayingEvent> sPlaying = new List<PlayingEvent>();
    // object 0 = global; a value set with a change duration moves linearly From the one it had To the new one.
    private static readonly Dictionary<(ulong, uint), (float From, float To, float Start, float Duration)> sRtpcs =
        new Dictionary<(ulong, uint), (float, float, float, float)>();
    private static readonly Dictionary<(ulong, uint), uint> sSwitches = new Dictionary<(ulong, uint), uint>();
    private static readonly Dictionary<ulong, (Vector3, Vector3, Vector3)> sPositions = new Dictionary<ulong, (Vector3, Vector3, Vector3)>();
    private static uint sNextPlayingID = 1;

    // Wwise short ID: 32-bit FNV-1 over the UTF-8 bytes of the lower-cased name.
    public static uint GetIDFromString(string in_pszString)
    {
        uint hash = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(in_pszString.ToLowerInvariant()))
        {
            hash = unchecked(hash * 16777619) ^ b;
        }
        return hash;
    }

    // A destroyed GameObject keeps its ID so it can still be unregistered.
    public static ulong GetAkGameObjectID(GameObject gameObject) => gameObject is null ? 0UL : (ulong)gameObject.GetInstanceID();

    public static AKRESULT RegisterGameObj(GameObject gameObject, string name)
    {
        return gameObject is null ? AKRESULT.AK_InvalidParameter : Store(() => sObjects[GetAkGameObjectID(gameObject)] = name);
    }

    // As Wwise: the object's sounds are stopped; their end-of-event arrives at the next RenderAudio.
    public static AKRESULT UnregisterGameObj(GameObject gameObject)
    {
        ulong id = GetAkGameObjectID(gameObject);
        if (!sObjects.Remove(id))
        {
            return AKRESULT.AK_Fail;
        }
        sPlaying.FindAll(p => p.GameObjID == id).ForEach(p => p.EndTime = float.NegativeInfinity);
        sRtpcs.Keys.Where(key => key.Item1 == id).ToList().ForEach(key => sRtpcs.Remove(key));
        sSwitches.Keys.Where(key => key.Item1 == id).ToList().ForEach(key => sSwitches.Remove(key));
        sPositions.Remove(id);
        return AKRESULT.AK_Success;
    }

    public static bool IsGameObjectRegistered(GameObject gameObject) => sObjects.ContainsKey(GetAkGameObjectID(gameObject));

    public static AKRESULT LoadBank(string in_pszString, out uint out_bankID)
    {
        out_bankID = GetIDFromString(in_pszString);
        if (sBanks.ContainsKey(out_bankID))
        {
            return AKRESULT.AK_Success;
        }
        // Banks here are read from StreamingAssets/Banks/<name>.txt. Each line holds an event name
        // and its length in seconds, and blank lines and lines starting with # are skipped. Wwise
        // instead loads a .bnk sound bank, and no audio is loaded here.
        string path = Path.Combine(Application.streamingAssetsPath, "Banks", in_pszString + ".txt");
        if (!File.Exists(path))
        {
            Report(AkMonitorErrorCode.ErrorCode_FileNotFound, 0, $"Bank file not found: {path}");
            return AKRESULT.AK_Fail;
        }
        Dictionary<uint, float> events = new Dictionary<uint, float>();
        foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
        {
            string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float length))
            {
                Report(AkMonitorErrorCode.ErrorCode_BankLoadFailed, 0, $"Bank {in_pszString}: cannot read line '{line}'");
                return AKRESULT.AK_BankReadError;
            }
            events[GetIDFromString(parts[0])] = length;
        }
        sBanks[out_bankID] = events;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT UnloadBank(string in_pszString, IntPtr in_pInMemoryBankPtr)
        => sBanks.Remove(GetIDFromString(in_pszString)) ? AKRESULT.AK_Success : AKRESULT.AK_IDNotFound;

    // The external sources name the files the event's external sources play; the first one is kept per playing ID.
    public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie,
                                 uint in_cExternals = 0, AkExternalSourceInfo[] in_pExternalSources = null)
    {
        if (!IsRegistered(in_gameObjectID, out ulong id))
        {
            return AK_INVALID_PLAYING_ID;
        }
        float? length = sBanks.Values.Where(events => events.ContainsKey(in_eventID)).Select(events => (float?)events[in_eventID]).FirstOrDefault();
        if (length == null)
        {
            Report(AkMonitorErrorCode.ErrorCode_EventIDNotFound, id, $"Event ID {in_eventID} is not in a loaded bank");
            return AK_INVALID_PLAYING_ID;
        }
        sPlaying.Add(new PlayingEvent { PlayingID = sNextPlayingID, EventID = in_eventID, Flags = in_uFlags, GameObjID = id,
            Length = length.Value, EndTime = Time.time + length.Value, Callback = in_pfnCallback, Cookie = in_pCookie,
            ExternalFileID = in_cExternals > 0 ? in_pExternalSources[0].idFile : 0 });
        return sNextPlayingID++;
    }

    public static uint GetEventIDFromPlayingID(uint in_playingID) => Find(in_playingID)?.EventID ?? 0;

    // Reads back the external file a playing event was posted with (0: none, or not playing).
    public static uint GetExternalSourceFileID(uint in_playingID) => Find(in_playingID)?.ExternalFileID ?? 0;

    public static AKRESULT GetPlayingIDsFromGameObject(GameObject in_GameObjId, ref uint io_ruNumIDs, uint[] out_aPlayingIDs)
    {
        ulong id = GetAkGameObjectID(in_GameObjId);
        uint[] ids = sPlaying.Where(p => p.GameObjID == id).Select(p => p.PlayingID).ToArray();
        bool fill = out_aPlayingIDs != null && io_ruNumIDs != 0;
        io_ruNumIDs = fill ? (uint)Math.Min(ids.Length, Math.Min((int)io_ruNumIDs, out_aPlayingIDs.Length)) : (uint)ids.Length;
        if (fill)
        {
            Array.Copy(ids, out_aPlayingIDs, io_ruNumIDs);
        }
        return AKRESULT.AK_Success;
    }

    // Ends the event at once: its end-of-event callback is delivered inside this call.
    public static void StopPlayingID(uint in_playingID, int in_uTransitionDuration)
    {
        // The transition duration is ignored in this stub, so the event ends with no fade. Wwise
        // fades the event out over that many milliseconds before ending it.
        if (Find(in_playingID) is PlayingEvent playing && sPlaying.Remove(playing))
        {
            DeliverEnd(playing);
        }
    }

    public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value, GameObject in_gameObjectID) => SetRTPCValue(in_rtpcID, in_value, in_gameObjectID, 0);

    public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value, GameObject in_gameObjectID, int in_uValueChangeDuration)
    {
        void Set((ulong, uint) key) =>
            sRtpcs[key] = (TryGetRtpc(key, out float current) ? current : in_value, in_value, Time.time, in_uValueChangeDuration / 1000f);
        return in_gameObjectID is null ? Store(() => Set((0, in_rtpcID))) : OnRegistered(in_gameObjectID, id => Set((id, in_rtpcID)));
    }

    public static AKRESULT GetRTPCValue(uint in_rtpcID, GameObject in_gameObjectID, uint in_playingID, out float out_rValue, ref int io_rValueType)
    {
        // This stub ignores the playing ID and io_rValueType and returns the object's value, else
        // the global one. In Wwise, the value type chooses which scope is read and reports the
        // scope used.
        bool found = TryGetRtpc((GetAkGameObjectID(in_gameObjectID), in_rtpcID), out out_rValue) || TryGetRtpc((0, in_rtpcID), out out_rValue);
        return found ? AKRESULT.AK_Success : AKRESULT.AK_IDNotFound;
    }

    public static AKRESULT SetSwitch(uint in_switchGroup, uint in_switchState, GameObject in_gameObjectID)
    {
        return OnRegistered(in_gameObjectID, id => sSwitches[(id, in_switchGroup)] = in_switchState);
    }

    public static AKRESULT GetSwitch(uint in_switchGroup, GameObject in_gameObjectID, out uint out_rSwitchState)
    {
        bool found = sSwitches.TryGetValue((GetAkGameObjectID(in_gameObjectID), in_switchGroup), out out_rSwitchState);
        return found ? AKRESULT.AK_Success : AKRESULT.AK_IDNotFound;
    }

    public static AKRESULT SetObjectPosition(GameObject gameObject, Vector3 position, Vector3 forward, Vector3 up)
    {
        return OnRegistered(gameObject, id => sPositions[id] = (position, forward, up));
    }

    public static bool TryGetObjectPosition(GameObject gameObject, out Vector3 position, out Vector3 forward, out Vector3 up)
    {
        bool found = sPositions.TryGetValue(GetAkGameObjectID(gameObject), out (Vector3, Vector3, Vector3) stored);
        (position, forward, up) = stored;
        return found;
    }

    public static AKRESULT PostString(string in_pszError, AkMonitorErrorLevel in_eErrorLevel)
    {
        return Store(() => AkCallbackManager.Monitor(AkMonitorErrorCode.ErrorCode_NoError, in_eErrorLevel, 0, 0, in_pszError));
    }

    // Sends the pending duration callbacks, then ends every event whose length has passed.
    public static AKRESULT RenderAudio()
    {
        // This stub calls callbacks directly from inside RenderAudio. The Wwise Unity integration
        // instead queues them and hands them out in AkCallbackManager.PostCallbacks.
        foreach (PlayingEvent p in sPlaying.ToArray())
        {
            if (p.Wants(AkCallbackType.AK_Duration) && !p.DurationSent && sPlaying.Contains(p))
            {
                p.DurationSent = true;
                p.Callback(p.Cookie, AkCallbackType.AK_Duration, new AkDurationCallbackInfo { gameObjID = p.GameObjID, playingID = p.PlayingID,
                    eventID = p.EventID, fDuration = p.Length * 1000f, fEstimatedDuration = p.Length * 1000f });
            }
        }
        List<PlayingEvent> ended = sPlaying.FindAll(p => Time.time >= p.EndTime);
        sPlaying.RemoveAll(ended.Contains);
        ended.ForEach(DeliverEnd);
        return AKRESULT.AK_Success;
    }

    public static void Term()
    {
        sObjects.Clear();
        sBanks.Clear();
        sPlaying.Clear();
        sRtpcs.Clear();
        sSwitches.Clear();
        sPositions.Clear();
        sNextPlayingID = 1;
        AkCallbackManager.SetMonitoringCallback(0, null);
    }

    private static bool TryGetRtpc((ulong, uint) key, out float value)
    {
        bool found = sRtpcs.TryGetValue(key, out var rtpc);
        value = Time.time < rtpc.Start + rtpc.Duration ? rtpc.From + (rtpc.To - rtpc.From) * (Time.time - rtpc.Start) / rtpc.Duration : rtpc.To;
        return found;
    }

    private static PlayingEvent Find(uint playingID) => sPlaying.Find(p => p.PlayingID == playingID);

    private static void DeliverEnd(PlayingEvent p)
    {
        if (p.Wants(AkCallbackType.AK_EndOfEvent))
        {
            p.Callback(p.Cookie, AkCallbackType.AK_EndOfEvent, new AkEventCallbackInfo { gameObjID = p.GameObjID, playingID = p.PlayingID, eventID = p.EventID });
        }
    }

    private static bool IsRegistered(GameObject gameObject, out ulong id)
    {
        id = GetAkGameObjectID(gameObject);
        if (gameObject is not null && sObjects.ContainsKey(id))
        {
            return true;
        }
        Report(AkMonitorErrorCode.ErrorCode_GameObjectNotRegistered, id, $"Game object {id} is not registered");
        return false;
    }

    private static AKRESULT OnRegistered(GameObject gameObject, Action<ulong> store) => IsRegistered(gameObject, out ulong id) ? Store(() => store(id)) : AKRESULT.AK_Fail;

    private static AKRESULT Store(Action store)
    {
        store();
        return AKRESULT.AK_Success;
    }

    private static void Report(AkMonitorErrorCode code, ulong gameObjID, string message)
        => AkCallbackManager.Monitor(code, AkMonitorErrorLevel.ErrorLevel_Error, 0, gameObjID, message);
}
