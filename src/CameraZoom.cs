/*
 * Drives a camera's local depth from pinch gestures. Each frame LateUpdate gets the filtered
 * fingers, multiplies Zoom by the pinch ratio, optionally clamps it, and passes it to SetZoom.
 * SetZoom casts a ray straight ahead and eases the local z toward -Zoom when the value has
 * changed. When the ray hits something within minDistance, it tweens the local z to a point level
 * with the top of that collider. Otherwise it copies the actual local z back into Zoom, so Zoom
 * tracks where the camera really is.
 */
using UnityEngine;
using Lean.Touch;
using DG.Tweening;
using System.Collections;

public class CameraZoom : MonoBehaviour
{
	/// The camera that will be zoomed (None = MainCamera)
	[Tooltip("The camera that will be zoomed (None = MainCamera)")]
	public Camera Camera;

	/// Ignore fingers with StartedOverGui?
	[Tooltip("Ignore fingers with StartedOverGui?")]
	public bool IgnoreStartedOverGui = true;

	/// Ignore fingers with IsOverGui?
	[Tooltip("Ignore fingers with IsOverGui?")]
	public bool IgnoreIsOverGui;
	
	/// Allows you to force rotation with a specific amount of fingers (0 = any)
	[Tooltip("Allows you to force rotation with a specific amount of fingers (0 = any)")]
	public int RequiredFingerCount;

	/// If RequiredSelectable.IsSelected is false, ignore?
	[Tooltip("If RequiredSelectable.IsSelected is false, ignore?")]
	public LeanSelectable RequiredSelectable;

	/// The current FOV/Size
	[Tooltip("The current FOV/Size")]
	public float Zoom = 50.0f;

	/// If you want the mouse wheel to simulate pinching then set the strength of it here
	[Tooltip("If you want the mouse wheel to simulate pinching then set the strength of it here")]
	[Range(-1.0f, 1.0f)]
	public float WheelSensitivity;

	/// Limit the FOV/Size?
	[Tooltip("Limit the FOV/Size?")]
	public bool ZoomClamp;
	
	/// The minimum FOV/Size we want to zoom to
	[Tooltip("The minimum FOV/Size we want to zoom to")]
	public float ZoomMin = 10.0f;

	/// The maximum FOV/Size we want to zoom to
	[Tooltip("The maximum FOV/Size we want to zoom to")]
	public float ZoomMax = 60.0f;

	private Transform _transform;
	[SerializeField]
	private float distance;
	public float minDistance = 0.1f;
	private float lastZoom;
	
	/// <summary>
	/// Hides Component.transform with a lazily cached lookup; position, localPosition and SetZoom
	/// all go through this cache.
	/// </summary>
	public Transform transform
	{
		get
		{
			if (_transform == null) _transform = GetComponent<Transform>();

			return _transform;
		}
	}

	public Vector3 position
	{
		get
		{
			return transform.position;
		}

		set
		{
			transform.position = value;
		}
	}

	public Vector3 localPosition
	{
		get
		{
			return transform.localPosition;
		}

		set
		{
			transform.localPosition = value;
		}
	}

	protected virtual void LateUpdate()
	{
		var fingers = LeanSelectable.GetFingers(IgnoreStartedOverGui, IgnoreIsOverGui, RequiredFingerCount, RequiredSelectable);
		var pinchRatio = LeanGesture.GetPinchRatio(fingers, WheelSensitivity);

		// The ratio multiplies rather than adds, so a ratio of 1 leaves Zoom unchanged; e.g. Zoom
		// 50 with ratio 0.9 becomes 45.
		Zoom *= pinchRatio;
		
		if (ZoomClamp == true)
		{
			Zoom = Mathf.Clamp(Zoom, ZoomMin, ZoomMax);
		}

		SetZoom(Zoom);
	}

	void SetZoom(float zoom)
	{
		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit hit = new RaycastHit();
		bool isHit = Physics.Raycast(ray, out hit);
		// When the ray misses, hit keeps its default value and distance is recorded as 0.
		distance = hit.distance;
		Debug.DrawLine(ray.origin, isHit? hit.point : ray.origin + transform.forward * 1000, isHit? Color.red : Color.green);
		
		// Comparing with lastZoom means the lerp only runs on frames where the zoom value changed.
		if (zoom != lastZoom)
		{
			lastZoom = zoom;
			var newPos = transform.localPosition;
			// WheelSensitivity doubles as the lerp factor, and Mathf.Lerp clamps it to 0..1. A
			// negative setting leaves z unchanged, while 0.5 moves z halfway, e.g. from -40 toward
			// -50 gives -45.
			newPos.z = Mathf.Lerp(newPos.z, -zoom, WheelSensitivity);
			transform.localPosition = newPos;
		}

		// A miss also reports distance 0, so isHit must be checked first or every miss would
		// trigger the lift.
		if (isHit && minDistance >= hit.distance)
		{
			var Ymax = hit.collider.bounds.max.y;
			var ParentDirection = transform.forward + transform.up;
	
			ray = new Ray(transform.position, ParentDirection);
			Physics.Raycast(ray, out hit);
			var ParentTarget = hit.point;
			
			Debug.DrawLine(position, ParentTarget, Color.red);
			
			// Keeps the world x and z and raises y to the obstacle's top; e.g. camera y 2 and Ymax
			// 5 gives a target 3 units higher.
			var newPosition = (position + Vector3.up * (Ymax - position.y));

			// The target is converted into the parent's space because DOLocalMoveZ tweens the
			// local z over one second, so a parent is required here.
			transform.DOLocalMoveZ(transform.parent.InverseTransformPoint(newPosition).z, 1);
		}
		else
		{
			// Syncing Zoom to the real depth makes the next pinch scale from the camera's actual
			// position.
			Zoom = -localPosition.z;
		}
	}

	IEnumerator moveUpFromObstacle(float Ymax, Vector3 ParentTarget)
	{
		yield return null;
		var parent = transform.parent;
		var limiter = 100;
		var newpos = localPosition;
		while (!Mathf.Approximately(newpos.z, -Ymax))
		{
			
			limiter--;
			parent.position = Vector3.Lerp(parent.position, ParentTarget, Time.deltaTime);
			newpos = localPosition;
			newpos.z = Mathf.Lerp(newpos.z, -Ymax, 0.1f);
			localPosition = newpos;
			yield return null;
		}
	}
}
