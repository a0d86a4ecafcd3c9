// Stand-in for UnityEngine.Renderer, SpriteRenderer, TextMesh and Animation (Unity engine): they hold what they are told; nothing is drawn or animated.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material m_SharedMaterial;
        private bool m_OwnsMaterial;

        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
        public int rendererPriority;
        public bool receiveShadows;

        /// <summary>Nothing is culled: an enabled renderer on an active object counts as seen.</summary>
        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        /// <summary>World-space box of what is drawn: a point at the object's position when nothing is.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; m_OwnsMaterial = false; }
        }

        /// <summary>Reading it gives this renderer its own copy of the shared material first, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial && m_SharedMaterial != null)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial);
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_OwnsMaterial = value != null;
            }
        }
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public Vector2 size = Vector2.one;
        public SpriteDrawMode drawMode = SpriteDrawMode.Simple;
        public SpriteMaskInteraction maskInteraction = SpriteMaskInteraction.None;

        /// <summary>The sprite's box (flipped as shown) scaled and moved to the object's place; no rotation.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Bounds local = sprite.bounds;
                Vector3 center = local.center;
                if (flipX)
                {
                    center.x = -center.x;
                }
                if (flipY)
                {
                    center.y = -center.y;
                }
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, scale);
                size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
                return new Bounds(transform.position + Vector3.Scale(center, scale), size);
            }
        }
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize;
        public float offsetZ;
        public TextAlignment alignment = TextAlignment.Left;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public float characterSize = 1f;
        public float lineSpacing = 1f;
        public float tabSize = 4f;
        public bool richText = true;
        public Color color = Color.white;
    }

    /// <summary>
    /// Legacy animation player. There are no clips to sample, so a played animation ends at once: Play reports
    /// false (nothing was played) and isPlaying stays false.
    /// </summary>
    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        public bool animatePhysics;

        public bool Play()
        {
            return false;
        }

        public void Rewind()
        {
        }
    }
}
