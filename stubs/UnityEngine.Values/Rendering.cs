// Stand-in for UnityEngine.QualitySettings, GL, Graphics, Shader and Material (Unity engine): settings are held;
// GL/Graphics draw textures into the active RenderTexture in software (clear, stretch a texture into a rectangle),
// enough for texture scaling; shaders and materials hold their named properties.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        private static int level = 0;
    }

    public static class GL
    {
        // Pixel matrix: left, right, bottom, top of the drawing space mapped onto the target's pixels.
        private static float left, right = 1f, bottom, top = 1f;
        private static bool pixelMatrixSet;

        /// Maps x in [l, r] and y in [b, t] onto the whole active target.
        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            GL.left = left;
            GL.right = right;
            GL.bottom = bottom;
            GL.top = top;
            pixelMatrixSet = true;
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            Clear(clearDepth, clearColor, backgroundColor, 1f);
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
        {
            RenderTexture rt = RenderTexture.active;
            if (!clearColor || rt == null) return;
            Color32 c = backgroundColor;
            for (int i = 0; i < rt.pixels.Length; i++) rt.pixels[i] = c;
        }

        internal static void ToPixels(RenderTexture rt, float x, float y, out float px, out float py)
        {
            if (!pixelMatrixSet)
            {
                px = x;
                py = y;
                return;
            }
            px = (x - left) / (right - left) * rt.width;
            py = (y - bottom) / (top - bottom) * rt.height;
        }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt)
        {
            RenderTexture.active = rt;
        }

        /// Stretches the texture over screenRect (GUI convention: the rect's top shows the texture's top) in the
        /// active RenderTexture; without one the screen is the target and nothing is kept.
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null || texture == null || rt.width == 0 || rt.height == 0) return;
            GL.ToPixels(rt, screenRect.xMin, screenRect.yMin, out float x0, out float yTopEdge);
            GL.ToPixels(rt, screenRect.xMax, screenRect.yMax, out float x1, out float yBottomEdge);
            float minX = Math.Min(x0, x1), maxX = Math.Max(x0, x1);
            float minY = Math.Min(yTopEdge, yBottomEdge), maxY = Math.Max(yTopEdge, yBottomEdge);
            for (int py = 0; py < rt.height; py++)
            {
                float cy = py + 0.5f;
                if (cy < minY || cy > maxY) continue;
                // Fraction from the rect's top edge (its yMin) towards its bottom edge.
                float tDown = (cy - yTopEdge) / (yBottomEdge - yTopEdge);
                float v = 1f - tDown;
                for (int px = 0; px < rt.width; px++)
                {
                    float cx = px + 0.5f;
                    if (cx < minX || cx > maxX) continue;
                    float u = (cx - x0) / (x1 - x0);
                    rt.pixels[py * rt.width + px] = texture.Sample(u, v);
                }
            }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// The same number for the same property name, for the whole run.
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }

        internal static string NameOf(int id)
        {
            lock (ids)
            {
                foreach (var pair in ids)
                {
                    if (pair.Value == id) return pair.Key;
                }
            }
            return "#" + id;
        }

        /// A shader object per name (shaders are not compiled here).
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!shaders.TryGetValue(name, out Shader s))
            {
                s = new Shader();
                s.name = name;
                shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (var k in source.keywords) keywords.Add(k);
        }

        /// Placeholder material (Resources).
        internal Material()
        {
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.NameOf(nameID), value);

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
    }
}
