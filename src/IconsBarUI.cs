/*
 * Shows icons at indexes from through to minus one and hides all the others.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconsBarUI : GameUIElement
{
    public Image[] icons;

    public void SetValue(int to, int from = 0){
        if (from < 0) from = 0;
        // A negative count acts as its size, so to = -3 shows icons 0 to 2.
        to = Mathf.Abs(to);
        
        for(int i = 0; i < from; i++)
            icons[i].enabled = false;
        for(int i = from; i < to; i++)
            icons[i].enabled = true;
        for(int i = to; i < icons.Length; i++)
            icons[i].enabled = false;
    }
}
