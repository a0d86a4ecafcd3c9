// Stand-in for UnityEngine.RectTransform (Unity engine): a Transform with anchors, pivot and size, laid out against its parent's rect.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The rect is sizeDelta plus the part of the parent's rect between the anchors; anchoredPosition is the
    /// pivot's offset from the anchor reference point in the parent's rect, and localPosition follows from it
    /// (rotation is ignored). A rect with no RectTransform parent lays out against the screen, as a root canvas
    /// does, with anchoredPosition equal to localPosition.
    /// </summary>
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;

        /// <summary>The raw local position as last kept in step with m_AnchoredPosition.</summary>
        private Vector3 m_SyncedLocal;

        /// <summary>
        /// anchoredPosition is what is stored, as in Unity, so a child keeps it when its parent's rect changes.
        /// When the engine wrote the raw local position itself (a RectTransform replacing a plain Transform takes
        /// over its position), anchoredPosition is taken from that.
        /// </summary>
        private void EnsureAnchoredPosition()
        {
            Vector3 raw = localPositionValue;
            if (raw.x != m_SyncedLocal.x || raw.y != m_SyncedLocal.y || raw.z != m_SyncedLocal.z)
            {
                Vector2 reference = AnchorReference;
                m_AnchoredPosition = new Vector2(raw.x - reference.x, raw.y - reference.y);
                m_SyncedLocal = raw;
            }
        }

        private void WriteLocal(Vector3 value)
        {
            localPositionValue = value;
            m_SyncedLocal = value;
        }

        public override Vector3 localPosition
        {
            get
            {
                EnsureAnchoredPosition();
                Vector2 reference = AnchorReference;
                return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, localPositionValue.z);
            }
            set
            {
                Vector2 reference = AnchorReference;
                m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                WriteLocal(value);
            }
        }

        private RectTransform ParentRectTransform
        {
            get { return parent as RectTransform; }
        }

        /// <summary>The parent's rect in the parent's local space (the screen, centred, for a root).</summary>
        private Rect ParentRect
        {
            get
            {
                RectTransform p = ParentRectTransform;
                if (p != null)
                {
                    return p.rect;
                }
                float w = Screen.width;
                float h = Screen.height;
                return new Rect(-w / 2f, -h / 2f, w, h);
            }
        }

        /// <summary>The point in the parent's space that anchoredPosition is measured from.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                if (ParentRectTransform == null)
                {
                    return Vector2.zero;
                }
                Rect pr = ParentRect;
                float ax = Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x);
                float ay = Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y);
                return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { Vector2 keep = anchoredPosition; m_AnchorMin = value; anchoredPosition = keep; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { Vector2 keep = anchoredPosition; m_AnchorMax = value; anchoredPosition = keep; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { Vector2 keep = anchoredPosition; m_Pivot = value; anchoredPosition = keep; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                EnsureAnchoredPosition();
                return m_AnchoredPosition;
            }
            set
            {
                EnsureAnchoredPosition();
                m_AnchoredPosition = value;
                Vector2 reference = AnchorReference;
                WriteLocal(new Vector3(reference.x + value.x, reference.y + value.y, localPositionValue.z));
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Rect pr = ParentRect;
            float parentSize = i == 0 ? pr.width : pr.height;
            float anchorSpan = i == 0 ? m_AnchorMax.x - m_AnchorMin.x : m_AnchorMax.y - m_AnchorMin.y;
            Vector2 sd = m_SizeDelta;
            if (i == 0)
            {
                sd.x = size - parentSize * anchorSpan;
            }
            else
            {
                sd.y = size - parentSize * anchorSpan;
            }
            m_SizeDelta = sd;
        }

        /// <summary>Corners in this transform's local space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = LocalToWorld(this, fourCornersArray[i]);
            }
        }

        /// <summary>Local point to world through scale and position of each transform up the chain (no rotation).</summary>
        internal static Vector3 LocalToWorld(Transform t, Vector3 point)
        {
            for (Transform cur = t; cur != null; cur = cur.parent)
            {
                point = Vector3.Scale(point, cur.localScale) + cur.localPosition;
            }
            return point;
        }
    }
}
