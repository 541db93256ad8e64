// Stand-in for the Unity engine: Object (with Unity's null rule), GameObject, Component, Behaviour and ScriptableObject.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    static int nextSerial;
    internal readonly int serial = ++nextSerial; // creation order
    internal bool destroyed;
    string objectName = "";

    // A component shares the name of its game object.
    public string name
    {
        get { return this is Component c && (object)c.go != null ? c.go.name : objectName; }
        set
        {
            if (this is Component c && (object)c.go != null)
            {
                c.go.name = value;
            }
            else
            {
                objectName = value;
            }
        }
    }

    internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

    // Unity's rule: a destroyed object equals null.
    public static bool operator ==(Object a, Object b)
    {
        bool an = IsNull(a), bn = IsNull(b);
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object o) => !IsNull(o);

    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

    public override int GetHashCode() => serial;

    public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

    public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent);

    public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);

    public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

    // Keeps the root of the object (or of the component's object) across scene loads.
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.go;
        if (!IsNull(go) && !go.isAsset)
        {
            Engine.SetScene(go.transform.root.go, Engine.KeptScene);
        }
    }

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

    public static Object FindObjectOfType(Type type)
    {
        List<Object> found = Engine.FindObjects(type, false, true);
        return found.Count > 0 ? found[0] : null;
    }

    public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

    public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
        Engine.FindObjects(typeof(T), includeInactive, false).ConvertAll(o => (T)o).ToArray();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true;
    internal bool isAsset;
    internal bool dying;
    internal string sceneName;

    public GameObject(string name)
    {
        this.name = name;
        Engine.Register(this);
        Attach(new Transform());
    }

    /// <summary>
    /// Any string is stored and compared as is. Unity reports an error when a tag that is not
    /// defined in its tag settings is set or compared.
    /// </summary>
    public string tag { get; set; } = "Untagged";

    /// <summary>
    /// Any int is kept here, unlike Unity, which accepts only layers 0 to 31 and reports an error
    /// otherwise.
    /// </summary>
    public int layer { get; set; }

    public Transform transform => (Transform)components[0];

    public bool activeSelf => active;

    public bool activeInHierarchy
    {
        get
        {
            Transform parent = transform.parentRef;
            return active && !destroyed && ((object)parent == null || parent.go.activeInHierarchy);
        }
    }

    public Scene scene => new Scene(sceneName);

    public void SetActive(bool value) => Engine.SetActive(this, value);

    public bool CompareTag(string tag) => this.tag == tag;

    internal void Attach(Component c)
    {
        c.go = this;
        components.Add(c);
    }

    public T GetComponent<T>()
    {
        foreach (Component c in components)
        {
            if (c is T found)
            {
                return found;
            }
        }
        return default;
    }

    public T[] GetComponents<T>()
    {
        var found = new List<T>();
        foreach (Component c in components)
        {
            if (c is T t)
            {
                found.Add(t);
            }
        }
        return found.ToArray();
    }

    public T AddComponent<T>() where T : Component
    {
        if (typeof(Transform).IsAssignableFrom(typeof(T)))
        {
            // A RectTransform replaces the Transform; a second Transform cannot be added.
            return (T)(Component)(typeof(T) == typeof(RectTransform) ? transform.MakeRect() : transform);
        }
        var c = (T)Activator.CreateInstance(typeof(T), true);
        Attach(c);
        Engine.ComponentAdded(c);
        return c;
    }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
        bool received = false;
        foreach (Component c in components.ToArray())
        {
            if (c is MonoBehaviour m && !m.destroyed && Messages.Send(m, methodName, value))
            {
                received = true;
            }
        }
        if (!received && options == SendMessageOptions.RequireReceiver)
        {
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public static GameObject Find(string name)
    {
        foreach (GameObject go in Engine.live)
        {
            // The name must match exactly, and a '/' is not read as a path through the hierarchy,
            // unlike Unity's GameObject.Find, which accepts such paths.
            if (!go.destroyed && go.name == name && go.activeInHierarchy)
            {
                return go;
            }
        }
        return null;
    }
}

public enum SendMessageOptions
{
    RequireReceiver,
    DontRequireReceiver
}

public class Component : Object
{
    internal GameObject go;

    public GameObject gameObject => go;

    // Also answers for a destroyed component: its (then destroyed) Transform.
    public Transform transform => go?.transform;

    public T GetComponent<T>() => go.GetComponent<T>();

    public T[] GetComponents<T>() => go.GetComponents<T>();

    // Unless includeInactive, only objects active in hierarchy are searched, this one included, depth first.
    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        var found = new List<T>();
        Collect(transform, found, true, includeInactive);
        return found.Count > 0 ? found[0] : default;
    }

    public T[] GetComponentsInChildren<T>()
    {
        var found = new List<T>();
        Collect(transform, found, false, false);
        return found.ToArray();
    }

    static bool Collect<T>(Transform t, List<T> found, bool firstOnly, bool includeInactive)
    {
        if (!includeInactive && !t.go.activeInHierarchy)
        {
            return false;
        }
        foreach (Component c in t.go.components)
        {
            if (c is T match)
            {
                found.Add(match);
                if (firstOnly)
                {
                    return true;
                }
            }
        }
        foreach (Transform child in t.children)
        {
            if (Collect(child, found, firstOnly, includeInactive) && firstOnly)
            {
                return true;
            }
        }
        return false;
    }

    public T GetComponentInParent<T>()
    {
        for (Transform t = transform; (object)t != null; t = t.parentRef)
        {
            if (t.go.activeInHierarchy && t.go.GetComponent<T>() is T found)
            {
                return found;
            }
        }
        return default;
    }
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;

    internal bool awoken;       // Awake ran
    internal bool enabledState; // OnEnable ran and OnDisable has not since
    internal bool started;      // Start ran

    public bool enabled
    {
        get { return m_Enabled; }
        set
        {
            if (m_Enabled != value)
            {
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public bool isActiveAndEnabled => m_Enabled && !destroyed && go != null && go.activeInHierarchy;
}

public class ScriptableObject : Object
{
    /// <summary>
    /// The object is only constructed and Awake and OnEnable are not called, unlike Unity's
    /// CreateInstance, which calls them.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}
