// Stand-in for the Unity engine: transforms (position, rotation and scale through the parents) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    [SerializeField] Vector3 m_LocalPosition;
    [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
    [SerializeField] Vector3 m_LocalScale = Vector3.one;

    internal Transform parentRef;
    internal readonly List<Transform> children = new List<Transform>();

    internal Transform()
    {
    }

    public Vector3 localPosition
    {
        get { return m_LocalPosition; }
        set { m_LocalPosition = value; }
    }

    public Quaternion localRotation
    {
        get { return m_LocalRotation; }
        set { m_LocalRotation = value.Normalized(); }
    }

    public Vector3 localScale
    {
        get { return m_LocalScale; }
        set { m_LocalScale = value; }
    }

    public Vector3 localEulerAngles
    {
        get { return m_LocalRotation.eulerAngles; }
        set { localRotation = Quaternion.Euler(value); }
    }

    public Vector3 position
    {
        get { return (object)parentRef == null ? m_LocalPosition : parentRef.TransformPoint(m_LocalPosition); }
        set { m_LocalPosition = (object)parentRef == null ? value : parentRef.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
        get { return (object)parentRef == null ? m_LocalRotation : parentRef.rotation * m_LocalRotation; }
        set { localRotation = (object)parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
    }

    public Vector3 eulerAngles
    {
        get { return rotation.eulerAngles; }
        set { rotation = Quaternion.Euler(value); }
    }

    public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

    public Vector3 up => rotation * Vector3.up;

    // Product of the scales up the chain (rotations ignored, as Unity's lossyScale approximates).
    internal Vector3 LossyScale() =>
        (object)parentRef == null ? m_LocalScale : Vector3.Scale(parentRef.LossyScale(), m_LocalScale);

    internal Vector3 TransformPoint(Vector3 p)
    {
        Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
        return (object)parentRef == null ? local : parentRef.TransformPoint(local);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if ((object)parentRef != null)
        {
            p = parentRef.InverseTransformPoint(p);
        }
        return Vector3.Divide(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
    }

    // The setter keeps the world position, rotation and scale.
    public Transform parent
    {
        get { return parentRef; }
        set { SetParent(value, true); }
    }

    public Transform root
    {
        get
        {
            Transform t = this;
            while ((object)t.parentRef != null)
            {
                t = t.parentRef;
            }
            return t;
        }
    }

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    // "a/b" walks down by names; inactive children are found too.
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (string part in n.Split('/'))
        {
            Transform next = null;
            foreach (Transform child in t.children)
            {
                if (child.go.name == part)
                {
                    next = child;
                    break;
                }
            }
            if (next == null)
            {
                return null;
            }
            t = next;
        }
        return t;
    }

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (IsNull(p))
        {
            p = null;
        }
        for (Transform t = p; (object)t != null; t = t.parentRef)
        {
            if (ReferenceEquals(t, this))
            {
                return; // would make a cycle
            }
        }
        Vector3 pos = position;
        Quaternion rot = rotation;
        Vector3 scale = LossyScale();
        bool wasActive = go.activeInHierarchy;
        SetParentRaw(p);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            m_LocalScale = (object)p == null ? scale : Vector3.Divide(scale, p.LossyScale());
        }
        Engine.HierarchyChanged(go, wasActive);
    }

    // Re-links without keeping world values or sending messages.
    internal void SetParentRaw(Transform p)
    {
        parentRef?.children.Remove(this);
        parentRef = p;
        if ((object)p != null)
        {
            p.children.Add(this);
            if (!go.isAsset && !p.go.isAsset)
            {
                Engine.SetScene(go, p.go.sceneName);
            }
        }
    }

    /// <summary>
    /// Walks a copy of the children taken when enumeration starts, so re-parenting inside a foreach
    /// neither skips nor repeats a child, unlike Unity, whose enumerator reads the live child list.
    /// </summary>
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    // AddComponent<RectTransform>: a RectTransform takes this Transform's place with the same links and values.
    internal RectTransform MakeRect()
    {
        if (this is RectTransform existing)
        {
            return existing;
        }
        var rect = new RectTransform();
        rect.m_LocalPosition = m_LocalPosition;
        rect.m_LocalRotation = m_LocalRotation;
        rect.m_LocalScale = m_LocalScale;
        rect.parentRef = parentRef;
        if ((object)parentRef != null)
        {
            parentRef.children[parentRef.children.IndexOf(this)] = rect;
        }
        rect.children.AddRange(children);
        foreach (Transform child in children)
        {
            child.parentRef = rect;
        }
        rect.go = go;
        go.components[0] = rect;
        destroyed = true;
        return rect;
    }
}

public sealed class RectTransform : Transform
{
    internal RectTransform()
    {
    }

    [field: SerializeField] public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    [field: SerializeField] public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    [field: SerializeField] public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    /// <summary>
    /// Stored on their own, unlike Unity, where offsetMin and offsetMax are derived from the
    /// anchors, pivot, anchored position and size, so setting them here moves or resizes nothing.
    /// </summary>
    [field: SerializeField] public Vector2 offsetMin { get; set; }
    [field: SerializeField] public Vector2 offsetMax { get; set; }

    // No layout engine: the anchored position is the local position's x and y.
    public Vector2 anchoredPosition
    {
        get { return new Vector2(localPosition.x, localPosition.y); }
        set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    /// <summary>
    /// Built from pivot and sizeDelta alone: the anchors are ignored, whereas in Unity stretched
    /// anchors add the parent's size to sizeDelta. With the defaults the rect starts at (-50, -50)
    /// and is 100 by 100.
    /// </summary>
    public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
}
