/*
 * Runs a track-building level. Init wires up the trolley, camera and game screen, generates stars,
 * blocks and pregenerated nodes, and places the end station. OnNodeCreate appends pieces: it
 * enforces per-type usage limits, chains each copy onto the previous end, and tests whether the
 * last piece meets the end station. OnRemoveLast and OnDestroyButton undo pieces. Trolley events
 * feed OnFailed, OnSucceed and OnStarCollected, which reset the trolley, save completion and node
 * ids, and record stars. The nodes list is the shared state: its order is the track order, and its
 * tail is where the next piece attaches.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Dordevel;

public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Used by Start only when the scene has no game screen; it is passed to the newly created
    /// screen.
    /// </summary>
    public LevelInfo DummyLevelInfo;

    public RollercoasterNode StartNode;
    public RollercoasterNode EndNode;

    [SerializeField]
    private LevelInfo levelInfo;

    private TrolleyController trolley;

    private GameScreenController gameScreen;

    private CameraController mainCamera;

    /// <summary>
    /// Stars in generation order; each index here is the index into the saved StarCollected flags.
    /// Only non-editor levels fill this list.
    /// </summary>
    private List<GameObject> stars;

    /// <summary>
    /// Reset in Init. playedCount counts OnPlay calls, and cameraEnabledCount counts those made
    /// while the main camera was enabled.
    /// </summary>
    private int playedCount;
    private int cameraEnabledCount;
    /// <summary>
    /// Init does not reset this, so the in-game-editor popup appears at most once per
    /// LevelController instance.
    /// </summary>
    private bool isEditorTipShown;

    public LinkedList<RollercoasterNode> Nodes
    {
        get { return nodes; }
    }

    [HideInInspector]
    public float LevelStartTime { get; private set; }
    /// <summary>
    /// Recomputed every frame by Update; it is false while any placed node reports a collision.
    /// </summary>
    private bool CanPlaceNode { get; set; }
    public bool IsLevelConnected { get; set; }

    private bool FPSCameraMode;

    private void Start()
    {
        // Lets the level scene run on its own: if no GameScreenController exists, one is loaded
        // from Resources and shown with DummyLevelInfo.
        GameScreenController gsc = GameObject.FindObjectOfType<GameScreenController>();
        if (gsc == null)
        {
            gsc =  GameObject.Instantiate(Resources.Load<GameObject>("Screens/GameScreen")).GetComponent<GameScreenController>();
            gsc.Show(new object[] { DummyLevelInfo });
        }
    }

    private CameraController MainCamera
    {
        get
        {
            // Creates the camera on first read from the ResourceLoader prefab, adding a
            // CameraController if the prefab lacks one. gameScreen must already be set, and Init
            // sets it first. Methods that use the mainCamera field directly depend on this getter
            // having run.
            if (mainCamera == null)
            {
                var cameraInstance = Instantiate(ServiceLocator.Instance.ResourceLoader.GetMainCameraPrefab().gameObject);
                mainCamera = cameraInstance.GetComponent<CameraController>() ?? cameraInstance.AddComponent<CameraController>();
                mainCamera.Init(gameScreen);
            }

            return mainCamera;
        }
    }

    public void Init(GameScreenController gameScreenController, LevelInfo levelInfo)
    {
        this.levelInfo = levelInfo;
        gameScreen = gameScreenController;
        levelInfo.Reset();
        LevelHintController.Reset();

        trolley = Instantiate(ServiceLocator.Instance.ResourceLoader.TrolleyPrefab).GetComponent<TrolleyController>();
        // This first read through the property creates mainCamera, so the next line can use the
        // field directly.
        MainCamera.CenterCameraTo(StartNode.transform, EndNode.transform);
        gameScreen.ConnectWithGameObjects(mainCamera, trolley);
        trolley.OnFailed += OnFailed;
        trolley.OnSucceed += OnSucceed;
        trolley.OnStarCollected += OnStarCollected;
        trolley.AttachToNode(StartNode, false);
        CanPlaceNode = true;

        if (levelInfo.IsInGameEditorLevel == false)
        {
            this.stars = LevelGenerator.GenerateStars(levelInfo);

            // A stored end position with magnitude 0.1 or less is ignored, and the end station
            // keeps its scene placement.
            if (levelInfo.EndNodePosition.magnitude > 0.1f)
            {
                EndNode.transform.root.eulerAngles = levelInfo.EndNodeRotation;
                EndNode.transform.root.position = levelInfo.EndNodePosition;
            }
            GameAnalytics.Log("level_start", "id", levelInfo.name);
        }
        else
        {
            // Editor levels start with the end station hidden; SetEndStation positions it after
            // the last piece.
            EndNode.transform.root.gameObject.SetActive(false);
            
            GameAnalytics.Log("level_editor_start", "id", levelInfo.name);
        }

        LevelGenerator.GenerateBlocks(levelInfo);
        // OnNodeCreate is handed to the generator as its callback, so any node it reports goes
        // through the same placement and limit rules as player pieces.
        LevelGenerator.GenerateNodes(levelInfo, OnNodeCreate);

        if (levelInfo.IsInGameEditorLevel)
        {
            SetEndStation();
        }

        LevelStartTime = Time.time;
        playedCount = 0;
        cameraEnabledCount = 0;

        if (levelInfo.IsInGameEditorLevel && isEditorTipShown == false)
        {
            isEditorTipShown = true;
            ServiceLocator.Instance.PopupController.Show(Localizator.localized("in_game_editor"));
        }
    }

    /// <summary>
    /// A failed run sends the trolley back to StartNode; the track already placed is kept.
    /// </summary>
    private void OnFailed()
    {
        gameScreen.OnTrolleyFails();
        trolley.AttachToNode(StartNode, false);
        SoundController.Play("oops");
    }

    private void OnSucceed()
    {
        // Regular levels count success only once the track is connected. The save then records
        // completion and the ids of player-placed pieces in track order, skipping pregenerated
        // ones.
        if (levelInfo.IsEditorLevel == false && levelInfo.IsInGameEditorLevel == false)
        {
            if (IsLevelConnected == false)
            {
                return;
            }

            levelInfo.GetSaveInfo().IsCompleted = true;
            List<string> guids = new List<string>();
            foreach (var node in nodes)
            {
                if (node.IsPregeneratedNode)
                {
                    continue;
                }
                guids.Add(node.Id);
            }
            levelInfo.GetSaveInfo().Nodes = guids.ToArray();
            
            // The last piece is linked to EndNode only here; OnNodeCreate chains pieces to each
            // other but never to the end station.
            nodes.Last.Value.SetNextNode(EndNode);
            
            trolley.SetFinished(true);
            gameScreen.OnSucceed(levelInfo.GetSaveInfo().StarsCount);
        }
        else
        {
            // Editor levels skip saving; they frame the end station and enable the camera button
            // instead.
            trolley.SetFinished(true);
            mainCamera.CenterCameraTo(EndNode.transform);
            gameScreen.SetCameraButton(true);
        }
    }

    private void OnStarCollected(GameObject star)
    {
        // Copies the saved flags and marks the collected star's index, found by reference in
        // stars. The list is padded with false when too short; e.g. saved [true] plus the third
        // star gives [true, false, true] and StarsCount 2. A star not in the list leaves the flags
        // unchanged.
        List<bool> starInfo = new List<bool>();
        LevelInfo.LevelSaveInfo levelSaveInfo = levelInfo.GetSaveInfo();

        if (levelSaveInfo.StarCollected == null)
        {
            levelSaveInfo.StarCollected = new bool[0];
        }
        for (int i = 0; i < levelSaveInfo.StarCollected.Length; i++)
        {
            starInfo.Add(levelSaveInfo.StarCollected[i]);
        }

        for (int i = 0; i < this.stars.Count; i++)
        {
            if (object.ReferenceEquals(stars[i], star))
            {
                for (int j = starInfo.Count; j <= i; j++)
                {
                    starInfo.Add(false);
                }
                starInfo[i] = true;
                break;
            }
        }

        int starsCount = 0;
        for (int i = 0; i < starInfo.Count; i++)
        {
            if (starInfo[i])
            {
                starsCount++;
            }
        }
        levelSaveInfo.StarsCount = starsCount;
        
        levelSaveInfo.StarCollected = starInfo.ToArray();
        SoundController.Play("star_collected");
    }

    /// <summary>
    /// All placed pieces, pregenerated and player-made, in track order; being readonly, Nodes
    /// always exposes this same list.
    /// </summary>
    private readonly LinkedList<RollercoasterNode> nodes = new LinkedList<RollercoasterNode>();

    private void Update()
    {
        CanPlaceNode = true;
        foreach (var node in nodes)
        {
            if (node.IsCollided())
            {
                CanPlaceNode = false;
                break;
            }
        }

    }

    /// <summary>
    /// node is a template: a copy is created and chained after the current tail, or after StartNode
    /// when the list is empty. created only suppresses the sound and analytics in OnLevelConnected.
    /// </summary>
    public void OnNodeCreate(RollercoasterNode node, bool created = false)
    {
        if (IsLevelConnected)
        {
            return;
        }

        if (!CanPlaceNode)
        {
            gameScreen.ShowMessage(Localizator.localized("无法创建新节点"));
            return;
        }

        Transform beginTransform;
        if (nodes.Count > 0)
        {
            beginTransform = nodes.Last.Value.End;

            // Rejects a piece of the same type as a last piece that is not yet finalized.
            if (node.IsSameType(nodes.Last.Value) &&
                nodes.Last.Value.IsFinalized == false)
            {
                return;
            }
        }
        else
        {
            beginTransform = StartNode.End;
        }

        // Charges the first level entry of the same type; e.g. Count 3 with UsedCount 3 returns
        // before anything is created. A type with no entry in levelInfo.Nodes has no limit.
        for (int i = 0; i < levelInfo.Nodes.Length; i++)
        {
            if (node.IsSameType(levelInfo.Nodes[i].Node))
            {
                if (levelInfo.Nodes[i].UsedCount >= levelInfo.Nodes[i].Count)
                {
                    return;
                }
                levelInfo.Nodes[i].UsedCount++;
                break;
            }
        }

        RollercoasterNode newNode = Instantiate(node.gameObject).GetComponent<RollercoasterNode>();
        if (nodes.Count > 0)
        {
            nodes.Last.Value.SetNextNode(newNode);
        }
        else
        {
            StartNode.SetNextNode(newNode);
        }
        nodes.AddLast(newNode);
        nodes.Last.Value.Init(beginTransform);
        // Finalize receives true when the list length is a multiple of five, e.g. for the 5th and
        // 10th pieces.
        nodes.Last.Value.Finalize(nodes.Count % 5 == 0);

        LevelGenerator.CheckNodeConnectedWithBlock(levelInfo, nodes);

        UpdateActiveNodes();

        if (levelInfo.IsEditorLevel == false && levelInfo.IsInGameEditorLevel == false)
        {
            // Connected means the last piece ends within 0.1 units of the end station's start
            // (squared distance under 0.01) and the two rotations differ by less than 30 degrees.
            var distanceCheck = (nodes.Last.Value.GetPositionAt(nodes.Last.Value.Length) - EndNode.GetPositionAt(0))
                .sqrMagnitude < 0.01f;
            var angleCheck = Quaternion.Angle(nodes.Last.Value.GetRotationAt(nodes.Last.Value.Length), EndNode.GetRotationAt(0)) < 30f;
            if (distanceCheck && angleCheck)
            {
                OnLevelConnected(created);
            }
        }
        Debug.LogFormat(nodes.Last.Value.transform, "nodes.Last.Value.transform = {0}", nodes.Last.Value.transform);
        MainCamera.CenterCameraTo(nodes.Last.Value.transform);

        if (LevelHintController.CheckAndResetHint(nodes))
        {
            gameScreen.ShowMessage(Localizator.localized("干的好！"));
        }

        // In-game editor levels hide the end station after every added piece until SetEndStation
        // places it again.
        ToggleEndStation(false);
    }

    private void OnLevelConnected(bool created)
    {
        // In-game editor levels never set IsLevelConnected, so they stay editable. Other levels
        // block further placing and removal and clear every last-piece marker.
        if (levelInfo.IsInGameEditorLevel == false)
        {
            IsLevelConnected = true;
            gameScreen.OnLevelConnected();
            DisableActiveNodes();
        }

        if (created == false)
        {
            SoundController.Play("connected");
            GameAnalytics.Log("level_connected", "id", levelInfo.name, "time", Mathf.RoundToInt(Time.time - LevelStartTime));
        }
    }

    public void OnRemoveLast()
    {
        if (nodes.Count == 0)
        {
            return;
        }
        if (IsLevelConnected)
        {
            return;
        }
        // Pregenerated pieces at the tail are removed from the list but their objects are not
        // destroyed.
        while (nodes.Count > 0 && nodes.Last.Value.IsPregeneratedNode)
        {
            nodes.Last.Value.SetIsLast(false);
            nodes.RemoveLast();
        }
        if (nodes.Count == 0)
        {
            return;
        }

        for (int i = 0; i < levelInfo.Nodes.Length; i++)
        {
            if (levelInfo.Nodes[i].Node.IsSameType(nodes.Last.Value))
            {
                // Usage is returned to the first matching entry and clamped to 0..Count, mirroring
                // how OnNodeCreate charged it.
                levelInfo.Nodes[i].UsedCount = Mathf.Clamp(levelInfo.Nodes[i].UsedCount - 1, 0, levelInfo.Nodes[i].Count);
                break;
            }
        }

        Destroy(nodes.Last.Value.gameObject);
        nodes.RemoveLast();

        UpdateActiveNodes();

        if (nodes.Count > 0)
        {
            MainCamera.CenterCameraTo(nodes.Last.Value.transform);
        }

        trolley.AttachToNode(StartNode, false);
        trolley.Stop();

        ToggleEndStation(false);
    }

    public void OnDestroyButton()
    {
        levelInfo.Reset();
        // Destroys only player-placed pieces but clears the whole list, so pregenerated pieces
        // stay in the scene without being tracked.
        foreach (var node in nodes)
        {
            if (node.IsPregeneratedNode)
            {
                continue;
            }
            Destroy(node.gameObject);
        }
        nodes.Clear();

        IsLevelConnected = false;

        gameScreen.ResetControls();

        ToggleEndStation(false);
    }

    private void UpdateActiveNodes()
    {
        foreach (var node in nodes)
        {
            // Only the tail piece is marked as last, and every piece re-checks its supports; this
            // runs after each add or remove.
            node.SetIsLast(object.ReferenceEquals(node, nodes.Last.Value));
            node.CheckSupports();
        }
    }

    private void ToggleEndStation(bool visible)
    {
        if (levelInfo.IsInGameEditorLevel)
            EndNode.transform.root.gameObject.SetActive(visible);
    }
    
    private void DisableActiveNodes()
    {
        foreach (var node in nodes)
        {
            node.SetIsLast(false);
        }
    }

    public bool OnToggleCamera()
    {
        // The trolley camera is snapped to the trolley and kept off until the main camera reaches
        // it; the callback then enables it. Returns the new mode.
        FPSCameraMode = !FPSCameraMode;
        var trolleyCamera = trolley.Camera;
        trolleyCamera.SetCameraEnabled(false);
        trolleyCamera.transform.position = trolley.transform.position;
        trolleyCamera.transform.rotation = trolley.transform.rotation;
        
        if (FPSCameraMode)
        {
            mainCamera.MoveTo(trolleyCamera.camera, () => 
            { 
                trolleyCamera.SetCameraEnabled(true);
            });
        }
        else
        {
            trolleyCamera.SetCameraEnabled(false);
            mainCamera.MoveBack();
        }

        return FPSCameraMode;
    }

    public void OnPlay()
    {
        if (trolley == null)
        {
            return;
        }

        if (levelInfo.IsInGameEditorLevel)
        {
            trolley.AttachToNode(StartNode, false);
        }

        var trolleyCamera = trolley.Camera;
        trolleyCamera.transform.position = trolley.transform.position;
        trolleyCamera.transform.rotation = trolley.transform.rotation;

        if (FPSCameraMode)
        {
            trolley.Launch();
        }
        else
        {
            // In the overview mode, the camera frames the span from StartNode to the last piece,
            // or to StartNode alone when no pieces exist, before launch.
            MainCamera.CenterCameraTo(StartNode.transform, nodes.Count > 0 ? nodes.Last.Value.transform  : StartNode.transform);
            trolley.Launch();
        }

        // Reads the field directly, since Init has already created the camera.
        if (mainCamera.IsEnabled)
        {
            cameraEnabledCount++;
        }
    
        playedCount++;
    }

    public bool CanMakeHint()
    {
        // Checks levelInfo for null first, so this is false before Init.
        return levelInfo != null && levelInfo.ShowHintButton && IsLevelConnected == false && LevelHintController.CanMakeHint(levelInfo, nodes);
    }

    public void MakeHint(int HintSize = 3)
    {
        LevelHintController.CreateHint(levelInfo, nodes, StartNode, HintSize);
    }

    public void SetEndStation()
    {
        // Rotates the station root to the last piece's end rotation composed with the local
        // rotation of EndNode.End's parent. It then shifts the root so that EndNode.Begin lands on
        // that end. The connection test matches OnNodeCreate's, with created true so no sound or
        // analytics fire.
        if (levelInfo.IsInGameEditorLevel && nodes.Count > 0)
        {
            EndNode.transform.root.gameObject.SetActive(true);
            Quaternion localRotation = EndNode.End.parent.localRotation;
            EndNode.transform.root.rotation = nodes.Last.Value.End.rotation * localRotation;
            // The offset is measured after the rotation, so it matches the new orientation.
            Vector3 diff = EndNode.Begin.position - EndNode.transform.root.position;
            EndNode.transform.root.position = nodes.Last.Value.End.position - diff;
            
            var distanceCheck = (nodes.Last.Value.GetPositionAt(nodes.Last.Value.Length) - EndNode.GetPositionAt(0))
                .sqrMagnitude < 0.01f;
            var angleCheck = Quaternion.Angle(nodes.Last.Value.GetRotationAt(nodes.Last.Value.Length), EndNode.GetRotationAt(0)) < 30f;
            if (distanceCheck && angleCheck)
            {
                OnLevelConnected(true);
            }
            Dordevel.DordevelLocator.getPlugin().ShowInterstitial();
        }
        else
        {
            ToggleEndStation(false);
        }
    }

    public void SaveLevelToPark()
    {
        LevelInfo.LevelInfoCreated levelInfoCreated = new LevelInfo.LevelInfoCreated();
        // Reuses existing created info when it has a non-empty title; otherwise a new entry is
        // titled with the park's prefix plus the current timestamp.
        if (levelInfo.CreatedInfo != null && !string.IsNullOrEmpty(levelInfo.CreatedInfo.Title))
        {
            levelInfoCreated = levelInfo.CreatedInfo;
        }
        else
        {
            levelInfoCreated.Title = levelInfo.ParkInfo.LevelCreatedTitle + Constants.Timestamp;
            levelInfoCreated.ScneneName = levelInfo.SceneName;
        }
        List<string> guids = new List<string>();
        // Unlike OnSucceed, every piece's id is saved here, including pregenerated ones.
        foreach (var node in nodes)
        {
            guids.Add(node.Id);
        }
        levelInfoCreated.Nodes = guids.ToArray();
        
        PlayerData.SaveLevel(levelInfoCreated);
        levelInfo.ParkInfo.ResetCachedLevels();
        ServiceLocator.Instance.PopupController.Show(Localizator.localized("已经保存关卡。"));
    }
}
