using System;
using System.Collections;

public partial class Building : GameWorldElement, IGameplayElement, ISSTarget
{
    /// <summary>
    /// The booked workers join the action: the action is set with the turns its cost gives, the
    /// workers go to the building, and the building shows them.
    /// </summary>
    private void AddBookedWorkersAndFeedback(WorkAction action, int param)
    {
        ActionLogic logic = ActionLogicFor(action, param);
        int nTurns = logic != null && !ActionUtils.IsBuildAction(action) ? logic.Cost(true).Turns : 0;
        GameElementDefinition ged = logic != null ? logic.GED : null;
        ActionChoice.AssignAction(action, param, ged, nTurns);
        AddBookedWorkers();
        FeedbackGetWorkers(action, param);
        UpdateActivationFeedback();
    }

    /// <summary>
    /// After the player's input: the action's own logic runs, then its animation.
    /// </summary>
    private IEnumerator PerformLogic(WorkAction action, Action actionFunc)
    {
        actionFunc?.Invoke();
        yield return PerformAnimation(action);
    }

    private IEnumerator PerformAnimation(WorkAction action)
    {
        yield return feedback.EnterSpecialActionCO(action);
    }
}
