/*
 * Provides the map editor with data-only versions of game objects and a fixed camera that takes
 * the player's place. LevelEditorHelper's static factories build nested classes that implement the
 * GameCore interfaces for tiles, gravity buttons, spiders, static portals and turrets. Each object
 * keeps the values it was built with and hands them back through its interface, while its movement
 * and force members ignore their input. LevelEditorCamera implements ICharacter from two public
 * fields, pan and Rotation, which callers change directly. Its movement and jump properties
 * discard writes and read back zero.
 */
using System;

using Microsoft.Xna.Framework;

using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.MapEditor
{
    /// <summary>
    /// The factory methods return only the interface types, so callers depend on ITile, ISpider and
    /// the like rather than on the nested classes below.
    /// </summary>
    public class LevelEditorHelper
    {
        public static ITile CreateTile (TileData data)
        {
            return new DummyTile (data);
        }
        public static IGravityButton CreateGravityButton (Vector3 location, Quaternion rotation, ButtonAction action)
        {
            // The location goes through the IntVector3(Vector3) constructor inside
            // DummyGravityButton, so the stored translation follows that constructor's conversion,
            // and no Surface is assigned on this path.
            return new DummyGravityButton (location, rotation, action);
        }
        public static ISpider CreateSpider (Vector3 position, Matrix orientation)
        {
            return new DummySpider (position, orientation);
        }
        public static IStaticPortal CreateStaticPortal (Vector3 sourcePosition, Quaternion sourceOrientation, Vector3 destPosition, Quaternion destOrientation, StaticPortalData.StaticPortalColor color)
        {
            // The five arguments are packed into one StaticPortalData, which DummyStaticPortal
            // then passes to a further StaticPortalData constructor call before storing the
            // result.
            return new DummyStaticPortal (new StaticPortalData (sourcePosition, sourceOrientation, destPosition, destOrientation, color));
        }
        /// <summary>
        /// Unlike the public factories above, the two turret factories are internal, so only this
        /// assembly can call them.
        /// </summary>
        internal static ISixSidedTurret CreateSixSidedTurret(Vector3 position)
        {
            return new DummySixSidedTurret(position);
        }
        internal static IRotatingTurret CreateRotatingTurret(Vector3 position)
        {
            return new DummyRotatingTurret(position);
        }

        /// <summary>
        /// Wraps a TileData and reads each ITile property from it on demand, so a tile reflects the
        /// data object it was built with.
        /// </summary>
        private class DummyTile : ITile
        {
            TileData tileData;
            public TileTexture TileType
            {
                get { return tileData.Texture; }
            }
            public Vector3 Translation
            {
                get { return tileData.Translation.ToVector3(); }
            }
            public Vector3 Size
            {
                // Size reads TileData.Size on the type, not on the tileData field, so every
                // DummyTile reports the same size.
                get { return TileData.Size.ToVector3(); }
            }
            public TileShape Shape
            {
                get { return tileData.Shape; }
            }
            public Quaternion Orientation
            {
                get { return tileData.Rotation; }
            }
            public DummyTile(TileData tileData)
            {
                this.tileData = tileData;
            }
        }
        private class DummyGravityButton : IGravityButton
        {
            ButtonData buttonData;
            public Quad Surface
            {
                get { return buttonData.Surface; }
            }
            public IntVector3 Translation
            {
                get { return buttonData.Translation; }
            }
            public Quaternion Rotation
            {
                get { return buttonData.Rotation; }
            }
            public ButtonAction Action
            {
                get { return buttonData.Action; }
            }
            public DummyGravityButton(ButtonData buttonData)
            {
                this.buttonData = buttonData;
            }
            /// <summary>
            /// Builds its own ButtonData from the three arguments, converting the location to
            /// IntVector3; Surface is left as ButtonData provides it by default.
            /// </summary>
            public DummyGravityButton(Vector3 location, Quaternion rotation, ButtonAction action)
            {
                buttonData = new ButtonData();
                buttonData.Action = action;
                buttonData.Rotation = rotation;
                buttonData.Translation = new IntVector3(location);
            }
            public event EventHandler<GravityButtonPressedArgs> ButtonPressed;
        }
        /// <summary>
        /// Serves as both ISpider and an NPC for the editor, holding a spawn point and rotation
        /// plus legs computed from them.
        /// </summary>
        public class DummySpider : ISpider, GameCore.NPC.INPC
        {
            private SpiderData spiderData;
            private SpiderLeg[] legs;
            public Vector3 Position
            {
                // SpiderData is written only in the constructor, so Position and Rotation stay at
                // the values passed in.
                get { return spiderData.SpawnPoint; }
            }
            public Triangle Triangle
            {
                get { throw new NotImplementedException (); }
            }
            public Matrix Rotation
            {
                get { return spiderData.Rotation; }
            }

            public DummySpider (Vector3 position, Matrix orientation)
            {
                spiderData = new SpiderData ();
                spiderData.SpawnPoint = position;
                spiderData.Rotation = orientation;
                // Legs are built once from the position, the Forward and Up vectors of the
                // orientation matrix and the default radius. Legs then returns this same array on
                // every read, so changes made through it persist.
                legs = SpiderLeg.DefaultSpiderLegs (position, orientation.Forward, orientation.Up, SpiderLeg.DefaultRadius);
            }
            public SpiderLeg[] Legs
            {
                get { return legs; }
            }

            public void ApplyForce (Vector2 direction)
            {
            }

            public MoveDirection Movement
            {
                // Each read yields a fresh default MoveDirection and assignments are discarded, so
                // the spider never moves in the editor.
                get { return new MoveDirection (); }
                set { }
            }

            public void LookTowards (Vector3 position)
            {
                throw new NotImplementedException ();
            }

            public bool IsAttacking
            {
                get { throw new NotImplementedException (); }
            }

            public void Attack ()
            {
                throw new NotImplementedException ();
            }

            public event Action DamageApplied;
            public event Action DamageMissed;
        }
        /// <summary>
        /// Holds its own StaticPortalEndData, built by passing the given data to the
        /// StaticPortalEndData constructor, and exposes its transformation and surface;
        /// TileCoordinates reads the Translation field.
        /// </summary>
        public class DummyStaticPortalEnd : IStaticPortalEnd
        {
            StaticPortalEndData data;
            public Matrix Transformation
            {
                get { return data.Transformation; }
            }
            public IntVector3 TileCoordinates
            {
                get { return data.Translation; }
            }
            public Quad Surface
            {
                get { return data.Surface; }
            }
            /// <summary>
            /// Leaves data unassigned, at its default value.
            /// </summary>
            public DummyStaticPortalEnd() { }
            public DummyStaticPortalEnd(StaticPortalEndData d)
            {
                data = new StaticPortalEndData(d);
            }
        }
        public class DummyStaticPortal : IStaticPortal
        {
            StaticPortalData data;
            public IStaticPortalEnd PortalEnd1
            {
                // Each read constructs a new DummyStaticPortalEnd from data.Portal1, so two reads
                // give separate objects built from the same data; PortalEnd2 does the same with
                // Portal2.
                get { return new DummyStaticPortalEnd(data.Portal1); }
            }
            public IStaticPortalEnd PortalEnd2
            {
                get { return new DummyStaticPortalEnd(data.Portal2); }
            }
            public StaticPortalData.StaticPortalColor Color
            {
                get { return data.Color; }
            }
            public DummyStaticPortal() { }
            public DummyStaticPortal(StaticPortalData d)
            {
                data = new StaticPortalData(d);
            }
        }
        /// <summary>
        /// Reports the turret as never due to fire: both times are TimeSpan.MaxValue and Percent is
        /// 0. Center is the position given to the constructor.
        /// </summary>
        public class DummySixSidedTurret : ISixSidedTurret
        {
            Vector3 position;

            public TimeSpan TimeUntilTheNextShotWillBeFired
            {
                get { return TimeSpan.MaxValue; }
            }
            public TimeSpan BaseTime
            {
                get { return TimeSpan.MaxValue; }
            }
            public float Percent
            {
                get { return 0; }
            }

            public event Action Fired;

            public Vector3 Center
            {
                get { return position; }
            }

            public DummySixSidedTurret(Vector3 p)
            {
                position = p;
            }
        }
        /// <summary>
        /// Uses the same timing values as the six-sided turret, plus a Direction that always reads
        /// Vector3.Forward and ignores writes.
        /// </summary>
        public class DummyRotatingTurret : IRotatingTurret
        {
            Vector3 position;

            public TimeSpan TimeUntilTheNextShotWillBeFired
            {
                get { return TimeSpan.MaxValue; }
            }
            public TimeSpan BaseTime
            {
                get { return TimeSpan.MaxValue; }
            }
            public float Percent
            {
                get { return 0; }
            }

            public event Action Fired;

            public Vector3 Center
            {
                get { return position; }
            }
            public DummyRotatingTurret(Vector3 p)
            {
                position = p;
            }

            public Vector3 Direction
            {
                get
                {
                    return Vector3.Forward;
                }
                set
                {
                }
            }

            public void Shoot()
            {
                throw new NotImplementedException();
            }
        }
    }
    /// <summary>
    /// Editor camera exposed as an ICharacter: Center and EyePosition both return pan, and Down and
    /// Forward are read from Rotation on each call, so moving or turning the view means assigning
    /// these two public fields.
    /// </summary>
    public class LevelEditorCamera : ICharacter
    {
        /// <summary>
        /// The default position is 100 units along +Y.
        /// </summary>
        public Vector3 pan = new Vector3 (0, 100, 0);
        /// <summary>
        /// Rotating by -π/2 about X gives Forward (0,-1,0) and Down (0,0,1), so the default view
        /// looks straight down onto the XZ plane from pan.
        /// </summary>
        public Matrix Rotation = Matrix.CreateRotationX (MathHelper.PiOver2*-1f);
        public Vector3 Center
        {
            get { return pan; }
        }
        public Quaternion StandingOrientation
        {
            // Turns Rotation by a quarter turn about Cross(Down, Forward). With the default
            // Rotation that axis is (1,0,0) and the extra rotation is RotationX(π/2), so the
            // product is the identity and StandingOrientation starts as the identity quaternion.
            get { return Quaternion.CreateFromRotationMatrix (Rotation * Matrix.CreateFromAxisAngle(Vector3.Cross(Down, Forward),MathHelper.PiOver2)); }
        }
        /// <summary>
        /// The movement-related properties accept writes without storing them and always read back
        /// zero, so input code driving the character does not move the camera; it moves only
        /// through pan and Rotation.
        /// </summary>
        public Vector2 MoveDirection
        {
            get { return Vector2.Zero; }
            set { }
        }
        public float HorizontalRotation
        {
            get { return 0; }
            set { }
        }
        public float VerticalRotation
        {
            get { return 0; }
            set { }
        }
        public float MoveSpeed
        {
            get { return 0; }
            set { }
        }
        public float JumpSpeed
        {
            get { return 0; }
            set { }
        }
        /// <summary>
        /// Always reports being on the ground, and Jump below does nothing.
        /// </summary>
        public bool IsOnGround
        {
            get { return true; }
        }
        public Vector3 Down
        {
            get { return Rotation.Down; }
        }
        public Vector3 Forward
        {
            get { return Rotation.Forward; }
        }
        public int Health
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
        public void Jump()
        {
        }
        /// <summary>
        /// The custom add and remove bodies keep no subscribers, so handlers added to Jumped,
        /// Damaged, Healed or Died are dropped and never called.
        /// </summary>
        public event EventHandler Jumped
        {
            add { }
            remove { }
        }
        public event EventHandler<HealthEventArgs> Damaged
        {
            add { }
            remove { }
        }
        public event EventHandler<HealthEventArgs> Healed
        {
            add { }
            remove { }
        }
        public event EventHandler Died
        {
            add { }
            remove { }
        }

        float ICharacter.Radius
        {
            get { throw new NotImplementedException(); }
        }
        public Vector3 EyePosition
        {
            get { return Center; }
        }

        public void DropItem()
        {
            throw new NotImplementedException();
        }

        public void PickItem()
        {
            throw new NotImplementedException();
        }

        public void FireItem()
        {
            throw new NotImplementedException();
        }

        public event EventHandler ItemPickedUp;

        public event EventHandler ItemDropped;

        int ICharacter.Health
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Always false, so the camera never reports a portalable surface under its crosshair.
        /// </summary>
        public bool IsCrossHairOverPortalableSurface
        {
            get { return false; }
        }
    }
}
