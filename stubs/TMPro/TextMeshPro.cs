// Stand-in for TMPro (TextMesh Pro): TMP_Text and TextMeshProUGUI are UI graphics that hold their text (kept in the
// serialized field m_text, as in the package, so Instantiate and prefab descriptions carry it); nothing is laid out
// or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
