using System.Text;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// The counts of the villagers (total, free, busy, children): kept as set and written, on RefreshCounts, in the text under this object.
/// </summary>
public class ActionsUI : MonoBehaviour
{
    /// <summary>
    /// Whether there is something to show about a kind of special state.
    /// </summary>
    public class SpecialStatesEntry
    {
        public void SetDataAvailable()
        {
        }
    }

    public TextUI countsUI;
    public Transform guiTransform;

    public SpecialStatesEntry buildingSSDict = new SpecialStatesEntry();

    public int Total { get; private set; }
    public int Available { get; private set; }
    public int Busy { get; private set; }
    public int Workable { get; private set; }
    public int Children { get; private set; }

    public string ShownText { get; private set; } = string.Empty;

    public void SetTotal(int n) { Total = n; }
    public void SetAvailable(int n) { Available = n; }
    public void SetBusy(int n) { Busy = n; }
    public void SetWorkable(int n) { Workable = n; }
    public void SetUnworkable(int n) { }
    public void SetChildren(int n) { Children = n; }
    public void SetAllSSAffected(int n) { }
    public void SetElder(bool available) { }

    /// <summary>
    /// Shows the counts (when they changed, or when forced).
    /// </summary>
    public void RefreshCounts(bool forced = false)
    {
        var sb = new StringBuilder();
        sb.Append(Line("ui_villagers_free", "free {0}/{1}", Available, Workable));
        sb.Append(" | ").Append(Line("ui_villagers_busy", "busy {0}", Busy));
        sb.Append(" | ").Append(Line("ui_villagers_children", "children {0}", Children));
        sb.Append(" | ").Append(Line("ui_villagers_total", "villagers {0}", Total));
        string text = sb.ToString();
        if (text == ShownText && !forced)
        {
            return;
        }
        ShownText = text;
        if (countsUI == null)
        {
            GameObject go = new GameObject("Counts");
            go.transform.SetParent(transform, false);
            countsUI = go.AddComponent<TextUI>();
        }
        countsUI.Text = text;
    }

    /// <summary>
    /// The localised text of the key, or the plain one when the key is not there.
    /// </summary>
    private static string Line(string key, string plain, params int[] values)
    {
        string[] pars = System.Array.ConvertAll(values, v => v.ToString());
        return LocalizationEngine.HasKey(key) ? LocalizationEngine.GetText(key, pars) : string.Format(plain, System.Array.ConvertAll(pars, p => (object)p));
    }

    public Transform GetGuiTransform()
    {
        return guiTransform != null ? guiTransform : transform;
    }
}
