/*
 * Shows how an event picks its targets: it loads the event's logic prefab, reads its
 * EventSelector, and adds one row with the definition-type icon and localised text. Without a
 * selector, only the title is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventSelectorUI : GameUIElement
{
    public void SetSelectors(EventDefinition eventDef)
    {
        var selector = EventController.LoadEventLogicPrefab(eventDef)
            .GetComponent<EventSelector>();
        var infoUI = GetComponent<InfoContainerUI>();
        infoUI.SetTitle("selector", "info_event_selector");
        if (selector != null)
        {
            Sprite icon = SpritesHandler.Instance.GetGameDefinitionSprite(selector.DefinitionType);
            // The number text comes first, followed by any tooltip parameters, and the same list
            // is passed to both the text key and the tooltip key.
            List<string> selectorNumberParam = new List<string>();
            selectorNumberParam.Add(selector.NumberText);
            if (selector.TooltipParams != null)
                selectorNumberParam.AddRange(selector.TooltipParams);
            infoUI.AddItem(icon, 
                new LocKey(selector.Key, selectorNumberParam.ToArray()),
            new LocKey(selector.TooltipKey, selectorNumberParam.ToArray()));
        }
    }
}
