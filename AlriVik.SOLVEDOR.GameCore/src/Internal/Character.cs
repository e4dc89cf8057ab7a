/*
 * Wraps a physics sphere as the player character, turning move direction, look angles and jumps
 * into the sphere's acceleration and velocity, and tracking clamped health with damage, heal and
 * death events. Update must run each frame: it records the game time that the Health setter stamps
 * as the moment of the last damage, and it regenerates one point once more than 30 ms have passed
 * since that stamp. The look direction combines pitch, yaw and the sphere's own rotation, and the
 * crosshair check casts a ray along it and looks the hit triangle up among the engine's portal
 * triangles.
 */
using System;
using AlriVik.SOLVEDOR.Physics;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.Internal
{
    internal sealed class Character : ICharacter
    {
        private readonly IPhysicsSphere sphere;

        private Vector2 moveDirection;
        private float verticalRotation;
        private float horizontalRotation;
        private readonly IPhysicsEngine physics;
        private readonly GameEngine engine;

        /// <summary>
        /// Game time of the latest Update; damage copies it into lastDamagedTime, so damage taken
        /// before the first Update stamps zero.
        /// </summary>
        private TimeSpan lastUpdateTime;
        private float moveSpeed = 200;
        private float jumpSpeed = 40;
        private int health = (int)HealthValues.Max;
        /// <summary>
        /// Reset by damage and by each regeneration step, so regeneration runs one point per
        /// interval rather than all at once.
        /// </summary>
        private TimeSpan lastDamagedTime;

        public event EventHandler Jumped;
        public event EventHandler<HealthEventArgs> Damaged;
        public event EventHandler<HealthEventArgs> Healed;
        public event EventHandler Died;
        public event EventHandler ItemPickedUp;
        public event EventHandler ItemDropped;

        public Character(IPhysicsEngine physics, GameEngine engine, IPhysicsSphere sphere)
        {
            this.physics = physics;
            this.engine = engine;
            this.sphere = sphere;
        }

        public IPhysicsSphere Ellipsoid
        {
            get { return sphere; }
        }

        public Vector3 Center
        {
            get { return this.sphere.Center; }
        }

        public float Radius
        {
            get { return this.sphere.Radius; }
        }

        public void Update(GameTime gameTime)
        {
            lastUpdateTime = gameTime.TotalGameTime;
            //Perform Health Regeneration for the player:
            //one point is regenerated once 30 milliseconds have passed
            //since the last damage or the last regeneration.

            if (lastUpdateTime - lastDamagedTime > TimeSpan.FromMilliseconds(30.0))
            {
                // Goes through the setter, so it clamps at Max and raises Healed. At full health
                // the value doesn't change and no event fires, but the timestamp below still
                // resets.
                this.Health += 1;
                lastDamagedTime = lastUpdateTime;
            }
        }

        public Vector2 MoveDirection
        {
            get { return this.moveDirection; }
            set
            {
                this.moveDirection = value;
                // Acceleration is recomputed only here and in MoveSpeed, so if the sphere's
                // rotation changes later the old acceleration stays in place until one of them is
                // set again.
                this.RefreshAcceleration();
            }
        }

        public float VerticalRotation
        {
            get { return this.verticalRotation; }
            // Pitch is held to ±π/2 so the view can't tip past straight up or down and flip over.
            set { this.verticalRotation = MathHelper.Clamp(value, -MathHelper.PiOver2, MathHelper.PiOver2); }
        }

        public float HorizontalRotation
        {
            get { return this.horizontalRotation; }
            set { this.horizontalRotation = value; }
        }

        private void RefreshAcceleration()
        {
            // X of the 2D direction maps to local X and Y to local Z; the result is rotated by the
            // sphere's rotation and scaled by moveSpeed, so (0, 1) at speed 200 gives 200 along
            // the rotated +Z axis.
            this.sphere.MoveAcceleration = Vector3.Transform(new Vector3(this.moveDirection.X, 0, this.moveDirection.Y), this.sphere.Rotation) * moveSpeed;
        }

        public float MoveSpeed
        {
            get { return this.moveSpeed; }
            set
            {
                this.moveSpeed = value;
                this.RefreshAcceleration();
            }
        }

        public float JumpSpeed
        {
            get { return this.jumpSpeed; }
            set { this.jumpSpeed = value; }
        }

        public bool IsOnGround
        {
            get { return this.sphere.IsOnGround; }
        }

        public void Jump()
        {           
            // Removes the velocity component along the sphere's up axis, dividing by LengthSquared
            // so up need not be unit length, then adds jumpSpeed along up. A jump therefore always
            // starts at jumpSpeed upward, even while falling, and keeps sideways velocity.
            // IsOnGround isn't checked here.
            this.sphere.Velocity = this.sphere.Rotation.Up * this.jumpSpeed + this.sphere.Velocity - Vector3.Dot(this.sphere.Velocity, this.sphere.Rotation.Up) * this.sphere.Rotation.Up / this.sphere.Rotation.Up.LengthSquared();
            if (Jumped != null)
                Jumped(this, EventArgs.Empty);
        }

        public Vector3 Down
        {
            get
            {
                // Applies pitch first, then negated yaw, then the body rotation, so the look axes
                // follow the sphere's orientation.
                Matrix rotation = (Matrix.CreateRotationX(this.VerticalRotation) * Matrix.CreateRotationY(-this.HorizontalRotation) * this.Ellipsoid.Rotation);
                Vector3 down = Vector3.Transform(Vector3.Down, rotation);
                return down;
            }
        }

        public Vector3 Forward
        {
            get
            {
                // Must use the same rotation as Down so the two axes stay consistent.
                Matrix rotation = (Matrix.CreateRotationX(this.VerticalRotation) * Matrix.CreateRotationY(-this.HorizontalRotation) * this.Ellipsoid.Rotation);
                Vector3 forward = Vector3.Transform(Vector3.Forward, rotation);
                return forward;
            }
        }

        public Vector3 EyePosition
        {
            get { return this.Center; }
        }

        public bool IsCrossHairOverPortalableSurface
        {
            get
            {
                // Only a triangle hit counts, and it counts as portalable only when its Points
                // value is found in the engine's portalTriangles collection.
                object result = this.physics.RayCast(this.EyePosition, this.Forward);
                if (result is IPhysicsTriangle)
                {
                    IPhysicsTriangle temp = (IPhysicsTriangle)result;
                    if (this.engine.portalTriangles.Contains(temp.Points))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public int Health
        {
            get
            {
                return this.health;
            }
            set
            {
                // Clamps into 0..100 first, so 30 - 72 becomes 0 and 150 becomes 100. If the
                // clamped value equals the current one, no event is raised.
                value = Math.Min(Math.Max(value, (int)HealthValues.None), (int)HealthValues.Max);
                if (value != this.health)
                {
                    var oldHealth = this.health;
                    if (value < this.health)
                    {
                        // Health is assigned before Damaged fires, so handlers read the new value.
                        this.health = value;
                        var temp = Damaged;
                        if (temp != null)
                        {
                            temp(this, new HealthEventArgs(this, oldHealth, value));
                        }

                        // Restarts the regeneration delay from the last Update's time.
                        lastDamagedTime = this.lastUpdateTime;

                        // Died fires only on the change into 0; further damage at 0 clamps to 0,
                        // fails the equality check above and never gets here.
                        if (health == (int)HealthValues.None)
                        {
                            var temp2 = Died;
                            if (temp2 != null)
                            {
                                temp2(this, EventArgs.Empty);
                            }
                        }
                    }
                    else
                    {
                        this.health = value;
                        var temp = Healed;
                        if (temp != null)
                        {
                            temp(this, new HealthEventArgs(this, oldHealth, value));
                        }
                    }
                }
            }
        }
    }

}
