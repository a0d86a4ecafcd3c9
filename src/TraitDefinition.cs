using Cat.Localization;
using UnityEngine;

/// <summary>
/// Base of every trait. A trait is a definition (it has an ID and a name) whose effect is read by
/// the game through the virtual members below; a ParameterizedTrait pairs it with its parameters.
/// </summary>
public class TraitDefinition : GameElementDefinition
{
    [Header("Trait")]
    [Tooltip("Overrides the name-derived text key of the trait.")]
    public string traitNameKey;
    public Sprite explainSprite;

    private ParameterizedTrait defaultParameterized;

    public virtual TraitType TraitType => TraitType.Generic;

    /// <summary>
    /// The kind of definition this trait is given to.
    /// </summary>
    public virtual GameDefinitionType AssignedToType => GameDefinitionType.NONE;

    /// <summary>
    /// Prefix of the trait's text keys, e.g. "tr_terrain_trait_".
    /// </summary>
    public string TextSuffix => "tr_" + TraitType.ToString().ToLower() + "_";

    /// <summary>
    /// The trait with no parameters, shared by everyone that has the plain trait.
    /// </summary>
    public ParameterizedTrait DefaultParameterized
    {
        get
        {
            if (defaultParameterized == null)
            {
                defaultParameterized = new ParameterizedTrait(this);
            }
            return defaultParameterized;
        }
    }

    #region Values

    public virtual int Value => 0;

    /// <summary>
    /// The value of the trait for a given level parameter; by default the level itself.
    /// </summary>
    public virtual int ParametericValueDyn(int v) => v;

    public virtual float CustomShownValue => Value;

    /// <summary>
    /// Masked traits are shown once per owner even when present several times.
    /// </summary>
    public virtual bool isMasked => false;

    #endregion

    #region Names and icons

    /// <summary>
    /// Key of the effect text ("tr_effect_" + EffectName); empty for plain tags.
    /// </summary>
    public virtual string EffectName => string.Empty;

    public virtual string CreatePrettyName()
    {
        string key = string.IsNullOrEmpty(traitNameKey) ? name.ToLower() : traitNameKey;
        return LocalizationEngine.GetText(TextSuffix + key);
    }

    public override string GetPrettyName(bool forceNoColor = false)
    {
        return CreatePrettyName();
    }

    public override string GetDescription()
    {
        string key = string.IsNullOrEmpty(traitNameKey) ? name.ToLower() : traitNameKey;
        return LocalizationEngine.GetText("desc_" + TextSuffix + key);
    }

    /// <summary>
    /// Name of what the trait targets, inserted in its effect text.
    /// </summary>
    protected virtual string TargetName(int[] pars) => string.Empty;

    public string GetTargetName(int[] pars) => TargetName(pars);

    /// <summary>
    /// Extra parameters of the effect text, after the value and the target name.
    /// </summary>
    public virtual string[] GetCustomLocParameters(int[] pars) => new string[0];

    public override Sprite SpecificIcon => icon != null ? icon : explainSprite;

    /// <summary>
    /// First icon of the effect line (the trait's own icon by default).
    /// </summary>
    public virtual Sprite Sprite1(int[] pars) => SpecificIcon;

    /// <summary>
    /// Second icon of the effect line (the target's icon); none by default.
    /// </summary>
    public virtual Sprite Sprite2(int[] pars) => null;

    #endregion

    #region Effects

    /// <summary>
    /// Applies the trait to a definition when it is given to it (and once on load for the
    /// definition's own traits). Nothing by default.
    /// </summary>
    public virtual void AddDynamicTo(GameElementDefinition ged, int dynParam0)
    {
    }

    public virtual void RemoveDynamicFrom(GameElementDefinition ged, int dynParam0)
    {
    }

    public virtual int ProbabilityBonus => 0;

    public virtual bool IsAttractingOrRepelling => false;

    public virtual bool AttractsEvent(EventDefinition ev, int[] pars) => false;

    public virtual bool RepelsEvent(EventDefinition ev, int[] pars) => false;

    public virtual bool ImmuneToEvent(EventDefinition ev, int[] pars) => false;

    /// <summary>
    /// Makes the trait apply to the whole game (GlobalTraits).
    /// </summary>
    public virtual void Register()
    {
        if (!GlobalTraits.Contains(DefaultParameterized))
        {
            GlobalTraits.Add(DefaultParameterized);
        }
    }

    public virtual void Unregister()
    {
        GlobalTraits.Remove(DefaultParameterized);
    }

    #endregion
}
