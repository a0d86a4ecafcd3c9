using Cat.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An icon with a text or a number beside it. It keeps what it is given (icon, text, number) and
/// shows it through its Image and TextUI when it has them.
/// </summary>
public class ValuedIconUI : InteractableUIElement
{
    public Image iconUI;
    public TextUI textUI;

    /// <summary>
    /// With a sign, positive numbers show as "+n".
    /// </summary>
    public bool showSign;

    public string TextValue { get; private set; } = string.Empty;

    public void SetIcon(Sprite icon)
    {
        if (iconUI != null)
        {
            iconUI.sprite = icon;
            iconUI.enabled = icon != null;
        }
    }

    public void SetText(string text)
    {
        TextValue = text ?? string.Empty;
        if (textUI != null)
        {
            textUI.Text = TextValue;
        }
    }

    public void SetNumber(int number)
    {
        SetText(showSign && number > 0 ? "+" + number : number.ToString());
    }

    /// <summary>
    /// A title: the general icon of that name and the localised text.
    /// </summary>
    public void AssignTitle(string iconName, string textKey)
    {
        AssignTitle(SpritesHandler.Instance.GetGeneralIcon(iconName), textKey);
    }

    public void AssignTitle(Sprite icon, string textKey)
    {
        SetIcon(icon);
        SetText(LocalizationEngine.GetText(textKey));
        autoTooltipKey = "tp_" + textKey;
    }

    public void Assign(Sprite icon)
    {
        DisconnectAgepedia();
        SetIcon(icon);
        SetText(string.Empty);
    }

    /// <summary>
    /// A definition (or anything telling of one): its icon, the value when on (else its name when
    /// withName), and its tooltip and encyclopedia entry when connected.
    /// </summary>
    public void Assign(IGEDFeedback ged, ToggledInt value = default, LocKey key = default, LocKey tpKey = default,
        bool withName = false, bool connectToAgepedia = true, InfoType InfoType = InfoType.Name, int showSign = 0, bool unknown = false)
    {
        if (ged == null)
        {
            Assign((Sprite)null);
            return;
        }

        SetIcon(ged.SpecificIcon);
        this.showSign = showSign > 0;
        if (value.on)
        {
            SetNumber(value.v);
        }
        else if (key.Exists)
        {
            SetText(key.Text);
        }
        else
        {
            SetText(withName ? ged.GetPrettyName() : string.Empty);
        }

        if (tpKey.Exists)
        {
            autoTooltipKey = tpKey.key;
        }

        if (unknown)
        {
            SetUnknownTooltip(ged, InfoType);
        }
        else if (connectToAgepedia)
        {
            ConnectToAgepedia(ged, InfoType);
        }
    }

    /// <summary>
    /// A feedback row: its source, or its sprite and text; the value (or the additional number).
    /// </summary>
    public void Assign(GameElementFeedback gef, InfoType infoType = InfoType.Name)
    {
        if (gef == null || gef.blank)
        {
            Assign((Sprite)null);
            return;
        }

        showSign = gef.showSign > 0;
        SetIcon(gef.Icon);
        if (gef.value.on)
        {
            SetNumber(gef.value.v);
        }
        else if (gef.additionalNumber.on && gef.additionalNumber.v != 0)
        {
            SetNumber(gef.additionalNumber.v);
        }
        else
        {
            SetText(gef.key.Exists ? gef.key.Text : string.Empty);
        }

        if (gef.fed != null)
        {
            ConnectToAgepedia(gef.fed, infoType);
        }
        else
        {
            DisconnectAgepedia();
            if (gef.tpKey.Exists)
            {
                ConnectTooltip(gef.tpKey.key);
            }
        }
    }

    public void Pulse(PulseType pulseType = PulseType.Neutral)
    {
    }
}
