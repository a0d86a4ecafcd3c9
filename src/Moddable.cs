/*
 * Holds an integer whose value is a stored base plus the bonus from the definition's traits of
 * type T, worked out again on every read.
 */
using System;

[Serializable]
public struct Moddable<T> where T: TraitDefinition
{
    public int Base;
    public GameElementDefinition ged;

    public int Get()
    {
        return Base + ged.ValueFromTraits<T>();
    }

    /// <summary>
    /// Lets the struct be used directly where an int is expected, so each use calls Get.
    /// </summary>
    public static implicit operator int(Moddable<T> d)
    {
        return d.Get();
    }

    public override string ToString()
    {
        return Get().ToString();
    }

    public void Set(GameElementDefinition ged, int baseValue)
    {
        this.ged = ged;
        Base = baseValue;
    }
}
