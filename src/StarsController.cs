/*
 * Displays a star rating. ShowStars resets every star image to empty, then punches all of them
 * when the count is zero, or fills the first count stars one after another with a sound and a
 * scale punch. Hide deactivates them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StarsController : MonoBehaviour
{
    public Sprite NoStar;
    public Sprite Star;
    public Image[] Stars;

    public void ShowStars(int count)
    {
        foreach (var star in Stars)
        {
            star.gameObject.SetActive(true);
            star.sprite = NoStar;
        }

        if (count == 0)
        {
            foreach (var star in Stars)
            {
                star.transform.DOPunchScale(Vector3.one * 0.8f, 1).Play();
                star.sprite = NoStar;
            }

            return;
        }

        for (int i = 0; i < count; i++)
        {
            if (Stars.Length <= i)
            {
                return;
            }

            Image star = Stars[i];
            star.sprite = NoStar;
            // Stars are staggered by half a second, so the third star (i = 2) fills and plays its
            // sound at 1 second. Counts above the array length stop at the last star.
            float delay = i * 0.5f;
            DOVirtual.DelayedCall(delay, () => { star.sprite = Star; });
            star.transform.DOPunchScale(Vector3.one * 1.5f, 1).SetDelay(delay)
                .OnStart(() => SoundController.Play("star_collected")).Play();
        }
    }

    public void Hide()
    {
        foreach (var star in Stars)
        {
            star.gameObject.SetActive(false);
        }
    }
}
