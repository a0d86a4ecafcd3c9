// Stand-in for UnityEngine.Camera (Unity engine): an orthographic mapping between the screen (Screen.width x Screen.height pixels) and the world around the camera's position.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    /// <summary>
    /// Orthographic projection looking down +z with no rotation: the screen's height spans 2 * orthographicSize
    /// world units, centred on the camera; screen z is the distance in front of the camera. Nothing is drawn;
    /// after each frame's updates OnPreRender/OnPostRender run on the scripts of every enabled camera's object,
    /// as they would around its drawing.
    /// </summary>
    public class Camera : Behaviour
    {
        static Camera()
        {
            EngineLoop.OnFrameUpdate += RenderAll;
        }

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public bool allowHDR;
        public bool allowMSAA;

        private float m_Aspect = -1f;

        /// <summary>The first enabled camera tagged MainCamera, else null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                {
                    if (c.gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera current { get; private set; }

        public static Camera[] allCameras
        {
            get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled); }
        }

        public int pixelWidth
        {
            get { return Mathf.RoundToInt(Screen.width * rect.width); }
        }

        public int pixelHeight
        {
            get { return Mathf.RoundToInt(Screen.height * rect.height); }
        }

        public Rect pixelRect
        {
            get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); }
        }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { m_Aspect = value; }
        }

        /// <summary>World units per screen pixel.</summary>
        private float UnitsPerPixel
        {
            get { return pixelHeight > 0 ? 2f * orthographicSize / pixelHeight : 0f; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            Rect pr = pixelRect;
            float u = UnitsPerPixel;
            return new Vector3(
                c.x + (position.x - pr.x - pr.width / 2f) * u * (aspect / ((float)pixelWidth / Math.Max(1, pixelHeight))),
                c.y + (position.y - pr.y - pr.height / 2f) * u,
                c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            Rect pr = pixelRect;
            float u = UnitsPerPixel;
            float ax = aspect / ((float)pixelWidth / Math.Max(1, pixelHeight));
            if (u == 0f || ax == 0f)
            {
                return new Vector3(pr.x + pr.width / 2f, pr.y + pr.height / 2f, position.z - c.z);
            }
            return new Vector3(
                pr.x + pr.width / 2f + (position.x - c.x) / (u * ax),
                pr.y + pr.height / 2f + (position.y - c.y) / u,
                position.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3(pr.width > 0f ? (position.x - pr.x) / pr.width : 0f, pr.height > 0f ? (position.y - pr.y) / pr.height : 0f, position.z);
        }

        /// <summary>Nothing is drawn; the render callbacks of the camera's scripts run.</summary>
        public void Render()
        {
            SendRenderMessage("OnPreRender");
            SendRenderMessage("OnPostRender");
        }

        private static void RenderAll()
        {
            foreach (Camera c in allCameras)
            {
                if (c != null && c.isActiveAndEnabled)
                {
                    c.Render();
                }
            }
            current = null;
        }

        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        private void SendRenderMessage(string message)
        {
            current = this;
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                if (script == null || !script.isActiveAndEnabled)
                {
                    continue;
                }
                Type type = script.GetType();
                MethodInfo method;
                if (!messageCache.TryGetValue((type, message), out method))
                {
                    for (Type t = type; t != null && method == null; t = t.BaseType)
                    {
                        method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    messageCache[(type, message)] = method;
                }
                if (method != null)
                {
                    try
                    {
                        method.Invoke(script, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                }
            }
        }
    }
}
