using System;

/// <summary>
/// A set of modifiers that come and go together (those of a difficulty, of an elder).
/// </summary>
[Serializable]
public class ModifiersCollection
{
    public Modifier[] modifiers = new Modifier[0];

    public void RegisterAll()
    {
        for (int i = 0; i < modifiers.Length; i++)
        {
            if (modifiers[i] != null) modifiers[i].Register();
        }
    }

    public void UnregisterAll()
    {
        for (int i = 0; i < modifiers.Length; i++)
        {
            if (modifiers[i] != null) modifiers[i].Unregister();
        }
    }
}
