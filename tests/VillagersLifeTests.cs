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
}
