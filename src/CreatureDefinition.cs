using UnityEngine;

/// <summary>
/// A kind of creature: villagers, animals, machines, the elder. Its resourceDef is the resource
/// that counts these creatures in the village's stock.
/// </summary>
public class CreatureDefinition : GameElementDefinition
{
    [Header("Creature")]
    public ResourceType resourceDef;
    public TraitDefinition[] traits = new TraitDefinition[0];
    [Tooltip("Prefab spawned for a creature of this kind (a Resources path).")]
    public GameObject prefab;
    public bool isPip;
    public bool isAnimal;
    public bool isMachine;
    public bool isElder;
    public bool flying;
    public float speed = 1f;
    public float idleChance = 0.3f;
    public float idleDuration = 1f;
    public float maxWanderInTile = 1f;
    [Tooltip("Turns before a newborn becomes an adult.")]
    public int childhoodTurns = 4;

    [Header("Icons")]
    public Sprite availableIcon;
    public Sprite busyIcon;
    public Sprite childIcon;
    public Sprite deadIcon;

    public override GameDefinitionType DefType => GameDefinitionType.CreatureDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;

    public override Sprite SpecificIcon => icon != null ? icon : availableIcon;
}
