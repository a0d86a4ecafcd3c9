/*
 * Finds the StomtPopup object's StomtAPI at start and sets its labels to two fixed strings.
 */
using UnityEngine;

public class StomtLabelExample : MonoBehaviour {

	private Stomt.StomtAPI StomtAPI;

    // Use this for initialization
    void Start () 
    {
		StomtAPI = GameObject.Find("StomtPopup").GetComponent<Stomt.StomtAPI>();
		StomtAPI.Labels = new string[] { "label1", "label2"};
    }
}
