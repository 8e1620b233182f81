// Stand-in for the Unity engine (UnityEngine): objects, components, messages, coroutines and the
// frame loop that the host runs. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool dead;

    public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.dead;

    /// <summary>
    /// The rotation argument is ignored here; Unity applies it to the clone.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
        Clone(original, position, null);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Component =>
        (T)Clone(original.gameObject, position, parent).components[original.gameObject.components.IndexOf(original)];

    /// <summary>New components of the same types with their public fields copied, as Unity serializes them.</summary>
    static GameObject Clone(GameObject original, Vector3 position, Transform parent)
    {
        var clone = new GameObject(original.name) { layer = original.layer };
        clone.SetActive(false);
        // Skip(1) passes over the Transform. Only this object's public fields are copied, as they
        // are, and no children are cloned. Unity clones the whole hierarchy, also copies
        // serialized private fields, and points references inside it at the copies.
        foreach (Component c in original.components.Skip(1))
        {
            var copy = (Component)Activator.CreateInstance(c.GetType());
            foreach (FieldInfo field in c.GetType().GetFields())
            {
                field.SetValue(copy, field.GetValue(c));
            }
            clone.Add(copy);
        }
        clone.transform.parent = parent;
        clone.transform.position = position;
        clone.SetActive(true);
        return clone;
    }

    /// <summary>Destroys a GameObject at the end of the frame; a second call is ignored.</summary>
    public static void Destroy(Object obj)
    {
        // Anything but a live GameObject is ignored, so destroying a component does nothing here;
        // Unity removes the component.
        if (obj is GameObject go && go && !go.destroying)
        {
            go.destroying = true;
            Engine.doomed.Add(go);
        }
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    internal bool destroying;
    public int layer;
    public Transform transform { get; } = new Transform();
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name)
    {
        this.name = name;
        transform.go = this;
        components.Add(transform);
        all.Add(this);
    }

    internal T Add<T>(T component) where T : Component
    {
        component.go = this;
        components.Add(component);
        if (activeInHierarchy)
        {
            component.Send("Awake");
        }
        return component;
    }

    public T AddComponent<T>() where T : Component, new() => Add(new T());

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        bool was = activeInHierarchy;
        activeSelf = value;
        if (!was && activeInHierarchy)
        {
            Wake();
        }
    }

    /// <summary>Awake for the components that have not had it, then for the active children.</summary>
    void Wake()
    {
        Send("Awake");
        foreach (Transform child in transform.children.ToArray())
        {
            if (child.gameObject.activeSelf)
            {
                child.gameObject.Wake();
            }
        }
    }

    internal void Send(string message, object argument = null)
    {
        foreach (Component c in components.ToArray())
        {
            c.Send(message, argument);
        }
    }

    internal void DestroyNow()
    {
        if (!dead)
        {
            destroying = true;
            Send("OnDestroy");
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            dead = true;
            components.ForEach(c => c.dead = true);
            all.Remove(this);
            transform.parent = null;
        }
    }
}

public class Component : Object
{
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();
    internal GameObject go;
    internal bool awoken;
    public GameObject gameObject => go;
    public Transform transform => go.transform;

    public T GetComponent<T>() => go.GetComponent<T>();

    public T GetComponentInParent<T>()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            if (t.GetComponent<T>() is T found)
            {
                return found;
            }
        }
        return default;
    }

    /// <summary>Calls a message method such as Update by name, as Unity does: Awake once, the others
    /// only after it. An exception is logged.</summary>
    internal void Send(string message, object argument = null)
    {
        if (message == "Awake" ? awoken : !awoken)
        {
            return;
        }
        awoken = true;
        if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
        {
            method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            messages[(GetType(), message)] = method;
        }
        try
        {
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { argument });
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    /// <summary>Runs to the first yield now; only <c>yield return null</c> is used.</summary>
    public void StartCoroutine(IEnumerator routine)
    {
        // Whatever is yielded waits exactly one frame here, unlike Unity, which honours
        // instructions such as WaitForSeconds.
        if (routine.MoveNext())
        {
            Engine.coroutines.Add((this, routine, Engine.frame));
        }
    }
}

public class ScriptableObject : Object { }

public class AsyncOperation { }

/// <summary>A 2D transform: its world position and angle follow its parent's.</summary>
public class Transform : Component
{
    internal readonly List<Transform> children = new();
    internal float angle;
    Transform parentTransform;
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Vector3 forward => Vector3.forward;
    float worldAngle => parent == null ? angle : parent.worldAngle + angle;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position
    {
        // Parent scale is not applied to the offset here, unlike Unity.
        get => parent == null ? localPosition : parent.position + Turn(localPosition, parent.worldAngle);
        set => localPosition = parent == null ? value : Turn(value - parent.position, -parent.worldAngle);
    }

    public Vector3 up
    {
        get => Turn(new Vector3(0, 1, 0), worldAngle);
        set => angle += (float)(Math.Atan2(-value.x, value.y) * 180 / Math.PI) - worldAngle;
    }

    /// <summary>
    /// Only the z part of the axis counts; Unity turns about the full axis.
    /// </summary>
    public void Rotate(Vector3 axis, float degrees) => angle += axis.z * degrees;

    static Vector3 Turn(Vector3 v, float degrees)
    {
        double r = degrees * Math.PI / 180;
        float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
        return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
    }
}

/// <summary>The host's side: one Frame() is 0.02 s of game time, run in Unity's order.</summary>
public static class Engine
{
    /// <summary>Run each frame after coroutines (tweens and waits); one that returns false is dropped.</summary>
    public static readonly List<Func<bool>> hooks = new();
    internal static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> coroutines = new();
    internal static readonly List<GameObject> doomed = new();
    internal static int frame;
    static readonly Loop loop = new Loop();

    public static void Frame()
    {
        Install();
        frame++;
        // Update gets the same fixed 0.02 s as FixedUpdate, with one call each per frame. In
        // Unity, Update's deltaTime follows the real frame time.
        Time.deltaTime = 0.02f;
        Time.time += 0.02f;
        Broadcast("FixedUpdate");
        Physics2D.Step();
        Broadcast("Update");
        foreach (var c in coroutines.ToArray())
        {
            if (c.frame < frame && (!c.owner || !c.routine.MoveNext()))
            {
                coroutines.Remove(c);
            }
        }
        foreach (Func<bool> hook in hooks.ToArray())
        {
            if (!hook())
            {
                hooks.Remove(hook);
            }
        }
        loop.Drain();
        while (doomed.Count > 0)
        {
            GameObject go = doomed[0];
            doomed.RemoveAt(0);
            go.DestroyNow();
        }
    }

    /// <summary>Drops what an earlier game left running, as a new process would.</summary>
    public static void Reset()
    {
        hooks.Clear();
        coroutines.Clear();
        loop.queue.Clear();
        Input.touches = new Touch[0];
    }

    /// <summary>Makes every await in the scripts resume on this loop.</summary>
    internal static void Install() => SynchronizationContext.SetSynchronizationContext(loop);

    static void Broadcast(string message)
    {
        foreach (GameObject go in GameObject.all.ToArray())
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go && go.activeInHierarchy && c is Behaviour { enabled: true })
                {
                    c.Send(message);
                }
            }
        }
    }

    class Loop : SynchronizationContext
    {
        internal readonly Queue<(SendOrPostCallback, object)> queue = new();

        public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue((callback, state));

        /// <summary>Runs the posted continuations; an exception from an async void is logged, as Unity does.</summary>
        internal void Drain()
        {
            while (queue.Count > 0)
            {
                (SendOrPostCallback callback, object state) = queue.Dequeue();
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
