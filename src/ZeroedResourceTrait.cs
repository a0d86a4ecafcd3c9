/// <summary>
/// A resource trait whose output filter always returns zero, ignoring both inputs.
/// </summary>
public class ZeroedResourceTrait : ResourceTrait
{
    public override float FilterOutputValue(float tmpValue, int paramValue)
    {
        return 0;
    }
}
