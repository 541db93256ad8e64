/*
 * Shows a park's side panel. Init takes a ParkInfo and fills in the title, the income per second,
 * the doubler offer and timer, and a one-time coins tip. It keeps that ParkInfo so that a finished
 * rewarded video can activate the doubler and run Init again to redraw the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using static Dordevel.Localizator;

public class SidePanelController : CachedMonoBehavoiur
{
    [SerializeField] private Text label;
    [SerializeField] private Text coins;
    [SerializeField] private GameObject coinsLabel;
    [SerializeField] private DoublerTimer doublerTimer;
    [SerializeField] private CanvasGroup CoinsTip;
    /// <summary>
    /// Set by Init, and the rewarded-video callback reads it, so Init must run before
    /// ShowVideoAdForDoubler.
    /// </summary>
    private ParkInfo parkInfo;

    public void Init(ParkInfo parkInfo)
    {
        this.parkInfo = parkInfo;

        label.text = localized(parkInfo.Title);
        string parkTitle = localized(parkInfo.Title);
        Debug.Log("milisbsbsbsb==" + parkTitle);
        // The localized title is compared against fixed park names to pick a display title. Any
        // unmatched title gets the same text as Oasis Park, which replaces the localized text set
        // above.
        if (parkTitle == "Wonderland")
        {
            label.text = "魔力大陆";
        }
        else if (parkTitle == "Port Night")
        {
            label.text = "守夜城堡";
        }
        else if (parkTitle == "Oasis Park")
        {
            label.text = "创造模式";
        }
        else
        {
            label.text = "创造模式";
        }
        var coinsPerSecond = parkInfo.GetCoinsPerSeconds();

        if (coinsPerSecond > 0)
        {
            coinsLabel.SetActive(true);

            // With the doubler on, the rate is multiplied by Constants.DoublerForParkVideo, then
            // rounded and coloured green.
            if (parkInfo.IsDoublerActivated())
            {
                coins.text = "<color=#8BFF95FF>" + Mathf.RoundToInt(coinsPerSecond * Constants.DoublerForParkVideo) + "星币/秒</color>";
            }
            else
            {
                coins.text = Mathf.RoundToInt(coinsPerSecond) + "星币/秒";
            }
        }
        else
        {
            coinsLabel.SetActive(false);
        }

        // The offer needs a loaded rewarded video, no active doubler and more than one coin per
        // second, so a rate of exactly 1 shows the coins label but no offer.
        bool showAd = DordevelLocator.getPlugin().IsRewardedVideoLoaded && !parkInfo.IsDoublerActivated() && coinsPerSecond > 1;
        doublerTimer.Animate(showAd);
        if (showAd)
        {
            GameAnalytics.Log("video_offer", "type", "park_doubler");
        }

        if (parkInfo.IsDoublerActivated())
        {
            // Remaining time is the doubler's end, its start plus
            // Constants.TimeToDoubleCoinsAfterVideo, minus the current Constants.Timestamp.
            doublerTimer.Init(parkInfo.GetDoublerStartTime()
                              + Constants.TimeToDoubleCoinsAfterVideo
                              - Constants.Timestamp);
        }
        else
        {
            doublerTimer.Hide();
            
        }
        
        // The tip fades in after two seconds only when CheckTrigger returns 0 for this key and the
        // park earns more than one coin per second.
        if (coinsPerSecond > 1 && PlayerData.CheckTrigger("levelsCoinsTipShown", 1) == 0)
        {
            ShowTip(2);
        }
        else
        {
            CoinsTip.gameObject.SetActive(false);
            var UpgradeActivated = gameObject.transform.Find("Title/UpgradeActivated")
                ?.gameObject;
            if (UpgradeActivated != null)
            {
                UpgradeActivated.SetActive(false);
            }
        }
    }

    public void ShowTip(float delay)
    {
        CoinsTip.gameObject.SetActive(true);
        // Alpha is reset to 0 so each one-second fade starts from invisible after the given delay.
        CoinsTip.alpha = 0f;
        CoinsTip.DOFade(1f, 1f).SetDelay(delay).Play();
        gmTerminator.gm.gmst_findChangeText2(CoinsTip.gameObject, "Message", "你将从所有通过的过山车中得到星币", 0);
    }

    public void ShowTip()
    {
        ShowTip(0);
    }

    public void ShowVideoAdForDoubler()
    {
        gmTerminator.gm.gmst_getGameObjectScript(gameObject);
        Debug.Log("===ShowVideoAdForDoubler=====ShowVideoAdForDoubler");
        DordevelLocator.getPlugin().ShowRewardedVideoAd(jl);
    }

    /// <summary>
    /// Rewarded-video callback: it marks the doubler active, then runs Init again so the rate, the
    /// colour and the timer refresh.
    /// </summary>
    void jl()
    {
        parkInfo.SetDoublerActivated();
        Init(parkInfo);
        GameAnalytics.Log("video_watch", "type", "1.5x");
    }
}
