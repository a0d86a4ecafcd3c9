/*
 * Serializable pairing of a GameElementDefinition with an integer, storable by Unity's serializer.
 */
using UnityEngine;

[System.Serializable]
public class GameElementDefinitionPair
{
    public GameElementDefinition def;
    public int number;
}
