/*
 * Deactivates its object on Awake unless VersionChecker.SECRET_VERSION is set.
 */
using UnityEngine;

public class ShowOnSecret : MonoBehaviour
{
	public void Awake()
	{
		if (!VersionChecker.SECRET_VERSION)
		{
			base.gameObject.SetActive(false);
		}
	}
}
