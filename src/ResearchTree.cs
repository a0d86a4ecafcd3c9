using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// The research tree screen, a message panel (IsOpen, IsAppearing come from it). Its button, or the
/// research input, opens it while the village can be played: the buildings that are researched, by
/// tier, each an entry (ResearchTreeInfoHover) that starts its research when picked; back closes it.
/// </summary>
public class ResearchTree : MessagePanel
{
    public ActionButton openBtn;
    public ActionButton backBtn;
    public TextUI pointsText;
    public Transform entriesPivot;
    public ResearchTreeInfoHover entryTemplate;

    private readonly List<ResearchTreeInfoHover> entries = new List<ResearchTreeInfoHover>();

    public override void Awake()
    {
        base.Awake();
        openBtn.action = OpenTree;
        backBtn.action = () => CloseMessage();
    }

    public void OpenTree()
    {
        if (!Game.I.CanAct() || !GConfig.I.EnabledResearch)
        {
            return;
        }
        Refresh();
        OpenMenu();
    }

    /// <summary>
    /// The player's pick: its research starts, or the reason it cannot is told.
    /// </summary>
    public void Pick(BuildingDefinition def)
    {
        ResearchHandler research = Game.I.researchHandler;
        if (research.StartResearch(def))
        {
            Refresh();
        }
        else if (research.HasKnowledgeOf(def))
        {
            EH.I.Pop("research_refused_known", def.GetPrettyName(true));
        }
        else if (research.IsCurrentlyResearchingSomething())
        {
            EH.I.Pop("research_refused_busy");
        }
        else
        {
            EH.I.Pop("research_refused_locked", def.researchTier.ToString());
        }
    }

    private void Refresh()
    {
        ResearchHandler research = Game.I.researchHandler;
        if (entries.Count == 0)
        {
            foreach (var def in research.GetResearchableBuildings())
            {
                ResearchTreeInfoHover entry = Instantiate(entryTemplate, entriesPivot);
                entry.name = def.name;
                entry.definition = def;
                entry.gameObject.SetActiveFast(true);
                entries.Add(entry);
            }
        }
        pointsText.Text = LocalizationEngine.GetText("research_points", research.CurrentPoints.ToString());
        for (int i = 0; i < entries.Count; i++)
        {
            var def = (BuildingDefinition)entries[i].definition;
            string text = LocalizationEngine.GetText("research_entry", def.researchTier.ToString(), def.GetPrettyName(true), research.PointsNeeded(def).ToString());
            if (research.HasKnowledgeOf(def))
            {
                text += " - " + LocalizationEngine.GetText("research_known");
            }
            else if (research.IsResearching(def))
            {
                text += " - " + LocalizationEngine.GetText("research_current", research.ResearchProgress.ToString(), research.PointsNeeded(def).ToString());
            }
            else if (!research.IsTierOpen(def.researchTier))
            {
                text += " - " + LocalizationEngine.GetText("research_locked");
            }
            entries[i].GetComponent<TextUI>().Text = text;
        }
    }
}
