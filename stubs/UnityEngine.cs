// Stand-in for the Unity engine, not Unity itself: the objects, messages, coroutines and physics that the
// game's scripts call, and in Engine the host's part (frames, prefabs, the Inspector) that Unity plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
    {
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject clone = Copy(original, parent, position - original.transform.position, map);
        clone.transform.rotation = rotation;
        // Every field is copied, including private ones without SerializeField, whereas Unity
        // copies only serialized fields and leaves the rest at their defaults.
        foreach (var pair in map)
            if (pair.Key is Component source && !(source is Transform))
                for (Type type = source.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(Members))
                    {
                        object value = field.GetValue(source);
                        field.SetValue(pair.Value, value != null && map.TryGetValue(value, out object inside) ? inside : value);
                    }
        if (clone.live) clone.Wake();
        return clone;
    }

    static GameObject Copy(GameObject source, Transform parent, Vector3 shift, Dictionary<object, object> map)
    {
        var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
        map[source] = copy;
        map[source.transform] = copy.transform;
        copy.transform.position = source.transform.position + shift;
        copy.transform.rotation = source.transform.rotation;
        copy.transform.SetParent(parent);
        foreach (Component component in source.components.Skip(1))
            copy.Add((Component)(map[component] = Activator.CreateInstance(component.GetType())));
        foreach (Transform child in source.transform.children.ToList()) Copy(child.gameObject, copy.transform, shift, map);
        return copy;
    }

    /// <summary>
    /// Only GameObjects can be destroyed here, since a component throws on the cast; Unity removes
    /// the component instead.
    /// </summary>
    public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add(((GameObject)obj, Time.time + t));

    public static T[] FindObjectsOfType<T>() =>
        Engine.objects.Where(g => g.live).SelectMany(g => g.components.OfType<T>()).ToArray();

    internal static FieldInfo Field(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
            if (type.GetField(name, Members) is FieldInfo field) return field;
        throw new MissingFieldException(target.GetType().Name, name);
    }
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    internal bool active = true, prefab, destroyed;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        Add(new Transform());
        Engine.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    internal bool inScene => !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.inScene);
    internal bool live => inScene && activeInHierarchy;

    public void SetActive(bool value)
    {
        if (active == value) return;
        active = value;
        if (value && live) Wake();
        // Deactivating sends no OnDisable here, whereas Unity sends it.
        if (!value) Engine.routines.ForEach(r => r.done |= !r.owner.gameObject.activeInHierarchy);
    }

    internal void Wake()
    {
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.Enable();
        foreach (Transform child in transform.children.ToList()) if (child.gameObject.active) child.gameObject.Wake();
    }

    internal void Add(Component component)
    {
        component.gameObject = this;
        components.Add(component);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        Add(component);
        if (component is MonoBehaviour behaviour && live) behaviour.Enable();
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public bool CompareTag(string tag) => this.tag == tag;
    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.live);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    /// <summary>
    /// This is a world position only: children do not move with their parent, unlike in Unity.
    /// </summary>
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Transform parent { get; private set; }
    internal readonly List<Transform> children = new();

    public Vector3 up => rotation * Vector3.up;
    public void Rotate(Vector3 axis, float angle) => rotation = rotation * Quaternion.AngleAxis(angle, axis);

    public void SetParent(Transform parent)
    {
        this.parent?.children.Remove(this);
        this.parent = parent;
        parent?.children.Add(this);
    }
}

public class MonoBehaviour : Component
{
    bool awake;
    internal bool started;

    internal void Enable()
    {
        if (!awake) Message("Awake");
        awake = true;
        Message("OnEnable");
    }

    internal void Message(string name, params object[] args)
    {
        for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            if (type.GetMethod(name, Members) is MethodInfo method)
            {
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
                return;
            }
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { owner = this, routine = routine };
        Engine.routines.Add(coroutine);
        coroutine.Resume();
        return coroutine;
    }

