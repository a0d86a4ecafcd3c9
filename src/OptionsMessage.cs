using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The options screen's panel: it holds the options' rows (built by OptionsGenerator) and the
/// binding rows of the keyboard and of the controller.
/// </summary>
public class OptionsMessage : MonoBehaviour
{
    public List<BindingOptionUI> keyboardBindingUIs = new List<BindingOptionUI>();
    public List<BindingOptionUI> controllerBindingUIs = new List<BindingOptionUI>();

    /// <summary>
    /// Apply: the changes made on the rows are applied and saved.
    /// </summary>
    public ActionButton BtnApply;

    /// <summary>
    /// Back: the changes not applied are dropped and the screen closes.
    /// </summary>
    public ActionButton BtnBack;

    /// <summary>
    /// One per group of options, in the order of OptionsGenerator's pivots (video, interface,
    /// audio, game, controls, accessibility).
    /// </summary>
    public ActionButton[] tabButtons = new ActionButton[0];

    /// <summary>
    /// On the controls tab: opens the keyboard's binding rows; back on them: closes them.
    /// </summary>
    public ActionButton BtnKeyboardBindings;
    public ActionButton BtnCloseBindings;

    private int shownGroup;

    public bool IsOpen
    {
        get { return gameObject.activeSelf; }
    }

    private void Awake()
    {
        if (BtnApply != null)
        {
            BtnApply.action = () =>
            {
                Game.I.optionsGenerator.ApplyOptions();
                Game.I.optionsGenerator.ConfirmOptions();
            };
        }
        if (BtnBack != null)
        {
            BtnBack.action = () =>
            {
                Game.I.optionsGenerator.ReloadOptions();
                Close();
            };
        }
        if (BtnKeyboardBindings != null)
        {
            BtnKeyboardBindings.action = () => Game.I.optionsGenerator.OpenKeyboardBindings();
        }
        if (BtnCloseBindings != null)
        {
            BtnCloseBindings.action = () => Game.I.optionsGenerator.CloseBindings();
        }
        for (int i = 0; i < tabButtons.Length; i++)
        {
            int group = i;
            tabButtons[i].action = () => ShowGroup(group);
        }
    }

    /// <summary>
    /// Opens on the group shown last.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        if (tabButtons.Length > 0)
        {
            ShowGroup(shownGroup);
        }
    }

    private void ShowGroup(int group)
    {
        shownGroup = group;
        Game.I.optionsGenerator.ShowGroup(group);
    }

    /// <summary>
    /// The bindings are left too, so the screen opens again on its tabs.
    /// </summary>
    public void Close()
    {
        Game.I.optionsGenerator.CloseBindings();
        gameObject.SetActive(false);
    }
}
