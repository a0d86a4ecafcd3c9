/*
 * Asset type for a game parameter holding a list of GameElementDefinitionPair entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu]
public class GameElementsGameParameter : GameParameter<List<GameElementDefinitionPair>>{}
