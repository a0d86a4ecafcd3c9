/*
 * Builds the list of event effects inside an InfoContainerUI, either as a preview of what an event
 * or choice will do or as the outcome after it resolved. The public entry points collect
 * EventEffect components from an event definition, an event logic object or one choice and pass
 * them to SetEffects. SetEffects clears the container, filters each effect, and picks the
 * selection result that feeds its text. It then adds one row per effect, plus rows for the event's
 * tag and connection assignments. Each effect row goes through the effect-level AddEffect, which
 * chooses icons, keys and tooltip parameters, and then through the generic AddEffect, which adds
 * key suffixes and creates the feedback item. The tester component clones one recap per test event
 * at startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cat;
using TMPro;
using UI.LocalizationTools;
using UnityEngine;
using UnityEngine.UI;

public class EffectRecapUI : GameUIElement
{
    /// <summary>
    /// When true, choice recaps are always shown as previews, and effects that are merge sources
    /// switch to a "_merged" key when localisation has one.
    /// </summary>
    public bool isAgepedia = false;

    // Test switch: also show result texts for story events.
    public static bool TEST_RESULT_EVENT_TEXT = false;

    /// <summary>
    /// These Ref wrappers are filled lazily: each is checked with isNull and set on first use, then
    /// reused on later calls.
    /// </summary>
    private Ref<OhTooltip> _tooltip;
    private Ref<ActivateAgepedia> _agepedia;
    /// <summary>
    /// Set by SetEffects on its first call; SetEffectsFromEventLogic and SetUnknownEffects read the
    /// component with GetComponent instead.
    /// </summary>
    private Ref<InfoContainerUI> InfoContainerUI;

    #region Set Effects

    public void SetEffectsFromEvent(EventDefinition eventDef, bool showResult, bool showResultInChoice = false)
    {
        // Loads the logic prefab for the definition, because the effects live as child components
        // of that prefab.
        var eLogic = EventController.LoadEventLogicPrefab(eventDef);
        SetEffectsFromEventLogic(eLogic, showResult, showResultInChoice);
    }

    public void SetEffectsFromEventLogic(EventLogic eLogic, bool showResult, bool showResultInChoice = false)
    {
        // The potential selection is the preview target set, and it is used for every row unless
        // result mode picks a per-effect selection.
        SelectionResult selectionResult = eLogic.eventDefinition.PotentialSelectionResult;
        var infoUI = GetComponent<InfoContainerUI>();
        infoUI.SetTitle(SpritesHandler.Instance.GetGeneralIcon("instant"), "info_event_effects");
        name = "Effects_" + eLogic.eventDefinition.name;
        // Includes inactive children; optional effects are kept only when the global config turns
        // on ConsiderOptionalScaleChanges.
        var effects = eLogic.GetComponentsInChildren<EventEffect>(true)
        .Where(ef => !ef.IsOptional || GConfig.I.ConsiderOptionalScaleChanges)
        .ToArray();
        SetEffects(effects, selectionResult, showResult, eLogic.eventDefinition, append: false, showResultInChoice);
        // The agepedia and tooltip components are created on demand, then disabled and emptied, so
        // the recap container itself has no agepedia link and no tooltip feed.
        if (_agepedia.isNull) _agepedia.Set(this.GetOrAddComponent<ActivateAgepedia>());
        if (_tooltip.isNull) _tooltip.Set(this.GetOrAddComponent<OhTooltip>());
        _agepedia.reference.enabled = false;
        _tooltip.reference.Fed = null;
    }

    public void SetEffectsFromChoice(EventChoice eventChoice, bool known, bool showResult, bool showResultInChoice)
    {
        // A mystery choice the player does not know yet shows a single "unknown" row in place of
        // its real effects.
        if (eventChoice.Mystery && !known)
        {
            SetUnknownEffects();
            return;
        }
        var effects = eventChoice.GetComponentsInChildren<EventEffect>(true);
        // Takes the first EventLogic among the ancestors, inactive ones included; a choice with no
        // EventLogic above it throws here because the array is empty.
        var eventLogic = eventChoice.GetComponentsInParent<EventLogic>(true)[0];
        // In the agepedia both flags are forced off, so a choice is always described as a preview
        // with tooltips.
        if (isAgepedia)
        {
            showResult = false;
            showResultInChoice = false;
        }
        this.SetEffects(effects, eventLogic.eventDefinition.PotentialSelectionResult, showResult, eventLogic.eventDefinition, false, showResultInChoice);
    }

    private void SetUnknownEffects()
    {
        var infoUI = GetComponent<InfoContainerUI>();
        infoUI.SetTitle(SpritesHandler.Instance.GetGeneralIcon("instant"), "info_event_effects");
        AddUnknownItem(infoUI);
    }

    private void AddUnknownItem(InfoContainerUI infoUI)
    {
        var icon = SpritesHandler.Instance.GetEffectTypeIcon(EffectType.Choice);
        infoUI.AddItem(icon, "event_effect_unknown");
    }

    private void AddNothingItem(InfoContainerUI infoUI)
    {
        var icon = SpritesHandler.Instance.GetEffectTypeIcon(EffectType.Nothing);
        infoUI.AddItem(icon, "event_effect_Nothing");
    }

    private void SetEffects(EventEffect[] effects, SelectionResult selectionResult, bool showResult, EventDefinition eDef, bool append = false, bool showResultInChoice = false)
    {
        // Caches the container on first use so that later calls, including the appended test pass,
        // reuse it.
        if (InfoContainerUI.isNull)
        {
            InfoContainerUI.Set(GetComponent<InfoContainerUI>());
        }
        var infoUI = InfoContainerUI.reference;
        if (!append)
        {
            infoUI.Clear();
        }

        for (int i = 0; i < effects.Length; i++)
        {
            var ef = effects[i];
            if (ef.EffectType == EffectType.NONE)
                continue;

            // Nothing and Mystery placeholders are dropped when the event assigns tags or
            // connections, because those assignments add their own rows further down.
            if (
                ef.EffectType == EffectType.Nothing || ef.EffectType == EffectType.Mystery)
                if (ObjectUtils.NotNull(eDef) &&
                    (ListUtilities.HasElements(eDef.TagAssignments)
                     || ListUtilities.HasElements(eDef.ConnectionAssignments)))
                    continue;

            // Within a choice, only Nothing and ResourceRemove effects show a result; this applies
            // to the current effect alone.
            bool effectShowResult = showResult;
            // Example: with showResult and showResultInChoice both true, a CreatureAdd effect gets
            // effectShowResult false and is written as a preview using the potential selection.
            if (showResult && showResultInChoice)
                effectShowResult = ef.EffectType == EffectType.Nothing || ef.EffectType == EffectType.ResourceRemove;

            // In result mode outside a choice, an effect that hit zero targets is hidden only if
            // it is flagged ShowOnlyIfHitTargets and timed InstantFromChoice; the test switch
            // keeps it.
            if (effectShowResult && !showResultInChoice && ef.NTargetsHit == 0 && !TEST_RESULT_EVENT_TEXT)
                if(ef.ShowOnlyIfHitTargets && ef.Timing == EventTiming.InstantFromChoice)
                    continue;

            // While the apocalypse is on, scale effects are left out of result views.
            if (Game.I.eventController.ApocalypseIsOn && effectShowResult && ef.IsScaleEffect)
                continue;

            // A preview uses the event's potential selection, a result inside a choice uses the
            // effect's ChoiceSelectionResult, and any other result uses ActualSelectionResult.
            var res = selectionResult;
            if (effectShowResult && showResultInChoice)
                res = ef.ChoiceSelectionResult;
            else if (effectShowResult)
                res = ef.ActualSelectionResult;

            AddEffect(infoUI, ef, res, effectShowResult);
        }

        // Tag and connection rows use the event-level selection and the caller's showResult, not
        // the per-effect flag worked out above.
        if (ObjectUtils.NotNull(eDef))
        {
            if (ListUtilities.HasElements(eDef.TagAssignments))
            {
                for (int i = 0; i < eDef.TagAssignments.Length; i++)
                {
                    var ta = eDef.TagAssignments[i];
                    // Each tag trait is cast to LabelTraitDefinition, so any other trait type
                    // throws here; hidden labels get no row.
                    if (((LabelTraitDefinition)ta.Trait).LabelDef.Hidden)
                        continue;
                    // The tooltip key mirrors the text key, e.g. result mode gives
                    // "result_event_effect_Tag" and "tp_result_event_effect_Tag".
                    string locKey = "event_effect_Tag";
                    if (showResult)
                        locKey = "result_" + locKey;
                    string tagName = ta.GetPrettyName_Default();
                    AddEffect(infoUI, selectionResult, showResult, SpritesHandler.Instance.GetGeneralIcon("label"), null, null, 0,
                        locKey, "tp_" + locKey,
                        new string[] { tagName });
                }
            }

            if (ListUtilities.HasElements(eDef.ConnectionAssignments))
            {
                for (int i = 0; i < eDef.ConnectionAssignments.Length; i++)
                {
                    var ca = eDef.ConnectionAssignments[i];
                    if(ca.Hidden)
                        continue;
                    // The link type is added in lower case, e.g. Action gives
                    // "event_effect_TagLink_action"; the "result_" form is used only when
                    // localisation defines it.
                    string tagLinkTypeKeyAdd = "_" + ca.TagLinkType.ToString().ToLower();
                    string locKey = "event_effect_TagLink" + tagLinkTypeKeyAdd;
                    if (showResult && Cat.Localization.LocalizationEngine.HasKey("result_" + locKey))
                        locKey = "result_" + locKey;
                    string connectionName = ca.GetPrettyName(false);
                    // Action links are named by their active name rather than their pretty name.
                    if (ca.TagLinkType == TagLinkType.Action)
                        connectionName = ca.GetActiveName();
                    AddEffect(infoUI, selectionResult, showResult, SpritesHandler.Instance.GetGeneralIcon("connection"), null, null, 0,
                        locKey, "tp_" + locKey,
                        new string[] { connectionName });
                }
            }
        }

        //no effects?
        if (infoUI.feedbackListUI.Count == 0)
            AddNothingItem(infoUI);

        //Hide category icon
        infoUI.categoryIconUI.SetActive(false);

        // Runs after every row, including the fallback "nothing" row, has been added, so the
        // layout fits the final content.
        infoUI.RefreshFitters();

        // Normally result text shows for roles and apocalypse events, not for story events.
        // This will allow me to show it for story events (testing only).
        if (!showResult && TEST_RESULT_EVENT_TEXT)
            this.SetEffects(effects, selectionResult, true, eDef, true, false);
    }

    /// <summary>
    /// Turns one effect into the arguments for the generic AddEffect. The value is made absolute,
    /// so the number shown never carries a sign.
    /// </summary>
    private void AddEffect(InfoContainerUI infoUI, EventEffect eventEffect, SelectionResult selectionResult, bool showResult)
    {
        int effectValue = Mathf.Abs(eventEffect.GetEffectValueUI(showResult));
        Sprite effectSprite = GetEffectIcon(eventEffect);
        Sprite innerSprite = GetInnerIcon(eventEffect);
        // For Nothing and ResourceRemove the two icons swap, so the inner sprite (for example the
        // resource icon) becomes the main one.
        if (eventEffect.EffectType == EffectType.Nothing || eventEffect.EffectType == EffectType.ResourceRemove)
        {
            Sprite aux = innerSprite;
            innerSprite = effectSprite;
            effectSprite = aux;
        }

        GameElementDefinition relatedDef = GetRelatedDef(eventEffect);
        // Result mode uses the effect's result wording and preview mode its targeted wording; the
        // tooltip key is the same in both.
        string locKey = showResult ? eventEffect.ResultKey : eventEffect.TargetedKey;
        string tpKey = eventEffect.TooltipKey;
        if (isAgepedia)
        {
            if(eventEffect.IsMergeSource 
               && !eventEffect.IsMergedInSelectionOnly
               && Cat.Localization.LocalizationEngine.HasKey(locKey + "_merged"))
            {
                locKey += "_merged";
                tpKey = locKey;
            }
        }
        // In result mode, Nothing and ResourceRemove write the targets text into slot 0 of this
        // array, so it must have at least one element.
        string[] tpPars = eventEffect.TooltipParams;

        if (showResult)
            if (eventEffect.EffectType == EffectType.Nothing || eventEffect.EffectType == EffectType.ResourceRemove)
                tpPars[0] = selectionResult.TargetsText;

        // Previews of merge sources that are merged beyond selection use the merged tooltip
        // parameters when the effect has them.
        if (!showResult)
            if (eventEffect.IsMergeSource 
                && !eventEffect.IsMergedInSelectionOnly 
                && eventEffect.MergedTooltipParams != null)
                tpPars = eventEffect.MergedTooltipParams;
        // Chance per target is passed on so the generic overload can add the "_chance" suffix.
        AddEffect(infoUI, selectionResult, showResult, effectSprite, innerSprite, relatedDef, effectValue, locKey,
            tpKey, tpPars, eventEffect.ChancePerTarget);
    }

    /// <summary>
    /// Builds one feedback row. The targets text always comes first in the parameter list and is
    /// followed by tpParams, e.g. "3 pips" and ["wood"] give ["3 pips", "wood"]; the same list
    /// feeds both the text and the tooltip.
    /// </summary>
    private void AddEffect(InfoContainerUI infoUI, 
        SelectionResult selectionResult,
        bool showResult, 
        Sprite effectSprite, 
        Sprite innerSprite, 
        GameElementDefinition relatedDef, 
        int effectValue, 
        string locKey, 
        string tpKey,
        string[] tpParams = null,
        float chance = 1f)
    {
        bool useP = false; // postponed for later

        List<string> extraParams = new List<string>();
        extraParams.Add(selectionResult.TargetsText);
        if (tpParams != null)
            extraParams.AddRange(tpParams);
        // "_chance" is always appended when chance is below 1, while "_N" is added only if that
        // key exists, so the order is fixed: "event_effect_X" can become
        // "event_effect_X_chance_N".
        if(chance < 1f)
            locKey += "_chance";
        if(selectionResult.IsPlural && Cat.Localization.LocalizationEngine.HasKey(locKey + "_N"))
            locKey += "_N";

        UnityEngine.Debug.Log("effect " + locKey + " pars [" + ListUtilities.ToJoinedString(extraParams, "", "", ", ") + "] "
            + Cat.Localization.LocalizationEngine.GetText(locKey, extraParams.ToArray()));
        // Result rows get an empty tooltip key; only previews carry a tooltip.
        var tooltipKey = showResult
            ? LocKey.EMPTY()
            : new LocKey(tpKey, extraParams.ToArray());
        var feedback = new GameElementFeedback(effectSprite,
            new ToggledInt(useP, effectValue), 
            new LocKey(locKey, extraParams.ToArray()), 
            tooltipKey);
        if(showResult && relatedDef != null)
            relatedDef.SetEncountered(); // On result, a new effect is discovered.
        feedback.innerSprite = innerSprite;
        infoUI.AddItem(feedback, false);
    }

    /// <summary>
    /// Maps each special-state effect type to the definition it applies; every other type returns
    /// null, so no definition is marked encountered.
    /// </summary>
    private GameElementDefinition GetRelatedDef(EventEffect eventEffect)
    {
        if (eventEffect.EffectType == EffectType.BuildingSS)
        {
            return ((SpecialStateBuildingEffect)eventEffect).bssDef;
        }
        else if (eventEffect.EffectType == EffectType.CreatureSS)
        {
            return ((SpecialStateCreatureEffect)eventEffect).cssDefinition;
        }
        else if (eventEffect.EffectType == EffectType.PipSS
            || eventEffect.EffectType == EffectType.PipSSMinus
            || eventEffect.EffectType == EffectType.PipSSPlus)
        {
            return ((SpecialStatePipoEffect)eventEffect).cssDef;
        }
        else if (eventEffect.EffectType == EffectType.PipSSCure)
        {
            return ((CureCSSPipoEffect)eventEffect).curedCSSDef;
        }
        return null;
    }

    /// <summary>
    /// Returns the secondary icon drawn inside the effect icon. A special state with no icon is
    /// logged and null is returned.
    /// </summary>
    private Sprite GetInnerIcon(EventEffect eventEffect)
    {
        switch (eventEffect.EffectType)
        {
            case EffectType.BuildingSS:
                var bssIcon = (eventEffect as SpecialStateBuildingEffect).bssDef.Icon;
                if (bssIcon == null)
                    Cat.Debug.Log("No icon for ss " + (eventEffect as SpecialStateBuildingEffect).bssDef.name);
                return bssIcon;
            case EffectType.CreatureSS:
                var cssIcon = (eventEffect as SpecialStateCreatureEffect).cssDefinition.Icon;
                if (cssIcon == null)
                    Cat.Debug.Log("No icon for ss " + (eventEffect as SpecialStateCreatureEffect).cssDefinition.name);
                return cssIcon;
            case EffectType.PipSS:
            case EffectType.PipSSPlus:
            case EffectType.PipSSMinus:
                // Pip special states reach the definition with null-conditional access, while the
                // building and creature cases dereference it directly.
                var pssIcon = (eventEffect as SpecialStatePipoEffect).cssDef?.Icon;
                if (pssIcon == null)
                    Cat.Debug.Log("No icon for ss " + (eventEffect as SpecialStatePipoEffect).cssDef?.name);
                return pssIcon;
            case EffectType.PipSSCure:
                var cssCIcon = (eventEffect as CureCSSPipoEffect).curedCSSDef?.Icon;
                if (cssCIcon == null)
                    Cat.Debug.Log("No icon for ss " + (eventEffect as CureCSSPipoEffect).curedCSSDef?.name);
                return cssCIcon;
            // Trading effects show the icon of their first available resource type, so that list
            // must not be empty; other effects show the icon of their resource filter.
            case EffectType.ResourceAdd:
                var rae = (ResourceAtPipoEffect)eventEffect;
                if (rae.tradingResources)
                    return rae.AvailableResTypes[0].SpecificIcon;
                else
                    return rae.resourceFilters.Icon;
            case EffectType.ResourceRemove:
                var rrm = (ResourceAtPipoEffect)eventEffect;
                if (rrm.tradingResources)
                    return rrm.AvailableResTypes[0].SpecificIcon;
                else
                    return rrm.resourceFilters.Icon;
            // These types are listed explicitly but fall through to default with no inner icon.
            case EffectType.ResourceTransform:
            case EffectType.CreatureAdd:
            case EffectType.CreatureDeath:
            case EffectType.PipAdd:
            case EffectType.PipDeath:
            case EffectType.PipExile:
            default:
                return null;
        }
    }

    /// <summary>
    /// Scale effects pass their scale definition so the handler can return a scale-specific icon; a
    /// missing sprite is logged as a warning and returned as null.
    /// </summary>
    private Sprite GetEffectIcon(EventEffect eventEffect)
    {
        ScaleDefinition scaleDefinition = null;
        if (eventEffect.IsScaleEffect)
        {
            scaleDefinition = (eventEffect as IRiseScaleEffect).ScaleDef;
        }
        Sprite sprite =
            SpritesHandler.Instance.GetEffectTypeIcon(eventEffect.EffectType, scaleDefinition);

        if (sprite == null)
            UnityEngine.Debug.LogWarning(string.Format("No effect sprite for {0}", eventEffect.EffectType));
        return sprite;
    }

    /// <summary>
    /// Starts from the sprite for the effect's selection type and replaces it with the affected
    /// scale gem's sprite for scale effects.
    /// </summary>
    private Sprite GetSelectionIcon(EventEffect eventEffect)
    {
        Sprite sprite = SpritesHandler.Instance.GetGameDefinitionSprite(eventEffect.SelectionType);
        if (eventEffect.IsScaleEffect)
        {
            sprite = (eventEffect as IRiseScaleEffect).AffectedScaleGem.sprite;
        }

        return sprite;
    }

    #endregion
}

/// <summary>
/// On Awake it clones the child recap once per test event, each clone showing a preview, and then
/// hides the template.
/// </summary>
public class EffectRecapUI_Tester : GameUIElement
{
    public EventDefinition[] testEvents;

    private void Awake()
    {
        var uiToClone = GetComponentInChildren<EffectRecapUI>();

        foreach (var ec in testEvents)
            uiToClone.Clone().SetEffectsFromEvent(ec, false);

        uiToClone.SetActive(false);
    }
}
