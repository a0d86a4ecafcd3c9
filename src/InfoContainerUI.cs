/*
 * Builds a titled info panel: the title goes to categoryIconUI, and each added item becomes a
 * GameElementFeedback appended to feedbackListUI. Most Add methods go through AddGEF, which fills
 * in a tooltip key derived from the text key when none was given. AddGEDPrefix, AddItem with a
 * definition and a number, and AddItem with a ready feedback call feedbackListUI directly and get
 * no derived tooltip. Each SetTitle overload clears the list by default, so items added before the
 * title are lost unless clear is false.
 */
using System;
using UnityEngine;

public class InfoContainerUI : GameUIElement
{
    public ValuedIconUI categoryIconUI;
    public GameFeedbackListUI feedbackListUI;


    /// <summary>
    /// Returns its argument so a caller can toggle the panel and branch on the same value in one
    /// expression.
    /// </summary>
    public bool ShowIf(bool b)
    {
        gameObject.SetActiveFast(b);
        return b;
    }

    /// <summary>
    /// Uses the empty sprite as icon and tp_ plus the text key as tooltip key: a text key of food
    /// gives the tooltip key tp_food.
    /// </summary>
    public void SetTitle(string textKey, bool clear = true)
    {
        categoryIconUI.SetIcon(SpritesHandler.Instance.emptySprite);
        categoryIconUI.SetText(new LocKey(textKey).Text);
        categoryIconUI.autoTooltipKey = "tp_" + textKey;
        if (clear)
        {
            Clear();
        }
    }

    public void SetTitle(Sprite icon, string textKey, bool clear = true)
    {
        categoryIconUI.SetIcon(icon);
        categoryIconUI.SetText(new LocKey(textKey).Text);
        categoryIconUI.autoTooltipKey = "tp_" + textKey;
        if (clear)
        {
            Clear();
        }
    }

    public void SetTitle(string iconName, string textKey, bool clear = true)
    {
        SetTitle(SpritesHandler.Instance.GetGeneralIcon(iconName), textKey, clear);
    }

    /// <summary>
    /// Shows the raw string without a key lookup and leaves autoTooltipKey as it was, unlike
    /// SetTitle.
    /// </summary>
    public void SetTitleRaw(string iconName, string raw, bool clear = true)
    {
        categoryIconUI.SetIcon(SpritesHandler.Instance.GetGeneralIcon(iconName));
        categoryIconUI.SetText(LocKey.RAW(raw).Text);
        if (clear)
        {
            Clear();
        }
        
    }

    public void SetTitleRaw(Sprite icon, string raw, bool clear = true)
    {
        categoryIconUI.SetIcon(icon);
        categoryIconUI.SetText(LocKey.RAW(raw).Text);
        if (clear)
        {
            Clear();
        }
    }

    /// <summary>
    /// Does nothing when ObjectUtils.IsNull reports no list, so a panel without a list can still
    /// take titles.
    /// </summary>
    public void Clear()
    {
        if (ObjectUtils.IsNull(feedbackListUI))
        {
            return;
        }
        feedbackListUI.Clear();
    }

    /// <summary>
    /// Goes through the prefix form of GameElementFeedback with no prefix icon and an empty prefix
    /// key.
    /// </summary>
    public void AddIconItem(string iconKey, LocKey key = default(LocKey), LocKey tpKey = default(LocKey))
    {
        Sprite generalIcon = SpritesHandler.Instance.GetGeneralIcon(iconKey);
        AddItemWPrefix(generalIcon, key, tpKey, null, default(LocKey));
    }

    public void AddIconItem(string iconKey, string key, LocKey tpKey = default(LocKey))
    {
        AddIconItem(iconKey, new LocKey(key), tpKey);
    }
    public void AddIconItem(string iconKey, int number, string key, LocKey tpKey = default(LocKey))
    {
        AddIconItem(iconKey, number, new LocKey(key), tpKey);
    }

    public void AddIconItem(string iconKey, int number, LocKey key = default(LocKey), LocKey tpKey = default(LocKey))
    {
        Sprite generalIcon = SpritesHandler.Instance.GetGeneralIcon(iconKey);
        AddItem(generalIcon, number, key, tpKey, 0);
    }

    public void AddItem(Sprite icon, string key, LocKey tpKey = default(LocKey))
    {
        AddItem(icon, new LocKey(key), tpKey, 0);
    }

    public void AddItem(Sprite icon, LocKey key = default(LocKey), LocKey tpKey = default(LocKey), int additionalNumber = 0)
    {
        AddGEF(new GameElementFeedback(icon, key, tpKey, additionalNumber));
    }

