using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scales on screen: one UIScaleBalance per gameplay scale, shown once the scale matters
/// (enabled, and touched by an event or awaited by a prediction); it also tells which scale and
/// side a gem belongs to and shows the oracle's vision sprite.
/// </summary>
public class UIScalesHandler : HidingMenuHandler
{
    /// <summary>
    /// The scale a gem changes, and whether it lowers it.
    /// </summary>
    public struct ScaleDelta
    {
        public ScaleDefinition Scale;
        public bool Lowering;
    }

    public float oracleSpriteTime = 0.5f;

    private readonly List<UIScaleBalance> uiBalances = new List<UIScaleBalance>();

    public UIScaleBalance GetUIScaleBalance(ScaleDefinition scale)
    {
        for (int i = 0; i < uiBalances.Count; i++)
        {
            if (uiBalances[i].scale == scale)
                return uiBalances[i];
        }

        GameObject go = new GameObject("ScaleBalance_" + (scale != null ? scale.name : "none"));
        go.transform.SetParent(transform, false);
        UIScaleBalance ui = go.AddComponent<UIScaleBalance>();
        ui.scale = scale;
        ui.SetVisible(false);
        uiBalances.Add(ui);
        return ui;
    }

    public UIScaleBalance GetUIScaleBalance(IUIPrediction prediction)
    {
        ScaleDefinition scale = prediction != null && prediction.EventPrediction != null ? prediction.EventPrediction.ScaleDef : null;
        return GetUIScaleBalance(scale);
    }

    public ScaleDelta GetScaleDeltaForGem(ResourceType gem)
    {
        ScaleDelta delta = new ScaleDelta();
        if (gem != null && gem.IsScale)
        {
            delta.Scale = gem.scale;
            delta.Lowering = gem.lowersScale;
        }
        return delta;
    }

    public void CheckAllBalanceVisibility()
    {
        ScalesHandler handler = Game.I.scalesHandler;
        EventController ec = Game.I.eventController;
        foreach (var scale in handler.GameplayScales)
        {
            bool awaited = false;
            if (ec != null && ec.nextPredictionsList != null)
            {
                foreach (var p in ec.nextPredictionsList)
                {
                    if (p != null && p.ScaleDef == scale) { awaited = true; break; }
                }
            }
            bool visible = handler.GetBalance(scale).saveData.Enabled && (awaited || handler.ScaleWasAffectedByEvent(scale));
            GetUIScaleBalance(scale).SetVisible(visible);
        }
    }

    /// <summary>
    /// The oracle shows what it saw above someone (the elder) for a moment.
    /// </summary>
    public IEnumerator ShowOracleSpriteCO(Transform above, Sprite sprite)
    {
        if (sprite == null || TConfig.I.SuperFastPassTurn_RemoveWaits)
            yield break;
        yield return new WaitForSeconds(oracleSpriteTime);
    }
}
