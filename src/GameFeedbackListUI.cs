/// <summary>
/// A paged list of feedback rows (InfoContainerUI): one valued icon per GameElementFeedback.
/// </summary>
public class GameFeedbackListUI : GenericListUI<ValuedIconUI, GameElementFeedback>
{
    public InfoType InfoType;

    protected override void AssignToUI(GameElementFeedback data, ValuedIconUI ui)
    {
        ui.Assign(data, InfoType);
    }
}
