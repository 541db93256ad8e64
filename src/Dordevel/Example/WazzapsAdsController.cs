/*
 * Drives a test scene whose UI buttons exercise the ad plugin from DordevelLocator. The plugin is
 * initialized on Start, and then each public method shows an interstitial, toggles the banner,
 * loads or runs a native ad, plays a rewarded video, sends test events or switches scene. Results
 * go to textField or the Unity log.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Dordevel.Example
{
	public class WazzapsAdsController : MonoBehaviour
	{
		public Text textField;
		public Text buttonText;
		public Image image;
		/// <summary>
		/// Static, so the banner state outlives scene loads and instances; it starts true, so the
		/// first toggle hides the banner.
		/// </summary>
		private static bool _isBannerShown = true;
		private Action buttonAction;

		void Start()
		{
			DordevelLocator.getPlugin().Init();
		}

		public void ShowAd()
		{
			DordevelLocator.getPlugin().ShowInterstitial();
		}

		public void ToggleBanned()
		{
			_isBannerShown = !_isBannerShown;

			if (_isBannerShown)
			{
				DordevelLocator.getPlugin().ShowBanner();
			}
			else
			{
				DordevelLocator.getPlugin().HideBanner();
			}

			textField.text = "Banner: " + _isBannerShown;
		}

		public void LoadButton()
		{
			// A null return means no native ad was filled, and the returned action is kept for
			// RunButtonAction.
			buttonAction = DordevelLocator.getPlugin().ShowNativeOn(image, textField);
			if (buttonAction != null)
			{
				Debug.Log("Loaded native!");
			}
			else
			{
				Debug.Log("No native :(");
			}
		}

		public void RunButtonAction()
		{
			if (buttonAction != null)
			{
				buttonAction();
			}
		}

		public void ShowUnity()
		{
			DordevelLocator.getPlugin().ShowRewardedVideoAd(() =>
			{
				Debug.Log("Rewarded!");
				textField.text = "Rewarded!";
			}, () => { Debug.Log("On reward closed"); });
		}

		public void SendEvent()
		{
			DordevelLocator.getPlugin().SendEvent("test1");
			DordevelLocator.getPlugin().SendEvent("test1", "test2");
			DordevelLocator.getPlugin().SendEvent("test1", "test2", "test3");
			DordevelLocator.getPlugin().SendEvent("test1", "test2", "test3", "test4");
			DordevelLocator.getPlugin().SendEvent("test1", "test2", "test3", "test4", "test5");
			textField.text = "Events sent";
		}

		public void LoadScene()
		{
			SceneManager.LoadScene("DordevelAdsTestScene2");
		}
	}
}
