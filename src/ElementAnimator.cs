/*
 * Animates a UI element in and out by sliding it off-screen, scaling it to zero or fading a
 * CanvasGroup, using coroutines that step every frame on unscaled time. On first use it picks the
 * transform to animate, wrapping a Canvas's children in a new child object, and records the shown
 * position, scale and alpha along with the off-screen targets. Show runs the ShowType animation
 * from those staged values, and Hide runs the HideType animation. InstantHide then stages every
 * property for the next Show and deactivates the object, and each new call stops any running show
 * or hide coroutine first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System;

public class ElementAnimator : MonoBehaviour, IElementAnimator {


	/// <summary>
	/// OnShow and OnHide fire when a show or hide animation finishes, and OnStartShow and
	/// OnStartHide fire when one starts; a null callback is skipped.
	/// </summary>
	public Action OnShow;
	public Action OnHide;
	public Action OnStartShow;
	public Action OnStartHide;

	/// <summary>
	/// When true, a finished move-type hide swaps the start and hide positions, so the next Show
	/// enters from where the element last left. For example, ShowType MoveTop with HideType
	/// MoveBottom then alternates between entering from the bottom and from the top.
	/// </summary>
	public bool ShowFromHide;

	/// <summary>
	/// Adds a decaying overshoot after a show-direction animation reaches its target; the
	/// animations started by Hide never use it.
	/// </summary>
	public bool Elastic;

	/// <summary>
	/// Durations are in seconds, and the animation Show runs to restore the HideType property also
	/// takes ShowTime.
	/// </summary>
	public HideSideType ShowType = HideSideType.MoveTop;
	public float ShowTime = 0.5f;
	public HideSideType HideType = HideSideType.MoveTop;
	public float HideTime = 0.5f;

	/// <summary>
	/// Seconds over which the elastic overshoot amplitude falls linearly to zero.
	/// </summary>
	public float ElasticTime = 0.5f;

	/// <summary>
	/// Handles of the running coroutines, stopped before each new show, hide or instant change so
	/// an earlier animation is not left running.
	/// </summary>
	protected Coroutine _showCoroutine;
	protected Coroutine _hideCoroutine;

	/// <summary>
	/// These are the world position when shown, the off-screen target for HideType, and the
	/// off-screen point ShowType enters from. A type that does not move leaves its position equal
	/// to the shown one.
	/// </summary>
	protected Vector3 _showPosition;
	protected Vector3 _hidePosition;
	protected Vector3 _startPosition;

	/// <summary>
	/// Local scale at initialization, the target of a Scale show.
	/// </summary>
	protected Vector3 _showSize;

	/// <summary>
	/// CanvasGroup alpha at initialization; it is set, like _canvasGroup, only when ShowType or
	/// HideType is Alpha.
	/// </summary>
	protected float _startAlpha;

	protected CanvasGroup _canvasGroup;

	protected bool _active = false;
	protected bool _initialized = false;

	//used for moving screen contents
	//in case when using something like Screen then SubScreen, if you want to move it seperatly
	private Transform _screenMovingTransform;
	/// <summary>
	/// When true, the callback passed to Hide runs after the hide animation ends; when false it
	/// runs as soon as the animation has been started.
	/// </summary>
	private bool _showNextAfterAnimation = false;


	// Use this for initialization
	public void Init (bool showNextAfterAnim) {
		// Initializing here, which also activates the game object, means later Show and Hide calls
		// skip the set-up.
		_showNextAfterAnimation = showNextAfterAnim;
		DetectIfScreenOnCanvas ();
	}
	
	public virtual void Show() {
		// Unity's null comparison is also true for a destroyed object, so calls after destruction
		// do nothing.
		if (gameObject == null) {
			return;
		}
		if (!_initialized) {
			DetectIfScreenOnCanvas();
		}
		gameObject.SetActive(true);
		_active = true;
		if (_showCoroutine != null) {
			StopCoroutine (_showCoroutine);
		}
		if (_hideCoroutine != null) {
			StopCoroutine (_hideCoroutine);
		}
		if (OnStartShow != null) {
			OnStartShow ();
		}
		//if not both set to move type
		if ((ShowType != HideType) && 
		    !(IsMoveType(ShowType) && IsMoveType(HideType))) {
			// The last hide left the HideType property hidden, for example alpha at 0 after a
			// fade, so it is animated back to its shown value alongside the show. Storing it in
			// _hideCoroutine lets the next call stop it, and InstantShow in the show callback
			// stops it and snaps its value.
			switch (HideType) {
				case HideSideType.Alpha:
					_hideCoroutine = StartCoroutine (AlphaCoroutine (_startAlpha, true));
					break;
				case HideSideType.Scale:
					_hideCoroutine = StartCoroutine (ScaleCoroutine (_showSize, true));
					break;
				case HideSideType.MoveTop:
				case HideSideType.MoveBottom:
				case HideSideType.MoveLeft:
				case HideSideType.MoveRight:
					_hideCoroutine = StartCoroutine (MoveCoroutine (_showPosition, true));
					break;
			}
		}
		// The ShowType property animates from its staged value to the shown one. Each completion
		// calls InstantShow to set every property exactly before OnShow fires, and None shows at
		// once.
		switch (ShowType) {
			case HideSideType.Alpha:
				_showCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true, delegate() {
					InstantShow();
					if (OnShow != null) {
						OnShow();
					}
				}));
				break;
			case HideSideType.Scale:
				_showCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true, delegate() {
					InstantShow();
					if (OnShow != null) {
						OnShow();
					}
				}));
				break;
			case HideSideType.MoveTop:
			case HideSideType.MoveBottom:
			case HideSideType.MoveLeft:
			case HideSideType.MoveRight:
				_showCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true, delegate() {
					InstantShow();
					if (OnShow != null) {
						OnShow();
					}
				}));
				break;
			default:
				InstantShow();
				if (OnShow != null) {
					OnShow();
				}
				break;
		}

	}

	public virtual void Hide() {
		Hide (null);
	}
	public virtual void Hide(Action onHideCallback) {
		if (gameObject == null) {
			// A destroyed object skips the animation but still runs the callback.
			if (onHideCallback != null)
				onHideCallback();
			return;
		}
		if (!_initialized) {
			DetectIfScreenOnCanvas();
		}
		_active = false;
		// The show coroutine is always stopped, so an interrupted show cannot finish and show the
		// element again after hiding.
		if (_showCoroutine != null) {
			StopCoroutine (_showCoroutine);
		}
		if (_hideCoroutine != null) {
			StopCoroutine (_hideCoroutine);
		}
		if (OnStartHide != null) {
			OnStartHide();
		}
		// Only the HideType property animates here: alpha to 0, scale to zero or position to the
		// off-screen target, and None hides at once. Each completion runs InstantHide, then
		// OnHide, then the caller's callback if it waits for the animation.
		switch (HideType) {
			case HideSideType.Alpha:
				_hideCoroutine = StartCoroutine (AlphaCoroutine(0f, false, delegate() {
					InstantHide ();
					if (OnHide != null) {
						OnHide();
					}
					if (_showNextAfterAnimation) {
						if (onHideCallback != null)
							onHideCallback();
					}
				}));
				break;
			case HideSideType.Scale:
				_hideCoroutine = StartCoroutine (ScaleCoroutine(Vector3.zero, false, delegate() {
					InstantHide ();
					if (OnHide != null) {
						OnHide();
					}
					if (_showNextAfterAnimation) {
						if (onHideCallback != null)
							onHideCallback();
					}
				}));
				break;
			case HideSideType.MoveTop:
			case HideSideType.MoveBottom:
			case HideSideType.MoveLeft:
			case HideSideType.MoveRight:
				_hideCoroutine = StartCoroutine (MoveCoroutine (_hidePosition, false, delegate() {
					// When ShowFromHide is set, MoveCoroutine has already swapped the positions
					// before this callback runs, so the element stays where it ended.
					if (!ShowFromHide) {
						//so it will start from beginning
						_screenMovingTransform.position = _startPosition;
					}
					InstantHide ();
					if (OnHide != null) {
						OnHide ();
					}
					if (_showNextAfterAnimation) {
						if (onHideCallback != null)
							onHideCallback();
					}
				}));
				break;
			default:
				InstantHide ();
				if (OnHide != null) {
					OnHide ();
				}
				if (_showNextAfterAnimation) {
					if (onHideCallback != null)
						onHideCallback();
				}
				break;
		}
		if (!_showNextAfterAnimation) {
			if (onHideCallback != null)
				onHideCallback ();
		}
	}

	private void DetectIfScreenOnCanvas(){
		if (_initialized) {
			return;
		}
		// Initialization activates the object as a side effect, and Hide and InstantHide reach
		// this point too on first use.
		gameObject.SetActive (true);
		Canvas screenCanvas = GetComponent<Canvas> ();
		if (screenCanvas != null) {
			// Children are collected first because reparenting them while enumerating the
			// transform would change the sequence being enumerated.
			List<Transform> childList = new List<Transform>();
			//move all child to moving object
			foreach (Transform child in transform) {
				childList.Add(child);
			}
			// The new child stretches to fill the Canvas with zero offsets, a centered pivot and
			// unit scale, so the contents keep their layout while the animations move this child
			// instead of the Canvas.
			GameObject movingObject = new GameObject("MovingObject");
			RectTransform mvRT = movingObject.AddComponent<RectTransform>();
			mvRT.SetParent(transform);
			mvRT.anchorMax = Vector2.one;
			mvRT.anchorMin = Vector2.zero;
			mvRT.offsetMin = Vector2.zero;
			mvRT.offsetMax = Vector2.zero;
			mvRT.sizeDelta = Vector2.zero;
			mvRT.pivot = Vector2.one / 2f;
			mvRT.anchoredPosition = Vector2.zero;
			mvRT.localScale = Vector3.one;
			for (int i = 0; i < childList.Count; i++) {
				// Passing false keeps each child's local layout, now relative to a parent that
				// fills the same rect.
				childList [i].SetParent (mvRT, false);
			}
			// Forces layout so the moving object's rect and position are current before
			// InitAnimations reads them.
			Canvas.ForceUpdateCanvases ();
			_screenMovingTransform = mvRT;
		} else {
			_screenMovingTransform = transform;
		}
		InitAnimations ();
		_initialized = true;
	}

	private void InitAnimations(){
		// All three positions start at the current world position, and a move type then changes
		// one axis of its own position.
		_showPosition = _screenMovingTransform.position;
		_hidePosition = _showPosition;
		_startPosition = _showPosition;
		_showSize = _screenMovingTransform.localScale;
		
		// GetComponentInParent searches this transform and its ancestors; without a CanvasScaler
		// the off-screen positions fall back to camera pixel sizes.
		CanvasScaler canvasScaler = _screenMovingTransform.GetComponentInParent<CanvasScaler > ();
		RectTransform canvasTransform = null;
		if (canvasScaler != null) {
			canvasTransform = canvasScaler.GetComponent<RectTransform>();
		}
		// Sizes come from this object's RectTransform, not the moving child; on a Canvas the child
		// fills the same rect.
		RectTransform movingTransform = GetComponent<RectTransform>();
		
		//set to off screen position
		_hidePosition = PositionByHideSide (canvasTransform, movingTransform, _hidePosition, HideType);
		_startPosition = PositionByHideSide (canvasTransform, movingTransform, _startPosition, ShowType);
	}
	
	/// <summary>
	/// Returns showPosition with at most one axis replaced. Scale and None return it unchanged, and
	/// Alpha also sets up _canvasGroup and _startAlpha.
	/// </summary>
	private Vector3 PositionByHideSide(RectTransform canvasRectTransform, RectTransform myTransform, Vector3 showPosition, HideSideType type){
		Vector3 result = showPosition;
		switch (type) {
			case HideSideType.MoveTop:
				if (canvasRectTransform == null) {
					// Without a canvas scaler: 1.2 camera pixel heights plus the element's height,
					// e.g. 1080 * 1.2 + 400 = 1696.
					result.y = Camera.main.pixelHeight * 1.2f + myTransform.sizeDelta.y;
				} else {
					Vector2 cRectPos = canvasRectTransform.sizeDelta;
					// Example: a canvas height of 1920, a rect height of 400, scale 1 and pivot
					// 0.5 give y = (1920 + 400 * 0.5) * 1 = 2120 world units.
					result.y = (cRectPos.y + myTransform.rect.height * myTransform.pivot.y)* 
						canvasRectTransform.localScale.y;
				}
				break;
			case HideSideType.MoveBottom:
				if (canvasRectTransform == null) {
					result.y = -Camera.main.pixelHeight * 1.2f  - myTransform.sizeDelta.y;
				} else {
					// This puts the rect's top edge at world y 0. For example, height 400, pivot
					// 0.5 and scale 1 give y = -200, and the top edge sits 200 above the pivot.
					Rect rect = myTransform.rect;
					result.y = -rect.height * 
						canvasRectTransform.localScale.y * (1f - myTransform.pivot.y);
				}
				break;
			case HideSideType.MoveLeft:
				if (canvasRectTransform == null) {
					result.x = -Camera.main.pixelWidth * 1.2f  - myTransform.sizeDelta.x;
				} else {
					// Same rule on x: the right edge lands at world x 0.
					Rect rect = myTransform.rect;
					result.x = -rect.width * 
						canvasRectTransform.localScale.x * (1f - myTransform.pivot.x);
				}
				break;
			case HideSideType.MoveRight:
				if (canvasRectTransform == null) {
					result.x = Camera.main.pixelWidth * 1.2f + myTransform.sizeDelta.x;
				} else {
					// Mirror of MoveTop on x: the left edge lands at the scaled canvas width.
					Vector2 cRectPos = canvasRectTransform.sizeDelta;
					result.x = (cRectPos.x + myTransform.rect.width * myTransform.pivot.x)* 
						canvasRectTransform.localScale.x;
				}
				break;
			case HideSideType.Alpha:
				// Reuses or adds a CanvasGroup so alpha can be animated, and records its current
				// alpha as the shown value.
				_canvasGroup = GetComponent<CanvasGroup>();
				if (_canvasGroup == null) {
					_canvasGroup = gameObject.AddComponent<CanvasGroup>();
				}
				_startAlpha = _canvasGroup.alpha;
				break;
		}
		return result;
	}

	private bool IsMoveType(HideSideType type){
		return (type == HideSideType.MoveTop || 
			type == HideSideType.MoveBottom ||
			type == HideSideType.MoveLeft ||
		        type == HideSideType.MoveRight);
	}

	/// <summary>
	/// Sets the shown state without animating: ShowType's property and, when it differs, HideType's
	/// property take their shown values. Outside first-use initialization it does not activate the
	/// object; Show does that before animating.
	/// </summary>
	public void InstantShow(){
		if (gameObject == null) {
			return;
		}
		if (!_initialized) {
			DetectIfScreenOnCanvas();
		}
		_active = true;
		if (_showCoroutine != null) {
			StopCoroutine(_showCoroutine);
		}
		if (_hideCoroutine != null) {
			StopCoroutine(_hideCoroutine);
		}
		switch (ShowType) {
			case HideSideType.Alpha:
				_canvasGroup.alpha = _startAlpha;
				break;
			case HideSideType.Scale:
				_screenMovingTransform.localScale = _showSize;
				break;
			default:
				_screenMovingTransform.position = _showPosition;
				break;
		}
		if (ShowType != HideType && 
		    !(IsMoveType (ShowType) && IsMoveType (HideType))) {
			switch (HideType) {
				case HideSideType.Alpha:
					_canvasGroup.alpha = _startAlpha;
					break;
				case HideSideType.Scale:
					_screenMovingTransform.localScale = _showSize;
					break;
				default:
					_screenMovingTransform.position = _showPosition;
					break;
			}
		}
	}
	/// <summary>
	/// Sets the hidden state and stages the next Show. ShowType's property goes to its start value
	/// and a differing HideType property is restored to shown, so only the ShowType animation is
	/// seen next time; then the object is deactivated.
	/// </summary>
	public void InstantHide(){
		if (gameObject == null) {
			return;
		}
		if (!_initialized) {
			DetectIfScreenOnCanvas();
		}
		_active = false;
		if (_showCoroutine != null) {
			StopCoroutine(_showCoroutine);
		}
		if (_hideCoroutine != null) {
			StopCoroutine(_hideCoroutine);
		}
		// None and every move type take the default branch, so a Scale or Alpha ShowType never
		// changes the position here.
		switch (ShowType) {
			case HideSideType.Alpha:
				_canvasGroup.alpha = 0f;
				break;
			case HideSideType.Scale:
				_screenMovingTransform.localScale = Vector3.zero;
				break;
			default:
				_screenMovingTransform.position = _startPosition;
				break;
		}
		if (ShowType != HideType && 
		    !(IsMoveType (ShowType) && IsMoveType ( HideType))) {
			switch (HideType) {
				case HideSideType.Alpha:
					_canvasGroup.alpha = _startAlpha;
					break;
				case HideSideType.Scale:
					_screenMovingTransform.localScale = _showSize;
					break;
				default:
					_screenMovingTransform.position = _showPosition;
					break;
			}
		}
		gameObject.SetActive (false);
	}
	
	/// <summary>
	/// None skips animation, a move type slides toward the named side, Scale shrinks to zero and
	/// Alpha fades a CanvasGroup to 0.
	/// </summary>
	public enum HideSideType{
		None, MoveTop, MoveBottom, MoveLeft, MoveRight, Scale, Alpha
	}
	
	IEnumerator MoveCoroutine(Vector3 position, bool show, Action onEnd = null)
	{
		// Time-based linear move that lasts ShowTime seconds (HideTime when hiding) and uses
		// unscaled time, so it keeps running while the game is paused. Its last step snaps exactly
		// onto the target. If the target already equals the current value, the loop is skipped.
		float distanceToGo = (position - _screenMovingTransform.position).magnitude;
		// Velocity per second is the whole offset divided by the duration; e.g. 2120 units over
		// 0.5 s is 4240 units per second.
		Vector3 positionStep = (position - _screenMovingTransform.position) / (show ? ShowTime : HideTime);
		Vector3 stepSpeed = Vector3.zero;
		while (distanceToGo > 0) {
			stepSpeed = positionStep * Time.unscaledDeltaTime;
			distanceToGo -= stepSpeed.magnitude;
			if (distanceToGo > 0) {
				_screenMovingTransform.position += stepSpeed;
			} else {
				_screenMovingTransform.position = position;
			}
			yield return null;
		}
		
		if (Elastic && show) {
			
			float elTime = 0f;
			// The overshoot amplitude starts at the velocity divided by 2π, about 675 units for
			// 4240 units per second. It decays linearly to zero over ElasticTime while the sine
			// makes one full cycle per second.
			Vector3 elasticMove = positionStep / (2f * Mathf.PI);
			// The loop ends once the amplitude drops to one unit or less, so an offset that small
			// can remain; in Show's main animation the callback's InstantShow then sets
			// _showPosition. A starting amplitude of one unit or less skips the overshoot.
			while (elasticMove.magnitude > 1f) {
				elTime += Time.unscaledDeltaTime;
				if(elTime < ElasticTime){
					elasticMove = positionStep / (2f * Mathf.PI) *
						(1f - elTime / ElasticTime);
				} else { //so it will stay at normal position
					elasticMove = Vector3.zero;
				}
				_screenMovingTransform.position = position + elasticMove * 
					Mathf.Sin (elTime * 2f * Mathf.PI);
				yield return null;
			}
		}
		
		// After a hide with ShowFromHide, the next show starts where this hide ended and the next
		// hide goes to the old start position.
		if (!show && ShowFromHide) {
			Vector3 pos = _startPosition;
			_startPosition = _hidePosition;
			_hidePosition = pos;
		}
		
		if (onEnd != null) {
			onEnd();
		}
	}
	IEnumerator AlphaCoroutine(float alpha, bool show, Action onEnd = null){
		float distanceToGo = Mathf.Abs (alpha - _canvasGroup.alpha);
		// Per-second alpha change; e.g. from 0 to 1 over 0.5 s is 2 per second.
		float alphaStep = (alpha - _canvasGroup.alpha) / (show ? ShowTime : HideTime);
		float stepSpeed;
		
		while (distanceToGo > 0) {
			stepSpeed = alphaStep * Time.unscaledDeltaTime;
			distanceToGo -= Mathf.Abs (stepSpeed);
			if (distanceToGo > 0) {
				_canvasGroup.alpha += stepSpeed;
			} else {
				_canvasGroup.alpha = alpha;
			}
			yield return null;
		}
		
		if (Elastic && show) {
			
			float elTime = 0f;
			// el keeps the sign of alphaStep, so the overshoot plays only when the alpha rises; 2
			// per second gives a starting amplitude near 0.32.
			float el = alphaStep / (2f * Mathf.PI);
			while (el > 0.001f) {
				elTime += Time.unscaledDeltaTime;
				if(elTime < ElasticTime){
					el = alphaStep / (2f * Mathf.PI) *
						(1f - elTime / ElasticTime);
				} else { //so it will stay at normal position
					el = 0;
				}
				_canvasGroup.alpha = alpha + el * 
					Mathf.Sin (elTime * 2f * Mathf.PI);
				yield return null;
			}
			// The loop can exit with an offset up to 0.001, so the alpha is set exactly to the
			// target.
			_canvasGroup.alpha = alpha;
		}
		
		if (onEnd != null) {
			onEnd();
		}
	}
	
	IEnumerator ScaleCoroutine(Vector3 scale, bool show, Action onEnd = null){
		// Same time-based scheme as MoveCoroutine, applied to localScale, with the overshoot
		// ending at an amplitude of 0.01.
		float distanceToGo = (scale - _screenMovingTransform.localScale).magnitude;
		Vector3 scaleStep = (scale - _screenMovingTransform.localScale) / (show ? ShowTime : HideTime);
		Vector3 stepSpeed = Vector3.zero;
		while (distanceToGo > 0) {
			stepSpeed = scaleStep * Time.unscaledDeltaTime;
			distanceToGo -= stepSpeed.magnitude;
			if (distanceToGo > 0) {
				_screenMovingTransform.localScale += stepSpeed;
			} else {
				_screenMovingTransform.localScale = scale;
			}
			yield return null;
		}
		
		if (Elastic && show) {
			
			float elTime = 0f;
			Vector3 el = scaleStep / (2 * Mathf.PI);
			while (el.magnitude > 0.01f) {
				elTime += Time.unscaledDeltaTime;
				if(elTime < ElasticTime){
					el = scaleStep / (2f * Mathf.PI) *
						(1f - elTime / ElasticTime);
				} else { //so it will stay at normal position
					el = Vector3.zero;
				}
				_screenMovingTransform.localScale = scale + el * 
					Mathf.Sin (elTime * 2f * Mathf.PI);
				yield return null;
			}
		}
		
		if (onEnd != null) {
			onEnd();
		}
	}
	
	/// <summary>
	/// Replaces the computed positions, and with two arguments the element enters from the same
	/// place it leaves to. Call it after initialization, since the first Init, Show or Hide
	/// otherwise recomputes and overwrites these values.
	/// </summary>
	public void SetShowHidePosition(Vector3 showPosition, Vector3 hidePosition){
		_showPosition = showPosition;
		_hidePosition = hidePosition;
		_startPosition = hidePosition;
	}
	/// <summary>
	/// Lets the entry and exit positions differ.
	/// </summary>
	public void SetShowHidePosition(Vector3 showPosition, Vector3 startPosition, Vector3 hidePosition){
		_showPosition = showPosition;
		_hidePosition = hidePosition;
		_startPosition = startPosition;
	}
}
