/*
 * Game-side spider that steers a physics crawler and runs a timed melee attack. Movement and
 * facing go straight to the crawler, and position, orientation and surface triangle are read back
 * from it. Attack starts a one-second countdown that Update lowers by frame time. On the frame the
 * countdown passes half a second, the player loses 36 health if within 10 units, and DamageApplied
 * or DamageMissed reports the outcome.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC.Spider
{
    using System;
    using AlriVik.SOLVEDOR.Framework;
    using AlriVik.SOLVEDOR.GameCore.Internal;
    using AlriVik.SOLVEDOR.Physics;
    using Microsoft.Xna.Framework;

    internal class Spider : ISpider
    {
        private static readonly Random r = new Random(1);

        private readonly IPhysicsCrawler crawler;
        private readonly GameEngine engine;

        private TimeSpan attackTime;

        private SpiderLeg[] legs;

        public Spider(GameEngine engine, IPhysicsCrawler crawler)
        {
            this.engine = engine;
            this.crawler = crawler;
            // The crawler starts still, and the legs are laid out around its starting position and
            // orientation, so the crawler must be assigned first.
            this.crawler.MoveDirection = new MoveDirection(0, 0);
            this.legs = SpiderLeg.DefaultSpiderLegs(this.Position, this.Rotation.Forward, this.Rotation.Up,
                SpiderLeg.DefaultRadius);
        }

        public event Action DamageApplied;

        public event Action DamageMissed;

        public Vector3 Position
        {
            get { return this.crawler.Position; }
        }

        public Triangle Triangle
        {
            get { return this.crawler.Triangle.Points; }
        }

        public Matrix Rotation
        {
            get { return this.crawler.Orientation; }
        }

        public MoveDirection Movement
        {
            get { return this.crawler.MoveDirection; }
            set { this.crawler.MoveDirection = value; }
        }

        public void ApplyForce(Vector2 force)
        {
            // Longer forces are scaled to unit length, e.g. (3,4) becomes (0.6,0.8); shorter
            // forces keep their length.
            if (force.Length() > 1)
            {
                force.Normalize();
            }
            this.crawler.MoveDirection = new MoveDirection(force.X, force.Y);
        }

        public void LookTowards(Vector3 position)
        {
            this.crawler.LookTowards(position);
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            // The previous value lets the hit fire exactly once, on the frame the countdown
            // crosses 0.5 s; e.g. 0.52 s minus a 0.033 s frame gives 0.487 s, which triggers it.
            var time = attackTime;
            this.attackTime -= gameTime.ElapsedGameTime;

            if (time > TimeSpan.FromSeconds(0.5) &&
                this.attackTime <= TimeSpan.FromSeconds(0.5))
            {
                //if player is close enough

                if ((this.engine.Player.Center - this.Position).LengthSquared() < 10 * 10)
                {
                    this.engine.Player.Health -= 36;
                    RaiseDamageApplied();
                }
                else
                {
                    RaiseDamageMissed();
                }
            }

        }

        public SpiderLeg[] Legs
        {
            get { return this.legs; }
        }

        public bool IsAttacking
        {
            // True for one second after Attack; afterwards the countdown keeps falling below zero.
            get { return this.attackTime > TimeSpan.FromSeconds(0); }
        }

        public void Attack()
        {
            if (this.IsAttacking)
            {
                // we are already attacking.
                return;
            }

            this.attackTime = TimeSpan.FromSeconds(1);
        }

        private void RaiseDamageApplied()
        {
            var handler = this.DamageApplied;
            if (handler != null)
                handler();
        }

        private void RaiseDamageMissed()
        {
            var handler = this.DamageMissed;
            if (handler != null)
                handler();
        }
    }
}
