/*
 * Serializable pairing of a GameObject with a float weight that defaults to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class WeightedGO
{
	public GameObject go;
	public float weight = 1;
}
