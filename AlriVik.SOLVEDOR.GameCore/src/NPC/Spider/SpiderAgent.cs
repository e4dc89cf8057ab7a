/*
 * Drives one spider NPC with a two-level state machine and steering forces. Each Update adds a
 * desired force chosen by MovementMethod to separation, cohesion, tile-avoidance and random wander
 * forces from nearby spiders and tiles. It integrates the total into the spider's forward/right
 * movement, then runs the global state before the current state. States steer the agent by setting
 * TargetPosition, MovementMethod and PathEnumerator. A spider that is chasing or attacking pulls
 * nearby spiders into the chase state.
 */
using System;
using System.Collections.Generic;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.GameCore.Graph;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.NPC.Spider
{
    class SpiderAgent
    {
        public enum LocomotionType { Seek, Arrive, None }
        /// <summary>
        /// Steering force is divided by this in UpdateMovement, so at 1 the acceleration equals the
        /// force.
        /// </summary>
        const float mass = 1.0f;
        const float maxForce = 100.0f;
        /// <summary>
        /// This and the other distances below are compared with squared distances, so the real
        /// reach is their square root: attack 10, sense 15, view 40 and interaction about 22.4
        /// units.
        /// </summary>
        const float spiderAttackDistance = 100.0f;
        const float spiderSenseDistance = 225.0f;
        const float spiderViewAngle = 40.0f;
        const float spiderViewDistance = 1600.0f;
        const float interactionDistance = 500.0f;
        
        /// <summary>
        /// Shared by every agent; it stays null until SetPlanner is called.
        /// </summary>
        static SpiderPathPlanner pathPlanner;

        AIEngine aiEngine;
        ISpider spider;

        SpiderBaseState currentState;
        SpiderBaseState globalState;
        /// <summary>
        /// previousState is the state RevertToLastState switches back to.
        /// </summary>
        SpiderBaseState initialState;
        SpiderBaseState previousState;

        public LocomotionType MovementMethod;

        private Random rand = new Random();

        /// <summary>
        /// Starts in the wander state. Enter runs for the global state and then the current one, so
        /// the wander state's Enter sets the first Seek target.
        /// </summary>
        public SpiderAgent(ISpider spider, AIEngine engine)
        {
            this.aiEngine = engine;
            this.spider = spider;
            this.initialState = new SpiderWanderState(this);
            this.globalState = new SpiderGlobalState(this);
            this.currentState = initialState;
            this.globalState.Enter();
            this.currentState.Enter();
        }

        public static SpiderPathPlanner PathPlanner
        {
            get { return pathPlanner; }
        }

        public AIEngine AIEngine
        {
            get { return aiEngine; }
        }
        public IEnumerable<NavGraphEdge> Path { get; set; }

        /// <summary>
        /// The global state's FollowPath reads and advances this; null means there is no path to
        /// follow.
        /// </summary>
        public IEnumerator<NavGraphEdge> PathEnumerator { get; set; }

        public ISpider Spider
        {
            get { return spider; }
        }

        public Vector3 TargetPosition { get; set; }

        public SpiderBaseState CurrentState
        {
            get { return this.currentState; }
        }


        public void ChangeState(SpiderBaseState newState)
        {
            // A request for the current state's type is ignored, and the new instance is
            // discarded, so states can request a change every frame without re-running Exit and
            // Enter.
            if (newState.GetType() == this.currentState.GetType())
            { return; }

            this.currentState.Exit();
            this.previousState = this.currentState;
            this.currentState = newState;
            this.currentState.Enter();
        }


        public bool RevertToLastState()
        {
            // Returns false only before any change has happened. Reverting makes the current state
            // the previous one, so two calls switch back and forth.
            bool changedState = this.previousState != null;
            if (changedState)
            {
                this.ChangeState(this.previousState);
            }

            return (changedState);
        }


        public virtual void Update(GameTime gameTime)
        {
            // Forces are applied before the states run, so state changes made this frame affect
            // movement only on the next Update.
            Vector2 totalForce = this.GetTotalForce();
            
            UpdateMovement(totalForce, gameTime);
            this.globalState.Execute();
            this.currentState.Execute();
        }

        internal bool PlayerIsVisible()
        {
            return (aiEngine.GetPlayerPosition() - spider.Position).LengthSquared() < spiderViewDistance; 
        }

        internal bool PlayerIsSensible()
        {
            return Vector3.DistanceSquared(spider.Position, aiEngine.GetPlayerPosition()) < spiderSenseDistance; 
        }

        internal bool PlayerIsAttackable()
        {
            return Vector3.DistanceSquared(spider.Position, aiEngine.GetPlayerPosition()) < spiderAttackDistance;
        }

        private void Communicate(List<SpiderAgent> closeSpiders)
        {
            // Only a chasing or attacking spider spreads the alarm. Neighbours already attacking
            // are skipped, and neighbours already chasing stay as they are because ChangeState
            // ignores the same type.
            if (this.currentState is SpiderChaseState || this.currentState is SpiderAttackState)
            {
                foreach (var spider in closeSpiders)
                {
                    if (!(spider.currentState is SpiderAttackState))
                    {
                        spider.ChangeState(new SpiderChaseState(spider));
                    }
                }
            }
        }

        private Vector2 GetCohesiveForce(List<SpiderAgent> closeSpiders)
        {
            var move = new Vector2();

            var center = new Vector3();
            foreach (var agent in closeSpiders)
            {
                var otherSpider = agent.Spider;
                center += otherSpider.Position;
            }

            int numCloseSpiders = closeSpiders.Count;

            // With no neighbours the force stays zero, which also avoids dividing by zero.
            if (numCloseSpiders > 0)
            {
                center /= numCloseSpiders; // = the average position of the crowd
                move = Seek(center, this.spider);
            }

            return move;
        }

        private Vector2 GetDesiredForce()
        {
            var desiredForce = new Vector2();
            // The field defaults to Seek. Any other value leaves the force at zero.
            switch (MovementMethod)
            {
                case LocomotionType.Arrive:
                    desiredForce = Arrive(TargetPosition, this.spider);
                    break;
                case LocomotionType.Seek:
                    desiredForce = Seek(TargetPosition, this.spider);
                    break;
                case LocomotionType.None:
                    desiredForce = Halt();
                    break;
            }

            return desiredForce;
        }

        private Vector2 GetSeparationForce(List<SpiderAgent> closeSpiders)
        {
            var repulsionVector = new Vector3();
            foreach (var agent in closeSpiders)
            {
                var otherSpider = agent.spider;
                var repulsion = this.spider.Position - otherSpider.Position;
                // Each neighbour pushes away with strength 1/distance, so closer spiders push
                // harder; one at the very same place gives no direction and is passed over.
                if (repulsion == Vector3.Zero)
                    continue;
                repulsionVector += (Vector3.Normalize(repulsion) / repulsion.Length());
            }

            // The world-space sum becomes a (forward, right) force in the spider's own frame.
            return HeadingToMovement(repulsionVector, this.spider);
        }

        private bool AccumulateForces()
        {
            return false;
        }
        private Vector2 GetAvoidanceForce()
        {
            var avoidanceVector = new Vector3();
            var possibleForceTileVectors = new List<ITile>();
            foreach (var tile in this.AIEngine.Tiles)
            {
                var tileRepulsion = this.spider.Position - tile.Translation;
                // Tiles within squared distance 80, about 8.9 units, count. A tile with non-zero
                // TileType pushes away by 1/distance like separation, while a type 0 tile is kept
                // as a place to head for.
                if (tileRepulsion.LengthSquared() <= 80.0f)
                {
                    if (tile.TileType != 0)
                    {
                        avoidanceVector += (Vector3.Normalize(tileRepulsion) / tileRepulsion.Length());
                    }
                    else
                    {
                        possibleForceTileVectors.Add(tile);
                    }
                }
            }
            Vector2 resultVector = HeadingToMovement(avoidanceVector, this.spider);
            // When blocking tiles push at all, the result is replaced by a Seek toward the first
            // collected type 0 tile; with no such tile the plain push stays.
            if (avoidanceVector.LengthSquared() > 0.0001)
            {
                foreach (var possibleTile in possibleForceTileVectors)
                {
                    resultVector = Seek(possibleTile.Translation, this.spider);
                    break;
                }
            }
            return resultVector;
        }

        private Vector2 GetTotalForce()
        {
            var desiredForce = GetDesiredForce();

            var closeSpiders = new List<SpiderAgent>();
            foreach (SpiderAgent a in this.AIEngine.SpiderAgents)
            {
                var other = a.spider;
                if (a != this)
                {
                    var distance = spider.Position - other.Position;
                    // A neighbour exactly at the limit still counts as close.
                    if (!(distance.LengthSquared() > interactionDistance))
                    {
                        closeSpiders.Add(a);
                    }
                }
            }

            Communicate(closeSpiders);

            // Weights: separation 5, cohesion 0.5, avoidance 100, wander 0.1, so the
            // tile-avoidance term outweighs the others at equal size.
            var repulsion = 5.0f * GetSeparationForce(closeSpiders);
            Vector2 cohesiveForce = 0.5f * GetCohesiveForce(closeSpiders);
            Vector2 avoidanceForce = 100.0f * GetAvoidanceForce(); 
            Vector2 wanderForce = 0.1f * GetWanderForce();
            return (desiredForce) + repulsion + cohesiveForce + avoidanceForce + wanderForce;
        }

        Vector2 GetWanderForce()
        {
            Vector2 force = rand.NextUnitVector2();
            return force;
        }

        #region Locomotion
        public static void SetPlanner(SpiderPathPlanner planner)
        {
            // Sets the one planner shared by all agents.
            SpiderAgent.pathPlanner = planner;
        }

        static Vector2 HeadingToMovement(Vector3 move, ISpider spider)
        {
            // Returns (forward, right), with X as forward and Y as right, the same order
            // UpdateMovement passes to MoveDirection.
            float moveRight = Vector3.Dot(move, spider.Rotation.Right);
            float moveForward = Vector3.Dot(move, spider.Rotation.Forward);

            return new Vector2(moveForward, moveRight);
        }


        static Vector3 MovementToHeading(ISpider spider)
        {
            Vector3 xHeading, zHeading;
            // Works the opposite way from HeadingToMovement and turns the current local movement
            // back into a world-space heading.
            xHeading = spider.Rotation.Right * (spider.Movement.Right); // -1..1
            zHeading = spider.Rotation.Forward * (spider.Movement.Forward); // -1..1

            return xHeading + zHeading;
        }

        static Vector2 Arrive(Vector3 target, ISpider spider)
        {
            Vector2 desiredMovement;
            var toTarget = target - spider.Position;

            Vector2 direction = HeadingToMovement(toTarget, spider);

            var distance = toTarget.Length();
            // Speed is distance / 0.1, capped at 1, so it slows only within 0.1 units. At distance
            // 0.05 the speed is 0.5, and at 5 it is capped to 1. Dividing by distance scales the
            // direction to at most 1 before the current movement is subtracted.
            if (distance > 0.01)
            {
                Vector2 curDirection = new Vector2(spider.Movement.Forward, spider.Movement.Right);
                float decelerationTweaker = 0.1f;

                float speed = distance / decelerationTweaker;
                speed = Math.Min(1.0f, speed);
                direction = direction * speed / distance;
                desiredMovement = direction - curDirection;
            }
            else
            {
                desiredMovement = new Vector2();
            }

            return desiredMovement;
        }

        static Vector2 Halt()
        {
            return new Vector2();
        }

        static Vector2 Seek(Vector3 target, ISpider spider)
        {
                Vector2 desiredMovement;
                var toTarget = target - spider.Position;

                var direction = HeadingToMovement(toTarget, spider);
                // Normalizing is skipped for tiny vectors to avoid dividing by near zero.
                if (direction.Length() > 0.01)
                {
                    direction.Normalize();
                }
                var currentMove = new Vector2(spider.Movement.Forward, spider.Movement.Right);
                desiredMovement = direction - currentMove;
                // When the spider already moves almost as wanted, with a difference under 0.1, it
                // returns the current movement itself as the force, which keeps pushing the same
                // way.
                if (desiredMovement.Length() < 0.1)
                    desiredMovement = currentMove;

            return desiredMovement;
        }

        void UpdateMovement(Vector2 steeringForce, GameTime gameTime)
        {
            // Euler step: movement += force / mass × seconds. A force of (2, 0) over 0.016 s adds
            // 0.032 to forward. This method applies no clamp.
            Vector2 acceleration = steeringForce / mass;
            var forward = spider.Movement.Forward + acceleration.X * gameTime.ElapsedGameTime.TotalSeconds;
            var right = spider.Movement.Right + acceleration.Y * gameTime.ElapsedGameTime.TotalSeconds;
            var newMove = new MoveDirection((float)forward, (float)right);
            spider.Movement = newMove;
        }
        #endregion

        #region Helper
        /// <summary>
        /// Always reports the player as reachable, without checking any path.
        /// </summary>
        internal bool PlayerIsReachable()
        {
            return true;
        }
        #endregion
    }
}
