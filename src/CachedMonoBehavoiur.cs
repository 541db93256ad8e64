/*
 * Caches components by their requested type, so repeat lookups of the same type skip GetComponent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CachedMonoBehavoiur : MonoBehaviour
{
    private readonly Dictionary<Type, UnityEngine.Object> cache = new Dictionary<Type, UnityEngine.Object>();

    protected T GetComponentCached<T>() where T: UnityEngine.Object
    {
        Type type = typeof(T);

        if (cache.ContainsKey(type))
        {
            return (T) cache[type];
        }

        T component = GetComponent<T>();

        // Only found components are stored, so a missing component is looked up again on each
        // call.
        if (component != null)
        {
            cache.Add(type, component);
        }

        return component;
    }
}
