/*
 * Runs each frame before the spider's current state and picks the top-level behaviour: attack when
 * the player is within sense range, chase when the player is only within view range, and otherwise
 * follow the agent's path if one is set. Path following seeks each waypoint until the spider is
 * within 5.5 units, then advances the enumerator. At the end of the path it switches to Arrive on
 * the last waypoint and clears the enumerator.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.NPC.Spider
{
    class SpiderGlobalState : SpiderBaseState
    {
        const float waypointDistance = 5.5f;
        DebugSphere wavepoint;
        bool debug = false;
        #region Constructors (1) 

        public SpiderGlobalState(SpiderAgent agent)
            : base(agent)
        {
        }

        #endregion Constructors 

        #region Methods (4) 

        public override void Enter()
        {
        }

        public override void Execute()
        {
            // The attack check comes first. The current-state tests skip building a new state
            // object each frame.
            if (agent.PlayerIsSensible() && !(agent.CurrentState is SpiderAttackState))
            {
                agent.ChangeState(new SpiderAttackState(agent));
            }
            else if (!agent.PlayerIsSensible() && agent.PlayerIsVisible() && !(agent.CurrentState is SpiderChaseState))
            {
                agent.ChangeState(new SpiderChaseState(agent));
            }
            else
            {
                if (agent.PathEnumerator != null)
                    FollowPath();
            }
        }

        void FollowPath()
        {
            // Current is read without calling MoveNext, so whoever sets PathEnumerator must
            // already have moved it onto the first edge.
            var wapoint = agent.PathEnumerator.Current;
            // In debug mode it draws the current waypoint as a radius-4 sphere and replaces the
            // previous one.
            if (debug)
            {
                if (wavepoint != null)
                {
                    agent.AIEngine.RemoveDebugShape(wavepoint);
                }

                wavepoint = new DebugSphere(wapoint.Target.Position, 4.0f);
                agent.AIEngine.AddDebugShape(wavepoint);
            }
            if (Vector3.Distance(wapoint.Target.Position, agent.Spider.Position) < waypointDistance)
            {
                // If MoveNext succeeds nothing else changes this frame; the next call reads the
                // new edge and seeks it.
                var nextStateExists = agent.PathEnumerator.MoveNext();
                if (!(nextStateExists))
                {
                    agent.TargetPosition = wapoint.Target.Position;
                    agent.MovementMethod = SpiderAgent.LocomotionType.Arrive;
                    agent.PathEnumerator = null;
                }
            }
            else
            {
                agent.TargetPosition = wapoint.Target.Position;
                agent.MovementMethod = SpiderAgent.LocomotionType.Seek;
            }
        }
        public override void Exit()
        {
        }

        #endregion Methods 
    }
}
