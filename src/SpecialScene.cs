/*
 * SpecialScene is an empty GameVisualElement subclass. ActionsHandler reads pip counts from the
 * game's pips handler on each call and pushes them to its actions UI and the left actions UI. It
 * starts the next-turn animation when no free workable pips remain and exposes queries on
 * available actions, overall or per class.
 */
using UnityEngine;

public class SpecialScene : GameVisualElement {
}

public class ActionsHandler {
    private ActionsUI ActionsUi;
    private ActionsNextTurnAnimation actionsNextTurnAnimation;

    /// <summary>
    /// Read live on every access, so each query reflects the pips handler's current count.
    /// </summary>
    private int availableActions => Game.I.pipsHandler.NWorkableFreePips;

    public void Initialise(ActionsUI ActionsUi, ActionsNextTurnAnimation actionsNextTurnAnimation) {
        this.ActionsUi = ActionsUi;
        this.actionsNextTurnAnimation = actionsNextTurnAnimation;
    }
    
    public void UpdateCurrentAvailableActions(bool forced = false) {
        // While building refreshing is disabled the UI keeps its previous values and the animation
        // is left as it was.
        if (!Game.I.buildingsHandler.EnableRefreshing) {
            return;
        }

        var pipsHandler = Game.I.pipsHandler;
        
        ActionsUi.SetTotal(pipsHandler.VillageSize);
        ActionsUi.SetAvailable(pipsHandler.NWorkableFreePips);
        ActionsUi.SetBusy(pipsHandler.NWorkableBusyPips);
        ActionsUi.SetWorkable(pipsHandler.NWorkablePips);
        ActionsUi.SetUnworkable(pipsHandler.NUnworkableAdultPips);
        ActionsUi.SetChildren(pipsHandler.NAliveChildrenPips);
        ActionsUi.SetAllSSAffected(pipsHandler.NAffectedPips);


        if (ObjectUtils.NotNull(Game.I.elder)) {
            ActionsUi.SetElder(Game.I.elder.IsWorkableAndFree(WorkAction.NONE));
        }

        ActionsUi.RefreshCounts(forced);
        Game.I.ActionsUi_Left.RefreshCounts(forced);

        // Example: with zero free workable pips the animation is turned on; any positive count
        // turns it off.
        if (availableActions == 0) {
            actionsNextTurnAnimation.AnimationOn();
            return;
        }
        actionsNextTurnAnimation.AnimationOff();
        
    }

    public bool HasAvailableActions() {
        return availableActions > 0;
    }

    public bool HasAvailableActions(ClassDefinition classDef) {
        return Game.I.pipsHandler.NWorkableFreePipsOfClass(classDef) > 0;
    }

    /// <summary>
    /// Example: with 2 available actions, a request for 3 returns false.
    /// </summary>
    public bool HasAtLeastActions(int n) {
        return availableActions >= n;
    }

    public int AvailableActions => availableActions;

    public int AvailableActionsOfClass(ClassDefinition classDef) {
        return Game.I.pipsHandler.NWorkableFreePipsOfClass(classDef);
    }

    public Transform GetGuiTransform() {
        return ActionsUi.GetGuiTransform();
    }
}
