using System;

/// <summary>
/// An exclusive path of a chain of events: once an event of a branch came, the events of the
/// other branches of the same root are excluded.
/// </summary>
[Serializable]
public class ExclusiveTagPair
{
    public string root;
    public string branch;

    public override bool Equals(object obj)
    {
        ExclusiveTagPair other = obj as ExclusiveTagPair;
        return other != null && other.root == root && other.branch == branch;
    }

    public override int GetHashCode()
    {
        return (root ?? "").GetHashCode() * 31 + (branch ?? "").GetHashCode();
    }

    public override string ToString()
    {
        return root + "/" + branch;
    }
}
