/// <summary>
/// A trait that changes one game parameter: registering it adds it to the parameter, so the
/// parameter's value passes through Apply.
/// </summary>
public abstract class Modifier<T> : Modifier
{
    public abstract GameParameter<T> Parameter { get; }

    public abstract T Apply(T fromValue);

    public override void Register()
    {
        if (Parameter != null) Parameter.AddModifier(this);
    }

    public override void Unregister()
    {
        if (Parameter != null) Parameter.RemoveModifier(this);
    }
}
