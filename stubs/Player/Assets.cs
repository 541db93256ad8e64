// Stand-in for the Unity player: the project's assets (blank sprites, materials and sounds, the prefabs, track pieces, parks and levels).
using System;
using UnityEngine;
using UnityEngine.UI;

public class Assets
{
    public const int NodeLayer = 8;

    private static readonly string[] Sounds =
    {
        "click", "connected", "oops", "star_collected", "level_completed", "menuMusic", "gameMusic", "trolley", "fireworks"
    };

    public readonly Texture2D NotificationIcon = new Texture2D(64, 64);
    public readonly GameObject CameraHolder;
    public readonly GameObject Trolley;
    public readonly GameObject Star;
    public readonly GameObject Fader;
    public readonly GameObject Popup;
    public readonly GameObject NodeButton;
    public readonly GameObject GameScreen;
    public readonly ParkInfoItemController ParkCard;
    public readonly LevelInfoItemViewController LevelCard;
    public readonly RollercoasterNode Straight;
    public readonly RollercoasterNode Right;
    public readonly RollercoasterNode Left;
    public readonly RollercoasterNode[] Pieces;
    public readonly ParkInfo[] Parks;

    public Assets()
    {
        CameraHolder = Engine.Asset(BuildCameraHolder);
        Trolley = Engine.Asset(BuildTrolley);
        Star = Engine.Asset(BuildStar);
        Fader = Engine.Asset(BuildFader);
        Popup = Engine.Asset(BuildPopup);
        NodeButton = Engine.Asset(BuildNodeButton);
        ParkCard = Engine.Asset(BuildParkCard);
        LevelCard = Engine.Asset(BuildLevelCard);
        var support = Engine.Asset(BuildSupport);
        Straight = Engine.Asset(() => BuildPiece("straight", 0, support));
        Right = Engine.Asset(() => BuildPiece("right", 1, support));
        Left = Engine.Asset(() => BuildPiece("left", -1, support));
        Pieces = new[] { Straight, Right, Left };
        GameScreen = Engine.Asset(() => Scenes.GameScreen(null, this, true).gameObject);
        Parks = BuildParks();

        Engine.RegisterLayer(NodeLayer, "Node");
        Engine.RegisterResource("CameraHolder", CameraHolder);
        Engine.RegisterResource("UI/NodeButton", NodeButton);
        Engine.RegisterResource("Screens/GameScreen", GameScreen);
        foreach (var sound in Sounds)
        {
            bool music = sound.EndsWith("Music");
            // The project's sounds are replaced by blank clips with no sample data set, so they
            // are silent. Music names get 60 seconds (44100 × 60 samples at 44100 Hz) and the
            // other names get half a second (22050 samples).
            Engine.RegisterResource("Sounds/" + sound, AudioClip.Create(sound, music ? 44100 * 60 : 22050, 1, 44100, false));
        }
    }

    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    public static Material Material(string name)
    {
        return new Material { name = name };
    }

    private static GameObject BuildCameraHolder()
    {
        var holder = Build.Obj("CameraHolder");
        holder.AddComponent<CameraController>();
        var pivot = Build.Obj("Pivot", holder.transform);
        pivot.transform.localEulerAngles = new Vector3(35, 0, 0);
        var camera = Build.Obj("Camera", pivot.transform, new Vector3(0, 0, -15));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraZoom>().WheelSensitivity = 0.1f;
        return holder;
    }

