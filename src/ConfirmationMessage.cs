using System;
using Cat.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yes/no question to the player. PoseQuestion shows the question (with its title) and the
/// buttons "Yes" and "No" (only one, "Yes", when okOnly); the answer calls back onYes or onNo and
/// closes the question. The parts are the children of that name, made when missing. The question
/// is a panel over the game: while it is open, its layer takes the input.
/// </summary>
public class ConfirmationMessage : MessagePanel
{
    public TextUI titleUI;
    public TextUI questionUI;
    public ActionButton yesButton;
    public ActionButton noButton;

    private Action onYes;
    private Action onNo;
    private bool built;

    public override void Awake()
    {
        Build();
        base.Awake();
    }

    private void Build()
    {
        if (built)
        {
            return;
        }
        built = true;
        titleUI = titleUI != null ? titleUI : Part<TextUI>("Title");
        questionUI = questionUI != null ? questionUI : Part<TextUI>("Question");
        yesButton = yesButton != null ? yesButton : Part<ActionButton>("Yes");
        noButton = noButton != null ? noButton : Part<ActionButton>("No");
        yesButton.action = Yes;
        noButton.action = No;
        yesButton.ignoreInputBlocking = true;
        noButton.ignoreInputBlocking = true;
        yesButton.GameInput = GameInput.accept;
        noButton.GameInput = GameInput.back;
    }

    private T Part<T>(string partName) where T : Component
    {
        Transform t = transform.Find(partName);
        GameObject go = t != null ? t.gameObject : new GameObject(partName);
        go.transform.SetParent(transform, false);
        return go.GetOrAddComponent<T>();
    }

    public void PoseQuestion(string question, Action onYes, Action onNo = null, bool okOnly = false, string title = null)
    {
        Build();
        this.onYes = onYes;
        this.onNo = onNo;

        titleUI.Text = title ?? string.Empty;
        questionUI.Text = question ?? string.Empty;
        yesButton.GetOrAddComponent<TextUI>().Text = LocalizationEngine.GetText(okOnly ? "ok" : "yes");
        noButton.GetOrAddComponent<TextUI>().Text = LocalizationEngine.GetText("no");

        SetPartsActive(true, !okOnly);
        OpenMenu();
    }

    public void Yes()
    {
        Action callback = onYes;
        Close();
        callback?.Invoke();
    }

    public void No()
    {
        Action callback = onNo;
        Close();
        callback?.Invoke();
    }

    public void Close()
    {
        onYes = null;
        onNo = null;
        CloseMessage();
    }

    private void SetPartsActive(bool choice, bool withNo)
    {
        titleUI.gameObject.SetActive(choice && !string.IsNullOrEmpty(titleUI.Text));
        questionUI.gameObject.SetActive(choice);
        yesButton.gameObject.SetActive(choice);
        noButton.gameObject.SetActive(choice && withNo);
    }
}
