using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The entry for saving information on AnimChoice - dX and dY location of the detail
/// </summary>

[System.Serializable]
public class DetailAnimationFrameData {
    public int dX, dY;
    /// <summary>
    /// Per-frame offset of an accessory for one animation; dX and dY move the detail relative to
    /// the character.
    /// </summary>
    public bool mirror;
    public Direction dir = Direction.E;
    public DetailPos pos;
}

[System.Serializable]
public class DetailAnimationData {
    public AnimChoice animChoice;
    public DetailAnimationFrameData[] frameDatas;
    /// <summary>
    /// When not NONE, this entry reuses the frames of another animation choice.
    /// </summary>
    public AnimChoice copyFromChoice = AnimChoice.NONE;
}

[CreateAssetMenu]
public class DetailAnimationDataContainer : ScriptableObject {
    /// <summary>
    /// If any animation data is missing, then we copy it from here
    /// </summary>
    public DetailAnimationDataContainer baseFrom;
    public List<DetailAnimationData> datas;
}
