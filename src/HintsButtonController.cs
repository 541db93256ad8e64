/*
 * Shows the hint button while LevelController.CanMakeHint allows a hint, with a counter of
 * remaining hints that is hidden at zero. The first time any instance shows the button, a tutorial
 * tip appears and this component cancels it five seconds later.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class HintsButtonController : MonoBehaviour
{
    [SerializeField] private GameObject   hintButton;
    [SerializeField] private Text         hintButtonCounter;

    /// <summary>
    /// Static, so every instance shares the flag and the tip appears at most once for the whole
    /// run.
    /// </summary>
    private static bool hintShown;

    public void Init(LevelController levelController, LevelInfo levelInfo, GameScreenTutorController tutorial)
    {
        var needHint = levelController != null && levelController.CanMakeHint();

        if (needHint && !hintButton.activeSelf)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(hintButton.transform.DOScale(Vector3.one * 1.1f, 0.2f).SetDelay(1));
            sequence.Append(hintButton.transform.DOScale(Vector3.one, 1));
            sequence.SetLoops(3)
                .Play();
        }

        hintButtonCounter.text = PlayerData.HintsCount.ToString();
        hintButtonCounter.gameObject.SetActive(PlayerData.HintsCount > 0);

        hintButton.SetActive(needHint);
        if (!hintShown && needHint)
        {
            hintShown = true;
            tutorial.ShowHintTip();
            StartCoroutine(HideHint(tutorial));
        }
        else if (!needHint)
        {
            tutorial.CancelHintTip();
        }
    }

    private IEnumerator HideHint(GameScreenTutorController tutorial)
    {
        yield return new WaitForSeconds(5);
        tutorial.CancelHintTip();
    }
}