    public void AddItemWPrefix(Sprite icon, LocKey key = default(LocKey), LocKey tpKey = default(LocKey), Sprite prefixIcon = null, LocKey prefixKey = default(LocKey))
    {
        AddGEF(new GameElementFeedback(icon, key, tpKey, true, prefixIcon, prefixKey));
    }

    public void AddItem(Sprite icon, int number, LocKey key = default(LocKey), LocKey tpKey = default(LocKey), int showSign = 0)
    {
        AddGEF(new GameElementFeedback(icon, number, key, tpKey, showSign));
    }

    public void AddItem(ParameterizedTrait ptr, LocKey tpKey = default(LocKey))
    {
        AddGEF(new GameElementFeedback(ptr, tpKey));
    }

    public void AddItem(GameElementDefinition ged, LocKey tpKey = default(LocKey), int additionalNumber = 0, Action mainAction = null, Action sideAction = null)
    {
        AddGEF(new GameElementFeedback(ged, tpKey, additionalNumber, mainAction, sideAction));
    }

    /// <summary>
    /// Builds from the definition, then overwrites the text and tooltip keys. AddGEF derives a
    /// tooltip only when tpKey is missing, so leaving tpKey empty lets the custom key's auto
    /// tooltip apply.
    /// </summary>
    public void AddItemWithCustomLocs(GameElementDefinition ged, LocKey customLocKey, LocKey tpKey = default(LocKey))
    {
        GameElementFeedback geFeedback = new GameElementFeedback(ged, default(LocKey), 0, null, null);
        geFeedback.key = customLocKey;
        geFeedback.tpKey = tpKey;
        AddGEF(geFeedback);
    }

    public void AddItemWithAdditionalNumber(GameElementDefinition ged, int additionalNumber = 0)
    {
        AddGEF(new GameElementFeedback(ged, default(LocKey), additionalNumber, null, null));
    }

    public void AddItemWPrefix(GameElementDefinition ged, LocKey tpKey = default(LocKey), Sprite prefixIcon = null, LocKey prefixKey = default(LocKey))
    {
        AddGEF(new GameElementFeedback(ged, tpKey, true, prefixIcon, prefixKey));
    }

    /// <summary>
    /// Sets the prefix fields after construction and adds straight to the list, so no tooltip key
    /// is derived.
    /// </summary>
    public void AddGEDPrefix(GameElementDefinition ged, LocKey prefixKey, Sprite prefixIcon, LocKey tpKey = default(LocKey))
    {
        GameElementFeedback geFeedback = new GameElementFeedback(ged, tpKey, 0, null, null);
        geFeedback.withPrefix = true;
        geFeedback.prefixSprite = prefixIcon;
        geFeedback.prefixKey = prefixKey;
        feedbackListUI.Add(geFeedback, true);
    }

    public void AddItem(GameElementDefinition ged, int number, LocKey tpKey = default(LocKey))
    {
        feedbackListUI.Add(new GameElementFeedback(ged, number, tpKey), true);
    }

    public void AddItem(GameElementFeedback feedback, bool refresh = true)
    {
        feedbackListUI.Add(feedback, refresh);
    }

    /// <summary>
    /// The cast to Sprite selects the Sprite overload of the constructor for the null icon.
    /// </summary>
    public void AddTextItem(LocKey key, LocKey tpKey = default(LocKey))
    {
        AddGEF(new GameElementFeedback((Sprite)null, key, tpKey, 0));
    }

    /// <summary>
    /// Only RefreshFitters reads this flag; items added through AddGEF still refresh the list
    /// themselves.
    /// </summary>
    public bool skipRefresh{get;set;}

    public void RefreshFitters()
    {
        if (skipRefresh)
        {
            return;
        }

        feedbackListUI.RefreshPage();
    }

    public void AddTextItem(string key, LocKey tpKey = default(LocKey))
    {
        AddTextItem(new LocKey(key), tpKey);
    }

    /// <summary>
    /// Example: the key food, which has an auto tooltip and no tooltip key, gets tp_food. A tooltip
    /// key that already exists is never replaced.
    /// </summary>
    private void AddGEF(GameElementFeedback gameElementFeedback)
    {
        if (!gameElementFeedback.tpKey.Exists && gameElementFeedback.key.Exists && gameElementFeedback.key.HasAutoTooltip)
        {
            gameElementFeedback.tpKey = new LocKey("tp_" + gameElementFeedback.key.key);
        }
        feedbackListUI.Add(gameElementFeedback, true);
    }

    /// <summary>
    /// Pads with blank entries until the list holds n. With 2 entries and n of 5 it adds 3 blanks;
    /// with n or more entries it adds none.
    /// </summary>
    public void AddBlanks(int n)
    {

        while (feedbackListUI.Count < n)
        {
            AddGEF(GameElementFeedback.Blank());
        }
    }
}
