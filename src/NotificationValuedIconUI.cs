/*
 * Sets the number and shows its pivot object only for values above zero.
 */
using UnityEngine;

public class NotificationValuedIconUI : ValuedIconUI 
{
    public GameObject numberPivotGo;

    public void ShowNumberIfPositive(int number)
    {
        SetNumber(number);
        numberPivotGo.SetActiveFast (number > 0);
    }
}
