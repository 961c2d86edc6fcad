// Stand-in for the parts of the Unity engine that the plug-in and its hosts use; Unity can't be
// had here. AddComponent and Destroy call Awake and OnDestroy as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;

    public static float Distance(Vector3 a, Vector3 b) =>
        (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
}

public struct Quaternion
{
    public static Quaternion identity => default;
}

public static class Mathf
{
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public enum KeyCode { LeftShift, LeftControl, LeftAlt }

public class Object
{
    private bool _destroyed;

    // False when null or destroyed.
    public static implicit operator bool(Object obj) => obj is not null && !obj._destroyed;

    // Marks the object, and each component of a GameObject, destroyed and calls its OnDestroy.
    public static void Destroy(Object obj)
    {
        (obj as GameObject)?.Components.ForEach(Destroy);
        if (!obj._destroyed)
        {
            obj._destroyed = true;
            Call(obj, "OnDestroy");
        }
    }

    // Calls an engine message such as Awake where the object declares it, private or not.
    internal static void Call(Object obj, string message) =>
        obj.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(obj, null);
}

public sealed class GameObject : Object
{
    internal readonly List<Component> Components = [];

    public GameObject() => transform = new Transform { gameObject = this };

    public Transform transform { get; }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        Components.Add(component);
        Call(component, "Awake");
        return component;
    }

    public T GetComponent<T>() where T : Component => (T)Components.Find(c => c is T && c);

    // Looks on this object, then up through the transform's parents.
    public T GetComponentInParent<T>() where T : Component => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();
}

public sealed class Transform : Component
{
    public Vector3 position;
    public Transform parent;
}

public class MonoBehaviour : Component;
