// Stand-in for the Unity engine: Instantiate, copying serialized fields as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine;

internal static class Cloner
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    const int MaxDepth = 10; // Unity's limit for nested serialized classes

    internal static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        if (Object.IsNull(original))
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject source = original as GameObject ?? (original as Component)?.go;
        if (source == null)
        {
            // A ScriptableObject (or another plain asset): a new instance with its fields copied.
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            map[original] = copy;
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }
        // Awake and OnEnable wait until the whole clone is built.
        Engine.BeginDefer();
        try
        {
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map, 0);
            }
            if (parent != null)
            {
                root.transform.SetParent(parent, false);
            }
            return (T)map[original];
        }
        finally
        {
            Engine.EndDefer();
        }
    }

    // New objects and new component instances (their field initialisers run); fields are copied afterwards.
    static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
        copy.active = source.active;
        if (source.transform is RectTransform)
        {
            copy.transform.MakeRect();
        }
        map[source] = copy;
        foreach (Component c in source.components)
        {
            Component d;
            if (c is Transform)
            {
                d = copy.transform;
            }
            else
            {
                d = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(d);
            }
            map[c] = d;
            pairs.Add((c, d));
        }
        foreach (Transform child in source.transform.children)
        {
            CloneTree(child.go, map, pairs).transform.SetParentRaw(copy.transform);
        }
        return copy;
    }

    static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
    {
        for (Type t = to.GetType(); t != null && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (IsSerialized(f))
                {
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
                }
            }
        }
    }

    // Public or [SerializeField]; not readonly, [NonSerialized], or of a type Unity does not serialize.
    static bool IsSerialized(FieldInfo f) =>
        (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
        && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType);

    static bool IsSerializable(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
        {
            return true;
        }
        if (t.IsArray)
        {
            return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            return IsElement(t.GetGenericArguments()[0]);
        }
        // No delegates, interfaces, or library types (Dictionary, LinkedList, HashSet, ...).
        return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsInterface && !t.IsAbstract
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
    }

    static bool IsElement(Type t) =>
        IsSerializable(t) && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

    static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
    {
        if (type == typeof(string))
        {
            return value ?? "";
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            return value is Object o && map.TryGetValue(o, out Object clone) ? clone : value;
        }
        // A struct is returned as it is, so a list or array inside a [Serializable] struct stays
        // shared with the original, and an object reference in it is not pointed at its clone.
        // Unity's serializer copies struct fields one by one, as it does for a class.
        if (type.IsValueType)
        {
            return value;
        }
        if (type.IsArray)
        {
            Type element = type.GetElementType();
            var source = value as Array;
            Array array = Array.CreateInstance(element, source?.Length ?? 0);
            for (int i = 0; i < array.Length; i++)
            {
                array.SetValue(CopyValue(source.GetValue(i), element, map, depth), i);
            }
            return array;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type element = type.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(type);
            if (value is IList source)
            {
                foreach (object item in source)
                {
                    list.Add(CopyValue(item, element, map, depth));
                }
            }
            return list;
        }
        if (depth >= MaxDepth)
        {
            return null;
        }
        object copy = Activator.CreateInstance(type, true);
        if (copy is UnityEvent e)
        {
            // Listeners on objects of the clone are pointed at their clones, as Unity does for persistent calls.
            if (value is UnityEvent source)
            {
                foreach (UnityAction call in source.calls)
                {
                    e.calls.Add(call.Target is Object target && map.TryGetValue(target, out Object mapped)
                        ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method)
                        : call);
                }
            }
            return e;
        }
        // A null [Serializable] value comes back as a new instance, as Unity's serializer leaves it.
        CopyFields(value ?? Activator.CreateInstance(type, true), copy, map, depth + 1);
        return copy;
    }
}
