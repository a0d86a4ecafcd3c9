// Stand-in for UnityEngine.UI.ScrollRect (Unity UI package): moves its content inside the viewport by scroll and normalized position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The normalized position is measured from the content's rect against the viewport's rect (content a child
    /// of the viewport, no rotation). When the content does not overflow on an axis there is nothing to scroll;
    /// the position told for that axis is kept and read back.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private RectTransform m_Viewport;

        private Vector2 m_ToldPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

        /// <summary>
        /// Only stored: the stub never moves the content by it, where Unity's ScrollRect applies it
        /// each frame as inertia.
        /// </summary>
        public Vector2 velocity { get; set; }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        /// <summary>Content's min and size, and the view's min and size, on one axis, in the view's space.</summary>
        private bool GetAxisBounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            contentMin = contentSize = viewMin = viewSize = 0f;
            RectTransform view = viewRect;
            if (m_Content == null || view == null)
            {
                return false;
            }
            Rect vr = view.rect;
            Rect cr = m_Content.rect;
            Vector3 offset = Vector3.zero;
            Vector3 scale = Vector3.one;
            for (Transform t = m_Content; t != null && t != view; t = t.parent)
            {
                offset = Vector3.Scale(offset, t.localScale) + t.localPosition;
                scale = Vector3.Scale(scale, t.localScale);
            }
            if (axis == 0)
            {
                contentMin = offset.x + cr.xMin * scale.x;
                contentSize = cr.width * scale.x;
                viewMin = vr.xMin;
                viewSize = vr.width;
            }
            else
            {
                contentMin = offset.y + cr.yMin * scale.y;
                contentSize = cr.height * scale.y;
                viewMin = vr.yMin;
                viewSize = vr.height;
            }
            return true;
        }

        private float GetNormalizedPosition(int axis)
        {
            float contentMin, contentSize, viewMin, viewSize;
            if (!GetAxisBounds(axis, out contentMin, out contentSize, out viewMin, out viewSize) || contentSize - viewSize <= 0.0001f)
            {
                // Unity reads 0 or 1 here from where the content sits against the view, not the
                // position last told.
                return axis == 0 ? m_ToldPosition.x : m_ToldPosition.y;
            }
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (axis == 0)
            {
                m_ToldPosition.x = value;
            }
            else
            {
                m_ToldPosition.y = value;
            }
            MoveContentTo(value, axis);
        }

        /// <summary>Places the content so that the axis reads value, when it overflows the view.</summary>
        private void MoveContentTo(float value, int axis)
        {
            float contentMin, contentSize, viewMin, viewSize;
            if (GetAxisBounds(axis, out contentMin, out contentSize, out viewMin, out viewSize) && contentSize - viewSize > 0.0001f)
            {
                float newMin = viewMin - value * (contentSize - viewSize);
                Vector3 lp = m_Content.localPosition;
                if (axis == 0)
                {
                    lp.x += newMin - contentMin;
                }
                else
                {
                    lp.y += newMin - contentMin;
                }
                m_Content.localPosition = lp;
            }
        }

        /// <summary>Moves the content, kept inside the view.</summary>
        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (m_Content == null)
            {
                return;
            }
            if (!m_Horizontal)
            {
                position.x = m_Content.anchoredPosition.x;
            }
            if (!m_Vertical)
            {
                position.y = m_Content.anchoredPosition.y;
            }
            m_Content.anchoredPosition = position;
            // Always clamps, as Unity's Clamped movement type does; there is no elastic overshoot
            // that springs back. For example, content 400 tall in a 100 view that reads -0.2 after
            // the move is put back to read 0.
            for (int axis = 0; axis < 2; axis++)
            {
                float contentMin, contentSize, viewMin, viewSize;
                if (GetAxisBounds(axis, out contentMin, out contentSize, out viewMin, out viewSize) && contentSize - viewSize > 0.0001f)
                {
                    float n = GetNormalizedPosition(axis);
                    if (n < 0f || n > 1f)
                    {
                        MoveContentTo(Mathf.Clamp01(n), axis);
                    }
                }
            }
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null)
            {
                return;
            }
            Vector2 delta = data.scrollDelta;
            // A wheel turned up moves the content down, towards its top.
            delta.y *= -1;
            if (vertical && !horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    delta.y = delta.x;
                }
                delta.x = 0;
            }
            if (horizontal && !vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
                {
                    delta.x = delta.y;
                }
                delta.y = 0;
            }
            // Moves by the raw wheel delta; Unity multiplies it by scrollSensitivity first.
            SetContentAnchoredPosition(m_Content.anchoredPosition + delta);
        }
    }
}
