using Cat.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The encyclopedia of the game's definitions. MakeAppearAndShowInfoFor opens it at a definition:
/// its name and description in the texts "Title" and "Description", and the definition counts as
/// examined. The button "Close" closes it. The parts are the children of that name, made when
/// missing.
/// </summary>
public class Eventopedia : MonoBehaviour
{
    public TextUI titleUI;
    public TextUI descriptionUI;
    public Button closeButton;

    private bool built;

    public bool IsOpen { get; private set; }

    private void Awake()
    {
        Build();
        if (!IsOpen)
        {
            SetPartsActive(false);
        }
    }

    private void Build()
    {
        if (built)
        {
            return;
        }
        built = true;
        titleUI = titleUI != null ? titleUI : Part<TextUI>("Title");
        descriptionUI = descriptionUI != null ? descriptionUI : Part<TextUI>("Description");
        closeButton = closeButton != null ? closeButton : Part<Button>("Close");
        closeButton.onClick.AddListener(Close);
    }

    private T Part<T>(string partName) where T : Component
    {
        Transform t = transform.Find(partName);
        GameObject go = t != null ? t.gameObject : new GameObject(partName);
        go.transform.SetParent(transform, false);
        return go.GetOrAddComponent<T>();
    }

    /// <summary>
    /// Opens the encyclopedia (animated or at once; from its own menu or from the game) at def.
    /// </summary>
    public void MakeAppearAndShowInfoFor(GameElementDefinition def, bool animate, bool fromMenu)
    {
        if (def == null)
        {
            return;
        }
        Build();
        IsOpen = true;
        def.SetExamined();
        titleUI.Text = def.GetPrettyName(true);
        descriptionUI.Text = def.GetDescription();
        closeButton.GetOrAddComponent<TextUI>().Text = LocalizationEngine.GetText("close");
        gameObject.SetActive(true);
        SetPartsActive(true);
    }

    public void Close()
    {
        IsOpen = false;
        SetPartsActive(false);
    }

    private void SetPartsActive(bool open)
    {
        titleUI.gameObject.SetActive(open);
        descriptionUI.gameObject.SetActive(open);
        closeButton.gameObject.SetActive(open);
    }
}
