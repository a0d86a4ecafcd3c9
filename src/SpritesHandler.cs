/*
 * Resolves icon sprites by name through a per-instance cache. GetSprite loads
 * Resources/Sprites/<name> once. When no such asset exists, it builds and keeps a 1×1 placeholder
 * named after it, so callers never get null. The typed getters build names from lower-cased enum
 * values with fixed prefixes. Awake fills any serialized icon left empty from the same lookup.
 * Instance prefers the handler Game.I holds, falls back to MonoSingleton, and is cleared when that
 * object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's icons by name, from Resources/Sprites/, made once and kept.
/// </summary>
public class SpritesHandler : MonoBehaviour
{
    private static SpritesHandler instance;

    public static SpritesHandler Instance
    {
        get
        {
            if (instance == null)
            {
                // The result is cached in the static field, so Game.I is only consulted again
                // after the cached handler is destroyed.
                instance = Game.I != null && Game.I.spritesHandler != null ? Game.I.spritesHandler : MonoSingleton<SpritesHandler>.I;
            }
            return instance;
        }
    }

    public Sprite emptySprite;
    public Sprite pipAdultIcon;
    public Sprite pipDeadIcon;
    public Sprite researchIcon;
    public Sprite buildingActionIcon;
    public Sprite repairingActionIcon;
    public Sprite dismantlingActionIcon;
    public Sprite hitpointsActionIcon;

    private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    private void Awake()
    {
        // An existing instance is kept, so a second handler only serves callers that hold it
        // directly.
        if (instance == null)
        {
            instance = this;
        }
        // Icons set in the inspector win. Only empty ones are looked up by name, for example
        // buildingActionIcon from "action_build".
        emptySprite = emptySprite != null ? emptySprite : GetSprite("empty");
        pipAdultIcon = pipAdultIcon != null ? pipAdultIcon : GetSprite("pip_adult");
        pipDeadIcon = pipDeadIcon != null ? pipDeadIcon : GetSprite("pip_dead");
        researchIcon = researchIcon != null ? researchIcon : GetSprite("research");
        buildingActionIcon = buildingActionIcon != null ? buildingActionIcon : GetSprite("action_build");
        repairingActionIcon = repairingActionIcon != null ? repairingActionIcon : GetSprite("action_repair");
        dismantlingActionIcon = dismantlingActionIcon != null ? dismantlingActionIcon : GetSprite("action_dismantle");
        hitpointsActionIcon = hitpointsActionIcon != null ? hitpointsActionIcon : GetSprite("hitpoints");
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// The sprite of that name: from Resources/Sprites/ when there, else a blank one of that name.
    /// </summary>
    public Sprite GetSprite(string spriteName)
    {
        // A null name shares its cache entry with the empty name.
        string key = spriteName ?? string.Empty;
        Sprite sprite;
        // A cached sprite that was destroyed reads as null here, so it is loaded or built again.
        if (sprites.TryGetValue(key, out sprite) && sprite != null)
        {
            return sprite;
        }
        sprite = Resources.Load<Sprite>("Sprites/" + key);
        if (sprite == null)
        {
            Texture2D texture = new Texture2D(1, 1);
            texture.name = key;
            // A one-pixel sprite with its pivot in the middle. It is cached like a loaded one, so
            // each missing name is built only once.
            sprite = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            sprite.name = key;
        }
        sprites[key] = sprite;
        return sprite;
    }

    public Sprite GetGeneralIcon(string iconName)
    {
        return GetSprite("icon_" + iconName);
    }

    public Sprite GetGameDefinitionSprite(GameDefinitionType type)
    {
        return GetSprite("gamedef_" + type.ToString().ToLower());
    }

    public Sprite GetIcon(WorkAction action)
    {
        switch (action)
        {
            // Build and Rebuild share one icon. These three actions use the fields set in Awake,
            // so an inspector override applies. Every other action is looked up as "action_" plus
            // its lower-cased name.
            case WorkAction.Build:
            case WorkAction.Rebuild:
                return buildingActionIcon;
            case WorkAction.Repair:
                return repairingActionIcon;
            case WorkAction.Dismantle:
                return dismantlingActionIcon;
            default:
                return GetSprite("action_" + action.ToString().ToLower());
        }
    }

    public Sprite GetIcon(EventDuration duration, string suffix = "")
    {
        // The suffix is appended unchanged after the lower-cased duration name.
        return GetSprite("duration_" + duration.ToString().ToLower() + suffix);
    }

    public Sprite GetEffectTypeIcon(EffectType effectType, ScaleDefinition scale = null)
    {
        // A scale adds "_" and its lower-cased name. One effect type can therefore have a plain
        // icon plus one icon per scale.
        string scaleName = scale != null ? "_" + scale.name.ToLower() : string.Empty;
        return GetSprite("effect_" + effectType.ToString().ToLower() + scaleName);
    }

    public Sprite GetTraitTypeSprite(TraitType traitType)
    {
        return GetSprite("trait_" + traitType.ToString().ToLower());
    }

    public Sprite GetNotificationSprite(NotificationType type)
    {
        return GetSprite("notification_" + type.ToString().ToLower());
    }
}
