/*
 * Subscribes one empty handler to StomtPopup's static send, open and closed events.
 */
using UnityEngine;
using Stomt;

public class StomtEventCallbackExample : MonoBehaviour {

    // Use this for initialization
    void Start () 
    {
        StomtPopup.OnStomtSend += YourFunction;
        StomtPopup.OnWidgetClosed += YourFunction;
        StomtPopup.OnWidgetOpen += YourFunction;
    }

    void YourFunction()
    {

    }
}
