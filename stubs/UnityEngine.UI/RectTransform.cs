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

        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        public delegate void ReapplyDrivenProperties(RectTransform driven);

        public static event ReapplyDrivenProperties reapplyDrivenProperties;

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

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); Vector3 lp = localPosition; localPosition = new Vector3(lp.x, lp.y, value.z); }
        }

        /// <summary>Lower-left corner offset from the lower-left anchor.</summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - (anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        /// <summary>Upper-right corner offset from the upper-right anchor.</summary>
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - (anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot));
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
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

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchorValue = end ? 1f : 0f;
            Vector2 keepPivot = m_Pivot;
            Vector2 aMin = m_AnchorMin;
            Vector2 aMax = m_AnchorMax;
            Vector2 sd = m_SizeDelta;
            if (axis == 0)
            {
                aMin.x = anchorValue;
                aMax.x = anchorValue;
                sd.x = size;
            }
            else
            {
                aMin.y = anchorValue;
                aMax.y = anchorValue;
                sd.y = size;
            }
            m_AnchorMin = aMin;
            m_AnchorMax = aMax;
            m_SizeDelta = sd;
            Vector2 ap = anchoredPosition;
            float p = axis == 0 ? keepPivot.x : keepPivot.y;
            float pos = end ? -inset - size * (1f - p) : inset + size * p;
            if (axis == 0)
            {
                ap.x = pos;
            }
            else
            {
                ap.y = pos;
            }
            anchoredPosition = ap;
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

        public void ForceUpdateRectTransforms()
        {
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Whether a screen point falls inside the rect (orthographic cameras, no rotation).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null)
            {
                return false;
            }
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector2 a = WorldToScreenPoint(cam, corners[0]);
            Vector2 b = WorldToScreenPoint(cam, corners[2]);
            return screenPoint.x >= Mathf.Min(a.x, b.x) && screenPoint.x <= Mathf.Max(a.x, b.x)
                && screenPoint.y >= Mathf.Min(a.y, b.y) && screenPoint.y <= Mathf.Max(a.y, b.y);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        /// <summary>With no camera the world is the screen (an overlay canvas).</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
            {
                return false;
            }
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 origin = RectTransform.LocalToWorld(rect, Vector3.zero);
            Vector3 unit = RectTransform.LocalToWorld(rect, Vector3.one) - origin;
            localPoint = new Vector2(unit.x != 0f ? (world.x - origin.x) / unit.x : 0f, unit.y != 0f ? (world.y - origin.y) / unit.y : 0f);
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            if (rect != null)
            {
                worldPoint.z = rect.position.z;
            }
            return rect != null;
        }
    }
}
