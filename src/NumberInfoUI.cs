/*
 * Shows the number as text when it is zero or above; any negative value hides the element instead.
 */
using UnityEngine;

public class NumberInfoUI : GameUIElement
{
    public TextUI remainingTurnsUI;

    public void SetNumber(int number)
    {
        if(number >= 0)
        {
            remainingTurnsUI.Text = number.ToString();
            Show();
        }
        else
        {
            Hide();
        }
        
    }
}
