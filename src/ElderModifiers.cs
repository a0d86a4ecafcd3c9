/*
 * Serializable ModifiersCollection subtype that adds no members of its own.
 */
using System;

[Serializable]
public class ElderModifiers : ModifiersCollection
{
}
