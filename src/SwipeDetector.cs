/*
 * Turns touch gestures into camera moves and forwards clicks to objects in the 3D scene. In
 * Update, one finger drags the camera opposite to the finger's screen movement. With two fingers,
 * a twist rotates the camera about the vertical axis, and otherwise a pinch changes its height.
 * OnPointerClick casts a ray from the camera through the click point and sends an OnPointerClick
 * message to every hit object except this one.
 */
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;

public class SwipeDetector : MonoBehaviour , IPointerClickHandler
{

    public CameraController mainCamera;
    [SerializeField]
    private LeanSelectable RequiredSelectable;
    private float          WheelSensitivity    = 1.0f;
    
    public void Init(CameraController mainCamera)
    {
        this.mainCamera = mainCamera;
    }

    // Update is called once per frame
    void Update()
    {
        var  fingerCount = LeanTouch.Fingers.Count;
       
        var fingers      = LeanTouch.GetFingers(false, false, 1);
        if (fingerCount == 1)
        {
            var lastScreenPoint = LeanGesture.GetLastScreenCenter(fingers);
            var screenPoint     = LeanGesture.GetScreenCenter(fingers);
            var deltaPos        = screenPoint - lastScreenPoint;
            if (deltaPos.magnitude > 0)
                this.mainCamera.DetachAndMove(-deltaPos);
        }
        else if (fingerCount == 2)
        {
            fingers              = LeanSelectable.GetFingersOrClear(false, false, 0, this.RequiredSelectable);

            var twistDegrees = LeanGesture.GetTwistDegrees(fingers);
            // Twists under 0.2 degrees per frame count as none, so a pinch with slight wobble does
            // not rotate; a 1 degree twist turns the camera 5 degrees.
            if (Mathf.Abs(twistDegrees) >= 0.2f)
            {
                this.mainCamera.Rotate(Quaternion.Euler(0, twistDegrees * 5.0f, 0));
 
            }
            else
            {
                var scaledDistance = LeanGesture.GetScaledDistance(fingers);
                var lastScaledDistance = LeanGesture.GetLastScaledDistance(fingers);
 
                // The change in finger spread this frame is passed to OffsetY negated, so
                // spreading and pinching move the camera in opposite directions.
                var scaledDelta = scaledDistance - lastScaledDistance; 
                if (scaledDelta != 0)
                    this.mainCamera.OffsetY(-scaledDelta);
            }
        }
        

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (this.mainCamera == null || this.mainCamera.camera == null) return;
        
        Ray ray      = this.mainCamera.camera.ScreenPointToRay(eventData.position);
        
        
        var  results = Physics.RaycastAll(ray);
        foreach (var hit in results)
        {
	        // Skipping this object keeps the message from calling this same handler again.
	        if (ReferenceEquals(this.transform, hit.transform)) continue;
	        hit.transform.gameObject.SendMessage("OnPointerClick", eventData, SendMessageOptions.DontRequireReceiver);
        }
        
    }
    
    
    
}
