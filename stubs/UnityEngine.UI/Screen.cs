// Stand-in for UnityEngine.Screen, Resolution and FullScreenMode (Unity engine): a virtual display of 1920x1080 at 60 Hz that keeps the mode it is set to.
using System;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;

        public double value
        {
            get { return denominator == 0 ? 0.0 : (double)numerator / denominator; }
        }

        public override string ToString()
        {
            return value.ToString("0.##");
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate);
        }
    }

    /// <summary>
    /// The display offers a fixed list of resolutions (the largest is the desktop's); SetResolution changes the
    /// window's size and mode as told.
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// A fixed list whatever the monitor: the six sizes from 1024x768 up to 1920x1080, each at
        /// 60 Hz, where Unity reports the display's own modes.
        /// </summary>
        private static Resolution[] available = BuildResolutions(1920, 1080, 60);
        private static Resolution desktop = available[available.Length - 1];
        private static int m_Width = 1920;
        private static int m_Height = 1080;
        private static int m_RefreshRate = 60;
        private static FullScreenMode m_FullScreenMode = FullScreenMode.FullScreenWindow;

        private static Resolution[] BuildResolutions(int maxWidth, int maxHeight, int hz)
        {
            int[][] sizes =
            {
                new[] { 1024, 768 }, new[] { 1280, 720 }, new[] { 1280, 800 }, new[] { 1366, 768 }, new[] { 1600, 900 },
                new[] { 1920, 1080 }, new[] { 2560, 1440 }, new[] { 3840, 2160 }
            };
            var list = new System.Collections.Generic.List<Resolution>();
            foreach (int[] s in sizes)
            {
                if (s[0] <= maxWidth && s[1] <= maxHeight)
                {
                    list.Add(new Resolution { width = s[0], height = s[1], refreshRate = hz });
                }
            }
            if (list.Count == 0 || list[list.Count - 1].width != maxWidth || list[list.Count - 1].height != maxHeight)
            {
                list.Add(new Resolution { width = maxWidth, height = maxHeight, refreshRate = hz });
            }
            return list.ToArray();
        }

        public static int width
        {
            get { return m_Width; }
        }

        public static int height
        {
            get { return m_Height; }
        }

        public static Resolution[] resolutions
        {
            get { return (Resolution[])available.Clone(); }
        }

        public static FullScreenMode fullScreenMode
        {
            get { return m_FullScreenMode; }
            set { m_FullScreenMode = value; }
        }

        /// <summary>
        /// Width, height and mode change at once in this stub; Unity applies a resolution change
        /// only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            m_Width = width;
            m_Height = height;
            m_FullScreenMode = fullscreenMode;
            if (preferredRefreshRate > 0)
            {
                m_RefreshRate = preferredRefreshRate;
            }
        }
    }
}
