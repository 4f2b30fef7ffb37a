/*
 * Shortcuts on GameObject. GetOrAddCollider returns an existing T collider or adds one, and
 * Unity's null comparison counts a destroyed component as missing.
 */
using UnityEngine;

namespace Carbon.Core.Unity.Extensions
{
    public static class GameObjectExtensions
    {
        public static T GetCollider<T>(this GameObject go) where T : Collider => go.GetComponent<T>();

        public static T GetOrAddCollider<T>(this GameObject go) where T : Collider
        {
            var collider = go.GetComponent<T>();
            return collider != null ? collider : go.AddComponent<T>();
        }

        public static Vector3 GetPosition(this GameObject go) => go.transform.position;
    }
}
