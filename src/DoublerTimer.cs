/*
 * Shows a countdown label for a timed boost and, while a video is available, pulses the object's
 * scale. Init hides every child except the label and starts the countdown, and Hide reverses that
 * by showing the children and hiding the label. Update counts the time down each frame and calls
 * the completion callback when it reaches zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class DoublerTimer : MonoBehaviour
{
	public Text Label;
	private float timeRemaining;
	
	private System.Action onComplete;
	
	public void Init(long time, System.Action onComplete = null)
	{
		this.gameObject.SetActive(true);
		this.timeRemaining = time;
		this.onComplete = onComplete ;
		foreach (Transform child in this.transform)
		{
			child.gameObject.SetActive(false);
		}
		
		this.Label.gameObject.SetActive(true);
	}

	public void Hide()
	{
		foreach (Transform child in this.transform)
		{
			child.gameObject.SetActive(true);
		}

		this.Label.gameObject.SetActive(false);
	}

	private Sequence animaSeq ;
	public void Animate(bool hasVideo)
	{
		if (hasVideo)
		{
			this.gameObject.SetActive(true);
			// A pulse left from an earlier call is finished first, so only one runs.
			this.animaSeq.Kill(true);
			this.animaSeq = DOTween.Sequence();
			this.animaSeq.Append(this.transform.DOScale(Vector3.one * 1.1f, 0.2f).SetDelay(1));
			this.animaSeq.Append(this.transform.DOScale(Vector3.one, 1f));
			this.animaSeq.SetLoops(-1);
			this.animaSeq.Play();
		} else {
			this.animaSeq.Kill(true);
		}
	}

	void Update () 
	{
		if (timeRemaining > 0)
		{
			timeRemaining = Mathf.Max(0, timeRemaining - Time.deltaTime);
			// Example: 3725.4 seconds formats as 1 hour, 2 minutes and 5.4 seconds; the seconds
			// argument keeps its fraction.
			this.Label.text = string.Format(Localizator.localized("increased")
				,Mathf.FloorToInt(timeRemaining / 3600), 
				Mathf.FloorToInt((timeRemaining % 3600) / 60), 
				timeRemaining % 60);

			// timeRemaining is clamped at zero, so this runs once per Init, and Update stops
			// touching the label afterwards.
			if (timeRemaining <= 0)
			{
				if (this.onComplete != null) this.onComplete();
			}
		}
	}
}
