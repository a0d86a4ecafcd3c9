using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data an event's sequence animation works on and keeps between its appearance, its turns
/// and its end: the targets and the creatures and buildings taking part, and what it spawned or
/// played that must go at the end of the appearance or when the event is reverted.
/// </summary>
public class SSGAData
{
    public List<GameWorldElement> currentTargets = new List<GameWorldElement>();
    public List<GameWorldElement> actualTargets = new List<GameWorldElement>();
    public List<Creature> selectedCreatures = new List<Creature>();
    public List<Creature> allCreatures = new List<Creature>();
    public List<Building> selectedBuildings = new List<Building>();
    public GameObject sharedTargetGO;

    public List<Creature> spawnedCreaturesToDeleteAtEnd = new List<Creature>();
    public List<Creature> spawnedCreatureToDeleteAtRevert = new List<Creature>();
    public List<GameObject> spawnedFXsToDeleteAtEndOfAppearance = new List<GameObject>();
    public List<GameObject> spawnedFXToDeleteAtRevert = new List<GameObject>();
    public List<AudioClip> playedSFXToStop = new List<AudioClip>();
    public List<AudioClip> playedSFXToStopAtRevert = new List<AudioClip>();
    public List<PooledObject> targetResources = new List<PooledObject>();
}
