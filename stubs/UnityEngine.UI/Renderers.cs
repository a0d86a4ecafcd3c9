// Stand-in for UnityEngine.Renderer, SpriteRenderer, TextMesh and Animation (Unity engine): they hold what they are told; nothing is drawn or animated.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material m_SharedMaterial;
        private bool m_OwnsMaterial;

        /// <summary>Nothing is culled: an enabled renderer on an active object counts as seen.</summary>
        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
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

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    /// <summary>
    /// Legacy animation player. There are no clips to sample, so a played animation ends at once: Play reports
    /// false (nothing was played) and isPlaying stays false.
    /// </summary>
    public class Animation : Behaviour
    {
        public bool Play()
        {
            return false;
        }

        public void Rewind()
        {
        }
    }
}
