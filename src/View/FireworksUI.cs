/*
 * Shows a panel whose backing image fades from clear to 70% black over two seconds through a
 * DOTween colour tween; Hide simply deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace View
{
	public class FireworksUI: MonoBehaviour
	{
		[SerializeField]
		private Image back ;
		[SerializeField]
		private Transform fireworksParent;

		public void Show()
		{
			gameObject.SetActive(true);
			StopAllCoroutines();
			StartCoroutine(ShowFireworks());
			// Resetting the colour to clear makes every Show restart the fade from transparent.
			back.color = Color.clear ;
			back.DOColor(new Color(0, 0, 0, 0.7f), 2f).Play();
		}


		IEnumerator ShowFireworks()
		{
			yield return  null;
			
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
