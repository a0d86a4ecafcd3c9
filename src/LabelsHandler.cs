/// <summary>
/// The labels (tags and connections) between villagers: removing a connection takes it off both
/// villagers it joins.
/// </summary>
public class LabelsHandler : MonoSingleton<LabelsHandler>
{
    public void RemoveTagLink(Pipo pip, LabelDefinition labelDef)
    {
        if (pip == null || labelDef == null)
        {
            return;
        }
        foreach (var link in pip.CurrentTagLinks)
        {
            if (link.labelId != labelDef.ID)
            {
                continue;
            }
            Pipo other = link.Other;
            if (other != null)
            {
                other.RemoveTagLink(labelDef.ID, pip.UID);
            }
        }
        pip.RemoveTagLink(labelDef.ID);
    }
}
