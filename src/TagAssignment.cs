using System;

/// <summary>
/// A tag an event gives to its targets: the tag trait, its level, and the definitions it can be
/// about (a tag "fears X" picks X among OptionsSubset; a second parameter among OptionsSubset2).
/// </summary>
[Serializable]
public class TagAssignment
{
    public TraitDefinition Trait;
    public int Level = 1;
    public GameElementDefinition[] OptionsSubset;
    public GameElementDefinition[] OptionsSubset2;

    /// <summary>
    /// The tag's name before its options are chosen.
    /// </summary>
    public string GetPrettyName_Default()
    {
        return Trait != null ? Trait.GetPrettyName() : "";
    }
}
