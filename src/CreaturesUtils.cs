using System.Collections.Generic;

/// <summary>
/// Helpers over groups of creatures.
/// </summary>
public static class CreaturesUtils
{
    /// <summary>
    /// Puts the creatures under (or out of) an event's control: while controlled, they do not go
    /// about on their own between the event's orders.
    /// </summary>
    public static void SetEventControlled(List<Creature> creatures, bool choice)
    {
        if (creatures == null)
        {
            return;
        }
        for (int i = 0; i < creatures.Count; i++)
        {
            if (creatures[i] != null)
            {
                creatures[i].SetEventControlled(choice);
            }
        }
    }
}
