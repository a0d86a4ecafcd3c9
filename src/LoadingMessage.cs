/*
 * A singleton loading panel. ShowLoading shows the game loader and either wobbles the panel if it
 * is already visible or activates and opens it. SetLoadingPercent updates the fill bar, and
 * HideLoading stops animations, closes the panel and hides the loader.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingMessage : MessagePanel
{
    private static LoadingMessage _instance;

    public static LoadingMessage I
    {
        get { return _instance; }
    }

    public TextUI textUI;

    public Image FillBar;

    private float lastValue;

    public override void Awake()
    {
        _instance = this;
        base.Awake();
    }

    public void ShowLoading(string text)
    {
        GameLoader.I.r.ShowIt();
        SetMessage(text);

        if (IsShown())
        {
            WobbleInTheMiddle();
        }
        else
        {
            if (!isActiveAndEnabled)
            {
                gameObject.SetActive(true);
            }

            OpenMenu(false);
        }
    }

    public void SetMessage(string text)
    {
        // Until a language is chosen, the text and font are left unchanged.
        if (!Cat.Localization.LocalizationEngine.LanguageChosen)
        {
            return;
        }

		textUI.SetFont(OConfig.Instance.font);
        textUI.Text = text;
    }

    public void SetLoadingPercent(float v)
    {
        // Changes under 0.05 are ignored: after 0.30 is shown, 0.33 is skipped and 0.36 is
        // applied, because lastValue stays at 0.30.
        if(System.Math.Abs(lastValue - v) < 0.05f)
        {
            return;
        }
        FillBar.fillAmount = v;
        lastValue = v;
    }

    public void HideLoading()
    {
        StopAllCoroutines();
        // Stopped before its appear opened it (or while it went out), the panel is not open and
        // CloseMessageNoClear would leave it shown: it goes out here.
        if (!IsOpen && IsShown())
        {
            MoveOutOfSightTop();
        }
        CloseMessageNoClear();
        GameLoader.I.r.HideIt();
    }
}
