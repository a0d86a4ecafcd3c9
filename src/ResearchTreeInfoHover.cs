/// <summary>
/// An entry of the research tree that tells of its definition when the pointer (or the
/// controller's focus) is on it; picked, it asks the tree to research it.
/// </summary>
public class ResearchTreeInfoHover : InteractableUIElement
{
    public GameElementDefinition definition;

    public override void Enter()
    {
        if (definition != null)
        {
            ConnectToAgepedia(definition, InfoType.Description);
        }
    }

    public override void Activate()
    {
        Game.I.researchTree.Pick((BuildingDefinition)definition);
    }
}