    private static GameObject BuildTrolley()
    {
        var cameraPrefab = Build.Obj("TrolleyCamera");
        var cameraController = cameraPrefab.AddComponent<TrolleyCameraController>();
        Build.Obj("Camera", cameraPrefab.transform, new Vector3(0, 1, 0)).AddComponent<Camera>();

        var trolley = Build.Obj("Trolley");
        var body = trolley.AddComponent<Rigidbody>();
        var box = trolley.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.5f, 0);
        box.size = new Vector3(1, 1, 2);
        Build.Obj("Mesh", trolley.transform).AddComponent<MeshRenderer>().material = Material("Trolley");
        var controller = trolley.AddComponent<TrolleyController>();
        controller.Body = body;
        controller.Head = Build.Obj("Head", trolley.transform, new Vector3(0, 0.5f, 1)).transform;
        controller.CameraPrefab = cameraController;
        Build.Set(controller, "Wagon", Build.Obj("Wagon", trolley.transform, new Vector3(0, 0, -2.5f)).transform);
        return trolley;
    }

    private static GameObject BuildStar()
    {
        var star = Build.Obj("Star");
        star.tag = "Star";
        var box = star.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1.5f, 1.5f, 1.5f);
        var controller = star.AddComponent<StarController>();
        controller.Holder = Build.Obj("Holder", star.transform).transform;
        controller.Star = Build.Obj("Mesh", controller.Holder).AddComponent<MeshRenderer>();
        controller.Particles = Build.Obj("Particles", star.transform).AddComponent<ParticleSystem>();
        controller.Normal = Material("Star");
        controller.Collected = Material("StarCollected");
        return star;
    }

    private static GameObject BuildFader()
    {
        var fader = Build.Canvas("Fader").gameObject;
        fader.AddComponent<FaderController>();
        Build.Image("Image", fader.transform).color = Color.black;
        return fader;
    }

    private static GameObject BuildPopup()
    {
        var popup = Build.Canvas("Popup").gameObject;
        var controller = popup.AddComponent<PopupController>();
        var panel = Build.Image("Panel", popup.transform).transform;
        controller.Message = Build.Text("Message", panel);
        controller.Icon = Build.Image("Icon", panel);
        var buttons = Build.Ui("Buttons", panel).transform;
        Build.Button("OK (1)", buttons, controller.OnOkClick, "OK");
        controller.CancelButton = Build.Button("Cancel", buttons, controller.OnCloseClick, "Cancel").gameObject;
        return popup;
    }

    private static GameObject BuildNodeButton()
    {
        var button = Build.Ui("NodeButton", null);
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        var controller = button.AddComponent<NodeButtonController>();
        controller.Icon = Build.Image("Icon", button.transform);
        controller.Label = Build.Text("Label", Build.Image("Count", button.transform).transform);
        return button;
    }

    private static ParkInfoItemController BuildParkCard()
    {
        var card = Build.Ui("ParkCard", null);
        card.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 500);
        card.AddComponent<Image>();
        var controller = card.AddComponent<ParkInfoItemController>();
        card.AddComponent<Button>().onClick.AddListener(controller.OnClick);
        Build.Set(controller, "Background", Build.Image("Background", card.transform));
        Build.Set(controller, "TitleLabel", Build.Text("Label", Build.Ui("Title", card.transform).transform));
        Build.Set(controller, "Price", Build.Text("Price", Build.Image("PriceBadge", card.transform).transform));
        Build.Set(controller, "CraftIcon", Build.Image("CraftIcon", card.transform));
        return controller;
    }

    private static LevelInfoItemViewController BuildLevelCard()
    {
        var card = Build.Ui("LevelCard", null);
        card.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 150);
        card.AddComponent<Image>();
        var controller = card.AddComponent<LevelInfoItemViewController>();
        card.AddComponent<Button>().onClick.AddListener(controller.OnClick);
        Build.Set(controller, "TitleLabel", Build.Text("Number", card.transform));
        var plus = Build.Image("Plus", card.transform);
        plus.sprite = Sprite("Plus");
        Build.Set(controller, "PlusIcon", plus.gameObject);
        var stars = Build.Ui("Stars", card.transform).transform;
        controller.Stars = new[]
        {
            Build.Text("Star1", stars, "★").gameObject, Build.Text("Star2", stars, "★").gameObject, Build.Text("Star3", stars, "★").gameObject
        };
        return controller;
    }

    private static GameObject BuildSupport()
    {
        var support = Build.Obj("Support");
        var controller = support.AddComponent<SupportController>();
        Build.Set(controller, "Moving", Build.Obj("Moving", support.transform).transform);
        return support;
    }

    /// <summary>
    /// A piece 4 long: straight ahead, or a quarter circle of radius 4 to the right (turn 1) or left (turn -1)
    /// through six waypoints. The trigger box leaves the joints free, so neighbours never overlap.
    /// </summary>
    private static RollercoasterNode BuildPiece(string id, int turn, GameObject support)
    {
        var piece = Build.Obj(id);
        piece.layer = NodeLayer;
        piece.tag = "node";
        var box = piece.AddComponent<BoxCollider>();
        box.isTrigger = true;
        Build.Obj("Mesh", piece.transform).AddComponent<MeshRenderer>().material = Material("Track");
        var node = piece.AddComponent<RollercoasterNode>();
        node.Id = id;
        if (turn == 0)
        {
            box.center = new Vector3(0, 0, 2);
            box.size = new Vector3(1, 0.5f, 2.4f);
            Build.Set(node, "EndPosition", Build.Obj("End", piece.transform, new Vector3(0, 0, 4)).transform);
        }
        else
        {
            box.center = new Vector3(1.2f * turn, 0, 2.8f);
            box.size = new Vector3(1.2f, 0.5f, 1.2f);
            var waypoints = Build.Obj("Waypoints", piece.transform).transform;
            for (int i = 1; i <= 6; i++)
            {
                float angle = i * 15f;
                float radians = angle * (float)Math.PI / 180f;
                var point = Build.Obj("Point" + i, waypoints,
                    new Vector3(turn * 4 * (1 - (float)Math.Cos(radians)), 0, 4 * (float)Math.Sin(radians)));
                point.transform.localEulerAngles = new Vector3(0, turn * angle, 0);
            }
            Build.Set(node, "WaypointsParent", waypoints);
        }
        Build.Set(node, "icon", Sprite(id));
        Build.Set(node, "NormalMaterial", Material("Track"));
        Build.Set(node, "ActiveMaterial", Material("TrackActive"));
        Build.Set(node, "WrongMaterial", Material("TrackWrong"));
        Build.Set(node, "SupportPrefab", support.GetComponent<SupportController>());
        return node;
    }

    private ParkInfo[] BuildParks()
    {
        var level1 = Level("Level1_1", 100, new[] { "straight", "straight", "straight" }, new Vector3(0, 0, 16),
            new Vector3(0, 0.5f, 6), new Vector3(0, 0.5f, 9), new Vector3(0, 0.5f, 12));
        level1.isFirstLevel = true;
        level1.ShowTutor = true;
        var level2 = Level("Level1_2", 100, new[] { "straight", "right", "straight", "left" }, new Vector3(12, 0, 16),
            new Vector3(0, 0.5f, 6), new Vector3(6, 0.5f, 12), new Vector3(10.8f, 0.5f, 13.2f));
        level2.ShowCameraTutor = true;
        level2.DependsOnLevel = level1;
        level1.NextLevel = level2;
        var portLevel = Level("Level2_1", 200, new[] { "right", "left", "straight" }, new Vector3(8, 0, 16),
            new Vector3(1.2f, 0.5f, 6.8f), new Vector3(8, 0.5f, 14));

        var template = Level("OasisPark_Template", 0, new string[0], Vector3.zero);
        template.IsInGameEditorLevel = true;
        template.ShowHintButton = false;
        foreach (var count in template.Nodes)
        {
            count.Count = 30;
        }

        var wonderland = Park("Wonderland", 0, level1, level2);
        wonderland.IsFirstPark = true;
        var portNight = Park("Port Night", 5000, portLevel);
        portNight.IsLastPark = true;
        var oasis = Park("Oasis", -1);
        oasis.IsEditorPark = true;
        oasis.OpenAfterLevel = level2;
        var oasisPark = Park("Oasis Park", 0, template);
        oasisPark.IsEditorPark = true;
        oasisPark.LevelCreatedTitle = "OasisPark_";
        return new[] { wonderland, portNight, oasis, oasisPark };
    }

    private LevelInfo Level(string name, float coinsPerSeconds, string[] correctWay, Vector3 endPosition, params Vector3[] stars)
    {
        var level = ScriptableObject.CreateInstance<LevelInfo>();
        level.name = name;
        level.CoinsPerSeconds = coinsPerSeconds;
        level.CorrectWay = correctWay;
        level.EndNodePosition = endPosition;
        level.StarPosition = stars;
        level.Nodes = new[] { Count(Straight, 4), Count(Right, 2), Count(Left, 2) };
        level.Blocks = new LevelInfo.BlockInfo[0];
        level.CreatedInfo = new LevelInfo.LevelInfoCreated { Title = "", ScneneName = "", Nodes = new string[0] };
        return level;
    }

    private static LevelInfo.RollercoasterNodeCount Count(RollercoasterNode node, int count)
    {
        return new LevelInfo.RollercoasterNodeCount { Node = node, NodeId = node.Id, Count = count };
    }

    private static ParkInfo Park(string title, int price, params LevelInfo[] levels)
    {
        var park = ScriptableObject.CreateInstance<ParkInfo>();
        park.name = title.Replace(" ", "");
        park.Title = title;
        park.Price = price;
        park.LevelCreatedTitle = "";
        park.BackgroundSprite = Sprite(title + " background");
        park.IconSprite = Sprite(title + " icon");
        Build.Set(park, "LevelsList", levels);
        foreach (var level in levels)
        {
            level.ParkInfo = park;
        }
        return park;
    }
}
