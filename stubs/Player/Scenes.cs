// Stand-in for the Unity player: the scenes, laid out in code with what the scripts look up or bind.
using Dordevel;
using Dordevel.Example;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.UI;
using View;

public static class Scenes
{
    public static void Register(Assets assets)
    {
        // Each scene here is a function that creates its objects in code, in place of a scene
        // asset of a Unity build; a script finds only the objects, components and fields these
        // functions set up.
        Engine.RegisterScene("Menu", () => Menu(assets));
        Engine.RegisterScene("Park1Level", () => Level(assets));
        Engine.RegisterScene("ExampleScene", ExampleScene);
        Engine.RegisterScene("ExampleScene2", ExampleScene2);
        Engine.RegisterScene("DordevelAdsTestScene", AdsTestScene);
        Engine.RegisterScene("DordevelAdsTestScene2", AdsTestScene2);
    }

    private static void Services(Assets assets)
    {
        var locator = Build.Obj("ServiceLocator");
        locator.AddComponent<ServiceLocator>();
        var loader = locator.AddComponent<ResourceLoader>();
        loader.mainCameraPrefab = assets.CameraHolder.GetComponent<CameraController>();
        loader.TrolleyPrefab = assets.Trolley;
        loader.StarPrefab = assets.Star;
        loader.FaderPrefab = assets.Fader;
        loader.PopupPrefab = assets.Popup;
        loader.HintPrefabs = assets.Pieces;
        Build.Set(loader, "parksCollection", assets.Parks);
        Build.Set(loader, "Sprites", new System.Collections.Generic.List<Sprite>());
        Build.Obj("GameSaver").AddComponent<GameSaverController>();
    }

    private static void Menu(Assets assets)
    {
        Services(assets);
        Build.Obj("CoinSetter").AddComponent<CoinSetter>();
        Build.Set(Build.Obj("Notifications").AddComponent<NotificationsController>(), "notificationIcon", assets.NotificationIcon);
        var canvas = Build.Canvas("Canvas");

        var coins = Build.Ui("Coins", canvas);
        var value = Build.Text("Value", coins.transform, "0");
        coins.AddComponent<CoinsController>().Value = value.gameObject.AddComponent<TextCounterView>();
        var layout = coins.AddComponent<CentrifiedLabelWithIcon>();
        layout.Label = value;
        layout.Icon = Build.Image("Icon", coins.transform);
        layout.Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);

        var cheats = Build.Ui("Cheats", canvas).AddComponent<CheatCanvas>();
        Build.Button("AddCoins", cheats.transform, cheats.Add1000000Coins, "+1000000");
        Build.Button("ClearSaves", cheats.transform, cheats.ClearSaves, "清除存档");

