using UnityEngine;

/// <summary>
/// Nudges outcomes toward rollChance; e.g. chance 0.3 with a running rate of 0.5 gives 0.3 - 0.2/5
/// = 0.26.
/// </summary>
public class PseudoRandomizer
{
    int totalRolls;
    int successRolls;
    float rollChance;

    public int TotalRolls => totalRolls;

    public void SetTotalRolls(int totalRolls)
    {
        this.totalRolls = totalRolls;
    }

    public PseudoRandomizer(float rollChance)
    {
        this.rollChance = rollChance;
    }

    /// <summary>
    /// Resets both totalRolls and successRolls.
    /// </summary>
    public void Clear()
    {
        totalRolls = 0;
        successRolls = 0;
    }

    public bool Roll()
    {
        // get running chance - default to true chance until we have more than 10 rolls
        float runningChance = rollChance;
        if (totalRolls > 10)
        {
            runningChance = (successRolls) * 1f / (totalRolls * 1f);
        }
        // lower - if lower then we increase chance, if higher we decrease
        float diff = runningChance - rollChance;
        // start with the same chance and correct it by a fifth of the difference
        float newChance = rollChance - diff / 5f;

        bool rollSuceeded = CRandom.I.RollControlled(newChance);
        totalRolls++;
        if(rollSuceeded)
        {
            successRolls++;
        }
        return rollSuceeded;
    }
}
