// Stand-in for the studio's ad plugin (Dordevel.DordevelLocator): videos are watched to the end, other ads are only logged.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dordevel
{
    public static class DordevelLocator
    {
        static DordevelPlugin plugin;

        static DordevelLocator()
        {
            Engine.Resetting += () => plugin = null;
        }

        public static DordevelPlugin getPlugin()
        {
            if (plugin == null)
            {
                plugin = new DordevelPlugin();
            }
            return plugin;
        }
    }

    public class DordevelPlugin
    {
        bool adsDisabled;

        public bool IsRewardedVideoLoaded
        {
            get { return true; }
        }

        public bool CanShowPersonalizedAds
        {
            get { return false; }
        }

        public void Init()
        {
            Debug.Log("Ads: init");
        }

        public void ShowInterstitial()
        {
            Debug.Log(adsDisabled ? "Ads: ads are off, no interstitial" : "Ads: interstitial shown");
        }

        public void ShowBanner()
        {
            Debug.Log(adsDisabled ? "Ads: ads are off, no banner" : "Ads: banner shown");
        }

        public void HideBanner()
        {
            Debug.Log("Ads: banner hidden");
        }

        public Action ShowNativeOn(Image image, Text text)
        {
            return null;
        }

        public void ShowRewardedVideoAd(Action onRewarded, Action onClosed = null)
        {
            Debug.Log("Ads: rewarded video watched");
            onRewarded?.Invoke();
            onClosed?.Invoke();
        }

        public void SendEvent(string name, params string[] values)
        {
            Debug.Log("Ads: event " + name + (values.Length > 0 ? " " + string.Join(", ", values) : ""));
        }

        public void DisableAds()
        {
            adsDisabled = true;
            Debug.Log("Ads: ads disabled");
        }
    }
}
