// Stand-in for Unity's UnityEngine.MonoBehaviour (no Unity assembly can be had here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    private const BindingFlags kMessageFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
    private static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();

    internal bool Started { get; set; }

    // Calls the parameterless Unity message of that name if the script (or a base script) declares one.
    internal void SendUnityMessage(string message)
    {
        Type type = GetType();
        if (!sMessages.TryGetValue((type, message), out MethodInfo method))
        {
            for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethod(message, kMessageFlags, null, Type.EmptyTypes, null);
            }
            sMessages[(type, message)] = method;
        }
        method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
