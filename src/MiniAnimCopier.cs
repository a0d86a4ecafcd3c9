using UnityEngine;

/// <summary>
/// Brings another event's animation steps into this sequence: the children of the copied object
/// are copied under this one, once.
/// </summary>
public class MiniAnimCopier : MonoBehaviour
{
    public GameObject copiedFrom;

    public bool AlreadySet { get; private set; }

    public void CopyOtherEventLogic()
    {
        if (AlreadySet)
        {
            return;
        }
        AlreadySet = true;
        if (copiedFrom == null)
        {
            return;
        }
        Transform source = copiedFrom.transform;
        for (int i = 0; i < source.childCount; i++)
        {
            GameObject copy = Instantiate(source.GetChild(i).gameObject, transform);
            copy.name = source.GetChild(i).gameObject.name;
        }
    }
}
