// Stand-in for the Unity engine: box colliders, falling rigidbodies, trigger messages, raycasts and layer masks.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Collider : Component
{
    [field: SerializeField] public bool enabled { get; set; } = true;
    [field: SerializeField] public bool isTrigger { get; set; }

    public Bounds bounds => GetBounds();

    internal virtual Bounds GetBounds() => new Bounds(transform.position, transform.position);

    // A Rigidbody on its object or on a parent.
    internal Rigidbody Body()
    {
        for (Transform t = transform; (object)t != null; t = t.parentRef)
        {
            Rigidbody body = t.go.GetComponent<Rigidbody>();
            if (body != null)
            {
                return body;
            }
        }
        return null;
    }
}

public sealed class BoxCollider : Collider
{
    [field: SerializeField] public Vector3 center { get; set; }
    [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

    // The world box around the eight rotated, scaled corners.
    internal override Bounds GetBounds()
    {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        for (int i = 0; i < 8; i++)
        {
            var corner = new Vector3(
                center.x + size.x * ((i & 1) == 0 ? -0.5f : 0.5f),
                center.y + size.y * ((i & 2) == 0 ? -0.5f : 0.5f),
                center.z + size.z * ((i & 4) == 0 ? -0.5f : 0.5f));
            Vector3 p = transform.TransformPoint(corner);
            min = Vector3.Min(min, p);
            max = Vector3.Max(max, p);
        }
        return new Bounds(min, max);
    }
}

public sealed class Rigidbody : Component
{
    [field: SerializeField] public bool isKinematic { get; set; }

    public Vector3 velocity { get; set; }

    public Vector3 angularVelocity { get; set; }

    public Vector3 position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }
}

public struct Ray
{
    internal readonly Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.Normalized();
    }

    public Vector3 origin { get; }
}

public struct RaycastHit
{
    public float distance { get; internal set; }
    public Vector3 point { get; internal set; }
    public Collider collider { get; internal set; }
    public Transform transform => collider?.transform;
}

public static class Physics
{
    const float Gravity = -9.81f;
    const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"

    internal static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();

    public static bool Raycast(Ray ray, out RaycastHit hitInfo)
    {
        List<RaycastHit> hits = Cast(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers);
        hitInfo = hits.Count > 0 ? hits[0] : default;
        return hits.Count > 0;
    }

    public static RaycastHit[] RaycastAll(Ray ray) =>
        Cast(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers).ToArray();

    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
        Cast(origin, direction.Normalized(), maxDistance, layerMask).ToArray();

    // Hits on collider bounds, nearest first; as in Unity, a ray that starts inside a box does not hit it.
    static List<RaycastHit> Cast(Vector3 origin, Vector3 dir, float maxDistance, int layerMask)
    {
        var hits = new List<RaycastHit>();
        foreach (Collider c in ActiveColliders())
        {
            if ((layerMask & (1 << c.go.layer)) == 0)
            {
                continue;
            }
            // A rotated box is tested by its axis-aligned world bounds, so a ray can hit the empty
            // corners of those bounds. Unity tests the rotated box itself.
            Bounds b = c.bounds;
            double near = double.NegativeInfinity, far = double.PositiveInfinity;
            bool miss = false;
            for (int axis = 0; axis < 3 && !miss; axis++)
            {
                double o = origin[axis], d = dir[axis], lo = b.min[axis], hi = b.max[axis];
                if (Math.Abs(d) < 1e-9)
                {
                    miss = o < lo || o > hi;
                    continue;
                }
                double t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (miss || near < 0 || near > far || near > maxDistance)
            {
                continue;
            }
            hits.Add(new RaycastHit { distance = (float)near, point = origin + dir * (float)near, collider = c });
        }
        hits.Sort((a, b) => a.distance.CompareTo(b.distance));
        return hits;
    }

    static List<Collider> ActiveColliders()
    {
        var list = new List<Collider>();
        foreach (GameObject go in Engine.live)
        {
            if (!go.destroyed && go.activeInHierarchy)
            {
                foreach (Component c in go.components)
                {
                    // Only box colliders take part in raycasts and trigger checks, unlike Unity,
                    // where every enabled collider type does.
                    if (c is BoxCollider box && box.enabled)
                    {
                        list.Add(box);
                    }
                }
            }
        }
        return list;
    }

    // The frame's physics step: bodies fall, then overlapping trigger pairs get OnTriggerEnter or OnTriggerStay.
    internal static void Step(float dt)
    {
        foreach (GameObject go in Engine.live.ToArray())
        {
            Rigidbody body = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
            if (body != null && !body.isKinematic)
            {
                // Bodies only fall: no collider stops them, and angularVelocity is never applied.
                // In Unity a non-trigger collider blocks a body.
                body.velocity += new Vector3(0f, Gravity * dt, 0f);
                body.transform.position += body.velocity * dt;
            }
        }
        List<Collider> colliders = ActiveColliders();
        var bounds = colliders.ConvertAll(c => c.bounds);
        var bodies = colliders.ConvertAll(c => c.Body());
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                // At least one trigger, at least one body, not two colliders of the same body.
                if ((!a.isTrigger && !b.isTrigger) || (bodies[i] == null && bodies[j] == null)
                    || ReferenceEquals(bodies[i], bodies[j]) || !bounds[i].Intersects(bounds[j]))
                {
                    continue;
                }
                now.Add((a, b));
                string message = triggerPairs.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Notify(a, message, b);
                Notify(b, message, a);
            }
        }
        // A pair that no longer overlaps is dropped without any OnTriggerExit message, which Unity
        // would send.
        triggerPairs = now;
    }

    static void Notify(Collider target, string message, Collider other)
    {
        if (target.destroyed || other.destroyed)
        {
            return;
        }
        foreach (Component c in target.go.components.ToArray())
        {
            if (c is MonoBehaviour m && !m.destroyed)
            {
                Messages.Send(m, message, other);
            }
        }
    }
}

public struct LayerMask
{
    public static int GetMask(params string[] layerNames)
    {
        int mask = 0;
        foreach (string n in layerNames)
        {
            int layer = NameToLayer(n);
            if (layer >= 0)
            {
                mask |= 1 << layer;
            }
        }
        return mask;
    }

    public static int NameToLayer(string layerName) =>
        Engine.layers.TryGetValue(layerName, out int layer) ? layer : -1;
}
