using System;

/// <summary>
/// A set of modifiers that come and go together (those of a difficulty, of an elder).
/// </summary>
[Serializable]
public class ModifiersCollection
{
}
