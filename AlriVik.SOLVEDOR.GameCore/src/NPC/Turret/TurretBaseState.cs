namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{
    /// <summary>
    /// Base class that all states must inherit from, or extend if more functionality needed.
    /// </summary>
    internal abstract class TurretBaseState
    {
        protected TurretAgent agent;

        public abstract void Enter();

        public abstract void Execute();

        public abstract void Exit();

        /// <summary>
        /// Given an agent sets its values to this agent.
        /// </summary>
        /// <param name="agent">Agent to set it to.</param>
        public TurretBaseState(TurretAgent agent)
        {
            this.agent = agent;
        }
    }
}
