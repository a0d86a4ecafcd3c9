/// <summary>
/// Lists game element definitions, passing the list's InfoType into each icon's Assign call.
/// </summary>
public class GameDefListUI : GenericListUI<ValuedIconUI, GameElementDefinition>
{
    public InfoType InfoType;

    protected override void AssignToUI(GameElementDefinition data, ValuedIconUI ui)
    {
        ui.Assign(data, InfoType: InfoType);
    }
}
