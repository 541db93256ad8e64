// Stand-in for the Unity engine: the player's and the tests' handle (frames, scenes, assets, input, reset) and the object lifecycle behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Engine
{
    public const float FrameTime = 1f / 30f;
    internal const string KeptScene = "DontDestroyOnLoad";
    internal const double TimeEpsilon = 1e-5;
    internal const int ScreenWidth = 1920;
    internal const int ScreenHeight = 1080;

    // Live objects in creation order; assets (prefabs) are never in it.
    internal static readonly List<GameObject> live = new List<GameObject>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Invocation> invokes = new List<Invocation>();
    static readonly List<Behaviour> startQueue = new List<Behaviour>();
    static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
    static readonly List<GameObject> pending = new List<GameObject>(); // built while awakening is deferred
    static int deferDepth;
    static int assetDepth;

    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
    internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

    internal static string activeScene = "";
    internal static double time;
    internal static double unscaledTime;
    internal static float deltaTime;
    internal static float unscaledDeltaTime;
    internal static float timeScale = 1f;
    internal static int frameCount;

    static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
    internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    static Vector2[] nextTouches = new Vector2[0];
    internal static Vector2[] touches = new Vector2[0];

    static Engine()
    {
        ResetLayers();
    }

    public static event Action Resetting;

    public static bool QuitRequested { get; internal set; }

    public static IEnumerable<GameObject> Roots => live.Where(g => !g.destroyed && (object)g.transform.parentRef == null).ToArray();

    // Time; pending Starts; Update; due invokes and coroutines; LateUpdate; physics; deferred destroys; key presses end.
    public static void RunFrame()
    {
        frameCount++;
        // Every frame lasts exactly FrameTime, one thirtieth of a second. In Unity, deltaTime
        // follows the real time that passed.
        unscaledDeltaTime = FrameTime;
        deltaTime = FrameTime * timeScale;
        unscaledTime += FrameTime;
        time += deltaTime;
        keys.Clear();
        keys.UnionWith(nextKeys);
        nextKeys.Clear();
        touches = nextTouches;

        RunStarts();
        SendToEnabled("Update", true);
        RunInvokes();
        RunCoroutines();
        SendToEnabled("LateUpdate", true);
        // Physics is stepped here after LateUpdate, with the frame's scaled deltaTime. In Unity,
        // physics runs in the fixed-update loop, ahead of Update.
        if (deltaTime > 0f)
        {
            Physics.Step(deltaTime);
        }
        RunDestroys();
        keys.Clear();
    }

    public static void Run(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
        for (int i = 0; i < frames; i++)
        {
            RunFrame();
        }
    }

    public static void RegisterScene(string name, Action build) => scenes[name] = build;

    public static void RegisterResource(string path, Object asset) => resources[path] = asset;

    public static void RegisterLayer(int layer, string name) => layers[name] = layer;

    public static T Asset<T>(Func<T> build)
    {
        assetDepth++;
        try
        {
            return build();
        }
        finally
        {
            assetDepth--;
        }
    }

    public static void PressKey(KeyCode key) => nextKeys.Add(key);

    public static void SetTouches(params Vector2[] positions) => nextTouches = (Vector2[])positions.Clone();

    // As Unity's event system: the handlers of the target, else of its nearest ancestor that has one.
    public static void Click(GameObject target, Vector2 position)
    {
        // The target is taken as given and clicked at once, with no raycast and no separate press
        // and release. Unity's event system finds the target by raycast and sends a click only
        // when the press and the release land on the same object.
        if (target == null || !target.activeInHierarchy)
        {
            return;
        }
        for (Transform t = target.transform; (object)t != null; t = t.parentRef)
        {
            MonoBehaviour[] handlers = t.go.components.OfType<MonoBehaviour>()
                .Where(b => b is IPointerClickHandler && b.isActiveAndEnabled).ToArray();
            if (handlers.Length == 0)
            {
                continue;
            }
            var data = new PointerEventData { position = position };
            foreach (MonoBehaviour h in handlers)
            {
                try
                {
                    ((IPointerClickHandler)h).OnPointerClick(data);
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            return;
        }
    }

    public static void SendToAll(string message, params object[] args) => SendToEnabled(message, false, args);

    // To every enabled behaviour of every active live object (only started ones for Update and LateUpdate).
    static void SendToEnabled(string message, bool startedOnly, params object[] args)
    {
        foreach (GameObject go in live.ToArray())
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour m && m.isActiveAndEnabled && (m.started || !startedOnly))
                {
                    Messages.Send(m, message, args);
                }
            }
        }
    }

    public static void Reset(string persistentDataPath)
    {
        Resetting?.Invoke();
        deferDepth = 0;
        assetDepth = 0;
        pending.Clear();
        for (int pass = 0; pass < 5 && live.Count > 0; pass++)
        {
            foreach (GameObject go in live.ToArray())
            {
                if (!go.destroyed)
                {
                    DestroyGameObject(go.transform.root.go);
                }
            }
        }
        live.Clear();
        coroutines.Clear();
        invokes.Clear();
        startQueue.Clear();
        destroyQueue.Clear();
        Physics.triggerPairs.Clear();
        scenes.Clear();
        resources.Clear();
        ResetLayers();
        nextKeys.Clear();
        keys.Clear();
        nextTouches = touches = new Vector2[0];
        time = unscaledTime = 0.0;
        deltaTime = unscaledDeltaTime = 0f;
        frameCount = 0;
        timeScale = 1f;
        QuitRequested = false;
        activeScene = "";
        Random.rng = new System.Random(Random.Seed);
        Application.persistentDataPath = persistentDataPath;
        PlayerPrefs.Load();
    }

    static void ResetLayers()
    {
        layers.Clear();
        layers["Default"] = 0;
        layers["TransparentFX"] = 1;
        layers["Ignore Raycast"] = 2;
        layers["Water"] = 4;
        layers["UI"] = 5;
    }

    // ---- Lifecycle ----

    internal static void Register(GameObject go)
    {
        if (assetDepth > 0)
        {
            go.isAsset = true;
            return;
        }
        go.sceneName = activeScene;
        live.Add(go);
        if (deferDepth > 0)
        {
            pending.Add(go);
        }
    }

    internal static void BeginDefer() => deferDepth++;

    // Afterwards every component on an object active in hierarchy gets Awake then OnEnable, object by object in creation order.
    internal static void EndDefer()
    {
        if (--deferDepth > 0 || pending.Count == 0)
        {
            return;
        }
        var all = new List<GameObject>();
        foreach (GameObject go in pending)
        {
            Collect(go, all, false);
        }
        pending.Clear();
        foreach (GameObject go in all.Distinct().OrderBy(g => g.serial).ToArray())
        {
            WakeObject(go);
        }
    }

    // The object and its descendants, depth first (only those with activeSelf when activeOnly).
    static void Collect(GameObject go, List<GameObject> list, bool activeOnly)
    {
        list.Add(go);
        foreach (Transform child in go.transform.children)
        {
            if (child.go.active || !activeOnly)
            {
                Collect(child.go, list, activeOnly);
            }
        }
    }

    internal static void ComponentAdded(Component c)
    {
        if (c.go.isAsset || c.go.destroyed)
        {
            return;
        }
        if (deferDepth > 0)
        {
            pending.Add(c.go);
        }
        else if (c is Behaviour b && c.go.activeInHierarchy)
        {
            Wake(b);
        }
    }

    static void Wake(Behaviour b)
    {
        if (b.destroyed)
        {
            return;
        }
        if (!b.awoken)
        {
            b.awoken = true;
            Send(b, "Awake");
        }
        if (b.enabled && !b.enabledState && !b.destroyed && b.go.activeInHierarchy)
        {
            b.enabledState = true;
            Send(b, "OnEnable");
            if (!b.started)
            {
                startQueue.Add(b);
            }
        }
    }

    static void WakeObject(GameObject go)
    {
        foreach (Component c in go.components.ToArray())
        {
            if (c is Behaviour b && !go.destroyed && !go.isAsset && go.activeInHierarchy)
            {
                Wake(b);
            }
        }
    }

    static void WakeTree(GameObject go)
    {
        if (!go.activeInHierarchy)
        {
            return;
        }
        WakeObject(go);
        foreach (Transform child in go.transform.children.ToArray())
        {
            WakeTree(child.go);
        }
    }

    static void Send(Behaviour b, string message)
    {
        if (b is MonoBehaviour m)
        {
            Messages.Send(m, message);
        }
    }

    internal static void EnabledChanged(Behaviour b)
    {
        if (b.go == null || b.go.isAsset)
        {
            return;
        }
        if (!b.enabled)
        {
            if (b.enabledState)
            {
                b.enabledState = false;
                Send(b, "OnDisable");
            }
        }
        else if (deferDepth > 0)
        {
            pending.Add(b.go);
        }
        else if (b.go.activeInHierarchy)
        {
            Wake(b);
        }
    }

    internal static void SetActive(GameObject go, bool value)
    {
        if (go.active == value)
        {
            return;
        }
        bool wasActive = go.activeInHierarchy;
        go.active = value;
        HierarchyChanged(go, wasActive);
    }

    // After SetActive or SetParent: wakes what became active, disables what became inactive.
    internal static void HierarchyChanged(GameObject go, bool wasActive)
    {
        bool isActive = go.activeInHierarchy;
        if (go.isAsset || go.destroyed || isActive == wasActive)
        {
            return;
        }
        if (isActive)
        {
            if (deferDepth > 0)
            {
                pending.Add(go);
            }
            else
            {
                WakeTree(go);
            }
            return;
        }
        // Deactivation stops the coroutines of every behaviour that became inactive.
        var affected = new List<GameObject>();
        Collect(go, affected, true);
        foreach (GameObject g in affected)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour m)
                {
                    m.StopAllCoroutines();
                }
                if (c is Behaviour b && b.enabledState)
                {
                    b.enabledState = false;
                    Send(b, "OnDisable");
                }
            }
        }
    }

    internal static void SetScene(GameObject go, string scene)
    {
        go.sceneName = scene;
        foreach (Transform child in go.transform.children)
        {
            SetScene(child.go, scene);
        }
    }

    static void RunStarts()
    {
        while (startQueue.Count > 0)
        {
            Behaviour[] batch = startQueue.ToArray();
            startQueue.Clear();
            foreach (Behaviour b in batch)
            {
                if (!b.started && b.enabledState && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }
    }

    static void RunInvokes()
    {
        foreach (Invocation inv in invokes.ToArray())
        {
            if (inv.cancelled || inv.owner.destroyed)
            {
                inv.cancelled = true;
                continue;
            }
            if (time + TimeEpsilon < inv.due)
            {
                continue;
            }
            if (inv.rate > 0f)
            {
                // At most once a frame; missed repeats are skipped.
                while (inv.due <= time + TimeEpsilon)
                {
                    inv.due += inv.rate;
                }
            }
            else
            {
                inv.cancelled = true;
            }
            Messages.Call(inv.owner, inv.method, null);
        }
        invokes.RemoveAll(i => i.cancelled);
    }

    static void RunCoroutines()
    {
        foreach (Coroutine co in coroutines.ToArray())
        {
            if (co.done)
            {
                continue;
            }
            if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
            {
                co.Stop();
            }
            else if (co.Due)
            {
                co.Step();
            }
        }
        coroutines.RemoveAll(c => c.done);
    }

    // ---- Destruction ----

    internal static void Destroy(Object obj, float t)
    {
        if (!Object.IsNull(obj))
        {
            destroyQueue.Add((obj, time + t));
        }
    }

    static void RunDestroys()
    {
        while (true)
        {
            var due = new List<Object>();
            destroyQueue.RemoveAll(d =>
            {
                if (d.due > time + TimeEpsilon)
                {
                    return false;
                }
                due.Add(d.obj);
                return true;
            });
            if (due.Count == 0)
            {
                return;
            }
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
        }
    }

    static void DestroyNow(Object obj)
    {
        if (Object.IsNull(obj))
        {
            return;
        }
        if (obj is GameObject go)
        {
            DestroyGameObject(go);
        }
        else if (obj is Transform)
        {
            Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
        }
        else if (obj is Component c)
        {
            if (c is Behaviour b)
            {
                Retire(b);
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.go.components.Remove(c);
            c.destroyed = true;
        }
        else
        {
            // An object that is neither a GameObject nor a component, such as a ScriptableObject,
            // is only marked as destroyed and gets no OnDisable or OnDestroy. Unity sends both to
            // a destroyed ScriptableObject.
            obj.destroyed = true;
        }
    }

    static void Retire(Behaviour b)
    {
        if (b is MonoBehaviour m)
        {
            m.StopAllCoroutines();
        }
        if (b.enabledState)
        {
            b.enabledState = false;
            Send(b, "OnDisable");
        }
    }

    // OnDisable then OnDestroy (only where Awake ran) for the whole tree; then it leaves its parent and the scene.
    static void DestroyGameObject(GameObject go)
    {
        if (go.dying || go.destroyed)
        {
            return;
        }
        var all = new List<GameObject>();
        Collect(go, all, false);
        foreach (GameObject g in all)
        {
            g.dying = true;
        }
        foreach (GameObject g in all)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Retire(b);
                }
            }
        }
        foreach (GameObject g in all)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is Behaviour b && b.awoken && !b.destroyed)
                {
                    Send(b, "OnDestroy");
                }
            }
        }
        go.transform.parentRef?.children.Remove(go.transform);
        go.transform.parentRef = null;
        foreach (GameObject g in all)
        {
            g.destroyed = true;
            foreach (Component c in g.components)
            {
                c.destroyed = true;
            }
        }
        live.RemoveAll(g => g.destroyed);
    }


    // ---- Scenes, search, logging ----

    internal static void LoadScene(string name)
    {
        if (!scenes.TryGetValue(name, out Action build))
        {
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return;
        }
        // The load completes within this call: the old roots are destroyed and the new scene is
        // built and awakened before it returns. Unity's SceneManager.LoadScene finishes the load
        // in the next frame.
        foreach (GameObject go in live.ToArray())
        {
            if (!go.destroyed && (object)go.transform.parentRef == null && go.sceneName != KeptScene)
            {
                DestroyGameObject(go);
            }
        }
        activeScene = name;
        BeginDefer();
        try
        {
            build();
        }
        finally
        {
            EndDefer();
        }
        SceneManager.RaiseLoaded(new Scene(name));
    }

    internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
    {
        var found = new List<Object>();
        foreach (GameObject go in live)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
            {
                continue;
            }
            if (type.IsInstanceOfType(go))
            {
                found.Add(go);
            }
            foreach (Component c in go.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            if (firstOnly && found.Count > 0)
            {
                break;
            }
        }
        return found;
    }

    internal static void LogException(Exception e) =>
        Debug.Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
}
