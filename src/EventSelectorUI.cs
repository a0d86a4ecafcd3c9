using System.Collections.Generic;
using UnityEngine;

public class EventSelectorUI : GameUIElement
{
    /// <summary>
    /// Shows at most one line, from the logic prefab's first EventSelector; with none, only the
    /// title remains.
    /// </summary>
    public void SetSelectors(EventDefinition eventDef)
    {
        var selectors = EventController.LoadEventLogicPrefab(eventDef)
            .GetComponent<EventSelector>();
        var infoUI = GetComponent<InfoContainerUI>();
        infoUI.SetTitle("selector", "info_event_selector");
        if (selectors != null)
        {
            Sprite icon = SpritesHandler.Instance.GetGameDefinitionSprite(selectors.DefinitionType);
            List<string> selectorNumberParam = new List<string>();
            // The number text comes first, so tooltip parameters start at index 1.
            selectorNumberParam.Add(selectors.NumberText);
            if (selectors.TooltipParams != null)
                selectorNumberParam.AddRange(selectors.TooltipParams);
            infoUI.AddItem(icon, 
                new LocKey(selectors.Key, selectorNumberParam.ToArray()),
            new LocKey(selectors.TooltipKey, selectorNumberParam.ToArray()));
        }
    }
}
