/*
 * Drives two full-screen overlay images, one over the game view and one over everything, for
 * flashes, fades and forced colors. Each public variant picks an image, a color pair and a
 * duration and passes them to FlashCO or FadeCO, and both of those end in ColorChangeCO. Methods
 * without the CO suffix start that coroutine on this component, while the CO versions let a caller
 * yield on it. Force methods keep a color shown until the matching Reset method clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFlashGui : MonoBehaviour
{
    private static float FLASH_SHORT_DURATION = 0.15f;
    private static float FLASH_SLOW_DURATION = 1f;
    private static float FAST_FADE_DURATION = 0.15f;
    private static float SLOW_FADE_DURATION = 2f;

    private static Color INVISIBLE_COLOR = new Color(0,0,0,0);

    public Image gameFlash;
    public Image allFlash;

    /// <summary>
    /// Leaves the image showing this color until ResetGameColor is called. No coroutine is
    /// involved, so a running flash or fade can still overwrite it.
    /// </summary>
    public void ForceGameColor(Color col)
    {
        gameFlash.SetActive(true);
        gameFlash.enabled = true;
        gameFlash.color = col;
    }

    /// <summary>
    /// Clears the color and disables the Image component, but does not call SetActive(false).
    /// </summary>
    public void ResetGameColor()
    {
        gameFlash.color = INVISIBLE_COLOR;
        gameFlash.enabled = false;
    }

    public void ForceAllColor(Color col)
    {
        allFlash.SetActive(true);
        allFlash.enabled = true;
        allFlash.color = col;
    }

    public void ResetAllColor()
    {
        allFlash.color = INVISIBLE_COLOR;
        allFlash.enabled = false;
    }

    #region Flash

    public void FlashAllShort(Color col)
    {
        StartCoroutine(FlashCO(allFlash, col, FLASH_SHORT_DURATION));
    }

    public IEnumerator FlashAllShortCO(Color col)
    {
        yield return FlashCO(allFlash, col, FLASH_SHORT_DURATION);
    }

    public IEnumerator FlashAllSlowCO(Color col)
    {
        yield return FlashCO(allFlash, col, FLASH_SLOW_DURATION);
    }

    public void FlashGameShort(Color col)
    {
        StartCoroutine(FlashGameShortCO(col));
    }

    public IEnumerator FlashGameShortCO(Color col)
    {
        yield return FlashCO(gameFlash, col, FLASH_SHORT_DURATION);
    }

    public IEnumerator FlashGameSlowCO(Color col)
    {
        yield return FlashCO(gameFlash, col, FLASH_SLOW_DURATION);
    }

    #endregion

    #region FadeIn/Out

    public void FadeOutAll(Color targetColor)
    {
        StartCoroutine(FadeOutAllCO(targetColor));
    }
    
    /// <summary>
    /// Fade-outs pass hideAtEnd false, so the overlay stays up in the target color after the
    /// coroutine ends; fade-ins end with it hidden.
    /// </summary>
    public IEnumerator FadeOutAllCO(Color targetColor)
    {
        yield return FadeCO(allFlash, INVISIBLE_COLOR, targetColor, SLOW_FADE_DURATION, false);
    }

    public void FadeOutGame(Color targetColor)
    {
        StartCoroutine(FadeOutGameCO(targetColor));
    }
    
    public IEnumerator FadeOutGameCO(Color targetColor)
    {
        yield return FadeCO(gameFlash, INVISIBLE_COLOR, targetColor, SLOW_FADE_DURATION, false);
    }

    public IEnumerator FadeOutGameFastCO(Color targetColor)
    {
        yield return FadeCO(gameFlash, INVISIBLE_COLOR, targetColor, FAST_FADE_DURATION, false);
    }

    public void FadeInAll(Color fromColor)
    {
        StartCoroutine(FadeInAllCO(fromColor));
    }

    public IEnumerator FadeInAllCO(Color fromColor)
    {
        yield return FadeCO(allFlash, fromColor, INVISIBLE_COLOR, SLOW_FADE_DURATION, true);
    }

    public void FadeInGame(Color targetColor)
    {
        StartCoroutine(FadeInGameCO(targetColor));
    }

    public IEnumerator FadeInGameCO(Color fromColor)
    {
        yield return FadeCO(gameFlash, fromColor, INVISIBLE_COLOR, SLOW_FADE_DURATION, true);
    }

    public IEnumerator FadeInGameFastCO(Color fromColor)
    {
        yield return FadeCO(gameFlash, fromColor, INVISIBLE_COLOR, FAST_FADE_DURATION, true);
    }

    #endregion

    #region Coroutines

    IEnumerator FlashCO(Image imageUi, Color targetColor, float period)
    {
        // When flashes are turned off in the config, the coroutine ends at once and the image is
        // left untouched.
        if( OConfig.Instance.disableFlashes)
            yield break;


        yield return ColorChangeCO(imageUi, INVISIBLE_COLOR, targetColor, period, false,true,true);
    }

    IEnumerator FadeCO(Image imageUi, Color fromColor, Color targetColor, float period, bool hideAtEnd)
    {
        yield return ColorChangeCO(imageUi, fromColor, targetColor, period, false, hideAtEnd, true);
    }

    IEnumerator ColorChangeCO(Image imageUi, Color fromColor, Color targetColor, float period, bool pingpong = false, bool hideAtEnd = true, bool discretized=true)
    {
        // t grows by deltaTime/period each frame, so the loop lasts about period seconds; a 0.15 s
        // period at 60 frames per second is about 9 frames.
        float t = 0;
        imageUi.SetActive(true);
        imageUi.enabled = true;
        while(t < 1f)
        {
            t += Time.deltaTime/period;
            var l = t;
            if(pingpong)
                l = Mathf.PingPong(t, 0.5f)*2f;
            // Every caller passes discretized true, so the image shows targetColor from the first
            // frame, and fromColor and pingpong have no visible effect.
            if(discretized)
                l = 1f;
            imageUi.color = Color.Lerp(fromColor, targetColor, l);
            yield return null;
        }

        if(hideAtEnd)
        {
            imageUi.SetActive(false);
            imageUi.enabled = false;
        }
    }
    #endregion
}
