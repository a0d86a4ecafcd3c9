/// <summary>
/// The state of one scale in the current game: its definition and its saved data (enabled,
/// destroyed). Its value lives in the scale's gems, kept by the resources.
/// </summary>
public class ScaleBalance
{
    public ScaleDefinition scale;
    public ScaleBalanceSaveData saveData = new ScaleBalanceSaveData();

    public ScaleBalance(ScaleDefinition scale)
    {
        this.scale = scale;
    }

    public override string ToString()
    {
        return (scale != null ? scale.name : "?") + " " + saveData;
    }
}
