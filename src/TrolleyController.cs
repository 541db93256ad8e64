/*
 * Moves a trolley along a chain of track nodes while launched, with speed driven by slope and a
 * wagon trailing a fixed distance behind. When the chain runs out, the rigidbody stops being
 * kinematic and the trolley flies off. More than three seconds in flight, or dropping below -10,
 * raises OnFailed; touching an EndStation raises OnSucceed. Callers attach the trolley with
 * AttachToNode, then call Launch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrolleyController : MonoBehaviour
{
    public TrolleyCameraController CameraPrefab;

    private TrolleyCameraController camera;

    [SerializeField]
    Transform Wagon;

    [SerializeField]
    float posInNode;

    private Vector3 velocity;

    public float WagonOffset = 2.5f;

    // Use this for initialization
    void Awake()
    {
        isLaunched = false;
        isFinished = false;
        Body.isKinematic = true;
    }

    public TrolleyCameraController Camera
    {
        get
        {
            // On first access, an instance is created from CameraPrefab and set to follow this
            // trolley.
            if (camera == null){
                camera = Instantiate(CameraPrefab.gameObject).GetComponent<TrolleyCameraController>();
                camera.SetTargetTransform(transform);
            }
            return camera;
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        if (isLaunched && node != null)
        {
            if (!node.IsFinalNode){
                // Facing downhill (forward.y below 0.1) speeds the trolley up, and facing uphill
                // slows it. For example, a forward.y of -0.5 adds 0.6 per second, and speed stays
                // between 0.3 and 4.
                acceleration = -1 * (Body.transform.forward.y - 0.1f) * Time.deltaTime;
                speed = Mathf.Clamp(speed + acceleration, 0.3f, 4f);
            }
            else{
                // On the final node, speed closes a fifth of its gap to 0.1 each frame.
                speed = Mathf.Lerp(speed, 0.1f, 0.2f);
            }

            posInNode += 15f * SpeedCoef * speed * Time.deltaTime;
            float nodeLength = node.Length;
            // Overflow carries into the next node, at most one node per frame. lastNodes keeps the
            // 10 most recent nodes for the wagon, and a null next node ends the track.
            if (posInNode > nodeLength){
                posInNode -= nodeLength;
                node = node.NextNode;
                lastNodes.AddLast(node);
                if (lastNodes.Count > 10)
                    lastNodes.RemoveFirst();
            }
            if (node != null)
            {
                var targetPos = node.GetPositionAt(posInNode);
                var targetRot = node.GetRotationAt(posInNode);
                // The per-frame step, reused as the launch velocity in flight mode.
                velocity = targetPos - Body.position;
                Body.transform.position = targetPos;
                Body.transform.rotation = targetRot;
                if (Wagon != null)
                {
                    // The wagon walks back through lastNodes. For example, posInNode 1 with offset
                    // 2.5 gives -1.5, and a previous node of length 4 puts the wagon at 2.5 on it.
                    // Without an earlier node, the wagon sits offset along world -z.
                    float pos = posInNode - WagonOffset;
                    var n = lastNodes.Last;
                    while (pos < 0 && n != null){
                        n = n.Previous;
                        if (n != null)
                            pos += n.Value.Length;
                        else
                            break;
                    }
                    if (n != null)
                    {
                        Wagon.position = n.Value.GetPositionAt(pos);
                        Wagon.rotation = n.Value.GetRotationAt(pos);
                    }
                    else
                    {
                        Wagon.position = Body.transform.position + new Vector3(0, 0, -WagonOffset);
                        Wagon.rotation = Body.transform.rotation;
                    }
                }
            }
            else if (!isFinished)
            {
                SetFlightMode();
            }
        }
        else if (node == null && !isFinished)
        {
            SetFlightMode();
        }

        if (!isFinished)
        {
            // A zero firstTimeInFlightMode means the trolley is not flying, so flight counts only
            // if it began after the first second.
            bool needGetOff = firstTimeInFlightMode > 1f && (Time.time - firstTimeInFlightMode) > 3f;
            if (needGetOff || transform.position.y < -10f){
                firstTimeInFlightMode = 0;
                isLaunched = false;
                if (OnFailed != null){
                    OnFailed();
                }
            }
        }
    }

    void SetFlightMode()
    {
        // The kinematic guard makes this run once per flight. The launch velocity is the last
        // frame's step times 50 plus 5 downward, with a random spin about y.
        if (Body.isKinematic){
            Body.isKinematic = false;
            Body.velocity = velocity * 50f + new Vector3(0, -5f, 0);
            Body.angularVelocity = new Vector3(0, UnityEngine.Random.Range(-30, 30), 0);
            firstTimeInFlightMode = Time.time;
        }
    }

    RollercoasterNode node;


    LinkedList<RollercoasterNode> lastNodes = new LinkedList<RollercoasterNode>();


    public void AttachToNode(RollercoasterNode node, bool isFinished = false)
    {
        // Puts the body at the node's start, makes it kinematic with no velocity, and restarts the
        // wagon history. Passing isFinished as true suppresses OnSucceed and flight mode.
        this.node = node;
        this.isFinished = isFinished;
        posInNode = 0;
        Body.transform.position = node.GetPositionAt(posInNode);
        Body.transform.rotation = node.GetRotationAt(posInNode);

        if (Wagon != null)
        {
            Wagon.position = Body.transform.position + new Vector3(0, 0, -WagonOffset);
            Wagon.rotation = Body.transform.rotation;
        }

        Body.isKinematic = true;
        Body.velocity = Vector3.zero;
        Body.angularVelocity = Vector3.zero;
        lastNodes.Clear();
        lastNodes.AddLast(node);
    }

    public void SetFinished(bool isFinished = false)
    {
        this.isFinished = isFinished;
    }

    public void Launch()
    {
        // Starts at speed 1 and clears isFinished, so a finished trolley can run again.
        isLaunched = true;
        isFinished = false;
        speed = 1f;
        acceleration = 0;
    }

    public void Stop()
    {
        isLaunched = false;
        speed = 1f;
        acceleration = 0;
    }

    public Rigidbody Body;
    public Transform Head;

    private bool isLaunched;
    public bool isFinished;
    public float SpeedCoef = 1f;
    private float acceleration = 1f;
    private float speed = 1f;

    public event Action OnFailed;
    public event Action OnSucceed;


    public event Action<GameObject> OnStarCollected;
    private float firstTimeInFlightMode;

    private void OnTriggerEnter(Collider other)
    {
        // OnSucceed fires only while on track and not finished. Stars are collected in any state,
        // and OnStarCollected reports only a first collection.
        if (!isFinished && node != null && other.gameObject.CompareTag("EndStation"))
        {
            if (OnSucceed != null)
                OnSucceed();
        }
        if (other.gameObject.CompareTag("Star"))
        {
            bool collected = other.gameObject.GetComponent<StarController>().Collect();
            if (collected && OnStarCollected != null)
                OnStarCollected(other.gameObject);
        }
    }
}
