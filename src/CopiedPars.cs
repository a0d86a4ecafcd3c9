using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Parameters given to the mini animations under this object once the sequence has its final
/// steps (after copies and substitutions): each named field of theirs takes the value.
/// </summary>
public class CopiedPars : MonoBehaviour
{
    [Serializable]
    public class Par
    {
        public string fieldName;
        public string value;
    }

    public Par[] pars = new Par[0];

    public void Apply(StartSequenceGeneralAnimation ssga)
    {
        AbstractMiniAnimation[] minis = GetComponentsInChildren<AbstractMiniAnimation>(true);
        foreach (var mini in minis)
        {
            mini.ssga = ssga;
            foreach (var par in pars)
            {
                FieldInfo field = mini.GetType().GetField(par.fieldName, BindingFlags.Public | BindingFlags.Instance);
                if (field == null)
                {
                    continue;
                }
                try
                {
                    object value = field.FieldType.IsEnum
                        ? Enum.Parse(field.FieldType, par.value)
                        : Convert.ChangeType(par.value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture);
                    field.SetValue(mini, value);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"Cannot set {par.fieldName} of {mini.name} to {par.value}: {e.Message}");
                }
            }
        }
    }
}