        Screen<LoaderScreen>("LoaderScreen", canvas, "加载中…");
        ParksListScreen(canvas, assets);
        ParkLevelsScreen(canvas, assets);
        var settings = SettingsPopup<SettingsPopupController>("SettingsPopup", canvas, "设置");
        Build.Button("Close", settings.transform, settings.Close, "关闭");
        var scale = settings.gameObject.AddComponent<ElementAnimator>();
        scale.ShowType = ElementAnimator.HideSideType.Scale;
        scale.HideType = ElementAnimator.HideSideType.Scale;
        SpecialOfferPopup(canvas);
    }

    private static T Screen<T>(string name, Transform parent, string title) where T : AbstractScreen
    {
        var screen = Build.Ui(name, parent, false);
        screen.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        Build.Text("Title", screen.transform, title);
        return screen.AddComponent<T>();
    }

    private static void ParksListScreen(Transform canvas, Assets assets)
    {
        var screen = Screen<ParksListScreenController>("ParksListScreen", canvas, "过山车公园");
        var parks = Build.Ui("Parks", screen.transform);
        var list = parks.AddComponent<ParksListViewController>();
        list.Offset = new Vector2(20, 0);
        Build.Set(list, "prefab", assets.ParkCard);
        parks.AddComponent<ScrollRect>().content = Build.Ui("Content", parks.transform).GetComponent<RectTransform>();

        var offer = Build.Button("SpecialOfferButton", screen.transform, screen.OpenSpecialOfferPopup, "特别优惠");
        offer.gameObject.AddComponent<PlayerDataEventsListener>();
        Build.Button("Settings", screen.transform, screen.ShowSettings, "设置");
        var income = Build.Ui("Income", screen.transform);
        Build.Button("CoinsInfo", screen.transform, screen.ShowTip, "?");
        Build.Set(screen, "parksListView", list);
        Build.Set(screen, "SpecialOfferButton", offer.gameObject);
        Build.Set(screen, "coins", Build.Text("Label", income.transform));
        Build.Set(screen, "coinsLabel", income);
        Build.Set(screen, "CoinsTip", Build.Tip("CoinsTip", screen.transform, "Message"));
    }

    private static void ParkLevelsScreen(Transform canvas, Assets assets)
    {
        var screen = Screen<ParkLevelsScreenController>("ParkLevelsScreen", canvas, "");
        screen.gameObject.AddComponent<ElementAnimator>().ShowType = ElementAnimator.HideSideType.Alpha;
        screen.GetComponent<ElementAnimator>().HideType = ElementAnimator.HideSideType.Alpha;

        var levels = Build.Ui("Levels", screen.transform);
        var list = levels.AddComponent<ParkLevelsListViewController>();
        Build.Set(list, "prefab", assets.LevelCard);
        Build.Set(list, "background", Build.Image("Background", levels.transform));
        levels.AddComponent<ScrollRect>().content = Build.Ui("Content", levels.transform).GetComponent<RectTransform>();

        var panel = Build.Ui("SidePanel", screen.transform).AddComponent<SidePanelController>();
        var title = Build.Ui("Title", panel.transform).transform;
        Build.Set(panel, "label", Build.Text("Label", title));
        Build.Ui("UpgradeActivated", title);
        var income = Build.Ui("Income", panel.transform);
        Build.Set(panel, "coins", Build.Text("Label", income.transform));
        Build.Set(panel, "coinsLabel", income);
        var doubler = Build.Button("Doubler", panel.transform, panel.ShowVideoAdForDoubler).gameObject.AddComponent<DoublerTimer>();
        Build.Text("Offer", doubler.transform, "看视频，收益x1.5");
        doubler.Label = Build.Text("Label", doubler.transform);
        Build.Set(panel, "doublerTimer", doubler);
        Build.Button("CoinsInfo", panel.transform, panel.ShowTip, "?");
        Build.Set(panel, "CoinsTip", Build.Tip("CoinsTip", panel.transform, "Message"));

        var tip = Build.Ui("LastLevelTip", screen.transform);
        tip.AddComponent<HideOnClick>();
        Build.Text("Label", tip.transform, "你已经建好了所有的过山车！");
        Build.Button("Close", tip.transform, screen.HideLastLevelTip, "好的");
        Build.Button("Back", screen.transform, screen.OnBackPressed, "返回");
        Build.Set(screen, "parkLevelsView", list);
        Build.Set(screen, "lastLevelTip", tip);
        Build.Set(screen, "sidePanelController", panel);
    }

    private static T SettingsPopup<T>(string name, Transform canvas, string title) where T : SettingsPopupController
    {
        var popup = Screen<T>(name, canvas, title);
        var buttons = Build.Ui("Buttons", popup.transform).transform;
        popup.SoundsLabel = Build.Button("Sounds", buttons, popup.SoundsClick, "").transform.Find("Label").GetComponent<Text>();
        Build.Button("SoundsInfo", buttons, popup.SoundsInfoClick, "音乐");
        Build.Button("MoreGames", buttons, popup.MoreGames, "更多游戏");
        return popup;
    }

    private static void SpecialOfferPopup(Transform canvas)
    {
        var popup = Screen<SpecialOfferPopup>("SpecialOfferPopup", canvas, "特别优惠：10个提示，所有公园，去除广告");
        Build.Set(popup, "price", Build.Text("Price", popup.transform));
        Build.Button("Buy", popup.transform, popup.BuySpecial, "购买");
        Build.Button("Close", popup.transform, popup.Close, "关闭");
    }

    private static void Level(Assets assets)
    {
        Services(assets);
        var level = Build.Obj("Level").AddComponent<LevelController>();
        level.DummyLevelInfo = assets.Parks[0].Levels[0];
        Build.Set(level, "levelInfo", level.DummyLevelInfo);
        level.StartNode = Station("StartStation", null);
        var endStation = Build.Obj("EndStation");
        level.EndNode = Station("Track", endStation.transform);
        level.EndNode.IsFinalNode = true;
        var gate = Build.Obj("Gate", endStation.transform);
        gate.tag = "EndStation";
        var gateBox = gate.AddComponent<BoxCollider>();
        gateBox.isTrigger = true;
        gateBox.center = new Vector3(0, 0.5f, 0.5f);
        gateBox.size = new Vector3(2, 2, 3);

        var rock = Build.Obj("Rock", null, new Vector3(-1.5f, 0, 10.5f));
        rock.tag = "Ground";
        rock.AddComponent<BoxCollider>();
        rock.AddComponent<MeshRenderer>().material = Assets.Material("Rock");
        rock.AddComponent<Rigidbody>().isKinematic = true;

        Build.Obj("LeanTouch").AddComponent<Lean.Touch.LeanTouch>();
        var canvas = Build.Canvas("Canvas");
        GameScreen(canvas, assets, false);
        var pause = SettingsPopup<PausePopupController>("PausePopup", canvas, "暂停");
        var buttons = pause.transform.Find("Buttons");
        Build.Button("Resume", buttons, pause.Close, "");
        Build.Button("Menu", buttons, pause.GoMenu, "");
        Build.Button("ReomveAds", buttons, pause.OpenSpecialOfferPopup, "");
        Build.Button("SpecialOffer", buttons, pause.OpenSpecialOfferPopup, "特别优惠");
        SpecialOfferPopup(canvas);
        Screen<LoaderScreen>("LoaderScreen", canvas, "加载中…");
    }

    /// <summary>
    /// A station: a track piece 4 long whose RollercoasterNode the level starts or ends on.
    /// </summary>
    private static RollercoasterNode Station(string name, Transform parent)
    {
        var station = Build.Obj(name, parent);
        var material = Assets.Material("Station");
        Build.Obj("Mesh", station.transform).AddComponent<MeshRenderer>().material = material;
        var node = station.AddComponent<RollercoasterNode>();
        node.Id = name;
        Build.Set(node, "NormalMaterial", material);
        Build.Set(node, "ActiveMaterial", material);
        Build.Set(node, "EndPosition", Build.Obj("End", station.transform, new Vector3(0, 0, 4)).transform);
        return node;
    }

    /// <summary>
    /// The level's screen; in a level scene it lies hidden, and it is also the prefab Screens/GameScreen.
    /// </summary>
    public static GameScreenController GameScreen(Transform parent, Assets assets, bool active)
    {
        var screen = Build.Ui("GameScreen", parent, active);
        screen.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        var game = screen.AddComponent<GameScreenController>();
        // Shown by whoever spawns it (LevelController), so meeting the screen controller must not hide it.
        game.HideScreenAtInit = false;
        Build.Set(game, "swipeDetector", Build.Image("Swipe", screen.transform).gameObject.AddComponent<SwipeDetector>());

        var ui = Build.Ui("GameUI", screen.transform).transform;
        Build.Set(game, "gameUI", ui.gameObject);
        Build.Set(game, "nodesButton", Build.Ui("Nodes", ui).AddComponent<GameScreenNodesButton>());
        Build.Set(game, "undoButton", Build.Button("Undo", ui, game.OnRemoveLastClick, "撤销").gameObject);
        Build.Set(game, "playButton", IconButton("Play", ui, game.OnPlayClick, "开车"));
        Build.Set(game, "cameraButton", IconButton("Camera", ui, game.OnToggleCameraClick, "摄像头"));
        Build.Set(game, "destroyButton", Build.Button("Destroy", ui, game.OnDestroyClick, "清除"));
        Build.Set(game, "saveButton", Build.Button("Save", ui, game.SaveLevel, "保存").gameObject);
        Build.Set(game, "setStationButton", Build.Button("SetStation", ui, game.SetEndStation, "终点站").gameObject);
        Build.Button("Pause", ui, game.OnBackPressed, "暂停");

        var hints = Build.Ui("Hints", ui).AddComponent<HintsButtonController>();
        var hintsButton = Build.Button("Button", hints.transform, game.ShowHint, "提示");
        Build.Set(hints, "hintButton", hintsButton.gameObject);
        Build.Set(hints, "hintButtonCounter", Build.Text("Counter", hintsButton.transform));
        Build.Set(game, "hintsButton", hints);
        var videoHint = Build.Ui("VideoHint", ui).AddComponent<HintButtonController>();
        Build.Set(videoHint, "hintButton", Build.Button("Button", videoHint.transform, game.OnHintFromVideoClick, "看视频得提示").gameObject);
        Build.Set(game, "hintButton", videoHint);

        var endUI = Build.Ui("EndUI", screen.transform).transform;
        Build.Set(game, "endUI", endUI.gameObject);
        Build.Text("Next", Build.Button("GoNext", endUI, game.LoadNextLevel).transform);
        Build.Button("ToPark", endUI, game.GoParkScreen, "回公园");

        var message = Build.Ui("Message", screen.transform).AddComponent<MessageController>();
        message.Bg = Build.Image("Bg", message.transform);
        message.Label = Build.Text("Label", message.transform);
        message.Stars = Build.Ui("Stars", message.transform).AddComponent<StarsController>();
        message.Stars.NoStar = Assets.Sprite("NoStar");
        message.Stars.Star = Assets.Sprite("Star");
        message.Stars.Stars = new[] { Build.Image("Star1", message.Stars.transform), Build.Image("Star2", message.Stars.transform),
            Build.Image("Star3", message.Stars.transform) };
        Build.Set(game, "message", message);

        var fireworks = Build.Ui("Fireworks", screen.transform).AddComponent<FireworksUI>();
        Build.Set(fireworks, "back", Build.Image("Back", fireworks.transform));
        Build.Set(fireworks, "fireworksParent", Build.Ui("Particles", fireworks.transform).transform);
        Build.Set(game, "fireworks", fireworks);

        var watch = Build.Ui("WatchAdsGetHint", screen.transform, false);
        Build.Text("Label", watch.transform, "看视频获得3个提示轨道");
        Build.Button("Watch", watch.transform, game.GetHintByVideo, "看视频");
        Build.Button("Close", watch.transform, () => watch.SetActive(false), "关闭");
        Build.Set(game, "WatchAdsGetHintPopup", watch);

        var buy = Build.Ui("BuyHints", screen.transform, false).AddComponent<BuyHintsPopup>();
        Build.Set(buy, "gameController", game);
        Build.Set(buy, "Hints10", Build.Button("Hints10", buy.transform, () => buy.BuyHints(10), "10个提示").transform.Find("Label").GetComponent<Text>());
        Build.Set(buy, "Hints20", Build.Button("Hints20", buy.transform, () => buy.BuyHints(20), "20个提示").transform.Find("Label").GetComponent<Text>());
        Build.Set(buy, "Hints30", Build.Button("Hints30", buy.transform, () => buy.BuyHints(30), "30个提示").transform.Find("Label").GetComponent<Text>());
        Build.Set(buy, "HintsInfinity", Build.Button("HintsInfinity", buy.transform, () => buy.BuyHints(-1), "无限提示")
            .transform.Find("Label").GetComponent<Text>());
        Build.Button("Close", buy.transform, () => buy.gameObject.SetActive(false), "关闭");
        Build.Button("BuyHints", ui, () => buy.gameObject.SetActive(true), "购买提示");
        Build.Set(game, "buyHintsPopup", buy);

        Build.Set(game, "blur", Build.Image("Blur", screen.transform).gameObject);
        var tutor = Build.Ui("Tutor", screen.transform).AddComponent<GameScreenTutorController>();
        tutor.NodeTip = Build.Tip("NodeTip", tutor.transform);
        tutor.PlayTip = Build.Tip("PlayTip", tutor.transform);
        tutor.CameraTip = Build.Tip("CameraTip", tutor.transform);
        tutor.DestroyTip = Build.Tip("DestroyTip", tutor.transform);
        tutor.HintTip = Build.Tip("HintTip", tutor.transform);
        tutor.RemoveLastTip = Build.Tip("RemoveLastTip", tutor.transform);
        Build.Button("Close", tutor.RemoveLastTip.transform, tutor.HideRemoveLastTip, "好的");
        Build.Set(game, "tutor", tutor);
        Build.Set(game, "normalButtonSprite", Assets.Sprite("Button"));
        Build.Set(game, "highlightedButtonSprite", Assets.Sprite("ButtonHighlighted"));
        return game;
    }

    /// <summary>
    /// A button whose Image has an "Icon" image as its first child.
    /// </summary>
    private static Image IconButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick, string label)
    {
        var button = Build.Button(name, parent, onClick);
        Build.Image("Icon", button.transform);
        Build.Text("Label", button.transform, label);
        return button.GetComponent<Image>();
    }

    private static void ExampleScene()
    {
        var canvas = Build.Canvas("Canvas");
        var timer = Build.Obj("TimerExample").AddComponent<TimerExample>();

        var menu = Screen<MainMenuScreen>("MainMenuScreen", canvas, "Main menu");
        menu.gameObject.AddComponent<ElementAnimator>().ShowType = ElementAnimator.HideSideType.MoveLeft;
        menu.GetComponent<ElementAnimator>().HideType = ElementAnimator.HideSideType.MoveLeft;
        Build.Button("Next", menu.transform, menu.GoToNext, "Next");
        Build.Button("Popup", menu.transform, menu.ShowPopup, "Popup");
        Build.Button("Timer", menu.transform, timer.StartTimer, "Start timer");
        Screen<SuperButton>("SuperButton", canvas, "Super button");

        var second = Screen<SecondScreen>("SecondScreen", canvas, "Second screen");
        second.ShowNextAfterAnimation = true;
        second.gameObject.AddComponent<ElementAnimator>().ShowType = ElementAnimator.HideSideType.Alpha;
        second.GetComponent<ElementAnimator>().HideType = ElementAnimator.HideSideType.Alpha;
        Build.Button("Next", second.transform, second.GoToNext, "Next");
        Build.Button("Back", second.transform, second.GoBack, "Back");

        var popup = Screen<PopupExample>("PopupExample", canvas, "Popup example");
        var scale = popup.gameObject.AddComponent<ElementAnimator>();
        scale.ShowType = ElementAnimator.HideSideType.Scale;
        scale.HideType = ElementAnimator.HideSideType.Scale;
        scale.Elastic = true;
        Build.Button("Close", popup.transform, popup.Close, "Close");
        Build.Button("Next", popup.transform, popup.GoNext, "Next");
    }

    private static void ExampleScene2()
    {
        var canvas = Build.Canvas("Canvas");
        var third = Screen<ThirdScreen>("ThirdScreen", canvas, "Third screen");
        third.gameObject.AddComponent<ElementAnimator>().ShowType = ElementAnimator.HideSideType.MoveRight;
        third.GetComponent<ElementAnimator>().HideType = ElementAnimator.HideSideType.MoveRight;
        Build.Button("Next", third.transform, third.GoToNext, "Next");
        Build.Button("Back", third.transform, third.GoBack, "Back");
        var forth = Screen<ForthScreen>("ForthScreen", canvas, "Fourth screen");
        Build.Button("Next", forth.transform, forth.GoToNext, "Main menu");
        Build.Button("Back", forth.transform, forth.GoBack, "Back");
    }

    private static void AdsTestScene()
    {
        var canvas = Build.Canvas("Canvas");
        var ads = Build.Ui("Ads", canvas).AddComponent<WazzapsAdsController>();
        ads.textField = Build.Text("Text", ads.transform, "Ads test");
        ads.image = Build.Image("Native", ads.transform);
        Build.Button("ShowAd", ads.transform, ads.ShowAd, "Interstitial");
        Build.Button("ToggleBanner", ads.transform, ads.ToggleBanned, "Banner");
        Build.Button("LoadNative", ads.transform, ads.LoadButton, "Load native");
        ads.buttonText = Build.Button("RunNative", ads.transform, ads.RunButtonAction, "Native").transform.Find("Label").GetComponent<Text>();
        Build.Button("Rewarded", ads.transform, ads.ShowUnity, "Rewarded video");
        Build.Button("SendEvent", ads.transform, ads.SendEvent, "Send events");
        Build.Button("LoadScene", ads.transform, ads.LoadScene, "Scene 2");
    }

    private static void AdsTestScene2()
    {
        var canvas = Build.Canvas("Canvas");
        Build.Text("Text", canvas, "Ads test scene 2: Back returns");
        Build.Obj("BackPressed").AddComponent<BackPressed>();
    }
}
