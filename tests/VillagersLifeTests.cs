/*
 * Scripted checks on villagers in a started game: the house takes its dwellers, free movements
 * come from instantiated prefabs, a fed house raises children into workers, a trained villager
 * works the Gatherer, cures and repairs end sickness, damage and fire, and a food shortage is
 * named in the day's question. Most tests step the game with "frames" and "click" commands and
 * read the shown UI text. FedNextDay tops up the fish before each night, so hunger cannot change
 * the outcome of the tests that use it.
 */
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
        using GameSession session = GameSession.StartNewGame();
        BuildingDwelling house = Game.I.buildingsHandler.GetPipDwellings(true).Single();
        // The starting house is filled to its dwelling capacity, counting villagers whose home is
        // this house.
        Assert.Equal(house.definition.dwellingCapacity, Game.I.pipsHandler.GetAllPips().Count(p => p.homeBuilding == house));

        // Each villager's free course is drawn from the blueprints under its "FreeMovements".
        List<Pipo> pips = Game.I.pipsHandler.GetAllPips();
        HashSet<Pipo> fromBlueprints = new HashSet<Pipo>();
        // Villagers pick their courses over time, so 200 frames are watched and every villager
        // that shows a "(Clone)" movement under its Movements child at any point is collected.
        for (int i = 0; i < 200; i++)
        {
            session.Run("frames 1");
            // An instantiated child is named with "(Clone)", so such a child shows the movement
            // was copied from a blueprint, not placed in the scene.
            fromBlueprints.UnionWith(pips.Where(p => p.transform.Find("Movements").Cast<Transform>().Any(m => m.name.EndsWith("(Clone)"))));
        }
        // Each villager must have shown a copied movement at least once in those frames.
        Assert.Equal(pips.Count, fromBlueprints.Count);
    }

    [Fact]
    public void AVillagerWalksToAnotherCreatureByItsPrefabsFreeMovement()
    {
        using GameSession session = GameSession.StartNewGame();
        List<Pipo> pips = Game.I.pipsHandler.GetAllPips();
        bool walking = false;
        // Up to 3000 single frames are run, stopping at the first frame in which any villager has
        // a TravelToCreatureMovement under its Movements.
        for (int i = 0; i < 3000 && !walking; i++)
        {
            session.Run("frames 1");
            walking = pips.Any(p => p.transform.Find("Movements").GetComponentInChildren<TravelToCreatureMovement>() != null);
        }
        Assert.True(walking);
    }

    [Fact]
    public void AHouseFedWithFoodBasicTakesTheFishOfThePool()
    {
        using GameSession session = GameSession.StartNewGame();
        Building house = Game.I.buildingsHandler.GetPipDwellings(true).Single();
        // The house's click output must show no shortage message, and the house must end up
        // activated, eating fish.
        string shown = session.Run("click " + house.name, "frames 30");
        Assert.DoesNotContain("Not enough", shown);
        Assert.True(house.Activated);
        Assert.Equal("Fish", house.inputResources.Single().type.name);
    }

    [Fact]
    public void AFedHouseBringsChildrenWhoGrowIntoWorkers()
    {
        using GameSession session = GameSession.StartNewGame();
        Building house = Game.I.buildingsHandler.GetPipDwellings(true).Single();
        List<Pipo> first = Game.I.pipsHandler.GetAllPips();
        // The house is fed by a click, then the next day is confirmed and 400 frames let the night
        // play out.
        session.Run("click " + house.name, "frames 30", "click NextDayButton", "frames 5", "click Yes", "frames 400");
        // The villagers born are those present now and not in the first list.
        List<Pipo> born = Game.I.pipsHandler.GetAllPips().Except(first).ToList();
        Assert.NotEmpty(born);
        Assert.All(born, p => Assert.True(p.IsChild));
        string shown = session.Run("click " + house.name, "frames 30", "show");
        // The shown text is expected to count the children and the new total of villagers, for
        // example "children 2 | villagers 10" when 8 villagers had 2 children.
        Assert.Contains($"children {born.Count} | villagers {first.Count + born.Count}", shown);

        // The test passes exactly the childhood length of the first child in fed days; all the
        // children are expected to grow up within that span.
        for (int day = 0; day < born[0].definition.childhoodTurns; day++)
        {
            FedNextDay(session);
        }
        Assert.All(born, p => Assert.False(p.IsChild));
        Assert.Contains("children 0", session.Run("show"));
        // A grown child must be accepted as a worker for the starting Woodcutter's Use action.
        Assert.True(Game.I.pipsHandler.IsWorkablePip(born[0], Game.I.buildingsHandler.currentBuildings.First(b => b.definition.name == "Woodcutter"), WorkAction.Use, 0));
    }

    /// <summary>
    /// Next day in a fed village: the pool's fish is topped up first, the question about idle
    /// villagers is answered yes.
    /// </summary>
    private static string FedNextDay(GameSession session)
    {
        // Fish is set to 10 before each night, so the villagers are fed and no hunger question
        // comes between the clicks.
        Game.I.resourcesHandler.ForceTo(Game.I.resourcesHandler.GetResourceTypeByName("Fish"), 10);
        return session.Run("click NextDayButton", "frames 5", "click Yes", "frames 400", "show");
    }

    /// <summary>
    /// A free tile near the village where the building can stand and produce.
    /// </summary>
    private static MapTerrain FreeTerrainFor(BuildingDefinition def)
    {
        // Among free tiles close to the village, the first is taken on which the definition
        // reports that it can produce and gives an output of zero or more.
        return GameSession.FreeTerrains(def.name, 2).First(t => def.GetOutputResourcesValue(t, out bool canProduce, 0, 0, false, false, true) >= 0 && canProduce);
    }

    [Fact]
    public void AVillagerTrainedFromTheActionMenuWorksAtTheGatherer()
    {
        using GameSession session = GameSession.StartNewGame();
        BuildingDefinition def = Game.I.buildingsHandler.GetDefinitionByName("Gatherer");
        MapTerrain tile = FreeTerrainFor(def);
        session.Run("click BuildButton", "frames 30", "click Gatherer", "click Confirm", "frames 30", "click " + tile.name, "frames 30");
        // Construction takes buildTurns days; one extra fed day makes sure the Gatherer stands
        // built when it is checked.
        for (int day = 0; day < def.buildTurns + 1; day++)
        {
            FedNextDay(session);
        }
        Building gatherer = tile.ActualBuilding;
        Assert.True(gatherer.IsBuilt);
        // Right after building, no villager has the Gatherer's job, so clicking it reports that
        // none is free.
        Assert.Contains("No villager is free for this work.", session.Run("click " + gatherer.name, "frames 30"));

        string menu = session.Run("rclick " + gatherer.name, "frames 5", "show");
        Assert.Contains("BuildingActionMenu/List/Action_TrainProfession/Label: Train a profession", menu);
        session.Run("click Action_TrainProfession", "frames 30");
        // Training puts exactly one villager in the Gatherer as its worker; the IsType check also
        // makes the test fail if that worker is not a Pipo.
        Pipo trainee = Assert.IsType<Pipo>(Assert.Single(gatherer.GetWorkers()));
        // Training lasts the default number of turns of the TrainProfession action, each one a fed
        // day.
        for (int day = 0; day < ActionDefinition.For(WorkAction.TrainProfession).defaultTurns; day++)
        {
            FedNextDay(session);
        }
        Assert.Same(def.jobDefinition, trainee.jobDefinition);
        // Trained, the villager is taken for the Gatherer's work.
        Assert.DoesNotContain("No villager is free", session.Run("click " + gatherer.name, "frames 30"));
        Assert.Same(trainee, Assert.Single(gatherer.GetWorkers()));
        Assert.True(gatherer.Activated);
    }

    [Fact]
    public void TheHouseCuresASickVillagerAndTheVillageWideActionsRepairAndPutOutAFire()
    {
        using GameSession session = GameSession.StartNewGame();
        Building house = Game.I.buildingsHandler.GetPipDwellings(true).Single();
        Building woodcutter = Game.I.buildingsHandler.currentBuildings.Single(b => b.definition.name == "Woodcutter");
        CreatureSpecialStateDefinition sick = DefinitionsHelper.GetAllDefinitions<CreatureSpecialStateDefinition>().Single(d => d.name == "css_sick");
        Pipo patient = Game.I.pipsHandler.GetAllPips()[0];
        patient.AddSpecialState(sick);
        // One point of damage gives the RepairAll action something to mend on the Woodcutter.
        woodcutter.Damage(1, DamageType.Generic);

        Assert.Contains("/BuildingActionMenu/List/Action_CureCSS_css_sick [click]", session.Run("rclick " + house.name, "frames 5", "show"));
        // The house is sent to cure the sickness, and the village-wide repair is started in the
        // same step.
        session.Run("click Action_CureCSS_css_sick", "frames 5", "click GlobalSpecialActions/RepairAll", "frames 5");
        Assert.Equal(WorkAction.CureCSS, house.ActionChoice.action);
        Assert.Equal(WorkAction.Repair, woodcutter.ActionChoice.action);
        // Sickness spreads each night to a villager picked at random: here it stays with the patient.
        bool spreads = sick.expandsToOthers;
        // The definition is shared data, so the spread flag is turned off only for this night and
        // put back in finally, even when the day fails.
        sick.expandsToOthers = false;
        try
        {
            FedNextDay(session);
        }
        finally
        {
            sick.expandsToOthers = spreads;
        }
        Assert.False(patient.HasSpecialState(sick));
        Assert.False(woodcutter.IsDamaged);

        BuildingSpecialStateDefinition fire = Game.I.specialStatesHandler.GetBSSByName("bss_fire");
        // AddSpecialState reports whether the fire took hold, and it must have taken hold for the
        // cure to be tested.
        Assert.True(woodcutter.AddSpecialState(fire));
        session.Run("click GlobalSpecialActions/CureBSSAll", "frames 5");
        Assert.Equal(WorkAction.CureBSS, woodcutter.ActionChoice.action);
        FedNextDay(session);
        Assert.False(woodcutter.HasSpecialState(fire));
    }

    [Fact]
    public void TheVillageWideCureTakesTheSickToTheHouseAndEndsEvenWhenTheHealerCatchesTheSickness()
    {
        using GameSession session = GameSession.StartNewGame();
        Building house = Game.I.buildingsHandler.GetPipDwellings(true).Single();
        CreatureSpecialStateDefinition sick = DefinitionsHelper.GetAllDefinitions<CreatureSpecialStateDefinition>().Single(d => d.name == "css_sick");
        Pipo patient = Game.I.pipsHandler.GetAllPips()[0];
        patient.AddSpecialState(sick);

        // The village-wide cure must find a building able to work; 200 frames let it choose the
        // house and its target.
        Assert.DoesNotContain("No building can do this now", session.Run("click GlobalSpecialActions/CureCSSAll", "frames 200"));
        Assert.Equal(WorkAction.CureCSS, house.ActionChoice.action);
        Assert.Same(patient, Assert.Single(house.targetCreatures));
        // The night's spread reaches the healer at its work: it stays on the cure until the day's work is done.
        Worker healer = Assert.Single(house.GetWorkers());
        Assert.Same(house, healer.WorkingBuilding);
        // The healer falls sick at its work and must still be the house's only worker afterwards.
        healer.AddSpecialState(sick);
        Assert.Same(healer, Assert.Single(house.GetWorkers()));

        FedNextDay(session);
        Assert.False(patient.HasSpecialState(sick));
        // After the night the patient is cured and free again, and the house has gone back to no
        // action.
        Assert.True(patient.Free);
        Assert.Equal(WorkAction.NONE, house.ActionChoice.action);
    }

    [Fact]
    public void WhenFoodIsShortTheDaysQuestionNamesHunger()
    {
        using GameSession session = GameSession.StartNewGame();
        ResourceType fish = Game.I.resourcesHandler.GetResourceTypeByName("Fish");
        int villagers = Game.I.pipsHandler.GetAllPips().Count;
        // Fish is set two below the number of villagers: with 8 villagers it holds 6, so 2 go
        // hungry.
        Game.I.resourcesHandler.ForceTo(fish, villagers - 2);

        string shown = session.Run("click NextDayButton", "frames 5", "show");
        Assert.Contains("ConfirmationMessage/Question: Food is short: 2 will go hungry tonight. Pass the day anyway?", shown);
        // The villagers' food for tonight is reserved: it counts in the day's cost.
        Assert.Equal(-(villagers - 2), Game.I.resourcesHandler.GetThisTurnCost(fish));
        // Answering No cancels the day, so the game is still on day 1.
        session.Run("click No", "frames 5");
        Assert.Equal(1, Game.CurrentDay);
    }
}
