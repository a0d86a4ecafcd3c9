using System;

/// <summary>
/// A set of modifiers that come and go together (those of a difficulty, of an elder).
/// </summary>
[Serializable]
public class ModifiersCollection
{
    public Modifier[] modifiers = new Modifier[0];

    public void Register()
    {
        for (var i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Register();
        }
    }

    public void Unregister()
    {
        for (var i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Unregister();
        }
    }
}
