// Stand-in for the Unity engine, not Unity itself: its value types, the components and services that the
// game's scripts call (renderers, physics bodies, sound, input, saved settings).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static float Angle(Vector3 from, Vector3 to)
    {
        float cos = (from.x * to.x + from.y * to.y + from.z * to.z) / (from.magnitude * to.magnitude);
        return MathF.Acos(Math.Clamp(cos, -1, 1)) * 180 / MathF.PI;
    }
}

public struct Quaternion
{
    public float x, y, z, w;

    public static Quaternion identity => new Quaternion { w = 1 };

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        float half = angle * MathF.PI / 360;
        Vector3 v = axis * (MathF.Sin(half) / axis.magnitude);
        return new Quaternion { x = v.x, y = v.y, z = v.z, w = MathF.Cos(half) };
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion
    {
        x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
    };

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new Vector3(q.x, q.y, q.z);
        Vector3 t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color Lerp(Color a, Color b, float t)
    {
        t = Math.Clamp(t, 0, 1);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}

public class SerializeField : Attribute { }
public class SpaceAttribute : Attribute { }

public static class Time
{
    public static float deltaTime, time;
}

public static class Random
{
    static System.Random random = new System.Random();
    public static void InitState(int seed) => random = new System.Random(seed);
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;
    public static float value => (float)random.NextDouble();
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Input
{
    /// <summary>
    /// Any button passed to Engine.Press in the current frame counts, and any name is accepted;
    /// Unity instead throws for a name missing from its input settings.
    /// </summary>
    public static bool GetButtonDown(string buttonName) => Engine.down.Contains(buttonName);
}

/// <summary>
/// Values live only in memory and Engine.Clear empties them, whereas Unity keeps them across runs.
/// </summary>
public static class PlayerPrefs
{
    internal static readonly Dictionary<string, object> values = new();
    public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static void SetFloat(string key, float value) => values[key] = value;
    public static void SetInt(string key, int value) => values[key] = value;
}

public class Material
{
    readonly Dictionary<string, Color> colors;
    public Material() => colors = new();
    public Material(Material source) => colors = new Dictionary<string, Color>(source.colors);
    public Color GetColor(string name) => colors.GetValueOrDefault(name);
    public void SetColor(string name, Color value) => colors[name] = value;
}

public class MeshRenderer : Component
{
    public Material sharedMaterial;
    Material own;
    /// <summary>The renderer's own copy of the shared material, made on first use.</summary>
    public Material material => own ??= new Material(sharedMaterial);
}

public class SpriteRenderer : Component
{
    public Color color = new Color(1, 1, 1);
}

public class Animation : Component
{
    /// <summary>
    /// Plays nothing and always returns true, whereas Unity returns false when the clip cannot be
    /// played.
    /// </summary>
    public bool Play(string animation) => true;
}

public class AudioSource : Component
{
    public bool isPlaying { get; private set; }
    /// <summary>
    /// isPlaying stays true for good here, whereas Unity's turns false when the clip ends.
    /// </summary>
    public void Play() => isPlaying = true;
}

/// <summary>
/// There is no gravity or drag here; a Unity Rigidbody falls under gravity by default.
/// </summary>
public class Rigidbody : Component
{
    public Vector3 velocity;
    public float mass = 1;
    /// <summary>A force over one fixed step of 0.02 s.</summary>
    public void AddForce(Vector3 force) => velocity += force * (0.02f / mass);
}

public class Collider : Component
{
    public float radius = 0.5f;
    internal bool Touches(Collider other) => (transform.position - other.transform.position).magnitude < radius + other.radius;
}
