using System.Collections.Generic;

/// <summary>
/// A home: villagers (or animals) live in it. A special state can block the dwelling (its dwellers
/// leave and nobody moves in) or its growth (no new dwellers are produced).
/// </summary>
public class BuildingDwelling : Building
{
    private readonly List<Creature> dwellingCreatures = new List<Creature>();

    public List<Creature> DwellingCreatures
    {
        get { return dwellingCreatures; }
    }

    private RaceDefinition dwellersRace;

    /// <summary>
    /// The race of the dwellers: the one of the first dweller when it was given, else the
    /// definition's. The dwelling's exchanges are those whose food this race eats.
    /// </summary>
    public RaceDefinition DwellingRace
    {
        get { return dwellersRace != null ? dwellersRace : definition.dwellingRace; }
        set { dwellersRace = value; }
    }

    public bool DwellingBlocked { get; private set; }
    public bool GrowthBlocked { get; private set; }

    public int NDwellers
    {
        get { return dwellingCreatures.Count; }
    }

    /// <summary>
    /// How many creatures the dwelling houses.
    /// </summary>
    public int MaxDwellers
    {
        get { return definition.dwellingCapacity; }
    }

    public bool HasSpaceForDwellers
    {
        get { return IsBuilt && !DwellingBlocked && NDwellers < MaxDwellers; }
    }

    public List<Creature> GetCreatures()
    {
        return new List<Creature>(dwellingCreatures);
    }

    public bool AddToHome(Creature creature, RaceDefinition race = null)
    {
        if (creature == null || DwellingBlocked) return false;
        if (dwellingCreatures.Contains(creature)) return true;
        if (creature.homeBuilding != null && creature.homeBuilding != this)
        {
            creature.homeBuilding.RemoveFromHome(creature);
        }
        dwellingCreatures.Add(creature);
        creature.homeBuilding = this;
        if (race != null && dwellersRace == null)
        {
            dwellersRace = race;
        }
        return true;
    }

    public void RemoveFromHome(Creature creature)
    {
        if (!dwellingCreatures.Remove(creature)) return;
        if (creature.homeBuilding == this)
        {
            creature.homeBuilding = null;
        }
        if (dwellingCreatures.Count == 0)
        {
            dwellersRace = null;
        }
    }

    public void RemoveAllFromHome()
    {
        for (int i = dwellingCreatures.Count - 1; i >= 0; i--)
        {
            RemoveFromHome(dwellingCreatures[i]);
        }
    }

    /// <summary>
    /// A blocked dwelling sends its dwellers away.
    /// </summary>
    public void SetDwellingBlocked(bool choice)
    {
        DwellingBlocked = choice;
        if (choice)
        {
            RemoveAllFromHome();
        }
    }

    public void SetGrowthBlocked(bool choice)
    {
        GrowthBlocked = choice;
    }

    public override bool CanAdvanceProduction()
    {
        if (GrowthBlocked) return false;
        return base.CanAdvanceProduction();
    }

    protected override void HighlightRelatedCreatures(bool choice)
    {
        base.HighlightRelatedCreatures(choice);
        HiglightFor(choice, "home", dwellingCreatures);
    }

    protected override void ResetState()
    {
        base.ResetState();
        RemoveAllFromHome();
        DwellingBlocked = false;
        GrowthBlocked = false;
    }
}
