/*
 * Bundles a sprite with an optional count, temporary flag, text and tooltip, all public fields
 * that the constructor sets, with defaults.
 */
using UnityEngine;

public class IconData
{
    public IconData(Sprite icon, int number = 0, bool temporary = false, string txt = "", string tooltip = "")
    {
        this.icon = icon;
        this.number = number;
        this.temporary = temporary;
        this.txt = txt;
        this.tooltip = tooltip;
    }
    
    public Sprite icon;
    
    public int number;
    
    public bool temporary;
    
    public string txt;
    
    public string tooltip;  
}
