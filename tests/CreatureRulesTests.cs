using System.Collections.Generic;
using System.Linq;
using Xunit;

public class CreatureRulesTests
{
    /// <summary>
    /// Puts that much food in the stock, all of one kind the villagers eat.
    /// </summary>
    private static void SetFood(int amount)
    {
        List<ResourceType> foods = Game.I.pipsHandler.GetAllPips()[0].GetEdibleFood();
        Assert.NotEmpty(foods);
        foreach (ResourceType food in foods)
        {
            Game.I.resourcesHandler.ForceTo(food, food == foods[0] ? amount : 0);
        }
    }

    // A special state lasts its turns and then ends; a sick villager cannot work until cured; a deadly
    // state kills at its end, and the dead villager is counted as dead (not as gone) while its corpse stays.
    // One that disappears is counted as gone.
    [Fact]
    public void SpecialStatesLastTheirTurnsAndDeathsAreCountedByTheirType()
    {
        using GameSession session = GameSession.StartNewGame();
        void PassFedDay()
        {
            SetFood(10);
            session.PassDay();
        }
        PipsHandler pips = Game.I.pipsHandler;
        List<Pipo> alive = pips.GetAllAlivePips_NoAlloc().ToList();
        Pipo inspired = alive[0], cursed = alive[1], sick = alive[2], exiled = alive[3];

        Assert.True(inspired.AddSpecialState("css_inspired"));
        Assert.True(cursed.AddSpecialState("css_cursed"));
        Assert.True(sick.AddSpecialState("css_sick"));
        Assert.False(sick.IsWorkable());
        sick.RemoveSpecialState(Game.I.specialStatesHandler.GetCSSByName("css_sick"));
        Assert.False(sick.HasAnySpecialState(Alignment.None));
        Assert.True(sick.IsWorkable());

        PassFedDay();
        Assert.True(inspired.HasAnySpecialState(Alignment.Good));
        PassFedDay();
        Assert.False(inspired.HasAnySpecialState(Alignment.Good));
        Assert.True(cursed.IsAlive);
        PassFedDay();
        PassFedDay();
        Assert.True(cursed.IsDead(DeathType.Death));
        Assert.False(cursed.HasAnySpecialState(Alignment.None));
        Assert.Contains(cursed, pips.GetAllPips());
        Assert.Equal(3, pips.VillageSize);
        Assert.True(pips.HasAtLeastNDeadPips(1, DeathType.Death));
        Assert.False(pips.HasAtLeastNDeadPips(1, DeathType.Disappear));

        exiled.Disappear(false);
        session.Run("frames 5");
        Assert.True(exiled.IsDead(DeathType.Disappear));
        Assert.Equal(2, pips.VillageSize);
        Assert.True(pips.HasAtLeastNDeadPips(1, DeathType.Disappear));
        Assert.True(pips.HasAtLeastNDeadPips(1, DeathType.Death) && !pips.HasAtLeastNDeadPips(2, DeathType.Death));
    }

    // Without food a villager goes hungry; fed the next day it is hungry no more, hungry a second day it dies.
    [Fact]
    public void AVillagerHungryTwoDaysInARowDies()
    {
        using GameSession session = GameSession.StartNewGame();
        PipsHandler pips = Game.I.pipsHandler;
        CreatureSpecialStateDefinition hungry = Game.I.specialStatesHandler.HungryCSS;
        SetFood(0);
        session.PassDay();
        List<Pipo> alive = pips.GetAllAlivePips_NoAlloc().ToList();
        Assert.Equal(4, alive.Count);
        Assert.All(alive, p => Assert.True(p.HasSpecialState(hungry)));

        SetFood(2);
        session.PassDay();
        Assert.Equal(2, pips.VillageSize);
        Assert.All(pips.GetAllAlivePips_NoAlloc(), p => Assert.False(p.HasSpecialState(hungry)));
        Assert.True(pips.HasAtLeastNDeadPips(2, DeathType.Death));

        SetFood(0);
        session.PassDay();
        Assert.Equal(2, pips.VillageSize);
        Assert.All(pips.GetAllAlivePips_NoAlloc(), p => Assert.True(p.HasSpecialState(hungry)));
    }
}
