/*
 * Holds serialized trait definitions and calls Register or Unregister on each one in array order.
 */
using System;

[Serializable]
public class TraitsCollection
{
    public TraitDefinition[] traits;

    public void RegisterAll()
    {
        foreach (var trait in traits)
        {
            trait.Register();
        }
    }

    public void UnregisterAll()
    {
        // Unregistering walks the same forward order as registering, not the reverse.
        foreach (var trait in traits)
        {
            trait.Unregister();
        }
    }
}
