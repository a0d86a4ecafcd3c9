using System.Text;
using UnityEngine;

/// <summary>
/// The panel telling of an elder's own traits. AssignTo moves it under the given pivot and shows
/// the traits of that elder in its text (the child "Text", made when missing).
/// </summary>
public class CustomAreaPanel : MonoBehaviour
{
    public TextUI textUI;

    public void AssignTo(Transform pivot, bool inGame, ElderDefinition def)
    {
        if (pivot != null)
        {
            transform.SetParent(pivot, false);
        }
        gameObject.SetActive(def != null);
        if (textUI == null)
        {
            Transform t = transform.Find("Text");
            GameObject go = t != null ? t.gameObject : new GameObject("Text");
            go.transform.SetParent(transform, false);
            textUI = go.GetOrAddComponent<TextUI>();
        }
        textUI.Text = def != null ? TraitsText(def) : string.Empty;
    }

    private static string TraitsText(ElderDefinition def)
    {
        StringBuilder sb = new StringBuilder();
        foreach (var ptr in def.AllTraits.r)
        {
            TraitDefinition trait = ptr.trait;
            if (trait == null)
            {
                continue;
            }
            if (sb.Length > 0)
            {
                sb.Append('\n');
            }
            sb.Append(trait.GetPrettyName(true));
        }
        return sb.ToString();
    }
}
