/*
 * Writes the same "Next event" label to a text mesh and to its shadow so the two stay matching.
 */
using UnityEngine;

public class NextEventGui : MonoBehaviour
{
	public TextMesh textMesh;
	public TextMesh textShadow;

	public void Set(string s)
	{
		textMesh.text = "Next event: " + s;
		textShadow.text = "Next event: " + s;
	}
}
