/*
 * Shows a message panel with an animated background fill and text fade, then hides it after a
 * delay unless hide is false. Show restarts the animation and stops any run in progress.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MessageController : MonoBehaviour
{
    public Text         Label;
    public Image        Bg;
    public StarsController Stars;

    public void Show(string message, bool fast = false, int starsCount = 0, bool hide = true)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        Label.text = message;
        Stars.Hide();
        StartCoroutine(FadeIn(fast, starsCount, hide));
    }

    private IEnumerator FadeIn(bool fast, int starsCount = 0, bool hide = true)
    {
        WaitForSeconds wait = new WaitForSeconds(0.02f);
        Color transparentWhite = new Color(1f, 1f, 1f, 0f);
        this.Label.color = Color.clear;
        this.Bg.fillAmount = 0;
        if (fast == false)
        {
            // The background fills in 0.04 steps, one every 0.02 s, about 25 steps. fillAmount is
            // then set to exactly 1, since float steps can stop just short of it.
            for (float value = 0; value <= 1; value += 0.04f)
            {
                this.Bg.fillAmount = value;
                yield return wait;
            }

            this.Bg.fillAmount = 1f;
            this.Label.text += "\n ";
            this.Stars.ShowStars(starsCount);
        }

        this.Label.color = Color.white;
        if (fast == false)
        {
            // Alpha falls from 1 to 0 over about 50 steps of 0.02 s, so the label fades out after
            // appearing fully white.
            for (float textAlpha = 1; textAlpha >= 0; textAlpha -= 0.02f)
            {
                this.Label.color = Color.Lerp(transparentWhite, Color.white, textAlpha);
                yield return wait;
            }
        }
        else {
            yield return new WaitForSeconds(1);
        }

        // This 4 s wait comes after the fade, or after the 1 s fast delay, before hiding.
        yield return new WaitForSeconds(4);

        if (hide) Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
