// Stand-in for UnityEngine.UI layout (Unity UI package): LayoutElement, LayoutGroup, Vertical/GridLayoutGroup, ContentSizeFitter, LayoutRebuilder, and UnityEngine.RectOffset.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }

        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }

        public override string ToString()
        {
            return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
        }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutIgnorer
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;
        [SerializeField] private int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    /// <summary>Arranges its active children when the layout is rebuilt (LayoutRebuilder).</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        protected RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The active children that take part in the layout.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                RectTransform rt = rectTransform;
                if (rt == null)
                {
                    return list;
                }
                for (int i = 0; i < rt.childCount; i++)
                {
                    RectTransform child = rt.GetChild(i) as RectTransform;
                    if (child == null || !child.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    LayoutElement element = child.GetComponent<LayoutElement>();
                    if (element != null && element.enabled && element.ignoreLayout)
                    {
                        continue;
                    }
                    list.Add(child);
                }
                return list;
            }
        }

        /// <summary>Preferred size of a child: its LayoutElement when set, else its current rect size.</summary>
        internal static float PreferredSize(RectTransform child, int axis)
        {
            LayoutElement element = child.GetComponent<LayoutElement>();
            if (element != null && element.enabled)
            {
                float p = axis == 0 ? element.preferredWidth : element.preferredHeight;
                if (p >= 0f)
                {
                    return p;
                }
            }
            Rect r = child.rect;
            return axis == 0 ? r.width : r.height;
        }

        /// <summary>The size this group wants on an axis (padding plus its children).</summary>
        public abstract float GetPreferredSize(int axis);

        public abstract void SetLayout();

        protected void SetChildAlongAxis(RectTransform child, int axis, float pos, float size)
        {
            // Anchored to the top-left corner, as the layout groups drive their children.
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            child.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
            Vector2 ap = child.anchoredPosition;
            if (axis == 0)
            {
                ap.x = pos + size * child.pivot.x;
            }
            else
            {
                ap.y = -pos - size * (1f - child.pivot.y);
            }
            child.anchoredPosition = ap;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;
        [SerializeField] protected bool m_ReverseArrangement;

        protected abstract int MainAxis { get; }

        public override float GetPreferredSize(int axis)
        {
            List<RectTransform> children = rectChildren;
            float total = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            if (axis == MainAxis)
            {
                foreach (RectTransform c in children)
                {
                    total += PreferredSize(c, axis);
                }
                total += Math.Max(0, children.Count - 1) * m_Spacing;
            }
            else
            {
                float max = 0f;
                foreach (RectTransform c in children)
                {
                    max = Math.Max(max, PreferredSize(c, axis));
                }
                total += max;
            }
            return total;
        }

        /// <summary>Places the children one after another along the main axis, from the top-left padding.</summary>
        public override void SetLayout()
        {
            List<RectTransform> children = rectChildren;
            if (m_ReverseArrangement)
            {
                children.Reverse();
            }
            int main = MainAxis;
            int cross = 1 - main;
            Rect own = rectTransform.rect;
            float crossAvailable = (cross == 0 ? own.width - m_Padding.horizontal : own.height - m_Padding.vertical);
            bool controlCross = cross == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expandCross = cross == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float pos = main == 0 ? m_Padding.left : m_Padding.top;
            foreach (RectTransform c in children)
            {
                float size = PreferredSize(c, main);
                float crossSize = controlCross && expandCross ? crossAvailable : PreferredSize(c, cross);
                SetChildAlongAxis(c, main, pos, size);
                SetChildAlongAxis(c, cross, cross == 0 ? m_Padding.left : m_Padding.top, crossSize);
                pos += size + m_Spacing;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis { get { return 1; } }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        private int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                return m_ConstraintCount;
            }
            if (m_Constraint == Constraint.FixedRowCount)
            {
                return Math.Max(1, (count + m_ConstraintCount - 1) / m_ConstraintCount);
            }
            float width = rectTransform.rect.width - m_Padding.horizontal;
            return Math.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        public override float GetPreferredSize(int axis)
        {
            int count = rectChildren.Count;
            int columns = Columns(count);
            int rows = Math.Max(1, (count + columns - 1) / columns);
            return axis == 0
                ? m_Padding.horizontal + columns * m_CellSize.x + (columns - 1) * m_Spacing.x
                : m_Padding.vertical + rows * m_CellSize.y + (rows - 1) * m_Spacing.y;
        }

        /// <summary>Fills rows from the upper-left corner, left to right.</summary>
        public override void SetLayout()
        {
            List<RectTransform> children = rectChildren;
            int columns = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                int col = i % columns;
                int row = i / columns;
                SetChildAlongAxis(children[i], 0, m_Padding.left + col * (m_CellSize.x + m_Spacing.x), m_CellSize.x);
                SetChildAlongAxis(children[i], 1, m_Padding.top + row * (m_CellSize.y + m_Spacing.y), m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        /// <summary>Sizes the rect to what its layout group (or its Text) prefers.</summary>
        public void SetLayout()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null)
            {
                return;
            }
            for (int axis = 0; axis < 2; axis++)
            {
                FitMode fit = axis == 0 ? m_HorizontalFit : m_VerticalFit;
                if (fit == FitMode.Unconstrained)
                {
                    continue;
                }
                float size;
                LayoutGroup group = GetComponent<LayoutGroup>();
                Text text = GetComponent<Text>();
                if (group != null && group.enabled)
                {
                    size = group.GetPreferredSize(axis);
                }
                else if (text != null)
                {
                    size = axis == 0 ? text.preferredWidth : text.preferredHeight;
                }
                else
                {
                    continue;
                }
                rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
            }
        }
    }

    /// <summary>Layout is applied at once when it is asked for: children first, then their parents.</summary>
    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
            {
                return;
            }
            // The layout root is the topmost enabled layout group or fitter in an unbroken chain above rect.
            RectTransform root = rect;
            for (RectTransform p = rect.parent as RectTransform; p != null; p = p.parent as RectTransform)
            {
                LayoutGroup g = p.GetComponent<LayoutGroup>();
                if (g == null || !g.enabled)
                {
                    break;
                }
                root = p;
            }
            ForceRebuildLayoutImmediate(root);
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null || !layoutRoot.gameObject.activeInHierarchy)
            {
                return;
            }
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                RectTransform child = layoutRoot.GetChild(i) as RectTransform;
                if (child != null)
                {
                    ForceRebuildLayoutImmediate(child);
                }
            }
            ContentSizeFitter fitter = layoutRoot.GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.enabled)
            {
                fitter.SetLayout();
            }
            LayoutGroup group = layoutRoot.GetComponent<LayoutGroup>();
            if (group != null && group.enabled)
            {
                group.SetLayout();
            }
        }
    }
}
