/*
 * Holds a value plus a flag that records whether it was ever set, so a cached null result can be
 * told apart from no lookup yet. Ref is a struct, so Set changes a field in place but changes only
 * a copy when called on one; Pointer is the class form.
 */
using System;

[Serializable]
public struct Ref<T>
{
    public T reference;
    public bool isSet;

    public T r
    {
        get { return reference; }
    }

    public Ref(T value)
    {
        reference = value;
        isSet = true;
    }

    public bool isNull
    {
        get { return !isSet; }
    }

    public void Set(T r)
    {
        reference = r;
        isSet = true;
    }

    public void Unset()
    {
        isSet = false;
    }
}

[Serializable]
public class Pointer<T>
{
    public T reference;
    public bool isSet;

    public bool isNull
    {
        get { return !isSet; }
    }

    public void Set(T r)
    {
        reference = r;
        isSet = true;
    }

    public void Unset()
    {
        isSet = false;
    }
}
