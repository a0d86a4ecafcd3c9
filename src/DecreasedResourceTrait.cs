/// <summary>
/// A resource trait that subtracts the parameter from an output, floored at zero, so 5 minus 7
/// gives 0.
/// </summary>
public class DecreasedResourceTrait : ResourceTrait
{
    public int minus;

    public override int Value => minus;

    public override float FilterOutputValue(float tmpValue, int paramValue)
    {
        return UnityEngine.Mathf.Max(0, tmpValue-paramValue);
    }
}
