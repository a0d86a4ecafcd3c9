using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An effect with no target: it acts on the village or the world as a whole. Any event logic can
/// carry it; it is performed once, whatever the targets, and reverted with RevertVoid.
/// </summary>
public abstract class VoidEventEffect : EventEffect<VoidGameElement>
{
    public override IEnumerator PerformN(List<VoidGameElement> targets)
    {
        nTargetsHit = 0;
        if (RollHit())
            yield return PerformVoid();
        SetResult(nTargetsHit);
    }

    public override IEnumerator PerformSingle(VoidGameElement target)
    {
        yield return PerformN(null);
    }

    protected override IEnumerator PerformOn(VoidGameElement target)
    {
        yield return PerformVoid();
    }

    /// <summary>
    /// What the effect does.
    /// </summary>
    protected abstract IEnumerator PerformVoid();

    public override void Revert(List<VoidGameElement> targets)
    {
        RevertVoid();
    }

    public virtual void RevertVoid()
    {
    }
}
