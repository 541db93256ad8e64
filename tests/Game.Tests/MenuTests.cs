/*
 * Checks the menu scene as a player sees it: the parks list, buying parks with coins, park level
 * screens, settings, idle coin income and its doubler, notifications, music and the fader between
 * scenes. Progress is written through Complete and PlayerData before Start, because the menu reads
 * saves as it opens; Restart between two Starts checks what survives on the same saves. The income
 * figures rest on Level1_1 with two stars earning 50 coins per second.
 */
using System.Linq;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    private const string Parks = "Canvas/ParksListScreen/Parks/Content/";
    private const string Levels = "Canvas/ParkLevelsScreen/Levels/Content/";
    private const string Panel = "Canvas/ParkLevelsScreen/SidePanel/";
    private const string Popup = "Popup(Clone)/Panel/";


    [Fact]
    public void StartShowsTheParksListWithPricesCoinsAndMusic()
    {
        // A new save shows both park names, a 5000 price on the second but no badge on the free
        // first, zero coins, the offer button and menu music at full volume, and no income label.
        Start();

        var shown = Shown();
        Assert.Contains(Parks + "ParkCard(Clone)/Title/Label: 魔力大陆", shown);
        Assert.Contains(Parks + "ParkCard(Clone)#2/Title/Label: 守夜城堡", shown);
        Assert.Contains(Parks + "ParkCard(Clone)#2/PriceBadge/Price: 5000", shown);
        Assert.DoesNotContain(Parks + "ParkCard(Clone)/PriceBadge/Price: 0", shown);
        Assert.Contains("Canvas/Coins/Value: 0", shown);
        Assert.Contains("Canvas/ParksListScreen/SpecialOfferButton/Label: 特别优惠", shown);
        Assert.Contains("sound: menuMusic (loop), volume 1", shown);
        Assert.Null(Commands.Find("Canvas/ParksListScreen/Income"));
    }

    [Fact]
    public void ParkIsBoughtWithCoinsOnlyAfterConfirming()
    {
        Start();
        // The cheat gives 1000000 coins; the first park tap only asks for confirmation, and Cancel
        // leaves the coins untouched.
        Do("tap Canvas/Cheats/AddCoins", "tap " + Parks + "ParkCard(Clone)#2");
        Assert.Equal("你有足够的星币购买新关卡，确认要购买吗?", TextAt(Popup + "Message"));
        Do("tap " + Popup + "Buttons/Cancel");
        Assert.Equal(1000000, PlayerData.Coins);

        // Confirming takes the price, 1000000 - 5000 = 995000, marks the second park bought and
        // opens its levels screen.
        Do("tap " + Parks + "ParkCard(Clone)#2", "tap " + Popup + "Buttons/OK (1)", "wait 1.5");
        Assert.Equal(995000, PlayerData.Coins);
        Assert.True(Game.Assets.Parks[1].GetSaveInfo().IsBuyed);
        Assert.Equal("守夜城堡", TextAt(Panel + "Title/Label"));
    }

    [Fact]
    public void ParkIsRefusedWithTooFewCoinsOrBeforeItOpens()
    {
        Start();
        // Without coins the second park shows the not-enough popup; the third shows a not-open
        // popup with OK but no Cancel.
        Do("tap " + Parks + "ParkCard(Clone)#2");
        Assert.Equal("没有足够的星币购买新关卡，您可以在其它关卡里挣星币。", TextAt(Popup + "Message"));
        Do("tap " + Popup + "Buttons/OK (1)", "tap " + Parks + "ParkCard(Clone)#3");
        Assert.Equal("暂未开放！", TextAt(Popup + "Message"));
        Assert.Null(Commands.Find(Popup + "Buttons/Cancel"));
    }

    [Fact]
    public void OasisUnlocksAfterItsLevelAndOpensTheCreativePark()
    {
        // Completing Level1_2 announces the third park in a popup at start; opening it shows the
        // creative intro and an empty Plus card.
        Complete("Level1_2", 3);
        Start();
        Assert.Equal("新公园已解锁：Oasis", TextAt(Popup + "Message"));

        Do("tap " + Popup + "Buttons/OK (1)", "tap " + Parks + "ParkCard(Clone)#3", "wait 1");
        Assert.Equal("在创造模式你可以自由搭建你的过山车公园！别忘了保存哈！", TextAt(Popup + "Message"));
        Assert.Equal("创造模式", TextAt(Panel + "Title/Label"));
        Assert.Contains(Levels + "LevelCard(Clone)/Plus: [Plus]", Shown());
    }

    [Fact]
    public void ParkLevelsLockTheNextLevelAndGoBack()
    {
        Start();
        // On a fresh save the first card is numbered, the second is locked and no card shows
        // stars.
        Do("tap " + Parks + "ParkCard(Clone)", "wait 1");

        var shown = Shown();
        Assert.Contains(Levels + "LevelCard(Clone)/Number: 1", shown);
        Assert.Contains(Levels + "LevelCard(Clone)#2 (not interactable)", shown);
        Assert.DoesNotContain(shown, l => l.Contains("/Stars/"));
        Do("tap Canvas/ParkLevelsScreen/Back", "wait 1");
        Assert.NotNull(Commands.Find("Canvas/ParksListScreen"));
    }

    [Fact]
    public void CompletedLevelsShowStarsIncomeTipAndDoubler()
    {
        // The coins tip on the parks list is fully shown 3.5 seconds after start, and two saved
        // stars show on the card.
        Complete("Level1_1", 2);
        Start();
        Do("wait 3.5");
        Assert.Equal(1f, Find("Canvas/ParksListScreen/CoinsTip").GetComponent<CanvasGroup>().alpha);
        Do("tap " + Parks + "ParkCard(Clone)", "wait 1");

        var shown = Shown();
        Assert.Contains(Levels + "LevelCard(Clone)/Stars/Star2: ★", shown);
        Assert.DoesNotContain(Levels + "LevelCard(Clone)/Stars/Star3: ★", shown);
        Assert.DoesNotContain(Levels + "LevelCard(Clone)#2 (not interactable)", shown);
        Assert.Contains(Panel + "Income/Label: 50星币/秒", shown);
        Assert.Null(Commands.Find(Panel + "CoinsTip"));

        // The doubler raises 50 to 75 per second, shown in colour, and counts down from an hour,
        // so after 2 seconds the label begins 0:59:5.
        Do("tap " + Panel + "Doubler", "wait 2");
        Assert.Equal("<color=#8BFF95FF>75星币/秒</color>", TextAt(Panel + "Income/Label"));
        Assert.StartsWith("收益提升 0:59:5", TextAt(Panel + "Doubler/Label"));
        // On the parks list the income shows the doubled 75 without colour, and the tip stays
        // hidden.
        Do("tap Canvas/ParkLevelsScreen/Back", "wait 1");
        Assert.Equal("75星币/秒", TextAt("Canvas/ParksListScreen/Income/Label"));
        Assert.Null(Commands.Find("Canvas/ParksListScreen/CoinsTip"));
    }

    [Fact]
    public void FinishedParksShowTheirTips()
    {
        // Level2_1 completed with the second park bought makes that park finished; Level1_2 also
        // raises the unlock popup, which the first tap dismisses.
        Complete("Level1_1", 3);
        Complete("Level1_2", 3);
        Complete("Level2_1", 3);
        Game.Assets.Parks[1].GetSaveInfo().IsBuyed = true;
        PlayerData.Save();
        Start();
        Do("tap " + Popup + "Buttons/OK (1)", "tap " + Parks + "ParkCard(Clone)", "wait 2");
        Assert.NotNull(Commands.Find("Canvas/ParksListScreen"));

        // The finished park's screen shows the all-built tip, and tapping the tip closes it.
        Do("tap " + Parks + "ParkCard(Clone)#2", "wait 1");
        Assert.Equal("你已经建好了所有的过山车！", TextAt("Canvas/ParkLevelsScreen/LastLevelTip/Label"));
        Do("tap Canvas/ParkLevelsScreen/LastLevelTip");
        Assert.Null(Commands.Find("Canvas/ParkLevelsScreen/LastLevelTip"));
    }

    [Fact]
    public void SoundSettingIsKeptAfterARestart()
    {
        // The toggle label and menu music volume follow the setting; quit and Restart reload it
        // from the same saves.
        Start();
        Do("tap Canvas/ParksListScreen/Settings", "wait 1");
        Assert.Equal("声音：开", TextAt("Canvas/SettingsPopup/Buttons/Sounds/Label"));
        Assert.Null(Commands.Find("Canvas/SettingsPopup/Buttons/MoreGames"));
        Do("tap Canvas/SettingsPopup/Buttons/Sounds");
        Assert.Equal("声音：关", TextAt("Canvas/SettingsPopup/Buttons/Sounds/Label"));
        Assert.Contains("sound: menuMusic (loop), volume 0", Shown());

        Do("quit");
        Restart();
        Start();
        Do("tap Canvas/ParksListScreen/Settings", "wait 1");
        Assert.Equal("声音：关", TextAt("Canvas/SettingsPopup/Buttons/Sounds/Label"));
        // SoundsInfoClick and MoreGames are called directly, and the URL MoreGames opens is
        // recorded as the last log line.
        var settings = Object.FindObjectOfType<SettingsPopupController>();
        settings.SoundsInfoClick();
        Assert.Contains("Kevin MacLeod", TextAt(Popup + "Message"));
        settings.MoreGames();
        Assert.Equal("OpenURL: market://search?q=pub:CyteTix", Log.Last());
        Do("tap Canvas/SettingsPopup/Close", "wait 1");
        Assert.Null(Commands.Find("Canvas/SettingsPopup"));
    }

    [Fact]
    public void IdleIncomeIsAddedEveryFiveSecondsAndCountedUp()
    {
        Complete("Level1_1", 2);
        // Backdated 100 seconds at 50 per second, start adds 5000 coins; the range allows for a
        // little more elapsed time.
        PlayerData.LastTimeCoinsGot = Constants.Timestamp - 100;
        PlayerData.Save();
        Start();

        Assert.InRange(PlayerData.Coins, 5000, 5100);
        // Half a second in, the counter is still counting up, so it shows between 1 and one less
        // than the total.
        Do("wait 0.5");
        Assert.InRange(long.Parse(TextAt("Canvas/Coins/Value")), 1, PlayerData.Coins - 1);
        Do("wait 1.5");
        Assert.Equal(PlayerData.Coins.ToString(), TextAt("Canvas/Coins/Value"));
        var coins = PlayerData.Coins;
        // Backdating 10 more seconds is worth 500 coins; the 600 bound leaves room for up to 100
        // more from the wait.
        PlayerData.LastTimeCoinsGot -= 10;
        Do("wait 4");
        Assert.InRange(PlayerData.Coins - coins, 500, 600);
    }

    [Fact]
    public void DoublerPaysOneAndAHalfOnlyInsideItsHour()
    {
        Complete("Level1_1", 2);
        var park = Game.Assets.Parks[0];
        // The doubler hour ended 50 seconds ago and income was last taken 100 seconds ago: 50
        // seconds at 1.5 give 3750, 50 at 1 give 2500, 6250 in all, with 100 to spare.
        long now = Constants.Timestamp;
        PlayerData.LastTimeCoinsGot = now - 100;
        park.GetSaveInfo().LastTimeDoubled = now - 3600 - 50;
        PlayerData.Save();
        Start();

        Assert.InRange(PlayerData.Coins, 50 * 50 * 1.5 + 50 * 50, 50 * 50 * 1.5 + 50 * 50 + 100);
    }

    [Fact]
    public void ProgressIsKeptAfterARestartUntilTheSavesAreCleared()
    {
        Start();
        // Three straight taps complete Level1_1 with three stars before the second park is bought
        // with cheat coins.
        Do("tap " + Parks + "ParkCard(Clone)", "wait 1", "tap " + Levels + "LevelCard(Clone)", "wait 1");
        for (int i = 0; i < 3; i++)
        {
            Do("tap Canvas/GameScreen/GameUI/Nodes/NodeButton(Clone)");
        }
        Do("tap Canvas/GameScreen/GameUI/Play", "wait 3", "tap Canvas/GameScreen/EndUI/ToPark", "wait 1.5");
        Do("tap Canvas/ParkLevelsScreen/Back", "wait 1", "tap Canvas/Cheats/AddCoins",
            "tap " + Parks + "ParkCard(Clone)#2", "tap " + Popup + "Buttons/OK (1)", "quit");

        Restart();
        Start();
        // After Restart the coins stay near 995000 plus idle income, the bought park has no price
        // badge and the stars remain.
        Assert.InRange(PlayerData.Coins, 995000, 996000);
        Assert.Null(Commands.Find(Parks + "ParkCard(Clone)#2/PriceBadge"));
        Assert.Null(Commands.Find("Canvas/ParksListScreen/CoinsTip"));
        Do("tap " + Parks + "ParkCard(Clone)", "wait 1");
        Assert.Contains(Levels + "LevelCard(Clone)/Stars/Star3: ★", Shown());

        // ClearSaves empties coins and progress at once, and after another restart the second park
        // is no longer bought.
        Do("tap Canvas/Cheats/ClearSaves");
        Assert.Equal(0, PlayerData.Coins);
        Assert.Empty(PlayerData.LevelsProgress);
        Do("quit");
        Restart();
        Assert.False(Game.Assets.Parks[1].GetSaveInfo().IsBuyed);
    }

    [Fact]
    public void NotificationsAreScheduledOnFirstLaunchAndOnPause()
    {
        Start();
        // A first start schedules only id 1 after 86400 seconds, one day; pause and resume keep
        // that single entry.
        Assert.Equal(new[] { (1, 86400L, "免费提示") }, LocalNotification.Scheduled.Select(n => (n.Id, n.Delay, n.Title)));
        Do("pause", "resume");
        Assert.Equal(new[] { (1, 86400L, "免费提示") }, LocalNotification.Scheduled.Select(n => (n.Id, n.Delay, n.Title)));
        Do("quit");
        Restart();
        // With 1000 coins and 50 per second, nothing is scheduled at start; pausing schedules id 0
        // for when the coins reach 5000, (5000 - 1000) / 50 = 80 seconds, and resume removes it.
        Complete("Level1_1", 2);
        PlayerData.Coins = 1000;
        PlayerData.Save();
        Start();
        Assert.Empty(LocalNotification.Scheduled);

        Do("pause");
        long seconds = (5000 - PlayerData.Coins) / 50;
        Assert.Equal(new[] { (0, seconds, "星币足够了") }, LocalNotification.Scheduled.Select(n => (n.Id, n.Delay, n.Title)));
        Do("resume");
        Assert.Empty(LocalNotification.Scheduled);
    }

    [Fact]
    public void MusicSwitchesWithTheScreensAndEffectsFollowTheSoundLevel()
    {
        Start();
        Do("tap " + Parks + "ParkCard(Clone)", "wait 1", "tap " + Levels + "LevelCard(Clone)", "wait 1");
        var shown = Shown();
        // Entering a level replaces the menu music with game music; taps play the click at the
        // sound level, and SetSoundLevel(0) makes it volume 0.
        Assert.Contains("sound: gameMusic (loop), volume 1", shown);
        Assert.DoesNotContain(shown, l => l.StartsWith("sound: menuMusic"));
        Do("tap Canvas/GameScreen/GameUI/Nodes/NodeButton(Clone)");
        Assert.Contains("sound: click, volume 1", Shown());

        SoundController.SetSoundLevel(0);
        Do("tap Canvas/GameScreen/GameUI/Nodes/NodeButton(Clone)");
        Assert.Contains("sound: click, volume 0", Shown());
    }

    [Fact]
    public void CoinsLabelKeepsItsIconBesideTheNumber()
    {
        Start();
        Do("tap Canvas/Cheats/AddCoins", "wait 2");

        var label = Find("Canvas/Coins/Value").GetComponent<Text>();
        var icon = Find("Canvas/Coins/Icon").GetComponent<RectTransform>();
        Assert.Equal("1000000", label.text);
        // Once the count-up reaches 1000000, the icon sits 5 units past the label's end: label x
        // plus the text's preferred width plus 5.
        Assert.Equal(label.GetComponent<RectTransform>().anchoredPosition.x + label.preferredWidth + 5, icon.anchoredPosition.x);
    }

    [Fact]
    public void OneFaderCarriesTheFadeAcrossScenes()
    {
        Start();
        Do("tap " + Parks + "ParkCard(Clone)");
        var fade = Find("Fader(Clone)/Image").GetComponent<Image>();
        Do("wait 0.25");
        // A quarter second into the park transition the fader image is partly opaque.
        Assert.InRange(fade.color.a, 0.3f, 0.7f);
        Do("wait 0.5", "tap " + Levels + "LevelCard(Clone)", "wait 1.5");

        // After the level scene loads exactly one FaderController exists, so the same fader
        // carried the fade, and its image is inactive once the fade ends.
        Assert.Single(Object.FindObjectsOfType<FaderController>(true));
        Assert.Null(Commands.Find("Fader(Clone)/Image"));
    }
}
