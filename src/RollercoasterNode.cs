/*
 * Implements a track piece. It is posed at the previous piece's end, measured as a polyline from
 * its own origin through its waypoint children (or straight to End), and sampled by distance along
 * that path for position and rotation. While it overlaps anything tagged node or Ground, its
 * renderers show the wrong material. A check every 0.2 s restores the active or normal material
 * once contact has stopped. Finalize marks the piece fixed and can add a support under its
 * midpoint; the support is hidden when another Node-layer collider lies below and is destroyed
 * with the piece.
 */
using UnityEngine;
using Dordevel;

public class RollercoasterNode : MonoBehaviour, IRollercoasterNode
{
    [SerializeField] private Material NormalMaterial;
    [SerializeField] private Material ActiveMaterial;
    [SerializeField] private Material WrongMaterial;
    [SerializeField] private SupportController SupportPrefab;
    private SupportController createdSupport;
    public string Id;
    [SerializeField] private Sprite icon;

    [SerializeField] private Transform EndPosition;
    [SerializeField] private Transform WaypointsParent;
    /// <summary>
    /// -1 means not measured yet. Length returns any positive value as it is, and fills
    /// cachedLengths only when it measures.
    /// </summary>
    [SerializeField] private float cachedDistance = -1f;

    private RollercoasterNode nextNode;
    private float lastTimeCollided;

    private bool isCollided;
    private bool isLast;
    private float[] cachedLengths;

    public bool IsFinalized { get; private set; }

    private void Start()
    {
        // Starts at once and repeats every 0.2 s for the life of the component.
        InvokeRepeating("CheckAndResetUnableToStay", 0, 0.2f);
    }

    /// <summary>
    /// Copying the previous piece's end pose makes the two pieces join. It also clears IsFinalized
    /// so the piece counts as being placed again.
    /// </summary>
    public void Init(Transform previousNodeEnd)
    {
        transform.position = previousNodeEnd.position;
        transform.rotation = previousNodeEnd.rotation;
        IsFinalized = false;
    }

    public void Finalize(bool withSupport = false)
    {
        IsFinalized = true;
        if (withSupport)
        {
            PlaceSupport();
        }
    }

    public Transform Begin
    {
        get { return transform; }
    }

    /// <summary>
    /// This is the last waypoint when there are waypoints; otherwise it is EndPosition.
    /// </summary>
    public Transform End
    {
        get
        {
            if (WaypointsParent != null && WaypointsParent.childCount > 0)
            {
                return WaypointsParent.GetChild(WaypointsParent.childCount - 1);
            }
            return EndPosition;
        }
    }

    /// <summary>
    /// With waypoints, the length is origin to waypoint 0 plus each waypoint to the next, and
    /// cachedLengths[i] holds the segment ending at waypoint i. For example, segments of 2 and 3
    /// give a Length of 5 and cachedLengths of [2, 3]. The value is computed once and then reused.
    /// </summary>
    public float Length
    {
        get
        {
            if (cachedDistance > 0f)
            {
                return cachedDistance;
            }

            if (WaypointsParent != null && WaypointsParent.childCount > 0)
            {
                cachedLengths = new float[WaypointsParent.childCount];
                var length = Vector3.Distance(WaypointsParent.GetChild(0).position, Begin.position);
                cachedLengths[0] = length;
                for (int i = 1; i < WaypointsParent.childCount; i++)
                {
                    var t1 = WaypointsParent.GetChild(i);
                    var t2 = WaypointsParent.GetChild(i - 1);
                    var dist = Vector3.Distance(t1.position, t2.position);
                    length += dist;
                    cachedLengths[i] = dist;
                }
                cachedDistance = length;
            }
            else
            {
                cachedDistance = (End.position - Begin.position).magnitude;
            }
            return cachedDistance;
        }
    }

    public Sprite Icon
    {
        get { return icon; }
    }

    private Transform _transform;

    /// <summary>
    /// Hides Component.transform and caches the GetComponent result on the first read.
    /// </summary>
    public new Transform transform
    {
        get { return _transform ?? (_transform = GetComponent<Transform>()); }
    }

    /// <summary>
    /// Pieces count as the same kind when their Id strings are equal.
    /// </summary>
    public bool IsSameType(RollercoasterNode node)
    {
        return Id.Equals(node.Id);
    }

    /// <summary>
    /// Walks the segments, adding up their lengths until one contains the offset, then interpolates
    /// within it. With [2, 3] and offset 3.5, the first segment is passed (prevLen becomes 2), and
    /// the second gives t = 1.5 / 3 = 0.5 between waypoints 0 and 1. An offset beyond the total
    /// falls through to the Begin-End Lerp, which clamps to End.
    /// </summary>
    public Vector3 GetPositionAt(float offset)
    {
        float length = Length;

        if (WaypointsParent != null && WaypointsParent.childCount > 0)
        {
            float prevLen = 0f;
            for (int i = 0; i < cachedLengths.Length; i++)
            {
                var childLength = cachedLengths[i];
                if ( offset <= prevLen + childLength)
                {
                    var t1 = i == 0 ? Begin.position : WaypointsParent.GetChild(i - 1).position;
                    return Vector3.Lerp(t1, WaypointsParent.GetChild(i).position, (offset - prevLen) / childLength);
                }
                prevLen += childLength;
            }
        }
        return Vector3.Lerp(Begin.position, End.position, offset / length);
    }

