using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    /// <summary>
    /// Color constants for rendering purposes.
    /// </summary>
    public class DynamicPortalColorColor
    {
        /// <summary>
        /// The color of the dynamic portal when black
        /// </summary>
        private static readonly Color Black = Color.SkyBlue;

        /// <summary>
        /// The color of the dynamic portal when white
        /// </summary>
        private static readonly Color White = new Color(255, 100, 0);
        #region Methods
        /// <summary>
        /// Gets the color associated with a DynamicPortalColor.
        /// </summary>
        /// <param name="c">The DynamicPortalColor. </param>
        /// <returns>A color, based upon the passed in DynamicPortalColor.</returns>
        public static Color GetColor(DynamicPortalColor c)
        {
            // Black maps to sky blue and White to orange; any other value shows hot pink so it
            // stands out on screen.
            switch (c)
            {
                case DynamicPortalColor.Black: return Black;
                case DynamicPortalColor.White: return White;
                default: return Color.HotPink;
            }
        }
        #endregion
    }
}
