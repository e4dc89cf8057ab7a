/*
 * Describes one end of a static portal as an integer cell position and a rotation, and derives
 * where the portal sits from them. Transformation and Surface both place the end on the z = -5
 * face of a 10-unit cell centred on Translation, turned by Rotation. Both are recomputed on each
 * read and are not serialized.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.DataContracts
{
    public sealed class StaticPortalEndData
    {
        private IntVector3 translation = new IntVector3();
        private Quaternion rotation = Quaternion.Identity;

        public StaticPortalEndData() { }

        public StaticPortalEndData(StaticPortalEndData d)
        {
            this.translation = d.translation;
            this.rotation = d.rotation;
        }

        public StaticPortalEndData(Vector3 position, Quaternion orientation)
        {
            this.translation = new IntVector3(position);
            this.rotation = orientation;
        }

        public IntVector3 Translation
        {
            get
            {
                return translation;
            }
            set
            {
                translation = value;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }

        [ContentSerializerIgnore]
        [XmlIgnore]
        public Matrix Transformation
        {
            get
            {
                // Applied left to right: shift the local origin 5 along -z to the cell face,
                // rotate about the cell centre, then translate. With identity rotation and
                // Translation (0,0,0), the origin lands at (0,0,-5).
                return Matrix.CreateTranslation(new Vector3(0, 0, -5)) * Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Translation.ToVector3());
            }
        }

        [ContentSerializerIgnore]
        [XmlIgnore]
        public Quad Surface
        {
            get
            {
                // Takes the corners of the z = -5 face in cell space, rotates and translates them,
                // then passes them through GameMath.Round. For example, identity rotation at
                // (10,0,0) gives P1 (5,-5,-5), P2 (5,5,-5), P3 (15,5,-5) and P4 (15,-5,-5).
                Quad surface = new Quad();
                surface.P4 = GameMath.Round(translation.ToVector3() + Vector3.Transform(new Vector3(5, -5, -5), rotation));
                surface.P3 = GameMath.Round(translation.ToVector3() + Vector3.Transform(new Vector3(5, 5, -5), rotation));
                surface.P2 = GameMath.Round(translation.ToVector3() + Vector3.Transform(new Vector3(-5, 5, -5), rotation));
                surface.P1 = GameMath.Round(translation.ToVector3() + Vector3.Transform(new Vector3(-5, -5, -5), rotation));
                return surface;
            }
        }
    }
}
