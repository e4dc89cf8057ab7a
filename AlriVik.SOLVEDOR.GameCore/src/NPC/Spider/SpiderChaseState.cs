/*
 * Chases the player for a spider agent by planning a smoothed route to a cached player position
 * and giving the agent both the route and an enumerator over it. Enter must run before Execute,
 * because it loads the planner and plans the first route. Execute replans when the player strays
 * more than 10 units from the cached point. It switches to the attack state once the agent's
 * PathEnumerator is null.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.NPC.Spider
{
    internal class SpiderChaseState : SpiderBaseState
    {
        #region Private Fields
        private Vector3 playerPosition;
        /// <summary>
        /// Static, so every chase state shares the planner last copied in by Enter.
        /// </summary>
        private static SpiderPathPlanner pathPlanner;
        #endregion

        #region Constructors
        public SpiderChaseState(SpiderAgent agent)
            : base(agent)
        {
        }
        #endregion

        #region Public Methods
        public override void Enter()
        {
            pathPlanner = SpiderAgent.PathPlanner;
            this.playerPosition = agent.AIEngine.GetPlayerPosition();
            this.UpdatePath();
        }

        public override void Execute()
        {
            this.agent.Spider.LookTowards(playerPosition);

            if (this.PlayerMovedFar())
            {
                this.playerPosition = agent.AIEngine.GetPlayerPosition();
                this.UpdatePath();
            }

            if (this.agent.PathEnumerator == null)
            {
                this.agent.ChangeState(new SpiderAttackState(this.agent));
            }
        }

        public override void Exit()
        {
        }
        #endregion

        #region Private Methods
        private bool PlayerMovedFar()
        {
            // For example, a player now 12 units from the cached point gives 12 > 10, so Execute
            // replans.
            float dist = Vector3.Distance(agent.AIEngine.GetPlayerPosition(), playerPosition);
            return dist > 10;
        }

        private void UpdatePath()
        {
            var route = pathPlanner.GetPath(this.agent.Spider.Position, playerPosition);
            // A null route leaves the agent's previous path and enumerator in place.
            if (route == null)
            {
                return;
            }
            route = pathPlanner.SmoothPath(route);
            this.agent.PathEnumerator = route.GetEnumerator();
            // Moves the fresh enumerator onto the first waypoint, so its Current holds a waypoint
            // rather than a position before the start.
            this.agent.PathEnumerator.MoveNext();
            this.agent.Path = route;
        }
        #endregion
    }
}
