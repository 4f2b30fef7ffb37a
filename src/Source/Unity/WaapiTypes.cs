/*
 * Plain argument structs that LitJson writes into JSON bodies. The attribute on each property
 * names its JSON key, so renaming a C# property does not change the output. Vectors compose into a
 * position, which SetPositionArguments pairs with a game object ID. The other structs each carry
 * the IDs, name or listener list of a single call.
 */
using System.Runtime.CompilerServices;
using LitJson;
using UnityEngine;
namespace Carbon.Audio.Unity {
/// <summary>
/// Reference to the Wwise WaapiTypes with LitJson support
/// </summary>
public struct WaapiVector3
{
  /// <summary>
  /// Keys are the lower-case axis names x, y and z.
  /// </summary>
  [JsonElement(Name = "x")]
  public float X { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [JsonElement(Name = "y")]
  public float Y { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [JsonElement(Name = "z")]
  public float Z { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public WaapiVector3(float x,
                      float y,
                      float z)
  {
    this.X = x;
    this.Y = y;
    this.Z = z;
  }
}

/// <summary>
/// A pose made of front and top orientation vectors plus a position, each written as a nested x/y/z
/// object.
/// </summary>
public struct WaapiPosition
{
  [JsonElement(Name = "orientationFront")]
  public WaapiVector3 OrientationFront { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [JsonElement(Name = "orientationTop")]
  public WaapiVector3 OrientationTop { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [JsonElement(Name = "position")]
  public WaapiVector3 Position { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public WaapiPosition(WaapiVector3 orientationFront,
                       WaapiVector3 orientationTop,
                       WaapiVector3 position)
  {
    this.OrientationFront = orientationFront;
    this.OrientationTop = orientationTop;
    this.Position = position;
  }
}

// Methodology taken from: https://github.com/Wwise/WAAPIPythonSamples
// https://www.audiokinetic.com/public-library/reference/2017.2.2_6838/page/references_functioncategories_ak_ak_function_categories_sound_engine_waapi.html

public struct RegisterGameObjectArguments
{
  /// <summary>
  /// The game object's numeric ID goes under "gameObject", the same key the unregister, post-event
  /// and set-position arguments use.
  /// </summary>
  [JsonElement(Name = "gameObject")]
  public ulong GameObjectID { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [JsonElement(Name = "name")]
  public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public RegisterGameObjectArguments(ulong gameObjectID, string name)
  {
    this.GameObjectID = gameObjectID;
    this.Name = name;
  }
}

/// <summary>
/// Carries only the game object ID under "gameObject".
/// </summary>
public struct UnregisterGameObjectArguments
{
  [JsonElement(Name = "gameObject")]
  public ulong GameObjectID { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public UnregisterGameObjectArguments(ulong gameObjectID)
  {
    this.GameObjectID = gameObjectID;
  }
}

/// <summary>
/// The listener IDs are written as a JSON array under "listeners".
/// </summary>
public struct SetDefaultListenersArguments
{
  [JsonElement(Name = "listeners")]
  public ulong[] Listeners { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public SetDefaultListenersArguments(ulong[] listeners)
  {
    this.Listeners = listeners;
  }
}

/// <summary>
/// Pairs a 32-bit event ID with the 64-bit ID of the game object to post it on.
/// </summary>
public struct PostEventArguments
{
  [JsonElement(Name = "event")]
  public uint EventID { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [JsonElement(Name = "gameObject")]
  public ulong GameObjectID { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public PostEventArguments(uint eventID,
                            ulong gameObjectID)
  {
    this.EventID = eventID;
    this.GameObjectID = gameObjectID;
  }
}

/// <summary>
/// Combines a game object ID with a full WaapiPosition, which becomes a nested "position" object in
/// the JSON.
/// </summary>
public struct SetPositionArguments
{
  [JsonElement(Name = "gameObject")]
  public ulong GameObjectID { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [JsonElement(Name = "position")]
  public WaapiPosition Position { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public SetPositionArguments(ulong gameObjectID,
                              WaapiPosition position)
  {
    this.GameObjectID = gameObjectID;
    this.Position = position;
  }
}
}
