/*
 * Settings popup built on AbstractPopup. Showing it refreshes the sound label and hides the
 * credits and more-games buttons. The sound button switches sound and music together between off
 * and full, and closing goes through the back handler to ScreenController.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;
using static Dordevel.Localizator;

public class SettingsPopupController : AbstractPopup
{
    public Text SoundsLabel;

    public override void Show(object[] args)
    {
        base.Show(args);
        SetSoundsLabel();

        // A missing child makes .gameObject throw, and the exception is ignored so Show still
        // completes.
        try
        {
            transform.Find("Buttons/SoundsInfo").gameObject.SetActive(false);
            transform.Find("Buttons/MoreGames").gameObject.SetActive(false);
        }
        catch (System.Exception)
        {

        }
    }

    public void Close()
    {
        OnBackPressed();
    }

    public override void OnBackPressed()
    {
        // Going back happens before the click sound plays, and both Close and the back key take
        // this path.
        ScreenController.GoBack();
        SoundController.Play("click");
    }

    public void SoundsInfoClick()
    {
        ServiceLocator.Instance.PopupController.Show(
            "<size=22>\"Crinoline Dreams\" Kevin MacLeod (incompetech.com)\n" +
            "Licensed under Creative Commons: By Attribution 3.0 License\n\n" +
            "\"Deuces\" Kevin MacLeod (incompetech.com)\n" +
            "Licensed under Creative Commons: By Attribution 3.0 License\n" +
            "http://creativecommons.org/licenses/by/3.0/</size>");
    }

    public void SoundsClick()
    {
        // Any positive level becomes 0, and zero or below becomes 1; for example, 0.4 turns the
        // sound off and 0 turns it fully on.
        float soundLevel = SoundController.GetSoundLevel() > 0 ? 0 : 1;
        SoundController.SetSoundLevel(soundLevel);
        SoundController.SetMusicLevel(soundLevel);
        SoundController.Play("click");
        SetSoundsLabel();
    }

    private void SetSoundsLabel()
    {
        // The label uses the same zero threshold as SoundsClick, so it matches the state after
        // each toggle.
        SoundsLabel.text = SoundController.GetSoundLevel() <= 0 ? localized("声音：关") : localized("声音：开");
    }

    public void MoreGames()
    {
        Application.OpenURL("market://search?q=pub:CyteTix");
    }
}
