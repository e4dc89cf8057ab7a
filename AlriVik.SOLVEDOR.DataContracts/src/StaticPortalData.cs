/*
 * Pairs two portal ends, Portal1 and Portal2, with one of six colours. Each end is a
 * StaticPortalEndData holding an integer position and a rotation. The constructors either leave
 * both ends null, copy another pair into new end objects, or build both ends from positions and
 * orientations.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace AlriVik.SOLVEDOR.DataContracts
{
    public sealed class StaticPortalData
    {
        public enum StaticPortalColor
        {
            Red,
            Green,
            Blue,
            Yellow,
            Indigo,
            Pink
        }

        private StaticPortalEndData portal1 = null;
        private StaticPortalEndData portal2 = null;
        private StaticPortalColor color = StaticPortalColor.Red;

        public StaticPortalEndData Portal1
        {
            get
            {
                return portal1;
            }
            set
            {
                portal1 = value;
            }
        }

        public StaticPortalEndData Portal2
        {
            get
            {
                return portal2;
            }
            set
            {
                portal2 = value;
            }
        }

        /// <summary>
        /// Optional for the content serializer, so a portal stored without a colour keeps the Red
        /// default.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public StaticPortalColor Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public StaticPortalData()
        {

        }

        /// <summary>
        /// Builds new end objects from data's ends, so changing this pair's ends later does not
        /// reach data. Both of data's ends must be non-null, because the end copy constructor reads
        /// their fields.
        /// </summary>
        public StaticPortalData(StaticPortalData data)
        {
            this.portal1 = new StaticPortalEndData(data.portal1);
            this.portal2 = new StaticPortalEndData(data.portal2);
            this.color = data.color;
        }

        /// <summary>
        /// The source becomes Portal1 and the destination becomes Portal2; each position is
        /// converted to IntVector3.
        /// </summary>
        public StaticPortalData(Vector3 sourcePosition, Quaternion sourceOrientation, Vector3 destPosition, Quaternion destOrientation, StaticPortalColor color)
        {
            this.portal1 = new StaticPortalEndData(sourcePosition, sourceOrientation);
            this.portal2 = new StaticPortalEndData(destPosition, destOrientation);
            this.color = color;
        }
    }
}
