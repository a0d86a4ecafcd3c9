/*
 * Describes one category of events as an asset: its localized name, small and large sprites,
 * linked scale and behavior flags, and resolves which sprite or color to show in each situation.
 * Classes flagged isAny never touch the scale and fall back to their own sprite, spriteLarge or
 * white. Otherwise, sprites come from the scale when getSpriteFromScale is set, while colors
 * always come from the scale.
 */
using Cat.Localization;
using UnityEngine;
using UnityEngine.Serialization;

public class EventClass : ScriptableObject {
    public EventClass(string name)
    {
        this.name = name;
    }
    public string PrettyName {
        get {
            // The localization key is the asset name prefixed with "s_"; an asset named Storm
            // looks up s_Storm.
            return LocalizationEngine.GetText("s_" + name);
        }
    }

    public int ID;

    [Header("Visuals")]
    public Sprite sprite;
    public Sprite spriteLarge;
    public bool getSpriteFromScale = false;

    [Header("References")]
    public ScaleDefinition scale;

    [Header("Data")]
    public bool isTemperature = false;
    public bool isFixed;
    public bool isInformational;
    public bool isAny;

    public EventNature Nature;
    public EventClassChanceParameters EventClassChanceParameters;


    public Sprite GetBasicSprite()
    {
        if (!getSpriteFromScale || isAny)
            return sprite;
        return scale.badSprite;
    }

    /// <summary>
    /// Prevented and fulfilled sprites reuse the large good and large bad sprites respectively.
    /// </summary>
    public Sprite GetLargePreventedClassSprite() {
        return GetLargeGoodClassSprite();
    }

    public Sprite GetLargeIncomingClassSprite() {
        return spriteLarge;
    }
    public Sprite GetLargeFulfilledClassSprite() {
        return GetLargeBadClassSprite();
    }

    public Sprite GetLargeGoodClassSprite() {
        if (isAny)
            return spriteLarge;
        if(getSpriteFromScale)
        {
            // The good sprite is picked from the value ThreatWithBoss returns for this class's
            // scale.
            var val = Game.I.scalesHandler.ThreatWithBoss(scale);
            return scale.GetGoodScaleForValue(val, false, true);
        }
        return spriteLarge;
    }

    /// <summary>
    /// Unlike GetSmallBadClassSprite, this ignores getSpriteFromScale and asks the scale for a
    /// sprite matching sign whenever the class is not isAny.
    /// </summary>
    public Sprite GetBadSmallClassSprite(int sign) {
        if (isAny)
            return sprite;
        return scale.GetBadScaleForValue(sign, true);
    }

    public Sprite GetSmallBadClassSprite()
    {
        // Same rule as GetBasicSprite: the scale's badSprite is used only when getSpriteFromScale
        // is set and the class is not isAny.
        if (!getSpriteFromScale || isAny)
            return sprite;
        return scale.badSprite;
    }

    public Sprite GetLargeBadClassSprite()
    {
        if(!getSpriteFromScale || isAny)
            return spriteLarge;
        return scale.badSpriteLarge;
    }

    public Color GetColorForValue(int sign)
    {
        if (isAny)
            return Color.white;
        // Any sign below 1, zero included, gives minusColor: sign 0 gives minusColor, sign 1 gives
        // plusColor.
        if (sign < 1)
            return scale.minusColor;
        return scale.plusColor;
    }

    public Color CurrentColor { get { if (isAny) return Color.white; return scale.CurrentColor; } }
}
