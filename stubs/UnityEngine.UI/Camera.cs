// Stand-in for UnityEngine.Camera (Unity engine): an orthographic mapping between the screen (Screen.width x Screen.height pixels) and the world around the camera's position.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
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

        private static Camera[] allCameras
        {
            get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled); }
        }

        private static int pixelWidth
        {
            get { return Screen.width; }
        }

        private static int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>World units per screen pixel.</summary>
        private float UnitsPerPixel
        {
            get { return pixelHeight > 0 ? 2f * orthographicSize / pixelHeight : 0f; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - pixelWidth / 2f) * u, c.y + (position.y - pixelHeight / 2f) * u, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            if (u == 0f)
            {
                return new Vector3(pixelWidth / 2f, pixelHeight / 2f, position.z - c.z);
            }
            return new Vector3(pixelWidth / 2f + (position.x - c.x) / u, pixelHeight / 2f + (position.y - c.y) / u, position.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);
        }

        /// <summary>Nothing is drawn; the render callbacks of the camera's scripts run.</summary>
        private void Render()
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
        }

        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        private void SendRenderMessage(string message)
        {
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
