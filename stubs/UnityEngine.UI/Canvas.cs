// Stand-in for UnityEngine.Canvas, CanvasGroup, RenderMode and UnityEngine.UI.CanvasScaler / GraphicRaycaster (Unity engine, Unity UI package): settings holders, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public float planeDistance = 100f;
        public bool pixelPerfect;
        public bool overrideSorting;
        public bool overridePixelPerfect;
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
        public float referencePixelsPerUnit = 100f;
        public float scaleFactor = 1f;
        public int targetDisplay;
        public AdditionalCanvasShaderChannels additionalShaderChannels;
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16
    }

    /// <summary>Alpha, interactable and blocksRaycasts for a subtree; Selectable reads interactable up the parents.</summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
