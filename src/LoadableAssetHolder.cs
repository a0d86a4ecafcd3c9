/*
 * Two ScriptableObject types that hold serialized arrays: a generic one, and a GameObject one with
 * integer IDs.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoadableAssetHolder<T> : ScriptableObject
{
    public T[] List;

}

[System.Serializable]
public class LoadableGameObjectHolder : ScriptableObject 
{
    public int[] IDs;
    public GameObject[] List;
}
