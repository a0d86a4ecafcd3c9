using System;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// A connection between two creatures (friends, rivals, an action one did to the other): the
/// label's ID, the other creature's UID and kind, which side this creature is on (isTarget) and
/// the turns since it was made. Each of the two creatures keeps its own copy, with opposite sides.
/// A default value (labelId 0) is "no link": FirstOrDefault over links gives one, and Exists is
/// false for it.
/// </summary>
[Serializable]
public struct TagLink
{
    public int labelId;
    public int otherId;
    public GameDefinitionType otherDef;
    public bool isTarget;
    public int turnsElapsed;

    [JsonIgnore]
    public bool Exists
    {
        get { return labelId != 0; }
    }

    [JsonIgnore]
    public LabelDefinition labelDef
    {
        get
        {
            if (labelId == 0)
            {
                return null;
            }
            int id = labelId;
            return DefinitionsHelper.GetAllDefinitions<LabelDefinition>().FirstOrDefault(x => x.ID == id);
        }
    }

    /// <summary>
    /// The other creature of the link (a villager), when it is still in the village.
    /// </summary>
    [JsonIgnore]
    public Pipo Other
    {
        get
        {
            if (!Exists || Game.I == null || Game.I.pipsHandler == null)
            {
                return null;
            }
            return Game.I.pipsHandler.GetPipByUID(otherId);
        }
    }

    [JsonIgnore]
    public bool CanOtherParticipateInEvents
    {
        get
        {
            Pipo other = Other;
            return other != null && other.IsAlive && other.CanParticipateInEvents();
        }
    }
}
