namespace AlriVik.SOLVEDOR.GameCore.NPC.Spider
{
    /// <summary>
    /// SpiderAttackState is the Spider's attack state.
    /// </summary>
    internal class SpiderAttackState : SpiderBaseState
    {
        #region Constructors
        public SpiderAttackState(SpiderAgent agent)
            : base(agent)
        {
            
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Enters the attack state.
        /// </summary>
        public override void Enter()
        {
            
        }

        /// <summary>
        /// Executes one state for the Spider.
        /// </summary>
        public override void Execute()
        {
            // Losing sight of the player sends the spider back to chasing, which replans a path on
            // entry.
            if (!this.agent.PlayerIsSensible())
            {
                this.agent.ChangeState(new SpiderChaseState(this.agent));
                return;

            }

            agent.Spider.LookTowards(this.agent.AIEngine.GetPlayerPosition());
            // The target is refreshed every frame, and arrive movement slows the spider as it
            // nears the player.
            agent.TargetPosition = this.agent.AIEngine.GetPlayerPosition();
            agent.MovementMethod = SpiderAgent.LocomotionType.Arrive;

            // Attacking needs the player within attack range in addition to being sensed.
            if (this.agent.PlayerIsAttackable())
            {
                agent.Spider.Attack();
            }
        }

        /// <summary>
        /// Exits attack mode.
        /// </summary>
        public override void Exit()
        {

        }
        #endregion
    }
}
