/*
 * Accepts speech requests for speakers, checks them against event properties and line sets loaded
 * at set-up, filters them by priority, capacity, cooldown and chance, and queues the accepted ones
 * for a per-frame Update that plays them through the bound audio service. A request goes
 * RequestSpeech → ResolveSpeechRequest → CanPlayOrQueueSpeech → EnqueueOrDenyRequest, which
 * inserts a pooled QueuedSpeechRequest into mQueuedRequests. Update drops expired or stopped
 * entries and starts due ones with PlayQueuedSpeechRequest, which records them in the tracker's
 * PlayingObjects. All Bind calls must run before SetUp, and TearDown leaves the queue unusable.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Audio;
using UnityEngine;
using System.Collections.Generic;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Services;
using JetBrains.Annotations;
namespace Carbon.Audio.Unity {
public class SpeechService
: ISetUp,
  IUpdate,
  IUse< AudioServiceSettings >,
  IUse< IAudioService >,
  IUse< IAudioDatabaseKeyValuesReader >,
  IUse< IAudioDatabaseReader< SpeechLineSet > >,
  IUse< IAudioDatabaseReader< SpeechEventProperties > >
{
  /// <summary>
  /// Every value other than Success means RequestSpeech queued nothing and abandoned the caller's
  /// callback.
  /// </summary>
  public enum SpeechRequestResult {
    Success = 0,
    DeniedNoProperties,
    DeniedHigherPriorityPlaying,
    DeniedInCooldown,
    DeniedChance,
    DeniedNoLines,
    DeniedLineEmpty
  }

  /// <summary>
  /// Bundles what resolving produced: the chosen line, the event's properties and the event tags
  /// after speaker overrides. The resolve methods hand back default on failure.
  /// </summary>
  public struct ResolvedSpeechRequest {
    public readonly SpeechLine Line;
    public readonly SpeechEventProperties Properties;
    public readonly AudioTagCollection Tags;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ResolvedSpeechRequest(SpeechLine line,
                                 SpeechEventProperties properties,
                                 AudioTagCollection tags) {
      this.Line = line;
      this.Properties = properties;
      this.Tags = tags;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString() {
      return "Line: " + Line.FileID + " Event: " + Properties.EventID;
    }

    /// <summary>
    /// True when the line carries a FileID other than WwiseShortID.None; RequestSpeech uses it to
    /// decide whether a line position must be rolled back.
    /// </summary>
    public bool IsLine {
    [MethodImpl(MethodImplOptions.NoInlining)]
    get {
      return Line.FileID != WwiseShortID.None;
    }
  }
  }

  //Probability scalar (0 - 100)
  private const int kMinProbability = 0;
  /// <summary>
  /// The chance roll calls Random.Range(kMinProbability, kMaxProbability), and its int form
  /// excludes the maximum, so rolls run from 0 to 99.
  /// </summary>
  private const int kMaxProbability = 100;

  /// <summary>
  /// Multiplied by 25 in SetUp, this gives the preallocated capacity of 100 for the queue, the
  /// scratchpad and the tracker.
  /// </summary>
  private const int kExpectedMaxCallbacks = 4;

  /// <summary>
  /// These filenames are copied from the settings each time a Load method runs.
  /// </summary>
  private string mEventPropertiesFilename;
  private string mLineSetsFilename;
  private string mKeyValuesFilename;

  /// <summary>
  /// Requests waiting to play, in the order InsertBinary gives them. Update scans them front to
  /// back and stops at the first one that is not yet due.
  /// </summary>
  private Collection< QueuedSpeechRequest > mQueuedRequests;

  private const string kDefaultFileText = "No Text Available For This FileID";
  private const string kDefaultFileLocID = "INVALID";
  private const string kDefaultCharacter = "INVALID CHARACTER";
  private const string kDefaultEmotion = "DEFAULT EMOTION";
  private const string kDefaultShakeSettings = "DEFAULT SHAKE SETTINGS";
  private const bool kDefaultShowOnLeft = true;

  private Dictionary< ulong, QueuedSpeechRequest > mRequestsToPlayScratchpad;

  /// <summary>
  /// State shared by every step: the request playing for each speaker key (PlayingObjects), when
  /// each speaker last started a line (ObjectLastPlayedTime), and the highest active priority.
  /// </summary>
  private SpeechEventTracker mSpeechEventTracker;

  private AudioDatabase< SpeechLineSet > mLineSetDB;

  public AudioDatabase< SpeechLineSet > LineSetDB {
  [MethodImpl(MethodImplOptions.NoInlining)]
  get {
    return mLineSetDB;
  }
  [MethodImpl(MethodImplOptions.NoInlining)]
  private set {
    mLineSetDB = value;
  }
}
  private AudioDatabase< SpeechEventProperties > mPropertiesDB;
  public AudioDatabase< SpeechEventProperties > PropertiesDB {
  [MethodImpl(MethodImplOptions.NoInlining)]
  get {
    return mPropertiesDB;
  }
  [MethodImpl(MethodImplOptions.NoInlining)]
  private set {
    mPropertiesDB = value;
  }
}
  private AudioDatabaseKeyValues mKeyValues;
  public AudioDatabaseKeyValues KeyValues {
  [MethodImpl(MethodImplOptions.NoInlining)]
  get {
    return mKeyValues;
  }
  [MethodImpl(MethodImplOptions.NoInlining)]
  private set {
    mKeyValues = value;
  }
}

  private AudioServiceSettings mAudioServiceSettings;
  private IAudioService mAudioService;
  private IAudioDatabaseKeyValuesReader mKeyValuesReader;
  private IAudioDatabaseReader< SpeechLineSet > mLineSetReader;
  private IAudioDatabaseReader< SpeechEventProperties > mEventPropertiesReader;

  /// <summary>
  /// Counts only waiting requests; playing ones are held by the tracker.
  /// </summary>
  public int NumQueuedRequests {
  [MethodImpl(MethodImplOptions.NoInlining)]
  get {
    return mQueuedRequests.Count;
  }
}

  /// <summary>
  /// Reads the filename from the bound settings at call time, so AudioServiceSettings and the
  /// key-values reader must be bound and SetUp must have created KeyValues first.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LoadKeyValues() {
    mKeyValuesFilename = mAudioServiceSettings.KeyValuesDBFilename;
    KeyValues.Database.LoadFromReader(mKeyValuesFilename, mKeyValuesReader);
  }

  /// <summary>
  /// Same pattern for event properties, which TryFindEventProperties and TryGetRequiredTagsForEvent
  /// read.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LoadEventPropertiesDB() {
    mEventPropertiesFilename = mAudioServiceSettings.EventPropertiesDBFilename;
    PropertiesDB.Database.LoadFromReader(mEventPropertiesFilename, mEventPropertiesReader);
  }

  /// <summary>
  /// Same pattern for line sets, which the resolve methods look up by file ID.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LoadLineSetsDB() {
    mLineSetsFilename = mAudioServiceSettings.LineSetsDBFilename;
    LineSetDB.Database.LoadFromReader(mLineSetsFilename, mLineSetReader);
  }

  /// <summary>
  /// Returns true only when the request passes the priority-or-sequence check, then the capacity
  /// check, then EvaluateCooldownAndProbabilityCheck. requestResult carries the reason for the
  /// outcome.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private bool CanPlayOrQueueSpeech(SpeechObject speechObject,
                                    SpeechEventProperties properties,
                                    out SpeechService.SpeechRequestResult requestResult,
                                    SpeechLineSet lineSet = null) {
    //This will only return true if we do not deny the plays based either on cooldown or probability...
    QueuedSpeechRequest playingRequest;
    // The request passes on priority when the speaker has nothing playing, is playing the same
    // event, or is playing one whose Priority is not above the new one. For example, a playing
    // Priority 5 against a different event of Priority 3 makes this false. When nothing plays,
    // playingRequest stays null.
    bool higherPriorityOrNewRequest = !mSpeechEventTracker.PlayingObjects.TryGetValue(speechObject.Key, out playingRequest) ||
      playingRequest.Properties.EventID.ID == properties.EventID.ID ||
      playingRequest.Properties.Priority <= properties.Priority;

    // A continuation needs a line set and a playing request, with the same event and the same
    // line-set file. The playing position must be at most one behind the requested one and less
    // than MaxSpeechLinesQueueSize ahead of it: for requested position 3 and a size of 4, playing
    // positions 2 to 6 qualify.
    bool nextLineInSequenceContinuation = lineSet != null &&
      playingRequest != null &&
      playingRequest.Properties.EventID.ID == properties.EventID.ID &&
      playingRequest.LineSet.FileID.ID == lineSet.FileID.ID &&
      playingRequest.LineSet.LinePosition >= lineSet.LinePosition - 1 &&
      playingRequest.LineSet.LinePosition < lineSet.LinePosition + this.mAudioServiceSettings.MaxSpeechLinesQueueSize;

    // A continuation requires the same event, which already makes higherPriorityOrNewRequest true,
    // so this ends up equal to !higherPriorityOrNewRequest.
    bool wouldNormallyDeny = higherPriorityOrNewRequest == false && !nextLineInSequenceContinuation; 

    // Playing plus queued requests are counted against MaxAvailableLines, and continuations bypass
    // that limit. With a limit of 8, 5 playing and 3 queued, a new line gets through only if it
    // continues a sequence.
    if ((mSpeechEventTracker.PlayingObjects.Count + mQueuedRequests.Count < mAudioServiceSettings.MaxAvailableLines || nextLineInSequenceContinuation) &&
      (wouldNormallyDeny == false)) 
    {
      requestResult = EvaluateCooldownAndProbabilityCheck(speechObject, properties, nextLineInSequenceContinuation);
      return requestResult == SpeechService.SpeechRequestResult.Success;
    }
    else if (!higherPriorityOrNewRequest) {
      requestResult = SpeechService.SpeechRequestResult.DeniedHigherPriorityPlaying;
      return false;
    }

    requestResult = SpeechService.SpeechRequestResult.DeniedHigherPriorityPlaying;
    return false;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private SpeechService.SpeechRequestResult EvaluateCooldownAndProbabilityCheck(SpeechObject speechObject,
                                                                                SpeechEventProperties properties,
                                                                                bool isNextLineInSequenceCont) {
    // ObjectLastPlayedTime holds the speaker's last start time, and cooldowns are multiplied by
    // 1000 to match the timestamp scale. Take a last start of 5000, MinCooldown 2 and Cooldown 10.
    // At 6000 the request is DeniedInCooldown unless it continues a sequence, at 15000 or later it
    // succeeds outright, and from 7000 to 14999 it goes to the chance roll.
    if (this.mSpeechEventTracker.ObjectLastPlayedTime.TryGetValue(speechObject.Key, out var elapsed)) {
      if (isNextLineInSequenceCont == false && elapsed + properties.MinCooldown * 1000f > mAudioService.CurrentTimeStamp) {
        return SpeechService.SpeechRequestResult.DeniedInCooldown;
      }

      if (elapsed + properties.Cooldown * 1000f <= mAudioService.CurrentTimeStamp) {
        // We had a last played time and that time was sufficiently long ago.
        return SpeechService.SpeechRequestResult.Success;
      }

      // We have a last played time and it wasn't long enough ago that we should always let the line play.
      // Instead use the view probability to determine whether it should play.
      int randomResult = UnityEngine.Random.Range(kMinProbability, kMaxProbability);
      // With a Probability of 30, rolls 30 to 99 are denied, so 30 of the 100 possible rolls pass.
      // A Probability of 0 always denies, and 100 or more never does.
      if (randomResult >= properties.Probability)
        return SpeechService.SpeechRequestResult.DeniedChance;
    } else {
      // We don't have a last played time meaning that this is the first time a line has played for this object... 
      // So we always allow it to play.
      return SpeechService.SpeechRequestResult.Success;
    }
    return SpeechService.SpeechRequestResult.Success;
  }

  /// <summary>
  /// Finds the tag that SearchForPrefix returns for the speech event prefix and uses it, converted
  /// to a WwiseShortID, as the database key. If there is no such tag, properties is null and the
  /// method returns false.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private bool TryFindEventProperties(AudioTagCollection tags,
    out SpeechEventProperties properties) {
    var eventTag = tags.SearchForPrefix(AudioTags.kSpeechEventPrefix);
    if (eventTag == AudioTag.InvalidTag) {
      properties = null;
      return false;
    }

    var eventID = new WwiseShortID(eventTag);
    return this.PropertiesDB.TryGet(eventID, out properties);
  }

  /// <summary>
  /// Resolves a request for a known file ID, applying speaker overrides only to eventTags. It then
  /// looks up the event properties and the line set in turn; each failure logs and returns its own
  /// Denied value with a default resolvedRequest.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private SpeechService.SpeechRequestResult ResolveSpeechRequest(AudioTagCollection eventTags,
                                                                 WwiseShortID fileID,
                                                                 SpeechObject speechObject,
                                                                 out SpeechService.ResolvedSpeechRequest resolvedRequest) {
    eventTags = ApplyAudioTagOverrides(eventTags, speechObject);
    if (this.TryFindEventProperties(eventTags, out var properties) == false) {
      LogError($"Failed to find a given speech event for tags: {eventTags}");
      resolvedRequest = default;
      return SpeechService.SpeechRequestResult.DeniedNoProperties;
    }

    if (this.LineSetDB.TryGet(fileID, out var lineSet) == false) {
      LogWarning($"Could not find speech line with file id: {fileID}. It may have been loaded." +
                 $" This means that the speech asset is not enabled/loaded.");
      resolvedRequest = default;
      return SpeechService.SpeechRequestResult.DeniedNoLines;
    }

    // The position advances before the line is read, so the chosen line is the next one in the
    // set. If the set cannot advance, its position is zeroed and the first line is used instead.
    // RequestSpeech undoes the advance when the request is refused later.
    if (lineSet.TryIncrementLinePosition() == false) {
      LogError($"Unable to play next line in '{eventTags}'. Falling back to 0th line.");
      lineSet.ZeroLinePosition();
    }

    // When a line is found, the method returns whatever failResult TryGetCurrentSpeechLine
    // reported. A found line can therefore come back with a non-Success result, which
    // RequestSpeech treats as a refusal.
    if (lineSet.TryGetCurrentSpeechLine(speechObject, out var line, out var failResult)) {
      resolvedRequest = new
        SpeechService.ResolvedSpeechRequest(line,
                                            properties,
                                            eventTags);
      return failResult;
    } else {
      resolvedRequest = default;
      return SpeechService.SpeechRequestResult.DeniedLineEmpty;
    }
  }

  /// <summary>
  /// Works like the file ID overload, except that overrides are also applied to fileTags. The file
  /// ID is the tag SearchForPrefix finds there with the localized-files prefix.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private SpeechService.SpeechRequestResult ResolveSpeechRequest(AudioTagCollection eventTags,
                                                                 AudioTagCollection fileTags,
                                                                 SpeechObject speechObject,
                                                                 out SpeechService.ResolvedSpeechRequest resolvedRequest) {
    eventTags = ApplyAudioTagOverrides(eventTags, speechObject);
    fileTags = ApplyAudioTagOverrides(fileTags, speechObject);
    if (this.TryFindEventProperties(eventTags, out var properties) == false) {
      LogError($"Failed to find a given speech event for tags: {eventTags}");
      resolvedRequest = default;
      return SpeechService.SpeechRequestResult.DeniedNoProperties;
    }

    var fileID = new WwiseShortID(fileTags.SearchForPrefix(AudioTags.kAllLocalizedFilesPrefix));
    if (this.LineSetDB.TryGet(fileID, out var lineSet) == false) {
      LogWarning($"Could not find speech line with file id: {fileID}. It may have been loaded." +
                 $" This means that the speech asset is not enabled/loaded.");
      resolvedRequest = default;
      return SpeechService.SpeechRequestResult.DeniedNoLines;
    }

    if (lineSet.TryIncrementLinePosition() == false) {
      LogError($"Unable to play next line in '{eventTags}'. Falling back to 0th line.");
      lineSet.ZeroLinePosition();
    }

    if (lineSet.TryGetCurrentSpeechLine(speechObject, out var line, out var failResult)) {
      resolvedRequest = new
        SpeechService.ResolvedSpeechRequest(line,
                                            properties,
                                            eventTags);
      return failResult;
    } else {
      resolvedRequest = default;
      return SpeechService.SpeechRequestResult.DeniedLineEmpty;
    }
  }

  // The request's tags with the speaker's overrides in place of the tags of the same keys: a copy, the caller's stay as they are.
  [MethodImpl(MethodImplOptions.NoInlining)]
  private static AudioTagCollection ApplyAudioTagOverrides(AudioTagCollection tags, SpeechObject speechObject) {
    // With no overrides, the caller's own collection comes back rather than a copy.
    if (speechObject.AudioTagOverrides.Count == 0) {
      return tags;
    }

    var overridden = new AudioTagCollection(tags.Count);
    overridden.Overwrite(tags);
    // Only keys the request already has are replaced. For example, request tags {A:1, B:2} with
    // overrides {B:3, C:4} give {A:1, B:3}, and C is dropped.
    foreach (var tag in speechObject.AudioTagOverrides) {
      if (overridden.HasKey(tag.Key)) overridden.Push(tag.Key, tag.Value);
    }
    return overridden;
  }

  /// <summary>
  /// Entry point for speech addressed by tags. It resolves the request and checks whether it can
  /// play; on Success it queues it and returns Success. On any refusal it abandons the callback and
  /// returns the reason. Nothing plays here; Update starts queued requests.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public SpeechService.SpeechRequestResult RequestSpeech(AudioTagCollection eventTags,
                                                         AudioTagCollection fileTags,
                                                         SpeechObject speechObject,
                                                         IAudioObject audioObject,
                                                         IAudioEventCallback callback = null) {
    var result = this.ResolveSpeechRequest(eventTags,
                                           fileTags,
                                           speechObject,
                                           out var resolvedRequest);
    // The sequence-continuation test is given speechObject.CurrentLineSet, not the set resolved
    // from the database.
    if (result == SpeechService.SpeechRequestResult.Success) CanPlayOrQueueSpeech(speechObject, resolvedRequest.Properties, out result, speechObject.CurrentLineSet);
    // IsLine is true once a line was picked, so any refusal after that undoes the position advance
    // on CurrentLineSet.
    if (result != SpeechService.SpeechRequestResult.Success && resolvedRequest.IsLine) speechObject.CurrentLineSet.RestoreLinePosition();
    if (result == SpeechService.SpeechRequestResult.Success) {
      QueuedSpeechRequest playingRequest;
      if (mSpeechEventTracker.PlayingObjects.TryGetValue(speechObject.Key, out playingRequest) &&
      playingRequest.Properties.EventID.ID != resolvedRequest.Properties.EventID.ID 
      && playingRequest.Properties.Priority > resolvedRequest.Properties.Priority) 
      {
        LogWarning($"<color=orange>Denied a line for speech event: '{eventTags}'.</color> <color=red>Cutting off line with a higher priority event '{playingRequest.Tags}'</color>");
        AbandonCallback(playingRequest.Callback);
        StopPlayingSpeech(playingRequest.SpeechObject);
      }
      // result is Success here, so this always enqueues, and the queued request takes ownership of
      // callback.
      EnqueueOrDenyRequest(resolvedRequest, result, speechObject, audioObject, callback);
      return SpeechService.SpeechRequestResult.Success;
    } else {
      // Only a failed chance roll is logged here; missing properties and missing line sets were
      // already logged while resolving.
      switch (result) {
        case SpeechService.SpeechRequestResult.DeniedNoProperties:
          break;
        case SpeechService.SpeechRequestResult.DeniedHigherPriorityPlaying:
          break;
        case SpeechService.SpeechRequestResult.DeniedInCooldown:
          break;
        case SpeechService.SpeechRequestResult.DeniedChance:
          LogWarning($"Was denied for playing '{eventTags}'. It did not meet its chance of playing.");
          break;
        case SpeechService.SpeechRequestResult.DeniedNoLines:
          break;
        case SpeechService.SpeechRequestResult.DeniedLineEmpty:
          break;
      }

      AbandonCallback(callback);
      return result;
    }
  }

  /// <summary>
  /// Same flow as the tag overload, but the line set is looked up directly by fileID and only
  /// eventTags receive speaker overrides.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public SpeechService.SpeechRequestResult RequestSpeech(AudioTagCollection eventTags,
                                                         WwiseShortID fileID,
                                                         SpeechObject speechObject,
                                                         IAudioObject audioObject,
                                                         IAudioEventCallback callback = null) {
    var result = this.ResolveSpeechRequest(eventTags,
                                           fileID,
                                           speechObject,
                                           out var resolvedRequest);
    if (result == SpeechService.SpeechRequestResult.Success) CanPlayOrQueueSpeech(speechObject, resolvedRequest.Properties, out result, speechObject.CurrentLineSet);
    if (result != SpeechService.SpeechRequestResult.Success && resolvedRequest.IsLine) speechObject.CurrentLineSet.RestoreLinePosition();

    if (result == SpeechService.SpeechRequestResult.Success) {
      QueuedSpeechRequest playingRequest;

      if (mSpeechEventTracker.PlayingObjects.TryGetValue(speechObject.Key, out playingRequest) && 
      playingRequest.Properties.EventID.ID != resolvedRequest.Properties.EventID.ID
      && playingRequest.Properties.Priority > resolvedRequest.Properties.Priority) 
      {
        LogWarning($"<color=orange>Denied a line for speech event: '{eventTags}'.</color> <color=red>Cutting off line with a higher priority event '{playingRequest.Tags}'</color>");
        AbandonCallback(playingRequest.Callback);
        StopPlayingSpeech(playingRequest.SpeechObject);
      }

      EnqueueOrDenyRequest(resolvedRequest, result, speechObject, audioObject, callback);
      return SpeechService.SpeechRequestResult.Success;
    } else {
      switch (result) {
        case SpeechService.SpeechRequestResult.DeniedNoProperties:
          break;
        case SpeechService.SpeechRequestResult.DeniedHigherPriorityPlaying:
          break;
        case SpeechService.SpeechRequestResult.DeniedInCooldown:
          break;
        case SpeechService.SpeechRequestResult.DeniedChance:
          LogWarning($"Was denied for playing '{eventTags}'. It did not meet its chance of playing.");
          break;
        case SpeechService.SpeechRequestResult.DeniedNoLines:
          break;
        case SpeechService.SpeechRequestResult.DeniedLineEmpty:
          break;
      }

      AbandonCallback(callback);
      return result;
    }
  }

  /// <summary>
  /// Fills the caller's collection with the event's tags. The collection is cleared first, so an
  /// unknown event leaves it empty and the method returns false.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool TryGetRequiredTagsForEvent(WwiseShortID eventID,
                                         AudioTagCollection tags) {
    tags.Clear();

    if (PropertiesDB.TryGet(eventID, out var properties)) {
      tags.MergeWith(properties.Tags);
      return true;
    }

    return false;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool TryGetSpeechLineFromPlayingID(WwiseShortID playingID,
                                            out SpeechLine speechLine) {
    return mSpeechEventTracker.TryGetSpeechLineFromPlayingID(playingID, out speechLine);
  }

  /// <summary>
  /// Logs and returns when either argument is null; speechObject is only null-checked and not
  /// otherwise used.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void ResetLinePosition(SpeechObject speechObject,
                                SpeechLineSet lineSet) {
    if (speechObject == null) {
      UnityEngine.Debug.LogError("Provided SpeechObject was NULL.");
      return;
    }

    if (lineSet == null) {
      UnityEngine.Debug.LogError("Provided lineSet is NULL.");
      return;
    }

    lineSet.ResetLinePosition();
  }

  /// <summary>
  /// Runs each frame. It drops queued requests that have expired or were flagged by
  /// StopPlayingSpeech. It then starts due requests whose speaker is free or can be interrupted,
  /// stopping the speaker's current event first.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Update() {
    // Purge the queue of abandoned requests.
    // Play all of the ones moving to the play buffer.

    // Clear the scratchpad in order to re-use it.
    mRequestsToPlayScratchpad.Clear();

    var time = mAudioService.CurrentTimeStamp;

    // The index advances only when an entry stays, because a removal at i leaves i on the next
    // entry.
    for (int i = 0; i < mQueuedRequests.Count;) {
      var request = mQueuedRequests[i];

      // An entry whose CurrentSampleTime has fallen behind the current timestamp counts as
      // expired. It is removed before it is abandoned, because abandoning returns it to the pool.
      if (request.CurrentSampleTime < time || request.StopFromNextUpdate) {
        mQueuedRequests.RemoveAt(i);
        AbandonQueuedSpeechRequest(request);
        continue;
      }

      ++i;

      // Once a request starts more than kSpeechRequestShiftBeforeSeconds, multiplied by 1000, past
      // its current sample time, scanning ends for this frame. That request and every later entry
      // stay queued.
      if (request.TimeToStartSampleTime > request.CurrentSampleTime + AudioConstants.kSpeechRequestShiftBeforeSeconds * 1000f) break;

      // A line waits while the highest active priority blocks it, and while its speaker talks unless it is more important.
      if (request.IsBlockedByGlobalPriority(mSpeechEventTracker.HighestActivePriority) ||
          mSpeechEventTracker.PlayingObjects.TryGetValue(request.SpeechObject.Key, out var playingRequest) && !playingRequest.CanBeInterrupt(request)) continue;

      // i was already advanced, so --i points back at this request.
      mQueuedRequests.RemoveAt(--i);
      // Reaching this line means the global-priority check was false, so TryGetValue ran and
      // playingRequest is set only if the speaker was talking. That line's event is stopped before
      // the new one is posted.
      if (playingRequest != null) mAudioService.StopEvent(playingRequest.Properties.PlaybackEvent, playingRequest.AudioObject);
      PlayQueuedSpeechRequest(request);

      // After an interrupting request starts, the rest of the queue waits for the next Update.
      if (request.PlayFlags == PlayFlags.Interrupt) {
        break;
      }
    }
  }

  /// <summary>
  /// Abandons every queued request, starting from the back, then forgets all playing entries.
  /// Playing events are not stopped here.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void ClearSpeechRequestQueue() {
    // This is what the clear queue Wwise call does.
    while (!mQueuedRequests.IsEmpty()) {
      var request = mQueuedRequests.Last();
      mQueuedRequests.RemoveLast();

      AbandonQueuedSpeechRequest(request);
    }

    mSpeechEventTracker.PlayingObjects.Clear();
  }

  /// <summary>
  /// Removes and abandons the speaker's queued requests at once and leaves anything already
  /// playing. StopPlayingSpeech instead flags queued requests for Update and stops the playing
  /// event.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void RemoveQueuedRequestsForSpeechObject(SpeechObject speechObject) {
    var key = speechObject.Key;

    for (int i = 0; i < mQueuedRequests.Count;) {
      var request = mQueuedRequests[i];

      if (request.SpeechObject.Key != key) {
        ++i;
        continue;
      }

      mQueuedRequests.RemoveAt(i);
      AbandonQueuedSpeechRequest(request);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetOverrideAudioTag(SpeechObject speechObject, AudioTag tag) {
    speechObject.SetOverrideOrUpdateAudioTag(tag);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void ClearOverrideAudioTag(SpeechObject speechObject, WwiseShortID key) {
    speechObject.ClearOverrideAudioTag(key);
  }

  /// <summary>
  /// Queued requests for the speaker are only flagged, so Update abandons them on its next pass.
  /// The playing event is stopped now, while its PlayingObjects entry stays in place.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void StopPlayingSpeech(SpeechObject speechObject) {
    var key = speechObject.Key;

    for (int i = 0; i < mQueuedRequests.Count; ++i) {
      var request = mQueuedRequests[i];

      if (request.SpeechObject.Key != key) {
        continue;
      }
      
      request.StopFromNextUpdate = true;
    }

    if (mSpeechEventTracker.PlayingObjects.TryGetValue(key, out var playingRequest)) {
      mAudioService.StopEvent(playingRequest.Properties.PlaybackEvent, playingRequest.AudioObject);
    }
  }

  /// <summary>
  /// Starts a request. It stops the speaker's system callbacks and makes the request the speaker's
  /// PlayingObjects entry, replacing any earlier one. It then stamps Start and End and posts the
  /// event with the line's file ID as the external source.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private void PlayQueuedSpeechRequest(QueuedSpeechRequest queuedRequest) {
      mAudioService.StopSystemCallbacks(queuedRequest.SpeechObject.Key);
      mSpeechEventTracker.PlayingObjects[queuedRequest.SpeechObject.Key] = queuedRequest;
      queuedRequest.Start = mAudioService.CurrentTimeStamp;
      // The line length is multiplied by 1000 and truncated to long: a length of 2.5 started at
      // 10000 ends at 12500.
      queuedRequest.End = queuedRequest.Start + (long)(queuedRequest.Line.Length * 1000f);
 
      // The tracker's reserved callback comes first, followed by the caller's callback if there is
      // one, and both are passed to the audio service.
      var callbacks = new Collection< IAudioEventCallback >(2) { QueuedSpeechRequestCallback.Reserve(mSpeechEventTracker, queuedRequest) };
      if (queuedRequest.Callback != null) callbacks.Add(queuedRequest.Callback);
      mAudioService.PostExternalSourceEvent(queuedRequest.Properties.PlaybackEvent,
                             queuedRequest.Line.FileID,
                             queuedRequest.AudioObject,
                             callbacks);


      // EvaluateCooldownAndProbabilityCheck measures cooldowns from this timestamp.
      mSpeechEventTracker.ObjectLastPlayedTime[queuedRequest.SpeechObject.Key] = mAudioService.CurrentTimeStamp;

      this.mAudioService.StartSpeechVizUpdates(speechObject: queuedRequest.SpeechObject,
        speechLine: queuedRequest.Line,
        tags: queuedRequest.Tags);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void AbandonCallback(IAudioEventCallback callback) {
    callback?.Abandon();
  }

  /// <summary>
  /// Returns the request to its pool, so callers remove it from mQueuedRequests first and must not
  /// touch it afterwards.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private void AbandonQueuedSpeechRequest(QueuedSpeechRequest request) {
    AbandonCallback(request.Callback);
    request.ReturnToPool();
  }

  /// <summary>
  /// Builds a pooled QueuedSpeechRequest that takes the callback, sets its play flags against what
  /// the speaker is playing, and inserts it into the queue. A non-Success result only abandons the
  /// callback.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private void EnqueueOrDenyRequest(SpeechService.ResolvedSpeechRequest resolvedRequest,
                                    SpeechService.SpeechRequestResult result,
                                    SpeechObject speechObject,
                                    IAudioObject audioObject,
                                    IAudioEventCallback callback = null) {
    if (result != SpeechService.SpeechRequestResult.Success) {
      AbandonCallback(callback);
      return;
    }

    var queuedRequest =
      QueuedSpeechRequest.Create(resolvedRequest.Line,
                                 resolvedRequest.Properties,
                                 resolvedRequest.Tags,
                                 speechObject,
                                 audioObject,
                                 callback);

    // Wwise actually mutates a queued event's DSP properties on the fly.
    // While a clean break would have been nice, hot fixes and rapid feature
    // deployment has left us in a state where the Wwise Unit tests are
    // written to expect specific behaviors. So this is the update mechanism
    // that tries to approximate that behavior.
    if (mSpeechEventTracker.PlayingObjects.TryGetValue(speechObject.Key, out var playingRequest)) {
      // The playing request's HasRetransmission is cleared when a different event of equal or
      // higher priority is queued for the same speaker.
      if (playingRequest.SpeechObject.Key == queuedRequest.SpeechObject.Key &&
          playingRequest.HasRetransmission &&
          playingRequest.Properties.EventID.ID !=
          queuedRequest.Properties.EventID.ID &&
          playingRequest.Properties.Priority <= queuedRequest.Properties.Priority) {
        playingRequest.HasRetransmission = false;
      }

      // If the playing request can be interrupted by the new one, the new one takes over its Start
      // and End and is flagged Transfer.
      if (playingRequest.CanBeInterrupt(queuedRequest)) {
        queuedRequest.Start = playingRequest.Start;
        queuedRequest.End = playingRequest.End;
        queuedRequest.PlayFlags = PlayFlags.Transfer;
      }
    }


    // In the case we are in the same channel as a playing request and our current played time is in
    // some arbitrary threshold of the starting pound of the request then we should signal for the playing
    // request to interrupt.
    if (mSpeechEventTracker.PlayingObjects.TryGetValue(queuedRequest.SpeechObject.Key, out playingRequest) &&
        queuedRequest.Properties.Priority > playingRequest.Properties.Priority &&
        playingRequest.End > queuedRequest.Start
    ) {
      // A higher priority than the playing request, while that request's End is still after this
      // one's Start, changes the flag to Interrupt, replacing Transfer. For example, a playing
      // Priority 2 ending at 8000 and a Priority 5 request starting at 6000 give Interrupt, and
      // Update stops scanning after playing it.
      queuedRequest.PlayFlags = PlayFlags.Interrupt;
      queuedRequest.HasRetransmission = true;
    }
    
    // InsertBinary places the request by the ordering QueuedSpeechRequest defines instead of
    // appending it.
    mQueuedRequests.InsertBinary(queuedRequest);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LogMessage(string format, params object[] args)
  {
    Debug.LogFormat(format, args);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LogError(string format, params object[] args)
  {
    Debug.LogErrorFormat(format, args);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void LogWarning(string format, params object[] args)
  {
    Debug.LogWarningFormat(format, args);
  }

  /// <summary>
  /// Requires every Bind to have run, because loading reads the settings and readers. The shared
  /// state is allocated before the databases are created and loaded.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  void ISetUp.SetUp() {
    // kExpectedMaxCallbacks * 25 gives 100 entries.
    mQueuedRequests = new Collection< QueuedSpeechRequest >(kExpectedMaxCallbacks * 25);
    mRequestsToPlayScratchpad = new Dictionary< ulong, QueuedSpeechRequest >(kExpectedMaxCallbacks * 25);

    // We have to preallocate the size of this dictionary or else we are in
    // danger of churning residently allocated memory which is very bad for unity.
    mSpeechEventTracker =
      new SpeechEventTracker(kExpectedMaxCallbacks * 25);

    KeyValues = new AudioDatabaseKeyValues();
    PropertiesDB = new AudioDatabase< SpeechEventProperties >();
    LineSetDB = new AudioDatabase< SpeechLineSet >();
    LoadKeyValues();
    LoadEventPropertiesDB();
    LoadLineSetsDB();
  }

  /// <summary>
  /// After this, Update and the request methods would dereference a null queue or tracker, so SetUp
  /// must run again before the service is reused.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  void ISetUp.TearDown() {
    // Clear out the queue
    ClearSpeechRequestQueue();

    // We can safely just release the allocated memory because by the order in
    // which these services are torn down, subscriptions should be cleanly
    // handled.
    mQueuedRequests = null;
    mSpeechEventTracker = null;
  }

  /// <summary>
  /// Each Bind stores its service, and each Unbind nulls it whatever argument is passed; nothing is
  /// reloaded on rebinding.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< AudioServiceSettings >.Bind(AudioServiceSettings service) {
    mAudioServiceSettings = service;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< AudioServiceSettings >.Unbind(AudioServiceSettings service) {
    mAudioServiceSettings = null;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< IAudioService >.Bind(IAudioService service) {
    mAudioService = service;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< IAudioService >.Unbind(IAudioService service) {
    mAudioService = null;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< IAudioDatabaseKeyValuesReader >.Bind(IAudioDatabaseKeyValuesReader service) {
    mKeyValuesReader = service;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< IAudioDatabaseKeyValuesReader >.Unbind(IAudioDatabaseKeyValuesReader service) {
    mKeyValuesReader = null;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< IAudioDatabaseReader< SpeechLineSet > >.Bind(IAudioDatabaseReader< SpeechLineSet > service) {
    mLineSetReader = service;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< IAudioDatabaseReader< SpeechLineSet > >.Unbind(IAudioDatabaseReader< SpeechLineSet > service) {
    mLineSetReader = null;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< IAudioDatabaseReader< SpeechEventProperties > >.Bind(IAudioDatabaseReader< SpeechEventProperties > service)
    {
    mEventPropertiesReader = service;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  void IUse< IAudioDatabaseReader< SpeechEventProperties > >.Unbind(IAudioDatabaseReader< SpeechEventProperties >
      service) {
    mEventPropertiesReader = null;
  }
}
}
