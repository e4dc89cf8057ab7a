using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState
{
    /// <summary>
    /// Switches for the renderer's debug output. They are static properties, not fields, because
    /// the in-game console finds and sets them by reflection. The defaults draw the game as a
    /// player sees it.
    /// </summary>
    public static class DebugMode
    {
        static DebugMode()
        {
            portalNests = 2;
            portalRepeats = 1;
            portalDesiredParticles = 60;
        }

        public static SpriteFont debugFont { get; set; }

        /// <summary>
        /// How many portals deep the view through a portal is drawn.
        /// </summary>
        public static int portalNests { get; set; }

        /// <summary>
        /// How many of the deepest levels reuse the previous frame instead of drawing the world.
        /// </summary>
        public static int portalRepeats { get; set; }

        public static int portalDesiredParticles { get; set; }

        public static bool renderWireFrame { get; set; }
        public static bool renderSpiderJoints { get; set; }
        public static bool renderPortalCulling { get; set; }
        public static bool renderPortalDrawCount { get; set; }
        public static bool renderPortalNestNumber { get; set; }
        public static bool renderPortalProjectedGeometry { get; set; }
        public static bool renderPortalProjectedExtrema { get; set; }
    }
}
