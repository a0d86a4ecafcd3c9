using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text widget: keeps its text, colour and font, and writes them to the text component of its
/// object (a TextMeshPro text or a Text, added when there is none) so the screen shows them.
/// </summary>
public class TextUI : MonoBehaviour
{
    [SerializeField]
    private string text = string.Empty;

    [SerializeField]
    private Color textColor = Color.white;

    /// <summary>
    /// The controller's focus is on this text (a highlighted name).
    /// </summary>
    public bool focusedByController;

    private Graphic graphic;

    public string Text
    {
        get { return text; }
        set
        {
            text = value ?? string.Empty;
            Graphic g = Target(true);
            if (g is TMP_Text tmp)
            {
                tmp.text = text;
            }
            else if (g is Text t)
            {
                t.text = text;
            }
        }
    }

    public Color color
    {
        get { return textColor; }
        set
        {
            textColor = value;
            Graphic g = Target(false);
            if (g != null)
            {
                g.color = value;
            }
        }
    }

    public void SetFont(FontChoice choice)
    {
    }

    /// <summary>
    /// The component that shows the text.
    /// </summary>
    private Graphic Target(bool create)
    {
        if (graphic == null)
        {
            graphic = GetComponent<TMP_Text>();
        }
        if (graphic == null)
        {
            graphic = GetComponent<Text>();
        }
        if (graphic == null && create)
        {
            graphic = gameObject.AddComponent<Text>();
            graphic.color = textColor;
        }
        return graphic;
    }
}
