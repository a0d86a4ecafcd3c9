using UnityEngine;

/// <summary>
/// A content expansion of the game; definitions name the expansion they belong to.
/// </summary>
public class ExpansionDefinition : ScriptableObject
{
    public int ID;
    public string expansionKey;
    [Tooltip("Owned by everyone (the base game).")]
    public bool isBase;

    /// <summary>
    /// The expansion its key names ("BASE", "NOBLES"...).
    /// </summary>
    public GameExpansion Expansion => (GameExpansion)System.Enum.Parse(typeof(GameExpansion), expansionKey, true);
}
