/*
 * Runs the in-game screen for one level. Show reads a LevelInfo from args[0], resets the controls
 * and buttons, finds the scene's LevelController and passes this screen to it through Init; Hide
 * stops the level sounds, logs the exit and shows the banner again. Public methods such as
 * OnLevelConnected, OnTrolleyFails and OnSucceed move the UI between building, running and
 * finished states. Show must run before the other handlers, since they read levelInfo and
 * levelController, and trolley is set only by ConnectWithGameObjects, so GetTrolleyHeadPosition
 * and IsFinished need that call first.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using View;
using Dordevel;
using Dordevel.UI;

public class GameScreenController : AbstractScreen
{
    [SerializeField] private GameObject gameUI;
    [SerializeField] private GameObject endUI;
    [SerializeField] private Image playButton;
    [SerializeField] private Image cameraButton;
    [SerializeField] private GameObject undoButton;
    [SerializeField] private GameObject saveButton;
    [SerializeField] private GameObject setStationButton;
    [SerializeField] private Button destroyButton;
    [SerializeField] private SwipeDetector swipeDetector;
    [SerializeField] private GameScreenNodesButton nodesButton;
    [SerializeField] private MessageController message;
    [SerializeField] private FireworksUI fireworks;
    [SerializeField] private HintButtonController hintButton;
    [SerializeField] private HintsButtonController hintsButton;
    [SerializeField] private GameObject WatchAdsGetHintPopup;
    [SerializeField] private BuyHintsPopup buyHintsPopup;
    [SerializeField] private GameObject blur;
    [SerializeField] private GameScreenTutorController tutor;

    [SerializeField] private Sprite normalButtonSprite;
    [SerializeField] private Sprite highlightedButtonSprite;

    /// <summary>
    /// Set by Show; stays null when the scene has no LevelController.
    /// </summary>
    private LevelController levelController;
    private CameraController camera;
    private TrolleyController trolley;

    private bool FPSCameraMode = false;
    private LevelInfo levelInfo;
    /// <summary>
    /// Counts rewarded videos whose callback has run in GetHintByVideo.
    /// </summary>
    [SerializeField] private int VideoHintShownCount = 0;


    /// <summary>
    /// Analytics reads levelInfo and levelController, so it is logged only when Show found a level
    /// controller.
    /// </summary>
    protected override void Hide()
    {
        base.Hide();
        SoundController.Stop("trolley");
        SoundController.Stop("fireworks");
        // ReferenceEquals tests the C# reference and skips Unity's overloaded null check, so a
        // controller stored by Show that has since been destroyed still passes.
        if (!object.ReferenceEquals(levelController, null))
        {
            GameAnalytics.Log("level_exit", "id", levelInfo.name, "stars", levelInfo.GetSaveInfo().StarsCount, "time", levelController.LevelStartTime);
        }

        // Pairs with the HideBanner call in Show.
        DordevelLocator.getPlugin().ShowBanner();
    }

    public override void Show(object[] args = null)
    {
        base.Show(args);

        DordevelLocator.getPlugin().HideBanner();

        // args must be non-null with a LevelInfo first; otherwise this line throws.
        levelInfo = (LevelInfo) args[0];
        levelInfo.Reset();
        // Runs before the controller lookup because it reads only levelInfo.
        ResetControls();

        levelController = FindObjectOfType<LevelController>();

        // On a missing controller the screen switches to the parks list and returns before
        // ResetButtons and Init, leaving levelController null for the checks in Hide and the click
        // handlers.
        if (levelController == null)
        {
            Debug.LogError("No level controller in scene " + levelInfo.SceneName);
            ScreenController.Show<ParksListScreenController>(null, "Menu");
            return;
        }

        ResetButtons();

        levelController.Init(this, levelInfo);

        message.Hide();

        // The fade-out over 0.5 seconds runs only when a fader is registered.
        if (ServiceLocator.Instance.FaderController != null)
        {
            ServiceLocator.Instance.FaderController.FadeOut(null, .5f);
        }

        // The node tip appears only on tutorial levels not yet completed; otherwise any pending
        // node tip is cancelled.
        if (levelInfo.ShowTutor && !levelInfo.GetSaveInfo().IsCompleted)
        {
            tutor.ShowNodeTip();
        }
        else
        {
            tutor.CancelNodeTip();
        }

        buyHintsPopup.Init(levelInfo.ParkInfo);


        // On the first level the play button stays hidden until OnLevelConnected turns it on.
        playButton.gameObject.SetActive(!levelInfo.isFirstLevel);
    }

    public Vector3 GetTrolleyHeadPosition()
    {
        // Throws if ConnectWithGameObjects has not set trolley yet.
        return trolley.Head.position;
    }
    public bool IsFinished()
    {
        return trolley.isFinished;
    }
    private bool canShowVideoHint
    {
        get
        {
            return false;
        }
    }

    private void ResetButtons()
    {
        // The station and save buttons exist only for in-game editor levels.
        setStationButton.SetActive(levelInfo.IsInGameEditorLevel);
        saveButton.SetActive(levelInfo.IsInGameEditorLevel);

        gameUI.SetActive(true);
        endUI.SetActive(false);
        // Camera and play buttons start grey until the level is connected.
        SetButtonHiding(cameraButton);
        SetButtonHiding(playButton);
        blur.SetActive(false);
        hintButton.Init(levelController, levelInfo, tutor);
        hintsButton.Init(levelController, levelInfo, tutor);

        // Hint buttons are initialised first, then hidden on editor levels.
        if (levelInfo.IsInGameEditorLevel)
        {
            hintButton.gameObject.SetActive(false);
            hintsButton.gameObject.SetActive(false);
        }

        fireworks.Hide();
    }
    public void ConnectWithGameObjects(CameraController camera, TrolleyController trolley)
    {
        this.camera = camera;
        this.trolley = trolley;
        swipeDetector.Init(camera);
    }

    public void ResetControls()
    {
        nodesButton.Init(levelInfo, OnNodeClick, true);
        undoButton.SetActive(levelInfo.ShowUndoButton);
        // The destroy button stays hidden until OnLevelConnected shows it, and starts
        // interactable.
        destroyButton.gameObject.SetActive(false);
        destroyButton.interactable = true;
    }
    public void ResetHintsButtons()
    {
        hintsButton.Init(levelController, levelInfo, tutor);
        hintButton.Init(levelController, levelInfo, tutor);
    }

    public void OnNodeClick(int id)
    {
        if (levelController != null)
        {
            // id indexes levelInfo.Nodes, so an id outside that array throws here.
            levelController.OnNodeCreate(levelInfo.Nodes[id].Node, false);
        }
        nodesButton.Init(levelInfo, OnNodeClick, false);
        SoundController.Play("click");

        tutor.CancelNodeTip();
        if (canShowVideoHint)
        {
            hintButton.Init(levelController, levelInfo, tutor);
        }
        hintsButton.Init(levelController,levelInfo, tutor);

        // The remove-last tip appears only when undo is shown, the level is a tutorial and
        // CheckTrigger returns 0 for that key.
        if (levelInfo.ShowUndoButton &&
            levelInfo.ShowTutor &&
            PlayerData.CheckTrigger("Cancel Tutor Is Shown") == 0)
        {
            tutor.ShowRemoveLastTip();
        }
    }
    public void OnRemoveLastClick()
    {
        if (levelController != null)
        {
            levelController.OnRemoveLast();
        }
        nodesButton.Init(levelInfo, OnNodeClick, false);
        SoundController.Play("click");

        if (canShowVideoHint)
        {
            hintButton.Init(levelController, levelInfo, tutor);
        }
        hintsButton.Init(levelController, levelInfo, tutor);
    }

    public void OnTrolleyFails()
    {
        // The failure message shows fast; destroy and camera are enabled again so the player can
        // rebuild or look around.
        ShowMessage(Localizator.localized("哎呀！糟糕"), true);
        destroyButton.interactable = true;
        SetCameraButton(true);
    }
    public void OnPlayClick()
    {
        if (levelController != null)
        {
            levelController.OnPlay();
        }
        SoundController.Play("click");

        tutor.CancelPlayTip();
        tutor.CancelCameraTip();
        // While the trolley runs, destroy and camera are locked; OnTrolleyFails unlocks them.
        destroyButton.interactable = false;
        SetCameraButton(false);
        if (canShowVideoHint)
        {
            hintButton.Init(levelController, levelInfo, tutor);
        }
        hintsButton.Init(levelController, levelInfo, tutor);
    }

    Button _CameraButton;
    /// <summary>
    /// Fetches the Button beside the cameraButton image once and reuses it.
    /// </summary>
    private Button CameraButton
    {
        get
        {
            if (_CameraButton == null)
            {
                _CameraButton = cameraButton.GetComponent<Button>();
            }
            return _CameraButton;
        }
    }

    public void SetCameraButton(bool value)
    {
        CameraButton.interactable = value;
    }

    public void OnDestroyClick()
    {
        // Track removal and ResetButtons run only in the confirm callback, while the sound, hint
        // refresh and tip cancel below run at once, before any answer.
        ServiceLocator.Instance.PopupController.Show(Localizator.localized("确认移除所有轨道吗？"), null, () =>
        {
            if (levelController != null)
            {
                levelController.OnDestroyButton();
            }
            ResetButtons();
            SoundController.Play("click");

        });
        SoundController.Play("click");
        if (canShowVideoHint)
        {
            hintButton.Init(levelController, levelInfo, tutor);
        }
        hintsButton.Init(levelController, levelInfo, tutor);
        tutor.CancelDestroyTip();
    }
    public void OnHintFromVideoClick()
    {
        Debug.Log("=====OnHintFromVideoClick====");
        WatchAdsGetHintPopup.SetActive(true);
        // Logs the park name, not the level name, under "id".
        GameAnalytics.Log("button_hint", "id", levelInfo.ParkInfo.name);
        SoundController.Play("click");
    }
    public void GetHintByVideo()
    {
        // Everything in the lambda waits for the plugin to invoke the callback; the popup stays
        // open until then, while the click sound plays at once.
        DordevelLocator.getPlugin().ShowRewardedVideoAd(()=> {
            levelController.MakeHint(3);
            hintButton.Init(levelController, levelInfo, tutor);
            VideoHintShownCount++;


            WatchAdsGetHintPopup.SetActive(false);

            GameAnalytics.Log("video_watch", "type", "hint", "level", levelInfo.name);
        });
        SoundController.Play("click");
    }

    public void ShowHint()
    {
        // A count of -1 allows hints without limit and is never decremented; for example 2 becomes
        // 1, -1 stays -1, and 0 shows the popup instead.
        if (PlayerData.HintsCount > 0 || PlayerData.HintsCount == -1)
        {
            levelController.MakeHint(0);
            if(PlayerData.HintsCount != -1)//безлимитный кейс для теста
            {
                PlayerData.HintsCount--;
            }
            hintsButton.Init(levelController, levelInfo, tutor);
        }
        else
        {
            ServiceLocator.Instance.PopupController.Show(Localizator.localized("提示不足！"));
        }
        SoundController.Play("click");

    }
    public void ShowMessage(string message, bool fast = false, int starsCount = 0, bool hide = true)
    {
        this.message.Show(message, fast, starsCount, hide);
    }
    public void OnLevelConnected()
    {
        undoButton.SetActive(false);
        destroyButton.gameObject.SetActive(true);
        nodesButton.Hide();

        // After connection the camera looks normal and play is highlighted to draw the next tap.
        SetButtonNormal(cameraButton);
        SetButtonHighlighted(playButton);

        if (levelInfo.isFirstLevel)
        {
            playButton.gameObject.SetActive(true);
        }

        ShowMessage(Localizator.localized("完成"), true);

        // Tips follow a priority: the destroy tip for completed levels while its trigger returns
        // 0, else the play tip on tutorial levels, else the camera tip.
        if (levelInfo.GetSaveInfo().IsCompleted &&
            PlayerData.CheckTrigger("TutorDestroyShown") == 0)
        {
            tutor.ShowDestroyTip();
        }
        else if (levelInfo.ShowTutor)
        {
            tutor.ShowPlayTip();
        }
        else if (levelInfo.ShowCameraTutor)
        {
            tutor.ShowCameraTip();
        }
    }
    public void OnSucceed(int starsCount)
    {
        gameUI.SetActive(false);
        // Cancels every pending Invoke on this behaviour before the end sequence.
        CancelInvoke();
        StartCoroutine(ShowNextButton(starsCount));
    }

    IEnumerator ShowNextButton(int starsCount)
    {
        // Waits one frame before playing the sound and showing the end UI.
        yield return null;
        SoundController.Play("level_completed");
        ShowMessage(Localizator.localized("过关啦！"), false, starsCount, false);
        endUI.SetActive(true);
        gmTerminator.gm.gmst_findChangeText2(endUI, "GoNext/Next", "下一关", 0);
        gmTerminator.gm.gmst_findChangeText2(endUI, "GoNext", "下一关2", 0);
    }
    public void LoadNextLevel()
    {
        endUI.SetActive(false);
        // After the 0.5-second fade, a null NextLevel sends the loader the current level with
        // false, as GoParkScreen does; otherwise it loads the next level and shows an interstitial
        // only when more than 60 seconds have passed since startup.
        ServiceLocator.Instance.FaderController.FadeIn(() =>
        {

            if (levelInfo.NextLevel == null)
            {
                ScreenController.Show<LoaderScreen>(new object[] { levelInfo, false }, null);
            }
            else
            {
                ScreenController.Show<LoaderScreen>(new object[] { levelInfo.NextLevel }, null);

                if (Time.time > 60)
                {
                    DordevelLocator.getPlugin().ShowInterstitial();
                }
            }

        }, .5f);
        SoundController.Play("click");
    }

    public override void OnBackPressed()
    {
        // Back opens the pause popup with the current level instead of leaving.
        ScreenController.Show<PausePopupController>(new object[] { levelInfo, false }, null);
        SoundController.Play("click");
    }

    public void GoParkScreen()
    {
        endUI.SetActive(false);
        ScreenController.Show<LoaderScreen>(new object[] { levelInfo, false }, null);
    }

    /// <summary>
    /// OnToggleCamera's result decides the look: highlighted when true, otherwise normal if
    /// connected or dimmed if not.
    /// </summary>
    public void OnToggleCameraClick()
    {
        var isTrolleyCameraOn = levelController.OnToggleCamera();
        var isLevelConnected = levelController.IsLevelConnected;

        var buttonModificator = 
            isTrolleyCameraOn ? new Action<Image>(SetButtonHighlighted) 
                : (isLevelConnected ? new Action<Image>(SetButtonNormal) : new Action<Image>(SetButtonHiding));

        buttonModificator(cameraButton);

        SoundController.Play("click");
        tutor.CancelCameraTip();
    }

    private void SetButtonNormal(Image button)
    {
        button.color = Color.white;
        // Each button needs an Image on its first child, tinted to match the button.
        button.transform.GetChild(0).GetComponent<Image>().color = Color.white;
        button.sprite = normalButtonSprite;
    }
    private void SetButtonHighlighted(Image button)
    {
        button.color = Color.white;
        button.transform.GetChild(0).GetComponent<Image>().color = Color.white;
        button.sprite = highlightedButtonSprite;
    }
    private void SetButtonHiding(Image button)
    {
        // Half-bright opaque grey marks a button as not yet usable.
        button.color = new Color(.5f, .5f, .5f, 1f);
        button.transform.GetChild(0).GetComponent<Image>().color = new Color(.5f, .5f, .5f, 1f);
        button.sprite = normalButtonSprite;
    }

    public void SaveLevel()
    {
        ServiceLocator.Instance.PopupController.Show(Localizator.localized("确认要保存关卡吗？"), null, () =>
        {
            // Saving happens only if the player confirms the popup.
            levelController.SaveLevelToPark();
        });
    }

    public void SetEndStation()
    {
        // Marking the end station highlights play, as a connected level does.
        SetButtonHighlighted(playButton);
        levelController.SetEndStation();
    }

    void ge()
    {
        // Same branch as LoadNextLevel's fade callback, without the fade, the hidden end UI or the
        // click sound.
        if (levelInfo.NextLevel == null)
        {
            ScreenController.Show<LoaderScreen>(new object[] { levelInfo, false }, null);
        }
        else
        {
            ScreenController.Show<LoaderScreen>(new object[] { levelInfo.NextLevel }, null);

            if (Time.time > 60)
            {
                DordevelLocator.getPlugin().ShowInterstitial();
            }
        }
    }
    void Start()
    {

        // Sends a fixed message to the Android side through gmTerminator when the component
        // starts.
        gmTerminator.gm.gmst_SendMsgToAndroid("u3dToJava_msg", "111");

    }
    void gh()
    {
        // Same body as ge.
        if (levelInfo.NextLevel == null)
        {
            ScreenController.Show<LoaderScreen>(new object[] { levelInfo, false }, null);
        }
        else
        {
            ScreenController.Show<LoaderScreen>(new object[] { levelInfo.NextLevel }, null);

            if (Time.time > 60)
            {
                DordevelLocator.getPlugin().ShowInterstitial();
            }
        }
    }
}
