/*
 * Shows the level list of one park passed in args[0], falling back to the parks list when none is
 * given. After setting up the list and side panel it checks one of three mutually exclusive cases:
 * a fully built first park returns to the parks list, an editor park shows a one-time popup, and a
 * fully built last park shows a tip. Each visit logs analytics and may show an interstitial; back
 * fades to the parks list.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

public class ParkLevelsScreenController : AbstractScreen
{
    [SerializeField] private ParkLevelsListViewController parkLevelsView;
    [SerializeField] private GameObject lastLevelTip;
    [SerializeField] private SidePanelController sidePanelController;

    private ParkInfo parkInfo;
    private bool isEditorTipShown = false;
    
    public override void Show(object[] args = null)
    {
        base.Show(args);

        ServiceLocator.Instance.FaderController.FadeOut(null, .5f);

        // A missing or wrong argument jumps back to the parks list before parkInfo is set.
        if (args == null || args.Length == 0 || !(args[0] is ParkInfo))
        {
            ScreenController.Show<ParksListScreenController>(null, null);
            return;
        }
        
        parkInfo = (ParkInfo) args[0];

        parkLevelsView.Init(parkInfo);
        sidePanelController.Init(parkInfo);

        lastLevelTip.SetActive(false);

        // The order matters: a park flagged as first is never checked as editor or last.
        if (parkInfo.IsFirstPark)
        {
            // Если построены все уровни, то возвращаемся в список парков
            int levelsCompleted = 0;

            for (int i = 0; i < parkInfo.Levels.Length; i++)
            {
                levelsCompleted += parkInfo.Levels[i].GetSaveInfo().IsCompleted ? 1 : 0;
            }

            // For example, a first park with 5 of 5 levels completed, while the trigger returns 0,
            // calls OnBackPressed after 1 second; 4 of 5 stays here.
            if (levelsCompleted == parkInfo.Levels.Length && PlayerData.CheckTrigger("FirstTimeAtBuiltPark") == 0)
            {
                Invoke("OnBackPressed", 1);
            }
        }
        else if (parkInfo.IsEditorPark && !isEditorTipShown)
        {
            // The flag lives on this instance, so the popup shows once per screen instance, not
            // once per install.
            isEditorTipShown = true;
            ServiceLocator.Instance.PopupController.Show(Localizator.localized("在创造模式你可以自由搭建你的过山车公园！别忘了保存哈！"));
        }
        else if (parkInfo.IsLastPark)
        {
            int levelsCompleted = 0;

            for (int i = 0; i < parkInfo.Levels.Length; i++)
            {
                levelsCompleted += parkInfo.Levels[i].GetSaveInfo().IsCompleted ? 1 : 0;
            }

            if (levelsCompleted == parkInfo.Levels.Length && PlayerData.CheckTrigger("LastLevelBuilt") == 0)
            {
                lastLevelTip.SetActive(true);
            }
        }

        GameAnalytics.Log("screen_park_levels", "park", parkInfo.name);

        // Time.time counts seconds since startup, so no interstitial appears in the first minute.
        if (Time.time > 60)
        {
            Dordevel.DordevelLocator.getPlugin().ShowInterstitial();
        }
    }

    public void HideLastLevelTip()
    {
        lastLevelTip.SetActive(false);
    }

    public override void OnBackPressed()
    {
        ServiceLocator.Instance.FaderController.FadeIn(() =>
        {
            ScreenController.Show<ParksListScreenController>(null, null);
        }, .5f);
    }
}
