/*
 * Adds one custom key/value pair to the StomtPopup object's StomtAPI.
 */
using UnityEngine;

public class StomtAdditionalDataExample : MonoBehaviour {
    void Start () 
    {
        GameObject.Find("StomtPopup").GetComponent<Stomt.StomtAPI>().AddCustomKeyValuePair("CustomKey", "Value/Data");
    }
}
