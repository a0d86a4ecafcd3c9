/// <summary>
/// Saves and restores the scale balances: one ScaleBalanceData per balance, a flag per balance for
/// whether events have affected its scale, and the chosen scenario index. The arrays are sized in
/// the constructor and matched to the handler's balances by position, so the balance count must
/// stay the same between construction, saving and loading.
/// </summary>
public class ScalesHandlerData : AbstractSaveData {
    bool[] scalesWasAffectedByEvents;
    ScaleBalanceData[] scaleBalancesData;
    int scenarioIndex;
    int nBalances;

    public ScalesHandlerData(int nBalances)
    {
        this.nBalances = nBalances;
        scaleBalancesData = new ScaleBalanceData[nBalances];
        scalesWasAffectedByEvents = new bool[nBalances];
        for(int i = 0; i < nBalances; i++)
        {
            scaleBalancesData[i] = new ScaleBalanceData(i);
        }
    }

    public void SetValues(ScalesHandler handler)
    {
        var balances = handler.AllBalances;
        // Loops over the handler's balances, so it throws if there are more of them than the count
        // given to the constructor.
        for(int i = 0; i < balances.Count; i++)
        {
            scaleBalancesData[i].SetValues(balances[i]);
            scalesWasAffectedByEvents[i] = handler.ScaleWasAffectedByEvent(balances[i].scale);
        }

        scenarioIndex = handler.chosenScenarioIndex;
    }

    public void GetValues(ScalesHandler handler)
    {
        var balances = handler.AllBalances;
        for(int i = 0; i < balances.Count; i++)
        {
            var balance = balances[i];
            scaleBalancesData[i].GetValues(balance);
            handler.SetScaleEffectedByEvent(balance.scale, scalesWasAffectedByEvents[i]);
        }

        handler.ForceScenarioIndex(scenarioIndex);
    }

    public void Save()
    {
        foreach(var data in scaleBalancesData)
            data.Save();
        for(int i = 0; i < nBalances; i++)
        {
            // One key per balance, so index 2 is stored as "scale_2_seen".
            SS.SetBool($"scale_{i}_seen", scalesWasAffectedByEvents[i]);
        }
        SS.SetInt($"scale_scenarioIndex", scenarioIndex);
    }

    public void Load()
    {
        foreach(var data in scaleBalancesData)
            data.Load();
        
        for(int i = 0; i < nBalances; i++)
        {
            // A missing key gives false here, and 0 for the scenario index below.
            scalesWasAffectedByEvents[i] = SS.GetBool($"scale_{i}_seen", false);
        }

        scenarioIndex = SS.GetInt($"scale_scenarioIndex", 0);
    }

    public override string ToString()
    {
        string str = "";
        str += $"\nScenario index: {scenarioIndex}";
        for(int i = 0; i < nBalances; i++)
        {
            str += $"\n{scaleBalancesData[i]} seen: {scalesWasAffectedByEvents[i]}";
        }
        return str;
    }
}
