using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The village's pool of resources: one line per pool resource the village has had, with its
/// amount (in a text under this object), refreshed as the pool changes. It also keeps the resources
/// a building's planned action is going to change (PendingTypes) and the last one pointed out as missing.
/// </summary>
public class ResourcesPoolGui : MonoBehaviour
{
    /// <summary>
    /// The cap of the pool counts all its resources together.
    /// </summary>
    public static bool CAP_SHARED_AMONG_RESOURCES = true;

    public TextUI poolTextUI;

    /// <summary>
    /// The resources the building being looked at is going to change.
    /// </summary>
    public HashSet<ResourceType> PendingTypes = new HashSet<ResourceType>();

    public string ShownText { get; private set; } = string.Empty;

    private void LateUpdate()
    {
        if (Game.Ready && Game.I.GameIsStarted())
        {
            RefreshShownKnownPopUps();
        }
    }

    public void UpdateModificationsDueToBuilding(Building building, bool show = true, bool checkCameraFocus = true)
    {
        PendingTypes.Clear();
        if (building != null)
        {
            building.RegisterPendingModifications(PendingTypes);
        }
        if (show)
        {
            RefreshShownKnownPopUps();
        }
    }

    public void RefreshAllModifiersPostSetting()
    {
        RefreshShownKnownPopUps();
    }

    /// <summary>
    /// Resources coming into the pool from outside (a bonus).
    /// </summary>
    public void HandleInResource(ResourceType type, int amount)
    {
        RefreshShownKnownPopUps();
    }

    public void PulseError(Resource res)
    {
        if (res != null)
        {
            PulseError(res.type);
        }
    }

    public void PulseError(ResourceType type)
    {
    }

    /// <summary>
    /// Writes the lines of the pool resources the village has had.
    /// </summary>
    public void RefreshShownKnownPopUps()
    {
        if (!Game.Ready || Game.I.resourcesHandler == null || Game.I.resourcesHandler.resourceContainers == null)
        {
            return;
        }
        var sb = new StringBuilder();
        foreach (var pair in Game.I.resourcesHandler.resourceContainers)
        {
            ResourceType type = pair.Key;
            ResourcesContainer container = pair.Value;
            if (type == null || container == null || !type.CountsAsPoolResource)
            {
                continue;
            }
            if (!container.discoveredOnce && container.currentValue == 0)
            {
                continue;
            }
            if (sb.Length > 0)
            {
                sb.Append('\n');
            }
            sb.Append(type.GetPrettyName(true)).Append(": ").Append(container.currentValue);
        }
        string text = sb.ToString();
        if (text == ShownText)
        {
            return;
        }
        ShownText = text;
        if (poolTextUI == null)
        {
            GameObject go = new GameObject("PoolText");
            go.transform.SetParent(transform, false);
            poolTextUI = go.AddComponent<TextUI>();
        }
        poolTextUI.Text = text;
    }
}
