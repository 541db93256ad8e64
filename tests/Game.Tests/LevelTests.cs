/*
 * Plays levels of the first parks through the same tap, wait, key and gesture commands a player
 * gives, then checks the scene, on-screen texts, the LevelController's nodes and the saved
 * progress. OpenLevel walks from the menu's park list to one level card, and Lay taps piece
 * buttons in argument order, so laid pieces follow that order. Tests that open the second level
 * first save Level1_1 as completed so its card can be tapped. Level assets, store products and
 * player data are changed before OpenLevel, because the level and its UI read them while being
 * built.
 */
using System.Linq;
using Dordevel;
using Dordevel.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest
{
    private const string UI = "Canvas/GameScreen/GameUI/";
    private const string Node = UI + "Nodes/NodeButton(Clone)";
    /// <summary>
    /// The piece buttons are clones sharing one name; an unsuffixed path finds the first, and the
    /// #2 and #3 suffixes pick the second and third, the same way level and park cards are picked.
    /// </summary>
    private const string Straight = Node, Right = Node + "#2", Left = Node + "#3";
    private const string Message = "Canvas/GameScreen/Message/Label";
    private const string Ok = "Popup(Clone)/Panel/Buttons/OK (1)";

    /// <summary>
    /// Cards count from 1, so card 1 takes no suffix. Each wait lets a screen transition finish
    /// before the next tap.
    /// </summary>
    private void OpenLevel(int card)
    {
        Start();
        Do("tap Canvas/ParksListScreen/Parks/Content/ParkCard(Clone)", "wait 1",
            "tap Canvas/ParkLevelsScreen/Levels/Content/LevelCard(Clone)" + (card > 1 ? "#" + card : ""), "wait 1");
    }


    private void Lay(params string[] buttons)
    {
        foreach (var button in buttons)
        {
            Do("tap " + button);
        }
    }

    /// <summary>
    /// Looked up again on each use, so it always refers to whichever level is loaded at that
    /// moment, including the one GoNext loads.
    /// </summary>
    private static LevelController Level => Object.FindObjectOfType<LevelController>();

    /// <summary>
    /// Single throws if the title is missing or saved twice, so every check through it also proves
    /// the level was saved exactly once.
    /// </summary>
    private static LevelInfo.LevelSaveInfo Saved(string level)
    {
        return PlayerData.LevelsProgress.Single(l => l.Title == level);
    }

    [Fact]
    public void LevelIsBuiltPlayedAndCompletedWithItsStars()
    {
        OpenLevel(1);
        Assert.Equal("Park1Level", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Level1_1 gives four straight pieces, and Play is hidden until the track connects.
        Assert.Equal("4", TextAt(Straight + "/Count/Label"));
        Assert.DoesNotContain(Shown(), l => l.StartsWith(UI + "Play"));

        // Two lays leave 2 of the 4; the third straight closes the track and the message turns to
        // the finished text.
        Lay(Straight, Straight);
        Assert.Equal("2", TextAt(Straight + "/Count/Label"));
        Lay(Straight);
        Assert.Equal("完成", TextAt(Message));
        Assert.True(Level.IsLevelConnected);
        // Three seconds let the ride reach the end station.
        Do("tap " + UI + "Play", "wait 3");

        Assert.StartsWith("过关啦！", TextAt(Message));
        // Three pieces earn all three stars, and the save keeps the pieces' ids in laid order.
        Assert.Contains("Canvas/GameScreen/Message/Stars/Star3: [Star]", Shown());
        Assert.Equal(3, Saved("Level1_1").StarsCount);
        Assert.True(Saved("Level1_1").IsCompleted);
        Assert.Equal(new[] { "straight", "straight", "straight" }, Saved("Level1_1").Nodes);
        Assert.Empty(Object.FindObjectsOfType<StarController>());
        // GoNext loads the next level in place: its end node sits at x 12 and it starts with no
        // pieces laid.
        Do("tap Canvas/GameScreen/EndUI/GoNext", "wait 1.5");
        Assert.Equal(12f, Level.EndNode.transform.position.x);
        Assert.Empty(Level.Nodes);
    }

    [Fact]
    public void PiecesFollowQuotaUndoCollisionAndClear()
    {
        OpenLevel(1);
        // Left has a quota of two, so the third tap lays nothing and its button turns
        // non-interactable.
        Lay(Left, Left, Left);
        Assert.Equal(2, Level.Nodes.Count);
        Assert.Contains(Left + " (not interactable)", Shown());

        // Each undo removes the last piece and returns it to its button's count, back to 2.
        Do("tap " + UI + "Undo", "tap " + UI + "Undo");
        Assert.Empty(Level.Nodes);
        Assert.Equal("2", TextAt(Left + "/Count/Label"));

        // After straight and left, the wait lets the turn settle; the next straight would overlap
        // the track, so it is refused with the cannot-create message and the node count stays at
        // 2.
        Lay(Straight, Left);
        Do("wait 0.3");
        Lay(Straight);
        Assert.Equal("无法创建新节点", TextAt(Message));
        Assert.Equal(2, Level.Nodes.Count);
        // Undo removes the left piece, leaving one straight; two more straights then connect the
        // track.
        Do("tap " + UI + "Undo", "wait 0.3");
        Lay(Straight, Straight);
        Assert.True(Level.IsLevelConnected);

        // Destroy asks for confirmation: Cancel keeps all three nodes, OK clears them and refills
        // the straight count to four.
        Do("tap " + UI + "Destroy", "tap Popup(Clone)/Panel/Buttons/Cancel");
        Assert.Equal(3, Level.Nodes.Count);
        Do("tap " + UI + "Destroy", "tap " + Ok);
        Assert.Empty(Level.Nodes);
        Assert.False(Level.IsLevelConnected);
        Assert.Equal("4", TextAt(Straight + "/Count/Label"));
    }

    [Fact]
    public void ShortTrackFliesOffAndCanBePlayedAgain()
    {
        Complete("Level1_1", 3);
        OpenLevel(2);
        Lay(Straight);
        // A single straight is too short, and after four seconds the failure message is shown; the
        // trolley's z is compared to one decimal place.
        Do("tap " + UI + "Play", "wait 4");

        Assert.Equal("哎呀！糟糕", TextAt(Message));
        var trolley = Object.FindObjectOfType<TrolleyController>();
        Assert.Equal(0f, trolley.transform.position.z, 1);

        // More pieces are laid after the first straight, and the same level is then played again
        // and completed.
        Lay(Right, Straight, Left);
        Do("tap " + UI + "Play", "wait 4");
        Assert.StartsWith("过关啦！", TextAt(Message));
    }

    [Fact]
    public void CompletedLevelIsRebuiltFromItsSavedPieces()
    {
        OpenLevel(1);
        Lay(Straight, Straight, Straight);
        // Leaving through ToPark after the win and opening the card again rebuilds the three saved
        // pieces already connected, with the Destroy button labelled for clearing.
        Do("tap " + UI + "Play", "wait 3", "tap Canvas/GameScreen/EndUI/ToPark", "wait 2");

        Do("tap Canvas/ParkLevelsScreen/Levels/Content/LevelCard(Clone)", "wait 1");
        Assert.Equal(3, Level.Nodes.Count);
        Assert.True(Level.IsLevelConnected);
        Assert.Contains(UI + "Destroy/Label: 清除", Shown());
    }

    [Fact]
    public void HintLaysOutTheCorrectWayUntilItIsReached()
    {
        OpenLevel(1);
        // A fresh save holds one hint; tapping it spends it to 0 and lays out three hint pieces.
        Assert.Equal("1", TextAt(UI + "Hints/Button/Counter"));
        Do("tap " + UI + "Hints/Button");

        Assert.Equal(0, PlayerData.HintsCount);
        Assert.Equal(3, HintPieces());
        // Laying the three matching pieces removes every hint piece and shows the praise message.
        Lay(Straight, Straight, Straight);
        Do("wait 0.1");
        Assert.Equal(0, HintPieces());
        Assert.Equal("干的好！", TextAt(Message));
    }

    [Fact]
    public void HintAfterAPregeneratedBlockStartsAtTheEndOfTheTrack()
    {
        Complete("Level1_1", 3);
        // Changed before OpenLevel so the built level uses this correct way and a pregenerated
        // block at z 8 holding one right piece.
        var level = Game.Assets.Parks[0].Levels[1];
        level.CorrectWay = new[] { "straight", "right|1", "straight", "left" };
        level.Blocks = new[] { new LevelInfo.BlockInfo { StartPos = new Vector3(0, 0, 8), Nodes = new[] { Game.Assets.Right } } };
        OpenLevel(2);
        Lay(Straight, Straight);
        // Two laid straights plus the block's piece make three nodes.
        Assert.Equal(3, Level.Nodes.Count);

        Do("tap " + UI + "Hints/Button");
        // With three of the four correct-way entries already on the track, the hint lays out only
        // the last one.
        Assert.Equal(1, HintPieces());
    }

    private static int HintPieces()
    {
        // Laid pieces and hint pieces are both prefab clones, so cloned RollercoasterNodes minus
        // the laid nodes counts the hint pieces, provided no other node clones exist.
        return Object.FindObjectsOfType<RollercoasterNode>().Count(n => n.name.EndsWith("(Clone)")) - Level.Nodes.Count;
    }

    [Fact]
    public void HintsRunOutThenComeFromVideoOrAreUnlimited()
    {
        // Zero hints before the level opens, so the video-hint offer shows and tapping Hints opens
        // the not-enough popup.
        PlayerData.HintsCount = 0;
        Complete("Level1_1", 3);
        OpenLevel(2);
        Do("wait 0.1");
        Assert.Contains(UI + "VideoHint/Button/Label: 看视频得提示", Shown());
        Do("tap " + UI + "Hints/Button");
        Assert.Equal("提示不足！", TextAt("Popup(Clone)/Panel/Message"));

        // Watching the video closes its panel and lays a three-piece hint.
        Do("tap " + Ok, "tap " + UI + "VideoHint/Button", "tap Canvas/GameScreen/WatchAdsGetHint/Watch");
        Assert.Null(Commands.Find("Canvas/GameScreen/WatchAdsGetHint"));
        Assert.Equal(3, HintPieces());

        // With billing unavailable the store only logs the request, and the unlimited pack is
        // stored as -1; a later hint tap leaves -1 unchanged.
        Do("tap " + UI + "BuyHints", "tap Canvas/GameScreen/BuyHints/HintsInfinity");
        Assert.Contains("Store: purchase of hintsinfinity requested, billing unavailable", Log);
        Assert.Null(Commands.Find("Canvas/GameScreen/BuyHints"));
        Assert.Equal(-1, PlayerData.HintsCount);
        Lay(Straight, Right, Straight);
        Do("wait 0.1", "tap " + UI + "Hints/Button");
        Assert.Equal(-1, PlayerData.HintsCount);
    }

    [Fact]
    public void CameraRidesTheTrolleyAndFollowsFingers()
    {
        OpenLevel(1);
        var rig = Object.FindObjectOfType<CameraController>();
        // Taken right after the level opens, so the one-second wait measures the slow orbit.
        var turned = rig.transform.rotation;
        Do("wait 1");
        Assert.True(Quaternion.Angle(turned, rig.transform.rotation) > 5, "the camera orbits slowly");

        var start = rig.transform.position;
        // drag, twist and pinch stand for one- and two-finger gestures; each is followed by a wait
        // so the rig can move.
        Do("drag 300 0", "wait 1");
        Assert.True((rig.transform.position - start).magnitude > 1, "one finger pans");
        turned = rig.transform.rotation;
        Do("twist 45", "wait 1");
        Assert.True(Quaternion.Angle(turned, rig.transform.rotation) > 5, "two fingers twist");
        float height = rig.transform.position.y;
        Do("pinch 3", "wait 1");
        Assert.True(rig.transform.position.y < height - 1, "two fingers pinch lower the camera");

        // The Camera button switches between the orbiting rig and a camera placed at the trolley;
        // FindObjectsOfType(true) also finds the ride camera while it is inactive.
        Do("tap " + UI + "Camera", "wait 2");
        var rideCamera = Object.FindObjectsOfType<TrolleyCameraController>(true).Single();
        Assert.True(rideCamera.IsCameraEnabled());
        Assert.False(rig.IsEnabled);
        Assert.Equal(Object.FindObjectOfType<TrolleyController>().transform.position, rideCamera.transform.position);
        Do("tap " + UI + "Camera", "wait 2");
        Assert.False(rideCamera.IsCameraEnabled());
        Assert.True(rig.IsEnabled);
    }

    [Fact]
    public void CameraTooCloseToSomethingAheadKeepsItsDistanceFromTheRig()
    {
        OpenLevel(1);
        Do("wait 4");
        var zoom = Object.FindObjectOfType<CameraZoom>();
        // A unit box whose near face is 0.05 ahead of the camera.
        var wall = new GameObject("Wall");
        wall.transform.position = zoom.transform.position + zoom.transform.forward * 0.66f;
        wall.AddComponent<BoxCollider>();
        Do("wait 0.25");

        // A quarter second after the wall appears, the zoom's local z is still between -16 and
        // -14, so the obstacle did not pull the camera in toward the rig.
        Assert.InRange(zoom.transform.localPosition.z, -16f, -14f);
    }

    [Fact]
    public void BackPausesTheLevelUntilResumeOrMenu()
    {
        OpenLevel(1);
        // Escape pauses by setting the time scale to 0 and sends a message recorded in
        // SentToAndroid.
        Do("key Escape");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("继续游戏", TextAt("Canvas/PausePopup/Buttons/Resume/Label"));
        Assert.Contains("u3dToJava_msg:112", gmTerminator.SentToAndroid);
        Do("tap Canvas/PausePopup/Buttons/Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Commands.Find("Canvas/PausePopup"));

        // Going to the menu from the pause restores time scale 1 and lands on the first park's
        // level screen.
        Do("key Escape", "tap Canvas/PausePopup/Buttons/Menu", "wait 1.5");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("魔力大陆", TextAt("Canvas/ParkLevelsScreen/SidePanel/Title/Label"));
    }

    [Fact]
    public void SpecialOfferGivesHintsParksAndNoAds()
    {
        // The store must be available and the product priced before the level opens, so the offer
        // popup can show that price.
        Purchaser.Instance.SetShopAvailable(true);
        Purchaser.Instance.AddProduct("specialoffer", "$4.99");
        OpenLevel(1);
        Do("key Escape", "tap Canvas/PausePopup/Buttons/SpecialOffer", "wait 0.1");
        Assert.Equal("$4.99", TextAt("Canvas/SpecialOfferPopup/Price"));

        Do("tap Canvas/SpecialOfferPopup/Buy");
        // Buying adds ten hints to a fresh save's one, unlocks the second park but not the third,
        // and turns ads off, which the menu shows by hiding the offer button.
        Assert.Equal(11, PlayerData.HintsCount);
        Assert.True(PlayerData.SpecialOfferIsBued);
        var parks = Game.Assets.Parks;
        Assert.True(parks[1].GetSaveInfo().IsBuyed);
        Assert.False(parks[2].GetSaveInfo().IsBuyed);

        Do("tap " + UI + "Pause", "tap Canvas/PausePopup/Buttons/Menu", "wait 1.5", "tap Canvas/ParkLevelsScreen/Back", "wait 1");
        Assert.Contains("Ads: ads are off, no banner", Log);
        Assert.NotNull(Commands.Find("Canvas/ParksListScreen/Settings"));
        Assert.Null(Commands.Find("Canvas/ParksListScreen/SpecialOfferButton"));
    }

    [Fact]
    public void CreativeLevelIsSavedToTheParkAndOpensAgain()
    {
        // Completing Level1_2 unlocks the third park; the OK taps dismiss the unlock popup, the
        // creative intro and the popup after the empty level card opens.
        Complete("Level1_2", 3);
        Start();
        Do("tap Popup(Clone)/Panel/Buttons/OK (1)", "tap Canvas/ParksListScreen/Parks/Content/ParkCard(Clone)#3", "wait 1",
            "tap " + Ok, "tap Canvas/ParkLevelsScreen/Levels/Content/LevelCard(Clone)", "wait 1", "tap " + Ok);
        // Five pieces build a track with supports; SetStation moves the end station to the end of
        // the last laid node.
        Lay(Straight, Right, Straight, Straight, Straight);
        Assert.NotNull(Object.FindObjectOfType<SupportController>());
        Do("tap " + UI + "SetStation");
        Assert.Equal(Level.Nodes.Last.Value.End.position, Level.EndNode.transform.position);
        Do("tap " + UI + "Save", "tap " + Ok);
        Assert.Equal("已经保存关卡。", TextAt("Popup(Clone)/Panel/Message"));

        // Back in the creative park the saved level takes card 1 with a new Plus card after it,
        // and reopening it rebuilds the pieces in laid order.
        Do("tap " + Ok, "key Escape", "tap Canvas/PausePopup/Buttons/Menu", "wait 1.5", "tap " + Ok);
        Assert.Equal("1", TextAt("Canvas/ParkLevelsScreen/Levels/Content/LevelCard(Clone)/Number"));
        Assert.Contains("Canvas/ParkLevelsScreen/Levels/Content/LevelCard(Clone)#2/Plus: [Plus]", Shown());
        Do("tap Canvas/ParkLevelsScreen/Levels/Content/LevelCard(Clone)", "wait 1");
        Assert.Equal(new[] { "straight", "right", "straight", "straight", "straight" }, Level.Nodes.Select(n => n.Id));
    }

    [Fact]
    public void AndroidGetsMessagesAndItsRepliesGrantHintsAndParks()
    {
        // Opening the offer from the menu sends the hint count and an open-shop request to the
        // Android side.
        Start();
        Do("tap Canvas/ParksListScreen/SpecialOfferButton");
        Assert.Contains("u3dToJava_HintsCount:1", gmTerminator.SentToAndroid);
        Assert.Contains("u3dToJava_openTheShop:0", gmTerminator.SentToAndroid);

        var saver = Object.FindObjectOfType<GameSaverController>();
        // The javaToU3d methods are the entry points for Android replies, called here directly
        // with their codes as strings; from one hint, replies 1 and 2 together bring the count to
        // 25, and reply 4 buys only the third park.
        saver.javaToU3d_GetGold("1");
        saver.javaToU3d_back("2");
        Assert.Equal(1 + 8 + 16, PlayerData.HintsCount);
        saver.javaToU3d_back("4");
        Assert.True(Game.Assets.Parks[2].GetSaveInfo().IsBuyed);
        Assert.False(Game.Assets.Parks[1].GetSaveInfo().IsBuyed);
        Do("tap Canvas/ParksListScreen/SpecialOfferButton");
        Assert.Equal("u3dToJava_openTheShop:2", gmTerminator.SentToAndroid.Last());

        // Replies 90 and 91 each raise the GiftBuyed count kept in PlayerPrefs; afterwards every
        // park is bought and hints total 177, 152 more than before.
        saver.javaToU3d_GetGold("90");
        Assert.Equal(1, PlayerPrefs.GetInt("GiftBuyed", 0));
        Assert.True(Game.Assets.Parks.All(p => p.GetSaveInfo().IsBuyed));
        saver.javaToU3d_GetGold("91");
        Assert.Equal(2, PlayerPrefs.GetInt("GiftBuyed", 0));
        Assert.Equal(25 + 24 + 128, PlayerData.HintsCount);
    }

    [Fact]
    public void StarsSpinAndFireworksFadeIn()
    {
        OpenLevel(1);
        // A star bobs upward over time; Collect returns true, starts its particles and destroys it
        // within 0.6 seconds, which Unity's overloaded == null detects.
        var star = Object.FindObjectsOfType<StarController>().First();
        float height = star.Holder.localPosition.y;
        Do("wait 1");
        Assert.True(star.Holder.localPosition.y > height + 0.1f);

        Assert.True(star.Collect());
        Assert.True(star.Particles.gameObject.activeSelf);
        Do("wait 0.6");
        Assert.True(star == null);

        // The fireworks backdrop fades in over about two seconds to alpha 0.7, passing roughly
        // half of that after the first second.
        var fireworks = Object.FindObjectsOfType<View.FireworksUI>(true).Single();
        fireworks.Show();
        Do("wait 1");
        Assert.InRange(Find("Canvas/GameScreen/Fireworks/Back").GetComponent<Image>().color.a, 0.3f, 0.4f);
        Do("wait 1");
        Assert.Equal(0.7f, Find("Canvas/GameScreen/Fireworks/Back").GetComponent<Image>().color.a, 2);
    }
}
