/*
 * Offers a hint through a rewarded video when the player has no hints left. Init decides once
 * whether the button shows, based on the hint count, a loaded rewarded video and
 * LevelController.CanMakeHint, then pulses the button and shows a tutorial tip. CheckRewardAds is
 * polled from Awake and separately toggles this whole object. It keeps the object visible while a
 * video is loaded, the level is not an in-game editor level and the level is not yet connected.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class HintButtonController : MonoBehaviour
{
    [SerializeField] private GameObject hintButton;

    private LevelInfo levelInfo;
    private LevelController levelController;

    private void Awake()
    {
        // The first poll runs at once, then repeats every 5 seconds.
        InvokeRepeating("CheckRewardAds", 0, 5);
    }

    private void CheckRewardAds()
    {
        // levelInfo stays null until Init, so polls before then change nothing.
        if (levelInfo != null)
        {
            gameObject
                .SetActive(
                    DordevelLocator.getPlugin().IsRewardedVideoLoaded
                    &&
                    !levelInfo.IsInGameEditorLevel &&
                    !levelController.IsLevelConnected
                );
        }
    }

    public void Init(LevelController levelController, LevelInfo levelInfo, GameScreenTutorController tutorial)
    {
        this.levelInfo = levelInfo;
        this.levelController = levelController;

        var canUseHighlightAds = DordevelLocator.getPlugin().IsRewardedVideoLoaded;
        var needShow =
            PlayerData.HintsCount == 0 &&
            canUseHighlightAds &&
            levelController != null &&
            levelController.CanMakeHint();

        // The pulse plays only when the button goes from hidden to shown. Each loop waits 1 s,
        // grows to 1.1 scale over 0.2 s and settles back over 1 s, three times in all.
        if (needShow && !hintButton.activeSelf)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(hintButton.transform.DOScale(Vector3.one * 1.1f, 0.2f).SetDelay(1));
            sequence.Append(hintButton.transform.DOScale(Vector3.one, 1));
            sequence.SetLoops(3)
                .Play();
            if (PlayerData.HintsCount == 0)
            {
                GameAnalytics.Log("video_offer", "type", "hint", "level", levelInfo.name);
            }
        }
        hintButton.SetActive(needShow);

        if (needShow)
        {
            tutorial.ShowHintTip();
            // The tip is cancelled after 5 seconds even while the button stays visible. The tutorial
            // runs the wait, since CheckRewardAds may have deactivated this object.
            tutorial.StartCoroutine(HideHint(tutorial));
        }
        else if (!needShow)
        {
            tutorial.CancelHintTip();
            hintButton.SetActive(false);
        }
    }

    private IEnumerator HideHint(GameScreenTutorController tutorial)
    {
        yield return new WaitForSeconds(5);
        tutorial.CancelHintTip();
    }
}
