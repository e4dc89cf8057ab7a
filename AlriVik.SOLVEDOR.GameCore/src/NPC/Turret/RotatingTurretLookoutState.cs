namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{

    /// <summary>
    /// Initial state of a rotating turret; Enter, Execute and Exit leave the agent unchanged.
    /// </summary>
    internal class RotatingTurretLookoutState : RotatingTurretBaseState
    {

        /// <summary>
        /// Given an agent sets its values to this agent.
        /// </summary>
        /// <param name="agent">Agent to set it to.</param>
        public RotatingTurretLookoutState(RotatingTurretAgent agent)
            : base(agent)
        {
        }

        public override void Enter()
        {
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
        }
    }
}
