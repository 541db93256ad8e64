/*
 * Camera rig that, each LateUpdate, snaps to the target's position and turns halfway towards its
 * rotation.
 */
using UnityEngine;

public class TrolleyCameraController : MonoBehaviour {

    private Transform target;

    private Camera _camera;
    public new Camera camera
    {
        get
        {
            // Found lazily among children, inactive ones included, and then cached.
            return _camera ?? (_camera = GetComponentInChildren<Camera>(true));
        }
    }

    private void LateUpdate()
    {
        if (target == null)
            return;
        transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, 0.5f);
        transform.position = target.position;
    }

    public void SetTargetTransform(Transform transform)
    {
        target = transform;
        // Jumps to the target at once, so following does not start from the old position.
        this.transform.position = target.position;
    }

    public void SetCameraEnabled(bool enabled)
    {
        gameObject.SetActive(enabled);
    }

    public bool IsCameraEnabled()
    {
        return gameObject.activeSelf;
    }
}
