using UnityEngine;

namespace MeldeFen.Match3.Utils
{
    /// <summary>
    /// Screen geometry in world units for the grid maps. The cameras are pixel-perfect (one unit a
    /// pixel) and centred on the origin.
    /// </summary>
    public static class GeometryUtils
    {
        /// <summary>
        /// The whole screen as a world-space window, centred on the origin.
        /// </summary>
        public static Rect ScreenRect
        {
            get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); }
        }
    }
}