    public void StopCoroutine(Coroutine coroutine)
    {
        if (coroutine != null) coroutine.done = true;
    }

    public void StopAllCoroutines() => Engine.routines.ForEach(r => r.done |= r.owner == this);
    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
}

public class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    int frame;
    float time;

    internal bool due => !done && Engine.frame >= frame && Time.time >= time;

    internal void Resume()
    {
        if (!routine.MoveNext()) done = true;
        frame = Engine.frame + 1;
        // Any other yielded value, including a nested coroutine or IEnumerator, waits just one
        // frame, whereas Unity waits for it to finish.
        time = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

/// <summary>The host's side: runs frames as Unity's player loop does, and sets the scene up as the editor would.</summary>
public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Coroutine> routines = new();
    internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new();
    internal static readonly List<(GameObject target, float time)> destroys = new();
    internal static readonly HashSet<string> down = new();
    static readonly HashSet<(Collider, Collider)> touching = new();
    internal static int frame;

    static bool Live(Component component) => component.gameObject.live;
    static List<T> Live<T>() => objects.Where(g => g.live).SelectMany(g => g.components.OfType<T>()).ToList();

    public static void Step(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            if (!behaviour.started && Live(behaviour))
            {
                behaviour.started = true;
                behaviour.Message("Start");
            }
        foreach (MonoBehaviour behaviour in Live<MonoBehaviour>()) if (behaviour.started && Live(behaviour)) behaviour.Message("Update");
        foreach (var call in invokes.Where(i => i.time <= Time.time).ToList())
            if (invokes.Remove(call) && call.owner.gameObject.inScene) call.owner.Message(call.method);
        foreach (Coroutine routine in routines.ToList())
            if (!Live(routine.owner)) routine.done = true;
            else if (routine.due) routine.Resume();
        routines.RemoveAll(r => r.done);

        // Bodies move and triggers fire once per frame, after Update and coroutines, whereas Unity
        // runs its fixed physics steps and their trigger messages before Update.
        foreach (Rigidbody body in Live<Rigidbody>()) body.transform.position += body.velocity * deltaTime;
        List<Collider> colliders = Live<Collider>();
        touching.RemoveWhere(p => !colliders.Contains(p.Item1) || !colliders.Contains(p.Item2) || !p.Item1.Touches(p.Item2));
        var entering = new List<(Collider, Collider)>();
        // Any overlap counts once either collider has a Rigidbody. There is no isTrigger and no
        // solid contact, whereas Unity sends OnTriggerEnter only when one of the pair is a
        // trigger.
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
                if ((colliders[i].GetComponent<Rigidbody>() != null || colliders[j].GetComponent<Rigidbody>() != null)
                    && colliders[i].Touches(colliders[j]) && touching.Add((colliders[i], colliders[j])))
                    entering.Add((colliders[i], colliders[j]));
        foreach (var (a, b) in entering)
        {
            Trigger(a, b);
            Trigger(b, a);
        }

        foreach (var item in destroys.Where(d => d.time <= Time.time).ToList())
            if (destroys.Remove(item)) item.target.destroyed = true;
        objects.RemoveAll(g => !g.inScene);
        down.Clear();
        frame++;
    }

    static void Trigger(Collider self, Collider other)
    {
        foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            if (Live(self) && Live(other)) behaviour.Message("OnTriggerEnter", other);
    }

    public static void Run(float seconds)
    {
        for (int n = (int)Math.Round(seconds * 60); n > 0; n--) Step(1 / 60f);
    }

    public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };
    public static void Set(object target, string field, object value) => Object.Field(target, field).SetValue(target, value);
    public static T Get<T>(object target, string field) => (T)Object.Field(target, field).GetValue(target);
    public static void Press(string button) => down.Add(button);

    public static void Clear()
    {
        objects.Clear();
        routines.Clear();
        invokes.Clear();
        destroys.Clear();
        down.Clear();
        touching.Clear();
        PlayerPrefs.values.Clear();
        Time.time = 0;
        frame = 0;
    }
}
