/*
 * Serializable ModifiersCollection subtype that adds no members of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class DifficultyModifiers : ModifiersCollection
{
	
}
