using System;
using System.Collections.Generic;

/// <summary>
/// EventController's own saved state: the exclusive chain branches taken (shown and hidden) and
/// the tags of the events that already came.
/// </summary>
[Serializable]
public class EventControllerSaveData : ISaveData
{
    public List<ExclusiveTagPair> exclusiveTagsList = new List<ExclusiveTagPair>();
    public List<ExclusiveTagPair> hiddenExclTagsList = new List<ExclusiveTagPair>();
    public List<string> pastTags = new List<string>();

    public bool apocalypseArrived;
    public int apocalypseDayStart;
}
