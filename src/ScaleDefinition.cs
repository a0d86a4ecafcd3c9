using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// A scale: one of the balances of the world (its threat grows with the bad gems it gets and
/// shrinks with the good ones). Its event class is the class of the events it brings; its sprites
/// and colours show its state.
/// </summary>
public class ScaleDefinition : GameElementDefinition
{
    [Header("Scale")]
    public EventClass eventClass;
    public int startThreat;
    public int min;

    [Header("Sprites")]
    public Sprite goodSprite;
    public Sprite badSprite;
    public Sprite badSpriteLarge;
    public Sprite goodCommonSprite;
    public Sprite goodGemSprite;
    public Sprite badGemSprite;
    /// <summary>
    /// Bad sprites by threat, from the lowest; the large ones alike. Empty lists fall back to the
    /// single sprites.
    /// </summary>
    public Sprite[] badSpritesByValue = new Sprite[0];
    public Sprite[] badSpritesLargeByValue = new Sprite[0];
    public Sprite[] goodSpritesByValue = new Sprite[0];
    public Sprite[] goodSpritesLargeByValue = new Sprite[0];

    [Header("Colors")]
    public Color plusColor = Color.red;
    public Color minusColor = Color.green;

    public override GameDefinitionType DefType => GameDefinitionType.ScaleDefinition;

    public int StartThreat => startThreat;
    public int Min => min;

    /// <summary>
    /// The colour of the side the scale leans to now.
    /// </summary>
    public Color CurrentColor
    {
        get
        {
            if (Game.I == null || Game.I.scalesHandler == null) return plusColor;
            return Game.I.scalesHandler.GetRawValue(this) >= 0 ? plusColor : minusColor;
        }
    }

    /// <summary>
    /// The bad sprite for a value (a sign alone picks the first one).
    /// </summary>
    public Sprite GetBadScaleForValue(int value, bool large)
    {
        Sprite[] list = large ? badSpritesLargeByValue : badSpritesByValue;
        Sprite fallback = large && badSpriteLarge != null ? badSpriteLarge : badSprite;
        return PickByValue(list, value, fallback);
    }

    public Sprite GetGoodScaleForValue(int value, bool small, bool large)
    {
        Sprite[] list = large && !small ? goodSpritesLargeByValue : goodSpritesByValue;
        return PickByValue(list, value, goodSprite);
    }

    private static Sprite PickByValue(Sprite[] list, int value, Sprite fallback)
    {
        if (!list.HasElements()) return fallback;
        int index = Mathf.Clamp(Mathf.Abs(value) - 1, 0, list.Length - 1);
        return list[index] != null ? list[index] : fallback;
    }

    /// <summary>
    /// The gem resource of the scale: the one that raises it for a positive value, the one that
    /// lowers it for a negative one.
    /// </summary>
    public ResourceType GetGemForValue(int value)
    {
        return GetGem(value < 0);
    }

    public ResourceType GetGem(bool forLowering)
    {
        List<ResourceType> all = DataLoader.LoadAll<ResourceType>();
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].MatchesScale(this, forLowering))
                return all[i];
        }
        return null;
    }

    public Sprite GetGemSpriteForLowering()
    {
        ResourceType gem = GetGem(true);
        return gem != null ? gem.SpecificIcon : goodGemSprite;
    }

    public Sprite GetGemSpriteForRising()
    {
        ResourceType gem = GetGem(false);
        return gem != null ? gem.SpecificIcon : badGemSprite;
    }

    /// <summary>
    /// The scale's name in its raising (plus) or lowering form.
    /// </summary>
    public string GetValuedPrettyName(bool plus)
    {
        string key = (string.IsNullOrEmpty(prettyNameKey) ? name.ToLower() : prettyNameKey) + (plus ? "_plus" : "_minus");
        if (LocalizationEngine.HasKey(key))
            return LocalizationEngine.GetText(key);
        return GetPrettyName();
    }
}
