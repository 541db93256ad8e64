/*
 * Pause popup that freezes game time while shown and restores it on close. Show sets the button
 * labels, hides the remove-ads button and sends a message through gmTerminator. GoMenu closes the
 * popup, returns to the level's park through the loader screen and may show an interstitial.
 */
using System;
using UnityEngine;
using Dordevel;
using Dordevel.UI;

public class PausePopupController : SettingsPopupController
{
    private LevelInfo levelInfo;

    public override void Show(object[] args)
    {
        base.Show(args);
        gmTerminator.gm.gmst_SendMsgToAndroid("u3dToJava_msg", "112");
        levelInfo = (LevelInfo)args[0];
        // With timeScale 0, scaled time stops. OnBackPressed sets it back to 1, so every way out
        // of the popup goes through it.
        Time.timeScale = 0;
        gmTerminator.gm.gmst_findChangeText2(gameObject, "Buttons/Resume/Label", "继续游戏", 0);
        gmTerminator.gm.gmst_findChangeText2(gameObject, "Buttons/Menu/Label", "回主界面", 0);
        gmTerminator.gm.gmst_findChangeText2(gameObject, "Buttons/ReomveAds/Label", "去除广告", 0);
        try
        {
            transform.Find("Buttons/ReomveAds").gameObject.SetActive(false);
        }catch(Exception)
        {

        }
    }

    public void Close ()
    {
        OnBackPressed();
    }

    public override void OnBackPressed ()
    {
        Dordevel.UI.ScreenController.GoBack();
        SoundController.Play("click");
        Time.timeScale = 1;
    }

    public void GoMenu ()
    {
        Close();
        Dordevel.UI.ScreenController.Show<LoaderScreen>(new object[] {levelInfo, false});

        // Time.time is scaled time since startup, so the interstitial appears only after more than
        // 60 seconds of unpaused play.
        if (Time.time > 60)
        {
            DordevelLocator.getPlugin().ShowInterstitial();
        }
    }

    public void OpenSpecialOfferPopup()
    {
        Close();
        Dordevel.UI.ScreenController.Show<SpecialOfferPopup>();
    }
}
