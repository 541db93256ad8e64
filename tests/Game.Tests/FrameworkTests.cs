/*
 * Drives the example scenes end to end through the GameTest helpers (Start, Do with tap, key and
 * wait commands, Find, TextAt, Log) and checks the screen stack, ElementAnimator show and hide
 * animations, Timer, SFloat, analytics start-up and PlayerData persistence. Which screens are open
 * is read from the title texts of the shown elements, so a stacked popup adds its title after
 * those of the screen below it. Many checks run mid-animation, so the wait lengths are part of
 * what is tested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dordevel;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FrameworkTests : GameTest
{
    /// <summary>
    /// The main menu yields two title lines, so it appears as two entries.
    /// </summary>
    private static readonly string[] MainMenu = { "Main menu", "Super button" };

    /// <summary>
    /// Keeps shown lines whose path ends in a Title element and returns the text after the first ":
    /// ", so "Canvas/SecondScreen/Title: Second screen" becomes "Second screen".
    /// </summary>
    private List<string> Screens()
    {
        return Shown().Where(line => line.Contains("/Title: ")).Select(line => line.Substring(line.IndexOf(": ") + 2)).ToList();
    }

    /// <summary>
    /// A value strictly between 0 and 1 means the element is mid-fade.
    /// </summary>
    private float Alpha(string path)
    {
        return Find(path).GetComponent<CanvasGroup>().alpha;
    }

    [Fact]
    public void ExampleScreensWalkForwardWithTheirArgumentAndBackToQuitOnTheMainMenu()
    {
        Start("ExampleScene");
        Assert.Equal(MainMenu, Screens());

        // Each tap is followed by a one-second wait so the show animation ends before the titles
        // are read.
        Do("tap Canvas/MainMenuScreen/Popup", "wait 1");
        Assert.Equal(MainMenu.Append("Popup example"), Screens());
        Do("key Escape", "wait 1");
        Assert.Equal(MainMenu, Screens());

        Do("tap Canvas/MainMenuScreen/Next", "wait 1");
        Assert.Equal(new[] { "Second screen" }, Screens());
        Do("tap Canvas/SecondScreen/Next", "wait 1");
        Assert.Equal(new[] { "Third screen" }, Screens());
        Do("tap Canvas/ThirdScreen/Next", "wait 1");
        Assert.Equal(new[] { "Fourth screen" }, Screens());
        // The argument given by ThirdScreen reaches ForthScreen, which logs it when shown.
        Assert.Contains("ForthScreen says: This is argument!", Log);

        Do("key Escape", "wait 1");
        Assert.Equal(new[] { "Third screen" }, Screens());
        Do("key Escape", "wait 1");
        Assert.Equal(new[] { "Second screen" }, Screens());
        Do("key Escape", "wait 1");
        Assert.Equal(MainMenu, Screens());
        // Escape on screens above the main menu only goes back; quit must not be requested yet.
        Assert.False(Engine.QuitRequested);

        // On the main menu, with nothing left to go back to, Escape requests quit at once, without
        // a wait.
        Do("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ScreenOpenedFromAPopupClosesThePopupTheScreenBelowAndItsPanel()
    {
        Start("ExampleScene");
        // Next inside the popup opens SecondScreen and closes both the popup and the main menu
        // under it.
        Do("tap Canvas/MainMenuScreen/Popup", "wait 1", "tap Canvas/PopupExample/Next", "wait 1");
        Assert.Equal(new[] { "Second screen" }, Screens());

        // Back returns to the main menu, not to the closed popup.
        Do("tap Canvas/SecondScreen/Back", "wait 1");
        Assert.Equal(MainMenu, Screens());
    }

    [Fact]
    public void ScreenWithShowNextAfterAnimationOpensTheNextOnlyAfterItsFadeOut()
    {
        Start("ExampleScene");
        // No wait after the tap, so SecondScreen is still fading in.
        Do("tap Canvas/MainMenuScreen/Next");
        Assert.InRange(Alpha("Canvas/SecondScreen"), 0.01f, 0.99f);

        Do("wait 1", "tap Canvas/SecondScreen/Back");
        // SecondScreen is fading out while the main menu has not been created yet: the next screen
        // waits for the fade to end.
        Assert.InRange(Alpha("Canvas/SecondScreen"), 0.01f, 0.99f);
        Assert.Null(Commands.Find("Canvas/MainMenuScreen"));

        // Half a second more completes the fade-out and then shows the main menu.
        Do("wait 0.5");
        Assert.Equal(MainMenu, Screens());
    }

    [Fact]
    public void GoBackToAScreenOfAnUnloadedSceneLoadsItAgainWithItsArguments()
    {
        Start("ExampleScene");
        // ForthScreen's Next leads to the main menu in ExampleScene, so ExampleScene2, where the
        // fourth screen lives, is no longer loaded.
        Do("tap Canvas/MainMenuScreen/Next", "wait 1", "tap Canvas/SecondScreen/Next", "wait 1",
            "tap Canvas/ThirdScreen/Next", "wait 1", "tap Canvas/ForthScreen/Next", "wait 1");
        Assert.Equal(MainMenu, Screens());
        // Cleared so the argument message checked below can only come from the reload.
        Log.Clear();

        ScreenController.GoBack();
        Do("wait 1");

        Assert.Equal("ExampleScene2", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "Fourth screen" }, Screens());
        Assert.Contains("ForthScreen says: This is argument!", Log);
    }

    [Fact]
    public void MoveShowEntersFromItsSideAndArrivesWithinShowTimeOfUnscaledTime()
    {
        SceneManager.LoadScene("ExampleScene");
        // With time stopped, the move can finish only if it runs on unscaled time.
        Time.timeScale = 0f;
        ScreenController.Show<MainMenuScreen>();
        var menu = Find("Canvas/MainMenuScreen").transform;
        // The menu starts at x = -960, half a 1920-wide screen to the left of centre, since it
        // enters from the left.
        Assert.Equal(-960f, menu.position.x);

        // Half a second is enough for the move to reach the centre.
        Do("wait 0.5");
        Assert.Equal(Vector3.zero, menu.position);
    }

    [Fact]
    public void ElasticScaleShowOvershootsThenRestsAtTheShownScale()
    {
        Start("ExampleScene");
        Do("tap Canvas/MainMenuScreen/Popup");
        var popup = Find("Canvas/PopupExample").transform;
        float largest = 0f;
        // Tracks the largest scale over 45 frames: the elastic show must pass 1.05 before it
        // settles at exactly one.
        for (int frame = 0; frame < 45; frame++)
        {
            Engine.RunFrame();
            largest = Math.Max(largest, popup.localScale.x);
        }

        Assert.True(largest > 1.05f, "largest scale " + largest);
        Assert.Equal(Vector3.one, popup.localScale);
    }

    /// <summary>
    /// Each call builds a new Canvas holding one Panel, so tests do not share elements.
    /// </summary>
    private static ElementAnimator Panel(ElementAnimator.HideSideType show, ElementAnimator.HideSideType hide)
    {
        var animator = Build.Ui("Panel", Build.Canvas("Canvas")).AddComponent<ElementAnimator>();
        animator.ShowType = show;
        animator.HideType = hide;
        return animator;
    }

    [Fact]
    public void MoveTopAndMoveRightHideTheElementPastTheCanvasEdge()
    {
        var top = Panel(ElementAnimator.HideSideType.MoveTop, ElementAnimator.HideSideType.MoveTop);
        var right = Panel(ElementAnimator.HideSideType.MoveRight, ElementAnimator.HideSideType.MoveRight);
        top.InstantHide();
        right.InstantHide();

        // Edges are the centre minus half the rect size; the test takes the screen as 1920 by
        // 1080, so a hidden element lies wholly past the top or right edge.
        float bottomEdge = top.transform.position.y - top.GetComponent<RectTransform>().rect.height / 2;
        float leftEdge = right.transform.position.x - right.GetComponent<RectTransform>().rect.width / 2;
        Assert.True(bottomEdge >= 1080, "bottom edge at " + bottomEdge);
        Assert.True(leftEdge >= 1920, "left edge at " + leftEdge);
    }

    [Fact]
    public void HideDuringAShowOfAnotherStyleLeavesTheElementHidden()
    {
        // Scale show and Alpha hide use different styles; the hide starts 0.2 seconds into the
        // show.
        var panel = Panel(ElementAnimator.HideSideType.Scale, ElementAnimator.HideSideType.Alpha);
        panel.InstantHide();
        panel.Show();
        Do("wait 0.2");
        panel.Hide();
        Do("wait 1");

        // The late hide wins over the unfinished show and leaves the object inactive.
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void AdTestScreenRunsEachAdAndReturnsFromTheSecondScene()
    {
        Start("DordevelAdsTestScene");
        // The ads layer logs its calls, which the checks below read.
        Assert.Contains("Ads: init", Log);

        Do("tap Canvas/Ads/ShowAd");
        Assert.Contains("Ads: interstitial shown", Log);
        Do("tap Canvas/Ads/ToggleBanner");
        Assert.Equal("Banner: False", TextAt("Canvas/Ads/Text"));
        Do("tap Canvas/Ads/LoadNative", "tap Canvas/Ads/RunNative");
        Assert.Contains("No native :(", Log);
        Do("tap Canvas/Ads/Rewarded");
        Assert.Equal("Rewarded!", TextAt("Canvas/Ads/Text"));
        // Skips to the first "Rewarded!" line and takes two, so the close message must come
        // directly after the reward.
        Assert.Equal(new[] { "Rewarded!", "On reward closed" }, Log.SkipWhile(line => line != "Rewarded!").Take(2));
        Do("tap Canvas/Ads/SendEvent");
        Assert.Equal("Events sent", TextAt("Canvas/Ads/Text"));
        Assert.Contains("Ads: event test1 test2, test3, test4, test5", Log);

        // The second scene's Back returns to the first, whose text shows "Ads test" again.
        Do("tap Canvas/Ads/LoadScene");
        Assert.Equal("Ads test scene 2: Back returns", TextAt("Canvas/Text"));
        Do("key Escape");
        Assert.Equal("Ads test", TextAt("Canvas/Ads/Text"));
    }

    [Fact]
    public void TimerExampleTicksForFiveSecondsThenStops()
    {
        Start("ExampleScene");
        // At 4.8 seconds the five-second example has ticked but not stopped; 0.3 seconds more must
        // log the stop exactly once.
        Do("tap Canvas/MainMenuScreen/Timer", "wait 4.8");
        Assert.Contains(Log, line => line.StartsWith("Left: "));
        Assert.DoesNotContain("Timer stop", Log);

        Do("wait 0.3");
        Assert.Single(Log, "Timer stop");
    }

    [Fact]
    public void StoppedTimersNeverEndAndAreReused()
    {
        int ended = 0;
        // A stopped timer goes back for reuse: the next StartTimer hands out the same object, and
        // neither stopped timer calls its end action.
        var first = Timer.StartTimer(1f, () => ended++);
        Timer.Stop(first);
        var second = Timer.StartTimer(1f, () => ended++);
        Timer.StartTimer(1f, () => ended++);
        Timer.StopAll();
        Do("wait 2");

        Assert.Same(first, second);
        Assert.Equal(0, ended);
    }

    [Fact]
    public void ScaledTimerWaitsWhileTimeIsStoppedAndUnscaledOneDoesNot()
    {
        bool scaledEnded = false;
        bool unscaledEnded = false;
        Time.timeScale = 0f;
        // The third argument false makes this timer run on scaled time; the one below uses the
        // default, unscaled time.
        Timer.StartTimer(1f, () => scaledEnded = true, false);
        Timer.StartTimer(1f, () => unscaledEnded = true);
        Do("wait 1.1");

        Assert.False(scaledEnded);
        Assert.True(unscaledEnded);
    }

    [Fact]
    public void TimerTicksOncePerStep()
    {
        var left = new List<float>();
        // A three-second timer with a one-second step: within 2.5 seconds it ticks three times and
        // the second tick reports about two seconds left, so the first tick comes as the timer
        // starts.
        Timer.StartTimer(3f, null, true, left.Add, 1f);
        Do("wait 2.5");

        Assert.Equal(3, left.Count);
        Assert.InRange(left[1], 1.9f, 2.1f);
    }

    [Fact]
    public void TimersKeepRunningAcrossASceneLoad()
    {
        int ended = 0;
        Start("ExampleScene");
        // Both timers are started in ExampleScene and must still end after ExampleScene2 replaces
        // it.
        Timer.StartTimer(1f, () => ended++);
        Timer.StartTimer(1f, () => ended++);
        SceneManager.LoadScene("ExampleScene2");
        Do("wait 1.5");

        Assert.Equal(2, ended);
    }

    [Fact]
    public void TimerOfZeroSecondsEndsAtOnce()
    {
        bool ended = false;
        // With zero seconds the end action runs inside StartTimer, before it returns.
        Timer.StartTimer(0f, () => ended = true);
        Assert.True(ended);
    }

    [Fact]
    public void SFloatKeepsItsFloatThroughItsConversionsWhileStoringAnOffsetValue()
    {
        // SFloat converts to and from float implicitly; its private field read as a double must
        // differ from the plain 0.1.
        SFloat stored = 0.1f;
        float back = stored;
        var field = typeof(SFloat).GetField("value", BindingFlags.NonPublic | BindingFlags.Instance);

        Assert.Equal(0.1f, back);
        Assert.Equal(-12.34f, new SFloat(-12.34f).Value);
        Assert.Equal("0.1", stored.ToString());
        Assert.NotEqual(0.1, (double)field.GetValue(stored));
    }

    [Fact]
    public void AmplitudeIsInitialisedOncePerId()
    {
        var loader = new AnalyticsLoader();
        // A repeated id neither initialises again nor logs again; a new id does both.
        loader.InitAmplitude("first");
        loader.InitAmplitude("first");
        Assert.Equal("first", Amplitude.Instance.ApiKey);
        Assert.Single(Log, "Init amplitude first");

        loader.InitAmplitude("second");
        Assert.Equal("second", Amplitude.Instance.ApiKey);
        Assert.Contains("Init amplitude second", Log);
    }

    [Fact]
    public void CheckTriggerReturnsTheCountBeforeAddingTheValue()
    {
        // Returns the count before adding, one by default: 0 then count 1; with 2 returns 1 then
        // count 3; then returns 3. "other" has its own count from zero.
        Assert.Equal(0, PlayerData.CheckTrigger("tip"));
        Assert.Equal(1, PlayerData.CheckTrigger("tip", 2));
        Assert.Equal(3, PlayerData.CheckTrigger("tip"));
        Assert.Equal(0, PlayerData.CheckTrigger("other"));
    }

    [Fact]
    public void CreatedLevelsAreFoundByTitlePrefixAndReplacedByTitle()
    {
        // Saving "Oasis 1" again replaces the first entry in place, and the prefix "Oasis" leaves
        // out "Castle 1".
        PlayerData.SaveLevel(Created("Oasis 1", "a"));
        PlayerData.SaveLevel(Created("Oasis 2", "b"));
        PlayerData.SaveLevel(Created("Castle 1", "c"));
        PlayerData.SaveLevel(Created("Oasis 1", "d"));

        var oasis = PlayerData.GetCreatedLevels("Oasis");
        Assert.Equal(new[] { "Oasis 1", "Oasis 2" }, oasis.Select(level => level.Title));
        Assert.Equal(new[] { "d" }, oasis[0].Nodes);
    }

    [Fact]
    public void SettingCoinsRaisesOnCoinsChangedWithTheNewValue()
    {
        var raised = new List<long>();
        // Kept in a variable so the same delegate is removed in finally and the static event stays
        // clean for later tests.
        Action<long> listener = raised.Add;
        PlayerData.OnCoinsChanged += listener;
        try
        {
            PlayerData.Coins = 50;
            PlayerData.Add1000000Coins();
        }
        finally
        {
            PlayerData.OnCoinsChanged -= listener;
        }

        // 50, then 1000050: Add1000000Coins adds to the current coins and raises the event with
        // the new total.
        Assert.Equal(new long[] { 50, 1000050 }, raised);
    }

    [Fact]
    public void SavedPlayerDataSurvivesARestart()
    {
        PlayerData.Coins = 1234;
        PlayerData.CheckTrigger("tip");
        PlayerData.SaveLevel(Created("Oasis 1", "a"));
        PlayerData.Save();

        // Restart and Init reload everything from storage; CheckTrigger returning 1 shows the
        // single earlier trigger was saved.
        Restart();
        PlayerData.Init();

        Assert.Equal(1234, PlayerData.Coins);
        Assert.Equal(1, PlayerData.CheckTrigger("tip"));
        Assert.Equal(new[] { "a" }, PlayerData.GetCreatedLevels("Oasis").Single().Nodes);
    }

    /// <summary>
    /// Builds a created level with one node; ScneneName is the field's name as declared.
    /// </summary>
    private static LevelInfo.LevelInfoCreated Created(string title, string node)
    {
        return new LevelInfo.LevelInfoCreated { Title = title, ScneneName = "Park1Level", Nodes = new[] { node } };
    }
}
