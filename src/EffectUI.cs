/*
 * Holds the references for a single effect row; its TooltipText is always empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EffectUI : ValuedIconUI
{
    public TextUI descriptionUI;
    public Image effectIcon;
    public Image ssIcon;
    public string TooltipText { get { return ""; } }
}
