/*
 * Writes and reads the resources through SS, one entry per container and one per resource type,
 * under keys made from the type's ID. SetValues keeps the handler for Save. Load reads only the
 * saved flag, and GetValues fills the handler's data from the stored entries.
 */
using System.Collections.Generic;

/// <summary>
/// Saves the resources: each container's values (current, reserved, added today) and each
/// resource type's per-game data, both keyed by the resource type's ID.
/// </summary>
public class ResourcesHandlerData : AbstractSaveData
{
    private ResourcesHandler handler;
    private bool loaded;

    public void SetValues(ResourcesHandler resourcesHandler)
    {
        handler = resourcesHandler;
    }

    public void GetValues(ResourcesHandler resourcesHandler)
    {
        // Without the flag written by Save, nothing is read and the handler keeps its current
        // values.
        if (!loaded)
        {
            return;
        }
        foreach (var pair in resourcesHandler.resourceContainers)
        {
            SS.PopulateSerialized($"res_{pair.Key.ID}", pair.Value.saveData);
        }
        foreach (var type in resourcesHandler.GetAllResourceTypes())
        {
            SS.PopulateSerialized($"resdef_{type.ID}", resourcesHandler.AData(type));
        }
    }

    /// <summary>
    /// Save needs SetValues to have run first; otherwise the handler is null.
    /// </summary>
    public void Save()
    {
        foreach (var pair in handler.resourceContainers)
        {
            SS.SetSerialized($"res_{pair.Key.ID}", pair.Value.saveData);
        }
        foreach (var type in handler.GetAllResourceTypes())
        {
            SS.SetSerialized($"resdef_{type.ID}", handler.AData(type));
        }
        SS.SetBool("resources_saved", true);
    }

    public void Load()
    {
        loaded = SS.GetBool("resources_saved", false);
    }
}
