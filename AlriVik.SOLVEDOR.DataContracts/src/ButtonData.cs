/*
 * Describes a button placed in a level: an integer grid position, an orientation quaternion and
 * the gravity rotation it carries. Surface places a fixed 10 by 10 square by rotating it and then
 * translating it. GravityRotation and QuaternionFromAction turn the action into a quaternion.
 * ActionFromQuaternions works the other way, by reading which axis a combined rotation sends Down
 * to. Surface and GravityRotation are computed on each read and skipped by the XML and content
 * serializers, so Translation, Rotation and Action are the stored values.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.DataContracts
{
    public sealed class ButtonData
    {
        /// <summary>
        /// Corners of the untransformed button face in button space: a square spanning -5 to 5 in X
        /// and Z at height -3.
        /// </summary>
        private static readonly Quad surfaceIdentity = new Quad
        {
            P4 = new Vector3(5, -3, 5),
            P3 = new Vector3(5, -3, -5),
            P2 = new Vector3(-5, -3, -5),
            P1 = new Vector3(-5, -3, 5)
        };

        public static Quad SurfaceIdentity
        {
            get
            {
                return surfaceIdentity;
            }
        }

        public IntVector3 Translation { get; set; }

        private Quaternion rotation = Quaternion.Identity;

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

        /// <summary>
        /// New buttons default to a half turn of gravity.
        /// </summary>
        private ButtonAction action = ButtonAction.RotateGravity180;

        public ButtonAction Action { get { return action; } set { action = value; } }

        [ContentSerializerIgnore]
        [XmlIgnore]
        public Quad Surface
        {
            get
            {
                // XNA matrices compose left to right, so the square is first rotated about the
                // button's origin and then moved to Translation; e.g. identity rotation and
                // Translation (10,0,0) put P1 at (5,-3,5).
                return Quad.Transform(surfaceIdentity, Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(Translation.ToVector3()));
            }
        }

        [ContentSerializerIgnore]
        [XmlIgnore]
        public Quaternion GravityRotation
        {
            get
            {
                return QuaternionFromAction(Action);
            }
        }

        /// <summary>
        /// Uses this button's own Rotation as the second quaternion.
        /// </summary>
        public ButtonAction ActionFromDestQuaternion(Quaternion rotateTo)
        {
            return ActionFromQuaternions(rotateTo, Rotation);
        }

        public static ButtonAction ActionFromQuaternions(Quaternion rotateTo, Quaternion rotation)
        {
            // The Down axis of rotateTo combined with the inverse of rotation, in integer
            // components; for an axis-aligned turn each component is -1, 0 or 1.
            IntVector3 vector = new IntVector3(Matrix.CreateFromQuaternion(rotateTo * Quaternion.Inverse(rotation)).Down);
            // Rounding can leave a component just past one; clamp it back.
            vector.Clamp(-1, 1);
            // Encodes the unit axis as one number, weighting X by 16, Y by 4 and Z by 1; e.g. Down
            // (0,0,1) gives 1, which is RotateGravityRight90. Both Y results give a half turn, and
            // a mixed axis such as (1,0,1), which gives 17, falls through to the throw.
            switch (vector.X * 16 + vector.Y * 4 + vector.Z)
            {
                case 4:
                    return ButtonAction.RotateGravity180;
                case 1:
                    return ButtonAction.RotateGravityRight90;
                case 16:
                    return ButtonAction.RotateGravityForward90;
                case -1:
                    return ButtonAction.RotateGravityLeft90;
                case -16:
                    return ButtonAction.RotateGravityBackward90;
                case -4:
                    return ButtonAction.RotateGravity180;
                default:
                    break;
            }
            throw new ArgumentException("The given quaternion does not correspond to a button action");
        }

        public static Quaternion QuaternionFromAction(ButtonAction buttonAction)
        {
            // Each case is a rotation about a unit axis: PiOver2 for the four directional actions
            // and Pi about Forward for the half turn; any other value throws
            // NotSupportedException.
            switch (buttonAction)
            {
                case ButtonAction.RotateGravityForward90:
                    return Quaternion.CreateFromAxisAngle(Vector3.Forward, MathHelper.PiOver2);
                case ButtonAction.RotateGravityBackward90:
                    return Quaternion.CreateFromAxisAngle(Vector3.Backward, MathHelper.PiOver2);
                case ButtonAction.RotateGravity180:
                    return Quaternion.CreateFromAxisAngle(Vector3.Forward, MathHelper.Pi);
                case ButtonAction.RotateGravityRight90:
                    return Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.PiOver2);
                case ButtonAction.RotateGravityLeft90:
                    return Quaternion.CreateFromAxisAngle(Vector3.Left, MathHelper.PiOver2);
            }
            throw new NotSupportedException(buttonAction.ToString());
        }
    }
}