    /// <summary>
    /// Uses the same segment walk as GetPositionAt, with Quaternion.Lerp inside a waypoint segment
    /// and Slerp on the straight Begin-End path.
    /// </summary>
    public Quaternion GetRotationAt(float offset)
    {
        float length = Length;

        if (WaypointsParent != null && WaypointsParent.childCount > 0)
        {
            float prevLen = 0f;
            for (int i = 0; i < cachedLengths.Length; i++)
            {
                var childLength = cachedLengths[i];
                if (offset <= prevLen + childLength)
                { 
                    return Quaternion.Lerp(i == 0 ? Begin.rotation : WaypointsParent.GetChild(i - 1).rotation, WaypointsParent.GetChild(i).rotation,
                        (offset - prevLen) / childLength);
                }
                prevLen += childLength;
            }
        }
        return Quaternion.Slerp(Begin.rotation, End.rotation, offset / length);
    }

    public void SetNextNode(RollercoasterNode node)
    {
        nextNode = node;
    }

    public RollercoasterNode NextNode
    {
        get { return nextNode; }
    }

    /// <summary>
    /// Material priority: wrong if blocked; otherwise active if the piece is last; otherwise
    /// normal. SetIsLast does not repaint, so a change shows on the next call here, at most 0.2 s
    /// later.
    /// </summary>
    public void SetUnableToPlaceState(bool unableToPlace)
    {
        isCollided = unableToPlace;
        foreach (var t in GetComponentsInChildren<Renderer>())
        {
            t.material = unableToPlace ? WrongMaterial : isLast ? ActiveMaterial : NormalMaterial;
        }
    }

    /// <summary>
    /// Clears the blocked state once no contact has been recorded in the last 0.2 s. Because it
    /// runs on every tick, it also repaints renderers that are not blocked.
    /// </summary>
    private void CheckAndResetUnableToStay()
    {
        if (lastTimeCollided < Time.time - 0.2f)
        {
            SetUnableToPlaceState(false);
        }
    }

    /// <summary>
    /// Unity calls this every physics step while the trigger overlaps. It refreshes the contact
    /// time, which keeps the timed check from clearing the state.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("node") || other.gameObject.CompareTag("Ground"))
        {
            lastTimeCollided = Time.time;
            SetUnableToPlaceState(true);
        }
    }

    public void SetIsLast(bool isLast)
    {
        this.isLast = isLast;
    }

    public bool IsCollided()
    {
        return isCollided;
    }

    public bool IsFinalNode;
    public bool IsHintNode;
    public bool IsPregeneratedNode;
    /// <summary>
    /// Only shows or hides a support that already exists; it never creates one.
    /// </summary>
    public void CheckSupports()
    {
       if (createdSupport != null)
        {
            createdSupport.gameObject.SetActive(CanPlaceSupport());

        }
    }

    /// <summary>
    /// No support is placed without a prefab, when the piece is upside down (up.y &lt; 0), or when
    /// something lies below. It goes at the midpoint by path length.
    /// </summary>
    public void PlaceSupport()
    {
        if (SupportPrefab == null)
        {
            return;
        }
         
        if (transform.up.y < 0)
        {
            return;
        }
         
        if (CanPlaceSupport())
        {
            var position = GetPositionAt(Length * 0.5f);
            createdSupport = Instantiate(SupportPrefab.gameObject).GetComponent<SupportController>();
            createdSupport.Place(position);
        }
    }

    /// <summary>
    /// Casts a ray 100 units straight down from the midpoint on the Node layer. Any hit whose
    /// transform is not this piece's own blocks the support.
    /// </summary>
    private bool CanPlaceSupport()
    {
        var position = GetPositionAt(Length * 0.5f);

        int layerMask = LayerMask.GetMask("Node");
        var hits = Physics.RaycastAll(position, Vector3.down, 100, layerMask);

        foreach (var raycastHit in hits)
        {
            if (raycastHit.transform != transform)
            {
 
                return false;
            }       
        }
        
        return true;
    }

    public void DestroySupport()
    {
        if (createdSupport != null)
        {
            Destroy(createdSupport.gameObject);
        }
    }
    
    /// <summary>
    /// The support is instantiated separately rather than under this piece, so it is removed here.
    /// </summary>
    void OnDestroy()
    {
        DestroySupport();
    }
}
