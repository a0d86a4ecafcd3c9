using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The villagers' life: their homes and free movements, children born in a fed house,
/// professions, cures and hunger.
/// </summary>
public class VillagersLifeTests
{
    [Fact]
    public void AtTheStartTheHouseTakesItsDwellersAndTheVillagersGoAboutByTheirPrefabsMovements()
    {
        using GameSession session = new GameSession();
        session.NewGame();
        BuildingDwelling house = Game.I.buildingsHandler.GetPipDwellings(true).Single();
        Assert.Equal(house.definition.dwellingCapacity, Game.I.pipsHandler.GetAllPips().Count(p => p.homeBuilding == house));

        // Each villager's free course is drawn from the blueprints under its "FreeMovements".
        List<Pipo> pips = Game.I.pipsHandler.GetAllPips();
        HashSet<Pipo> fromBlueprints = new HashSet<Pipo>();
        for (int i = 0; i < 200; i++)
        {
            session.Run("frames 1");
            fromBlueprints.UnionWith(pips.Where(p => p.transform.Find("Movements").Cast<Transform>().Any(m => m.name.EndsWith("(Clone)"))));
        }
        Assert.Equal(pips.Count, fromBlueprints.Count);
    }

    [Fact]
    public void AHouseFedWithFoodBasicTakesTheFishOfThePool()
    {
        using GameSession session = new GameSession();
        session.NewGame();
        Building house = Game.I.buildingsHandler.GetPipDwellings(true).Single();
        string shown = session.Run("click " + house.name, "frames 30");
        Assert.DoesNotContain("Not enough", shown);
        Assert.True(house.Activated);
        Assert.Equal("Fish", house.inputResources.Single().type.name);
    }

    [Fact]
    public void AFedHouseBringsChildrenWhoGrowIntoWorkers()
    {
        using GameSession session = new GameSession();
        session.NewGame();
        // A fed village: the pool's fish is topped up before each day.
        ResourceType fish = Game.I.resourcesHandler.GetResourceTypeByName("Fish");
        Building house = Game.I.buildingsHandler.GetPipDwellings(true).Single();
        List<Pipo> first = Game.I.pipsHandler.GetAllPips();
        session.Run("click " + house.name, "frames 30", "click NextDayButton", "frames 5", "click Yes", "frames 400");
        List<Pipo> born = Game.I.pipsHandler.GetAllPips().Except(first).ToList();
        Assert.NotEmpty(born);
        Assert.All(born, p => Assert.True(p.IsChild));
        string shown = session.Run("click " + house.name, "frames 30", "show");
        Assert.Contains($"children {born.Count} | villagers {first.Count + born.Count}", shown);

        for (int day = 0; day < born[0].definition.childhoodTurns; day++)
        {
            Game.I.resourcesHandler.ForceTo(fish, 10);
            session.Run("click NextDayButton", "frames 5", "click Yes", "frames 400");
        }
        Assert.All(born, p => Assert.False(p.IsChild));
        Assert.Contains("children 0", session.Run("show"));
        Assert.True(Game.I.pipsHandler.IsWorkablePip(born[0], Game.I.buildingsHandler.currentBuildings.First(b => b.definition.name == "Woodcutter"), WorkAction.Use, 0));
    }
}
