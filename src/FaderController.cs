/*
 * Fades a full-screen child image between transparent and black and runs a callback when it is
 * done. Awake keeps the first instance across scene loads and destroys any later copy. Each fade
 * first stops any running fade, so a new call replaces the old one and the old callback is not
 * called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FaderController : MonoBehaviour
{
	private Image image;

	private static FaderController instance;
	
	private Image GetImage()
	{
		if (image == null)
		{
			image = GetComponentInChildren<Image>();
		}
		return image;
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}

		if (this != instance)
			Destroy(this.gameObject);
	}

	public void FadeIn(System.Action onComplete, float duration = 0.5f)
	{
		GetImage().gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(FadeCoroutine (Color.clear, Color.black, onComplete, duration));
	}

	public void FadeOut(System.Action onComplete, float duration = 0.5f)
	{
		GetImage().gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(FadeCoroutine (Color.black, Color.clear, onComplete, duration));
	}

	IEnumerator FadeCoroutine(Color from, Color to, System.Action onComplete, float duration)
	{
		GetImage().color = from;
		float lerpValue = 0;
		while (lerpValue < 1)
		{
			GetImage().color = Color.Lerp(from, to, lerpValue);
			// Example: a duration of 0.5 at 60 frames per second adds about 0.033 each frame, so
			// the fade reaches 1 after about 30 frames.
			lerpValue += Time.deltaTime / duration;
			yield return null;
		}
		GetImage().color = to;

		if (to == Color.clear)
		{
			// Only a fade to clear hides the image, so after FadeIn the black overlay stays
			// active.
			GetImage().gameObject.SetActive(false);
		}
		
		if (onComplete != null)
			onComplete();
	}
}
