// Stand-in for the Unity engine (UnityEngine) as far as the game calls it; the host steps the frames with Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name { get; set; }

    /// <summary>
    /// Only the root's components are copied here, shallowly, and children are not cloned, unlike
    /// Unity, which clones the whole hierarchy.
    /// </summary>
    public static GameObject Instantiate(GameObject p_original, Vector3 p_position, Quaternion p_rotation)
    {
        var clone = new GameObject(p_original.name);
        clone.transform.localScale = p_original.transform.localScale;
        clone.transform.position = p_position;
        clone.transform.localRotation = p_rotation;
        foreach (var component in p_original.Components.Skip(1))
        {
            var copy = (Component)component.MemberwiseClone();
            copy.gameObject = clone;
            clone.Components.Add(copy);
        }
        foreach (var component in clone.Components)
        {
            component.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(component, null);
        }
        return clone;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> Components = new List<Component>();

    public GameObject(string p_name)
    {
        name = p_name;
        AddComponent<Transform>();
    }

    public Transform transform => (Transform)Components[0];
    public string tag { get; set; } = "Untagged";
    public bool activeSelf { get; private set; } = true;

    public bool CompareTag(string p_tag) => tag == p_tag;
    /// <summary>
    /// Only the flag changes here, while Unity also runs OnEnable/OnDisable and deactivates the
    /// object's children in the hierarchy.
    /// </summary>
    public void SetActive(bool p_value) => activeSelf = p_value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        Components.Add(component);
        return component;
    }

    public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => Components.OfType<T>().ToArray();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    /// <summary>
    /// Inactive objects are included here, unlike Unity, whose default call skips inactive
    /// children.
    /// </summary>
    public T[] GetComponentsInChildren<T>() =>
        GetComponents<T>().Concat(transform.Children.SelectMany(p_child => p_child.gameObject.GetComponentsInChildren<T>())).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
}

public class MonoBehaviour : Component
{
    public void StartCoroutine(IEnumerator p_routine)
    {
        if (p_routine.MoveNext())
        {
            Engine.Coroutines.Add((this, p_routine));
        }
    }

    public void StopAllCoroutines() => Engine.Coroutines.RemoveAll(p_coroutine => p_coroutine.Owner == this);
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
}

public class Transform : Component, IEnumerable
{
    internal readonly List<Transform> Children = new List<Transform>();

    public Transform parent { get; private set; }
    public int childCount => Children.Count;
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; }
    public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

    public Vector3 position
    {
        // Parent rotation and scale are ignored here, while Unity applies the parent's full
        // transform.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public Vector3 eulerAngles => localRotation.eulerAngles;

    /// <summary>
    /// Local position and rotation are kept here, so the world position can change; Unity's
    /// one-argument SetParent keeps the world position instead.
    /// </summary>
    public void SetParent(Transform p_parent)
    {
        parent?.Children.Remove(this);
        parent = p_parent;
        p_parent?.Children.Add(this);
    }

    public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float p_x, float p_y, float p_z)
    {
        x = p_x;
        y = p_y;
        z = p_z;
    }

    public static Vector3 zero => default;
    public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
    public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
    public static Vector3 operator -(Vector3 p_a) => new Vector3(-p_a.x, -p_a.y, -p_a.z);
    public static Vector3 operator *(Vector3 p_a, float p_b) => new Vector3(p_a.x * p_b, p_a.y * p_b, p_a.z * p_b);
    public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
}

public struct Quaternion
{
    /// <summary>
    /// Angles are stored exactly as given, while Unity returns them normalized to 0 to 360.
    /// </summary>
    public Vector3 eulerAngles { get; set; }

    public static Quaternion Euler(Vector3 p_euler) => new Quaternion { eulerAngles = p_euler };
}

public static class Mathf
{
    public const float Rad2Deg = (float)(180 / Math.PI);

    public static float Atan2(float p_y, float p_x) => MathF.Atan2(p_y, p_x);
    /// <summary>
    /// The tolerance is fixed here, while Unity scales it with the operands' magnitude.
    /// </summary>
    public static bool Approximately(float p_a, float p_b) => MathF.Abs(p_a - p_b) < 1e-6f;
    public static int Min(int p_a, int p_b) => Math.Min(p_a, p_b);
}

public static class Random
{
    private static readonly System.Random _random = new System.Random();

    public static int Range(int p_min, int p_maxExclusive) => _random.Next(p_min, p_maxExclusive);
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}

public static class Debug
{
    public static void LogError(object p_message) => Console.WriteLine("Error: " + p_message);
}

public class Material
{
    private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

    public void SetFloat(string p_name, float p_value) => _floats[p_name] = p_value;
    public float GetFloat(string p_name) => _floats.TryGetValue(p_name, out var value) ? value : 0;
}

public class Sprite : Object
{
}

public class Terrain : MonoBehaviour
{
}

public struct RaycastHit
{
}

public class WaitForEndOfFrame
{
}

public static class Engine
{
    internal static readonly List<(MonoBehaviour Owner, IEnumerator Routine)> Coroutines = new List<(MonoBehaviour, IEnumerator)>();

    public static void Step(float p_deltaTime, Action p_update = null)
    {
        Time.deltaTime = p_deltaTime;
        Resume(false);
        p_update?.Invoke();
        Resume(true);
    }

    private static void Resume(bool p_endOfFrame)
    {
        foreach (var coroutine in Coroutines.Where(p_coroutine => p_coroutine.Routine.Current is WaitForEndOfFrame == p_endOfFrame).ToList())
        {
            if (Coroutines.Contains(coroutine) && !coroutine.Routine.MoveNext())
            {
                Coroutines.Remove(coroutine);
            }
        }
    }
}

public static class AssetLoader
{
    public static T Set<T>(this T p_asset, string p_field, object p_value)
    {
        p_asset.GetType().GetField(p_field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p_asset, p_value);
        return p_asset;
    }
}

public class SerializeField : Attribute
{
}

public class RangeAttribute : Attribute
{
    public RangeAttribute(float p_min, float p_max)
    {
    }
}

public class CreateAssetMenuAttribute : Attribute
{
    public string menuName { get; set; }
}
