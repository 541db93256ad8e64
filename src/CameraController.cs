/*
 * Moves a camera rig so that it follows a point or transform, slowly orbits it, lets the user pan
 * and turn it by hand, and can tween the child camera to another camera's pose and back. Init must
 * run first, because LateUpdate does nothing until gameScreenController is set. CenterCameraTo and
 * AttachCameraTo pick the target and end manual mode. DetachAndMove and Rotate switch to manual
 * mode. SetCameraTo freezes following until CenterCameraTo runs again. The rig holds the position
 * and rotation, and the child camera holds the zoom offset in targetCameraShift.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class CameraController : MonoBehaviour
{
    public float moveSensetive = 2f;

    GameScreenController gameScreenController;

    private Vector3 target;
    private Vector3 targetCameraShift;

    private Quaternion targetAngle;

    private Transform targetTransform;

    private float offsetY;

    private bool detachedFromTransform;
    private bool detachedRotation;

    private bool forcePosition;

    private Vector3 detachedCameraPosition;
    
    private Transform _transform;
    /// <summary>
    /// Hides Component.transform with a lazily cached lookup.
    /// </summary>
    public new Transform transform
    {
        get
        {
            if (_transform == null) _transform = base.transform;
            return _transform;
        }
    }

    private Transform cameraTransform;
    private Transform CameraTransform
    {
        get
        {
            if (cameraTransform == null)
                cameraTransform = camera.transform;
            return cameraTransform;
        }
    }

    private Vector3 lastCameraPos;
    private Quaternion lastCameraRot;
    

    private Camera _camera;

    /// <summary>
    /// Finds the first Camera in the children on first use and caches it.
    /// </summary>
    public new Camera camera
    {
        get
        {
            if(_camera == null)
                _camera = GetComponentInChildren<Camera>();

            return _camera;
        }
    }

    private Transform lastTarget;
    private float lastCameraFOV;

    public void Init(GameScreenController gameScreenController)
    {
        this.gameScreenController = gameScreenController;
        // Starts the orbit from the rig's current heading rather than from identity.
        targetAngle = transform.rotation;
        detachedRotation = false;

        offsetY = 0f;
    }

    public void SetCameraTo(Vector3 position, Vector3 rotation) {
        forcePosition = true;

        CameraTransform.position = position;
        CameraTransform.eulerAngles = rotation;
    }

    /// <summary>
    /// CenterCameraTo clears targetTransform, so it must be set afterwards.
    /// </summary>
    public void AttachCameraTo(Transform t)
    {
        CenterCameraTo(new Transform[] {t });
        targetTransform = t;
    }

    /// <summary>
    /// Needs at least one transform, since the center divides by the count.
    /// </summary>
    public void CenterCameraTo(params Transform[] transforms)
    {
        // The zoom distance is the largest pairwise spread, never below 15. For example, points 8
        // apart still give -15 on z, while points 30 apart give -30.
        float maxDistance = 15.0f;

        var center = Vector3.zero;
        for (int i = 0; i < transforms.Length; i++)
        {
            var point = transforms[i];

            center += point.position;

            for (int j = 0; j < transforms.Length; j++)
            {
                var dist = (point.position - transforms[j].position).magnitude;
                if (dist > maxDistance)
                    maxDistance = dist;
            }
        }

        targetTransform = null;

        target = center / transforms.Length;
        targetCameraShift = new Vector3(0f, 0f, -maxDistance);

        detachedFromTransform = false;
        forcePosition = false;
        offsetY = 0f;

        if (transforms.Length > 1)
        {
            targetAngle = Quaternion.identity;
            lastCameraRot = targetAngle;
        }

        // A lone target after the game has finished snaps the rig to the trolley head at once
        // instead of easing there.
        if (transforms.Length == 1 && gameScreenController.IsFinished())
        {
            Debug.Log("I AM HEERE");
            this.transform.position = gameScreenController.GetTrolleyHeadPosition();
        }
    }

    public Tween MoveTo(Camera target, TweenCallback onCompleteCallback = null)
    {
        gameScreenController.SetCameraButton(false);
        lastTarget = targetTransform;
        // Pins the rig where it is, so it stays put after the tween.
        DetachAndMove(Vector2.zero);
        // Turning the component off stops LateUpdate from fighting the tween.
        enabled = false;

        Sequence sequence = DOTween.Sequence();
        // Stores the local position and the world rotation, which MoveBack replays.
        lastCameraPos = camera.transform.localPosition;
        lastCameraRot = camera.transform.rotation;
        lastCameraFOV = camera.fieldOfView;

        sequence.Append(camera.transform.DOMove(target.transform.position, 1f));
        sequence.Join(camera.transform.DORotate(target.transform.rotation.eulerAngles, 1f));
        sequence.Join(camera.DOFieldOfView(target.fieldOfView, 1f));
        sequence.OnComplete(() =>
        {
            if (onCompleteCallback != null)
                StartCoroutine(InvokeDelayCallback(onCompleteCallback, .45f));
        });
        return sequence.Play<Sequence>();
    }

    IEnumerator InvokeDelayCallback(TweenCallback onCompleteCallback, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (onCompleteCallback != null)
        {
            onCompleteCallback.Invoke();
            gameScreenController.SetCameraButton(true);
            // Deactivates the whole GameObject. MoveBack activates it again.
            SetEnabled(false);
        }
    }

    public Tween MoveBack()
    {
        gameScreenController.SetCameraButton(false);
        SetEnabled(true);
        Sequence sequence = DOTween.Sequence();

        sequence.Append(camera.transform.DOLocalMove(lastCameraPos, 1));
        sequence.Join(camera.transform.DORotate(lastCameraRot.eulerAngles, 1));
        sequence.Join(camera.DOFieldOfView(lastCameraFOV, 1));
        sequence.AppendCallback(() =>
        {
            // LateUpdate resumes only after the return tween has ended.
            enabled = true;
            gameScreenController.SetCameraButton(true);
            }
        );
        return sequence.Play<Sequence>();
    }

    private void LateUpdate()
    {
        if (gameScreenController == null)
            return;
        
        if (forcePosition)
            return;
                
        if (detachedFromTransform)
        {
            // The Lerp factor of 0.1 per frame closes 10% of the gap each frame, so the easing
            // speed depends on frame rate.
            transform.position = Vector3.Lerp(transform.position, detachedCameraPosition + new Vector3(0, offsetY, 0), 0.1f);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position,
            targetTransform != null
                ? targetTransform.position + new Vector3(0, offsetY, 0)
                : target + new Vector3(0, offsetY, 0)
            , 0.1f);
        }
        CameraTransform.localPosition = Vector3.Lerp(CameraTransform.localPosition, targetCameraShift, 0.1f);

        if (!detachedRotation)
        {
            // Auto-orbit turns the rig 10 degrees per second about the up axis until a manual
            // rotation happens.
            targetAngle *= Quaternion.AngleAxis(10 * Time.deltaTime, Vector3.up);	
        }

        transform.rotation = Quaternion.Lerp(transform.rotation, targetAngle, 0.2f);
    }

    public void DetachAndMove(Vector2 delta)
    {
        if (forcePosition)
            return;
        
        detachedRotation = true;
        detachedFromTransform = true;
        // The offsetY is removed here because LateUpdate adds it back. The delta is yawed by the
        // rig rotation plus 225 degrees and then divided by moveSensetive, so a delta of (2,0)
        // with a sensitivity of 2 moves the rig 1 unit.
        detachedCameraPosition = transform.position - new Vector3(0, offsetY, 0) + (transform.rotation * Quaternion.Euler(0, 225, 0) * new Vector3(delta.x, 0, delta.y) / moveSensetive);
    }

    public void Rotate(Quaternion rotation)
    {
        if (forcePosition)
            return;

        detachedRotation = true;
        // The rotation is applied on top of the current rig rotation, not the old target.
        targetAngle = transform.rotation * rotation;
    }

    public void OffsetY(float value)
    {
        // The offset is kept between -10 and 20, so 18 plus 5 gives 20.
        offsetY = Mathf.Clamp(offsetY + value, -10f, 20f);
    }

    /// <summary>
    /// Toggles the GameObject's active state, not the component's enabled flag.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        gameObject.SetActive(enabled);
    }

    public bool IsEnabled
    {
        get{return gameObject.activeSelf;}
    }
}
