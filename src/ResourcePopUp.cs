using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A resource with its amount (a cost, a gain): icon, number, an optional sign, and whether the
/// village can afford it.
/// </summary>
public class ResourcePopUp : InteractableUIElement
{
    public Image iconUI;
    public TextUI textUI;
    public Image signIcon;

    /// <summary>
    /// The amount shown is the resource's maximum rather than its current value.
    /// </summary>
    public bool showMax;

    /// <summary>
    /// Positive amounts show with a "+".
    /// </summary>
    public bool prependSign;

    /// <summary>
    /// The amount is a multiplier ("x2").
    /// </summary>
    public bool multiplier;

    public Color availableColor = Color.white;
    public Color unavailableColor = Color.red;

    public Resource Resource { get; private set; }

    public ResourceType ResourceType
    {
        get { return Resource != null ? Resource.type : null; }
    }

    public int Amount
    {
        get { return Resource == null ? 0 : showMax ? Resource.max : Resource.current; }
    }

    public string AmountText
    {
        get
        {
            int amount = Amount;
            if (multiplier)
            {
                return "x" + amount;
            }
            return prependSign && amount > 0 ? "+" + amount : amount.ToString();
        }
    }

    /// <summary>
    /// The resource to show; its type's sprite unless another icon is given.
    /// </summary>
    public void Set(Resource resource, Sprite icon)
    {
        Resource = resource;
        Sprite sprite = icon != null ? icon : resource != null && resource.type != null ? resource.type.sprite : null;
        if (iconUI != null)
        {
            iconUI.sprite = sprite;
        }
        if (textUI != null)
        {
            textUI.Text = AmountText;
        }
    }

    public void SetAvailabilityState(bool available)
    {
        if (textUI != null)
        {
            textUI.color = available ? availableColor : unavailableColor;
        }
    }

    /// <summary>
    /// Points out a resource missing for an action.
    /// </summary>
    public void PulseError()
    {
        SetAvailabilityState(false);
    }
}
