// Stand-in for the Unity engine: MonoBehaviour with coroutines, Invoke and messages found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    internal readonly List<Coroutine> routines = new List<Coroutine>();

    // The first step runs at once; an inactive object cannot start one.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (go == null || !go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return null;
        }
        var co = new Coroutine(this, routine);
        routines.Add(co);
        Engine.coroutines.Add(co);
        co.Step();
        return co;
    }

    public Coroutine StartCoroutine(string methodName)
    {
        MethodInfo m = Messages.Find(GetType(), methodName, Array.Empty<object>());
        if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
        {
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        return StartCoroutine((IEnumerator)m.Invoke(this, null));
    }

    public void StopCoroutine(Coroutine routine)
    {
        if (routine != null && routine.owner == this)
        {
            routine.Stop();
        }
    }

    public void StopAllCoroutines()
    {
        foreach (Coroutine co in routines.ToArray())
        {
            co.Stop();
        }
    }

    public void Invoke(string methodName, float time) => AddInvoke(methodName, time, 0f);

    /// <summary>
    /// repeatRate is not checked here, unlike Unity, which throws when the repeat rate is not above
    /// a small positive minimum.
    /// </summary>
    public void InvokeRepeating(string methodName, float time, float repeatRate) => AddInvoke(methodName, time, repeatRate);

    void AddInvoke(string methodName, float time, float rate)
    {
        // By name, the parameterless overload; invokes keep running while the object is inactive.
        MethodInfo m = Messages.Find(GetType(), methodName, Array.Empty<object>());
        if (m == null)
        {
            Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
            return;
        }
        Engine.invokes.Add(new Invocation { owner = this, method = m, due = Engine.time + time, rate = rate });
    }

    public void CancelInvoke()
    {
        foreach (Invocation inv in Engine.invokes)
        {
            if (inv.owner == this)
            {
                inv.cancelled = true;
            }
        }
    }
}

public sealed class Coroutine
{
    internal readonly MonoBehaviour owner;
    readonly IEnumerator routine;
    internal bool done;
    int waitFrame;     // yielded in this frame: resumes in a later one
    double resumeAt;   // scaled time of a WaitForSeconds

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        this.routine = routine;
    }

    internal bool Due => Engine.frameCount > waitFrame && Engine.time + Engine.TimeEpsilon >= resumeAt;

    internal void Step()
    {
        bool more;
        try
        {
            more = routine.MoveNext();
        }
        catch (Exception e)
        {
            Engine.LogException(e);
            more = false;
        }
        if (!more || done)
        {
            Stop();
            return;
        }
        waitFrame = Engine.frameCount;
        // Only WaitForSeconds gets special handling. Any other yielded value resumes on the next
        // frame, including a nested IEnumerator or the Coroutine of a started routine. Unity
        // instead waits for a yielded coroutine to finish before resuming.
        resumeAt = routine.Current is WaitForSeconds w ? Engine.time + w.seconds : 0.0;
    }

    internal void Stop()
    {
        done = true;
        owner.routines.Remove(this);
    }
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

internal sealed class Invocation
{
    internal MonoBehaviour owner;
    internal MethodInfo method;
    internal double due;
    internal float rate;
    internal bool cancelled;
}

// Message methods are found by name on the class and its base classes, at any access level.
internal static class Messages
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Dictionary<(Type, string), MethodInfo[]> candidates = new Dictionary<(Type, string), MethodInfo[]>();
    static readonly Dictionary<(Type, string), MethodInfo> parameterless = new Dictionary<(Type, string), MethodInfo>();

    static MethodInfo[] Candidates(Type type, string name)
    {
        if (!candidates.TryGetValue((type, name), out MethodInfo[] list))
        {
            var found = new List<MethodInfo>();
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition)
                    {
                        found.Add(m);
                    }
                }
            }
            list = found.ToArray();
            candidates[(type, name)] = list;
        }
        return list;
    }

    // The overload taking the arguments, else the parameterless one.
    internal static MethodInfo Find(Type type, string name, object[] args)
    {
        if (args.Length == 0)
        {
            if (!parameterless.TryGetValue((type, name), out MethodInfo cached))
            {
                cached = Array.Find(Candidates(type, name), m => m.GetParameters().Length == 0);
                parameterless[(type, name)] = cached;
            }
            return cached;
        }
        MethodInfo fallback = null;
        foreach (MethodInfo m in Candidates(type, name))
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0)
            {
                fallback ??= m;
            }
            else if (ps.Length == args.Length && Accepts(ps, args))
            {
                return m;
            }
        }
        return fallback;
    }

    static bool Accepts(ParameterInfo[] ps, object[] args)
    {
        for (int i = 0; i < ps.Length; i++)
        {
            Type p = ps[i].ParameterType;
            if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }

    // Calls the message if the target has it; an exception is logged. A returned IEnumerator runs as a coroutine.
    internal static bool Send(MonoBehaviour target, string name, params object[] args)
    {
        MethodInfo m = Find(target.GetType(), name, args);
        if (m == null)
        {
            return false;
        }
        Call(target, m, m.GetParameters().Length == 0 ? null : args);
        return true;
    }

    internal static void Call(MonoBehaviour target, MethodInfo m, object[] args)
    {
        try
        {
            object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            if (result is IEnumerator routine)
            {
                target.StartCoroutine(routine);
            }
        }
        catch (Exception e)
        {
            Engine.LogException(e);
        }
    }
}
