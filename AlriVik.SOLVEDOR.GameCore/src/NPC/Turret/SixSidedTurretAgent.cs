/*
 * Builds a turret agent for a six-sided turret, holding the turret and the AI engine. Also
 * provides a base state class whose states keep a typed reference to that agent.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{
    internal class SixSidedTurretAgent : TurretAgent
    {
        #region Private Fields
        private ISixSidedTurret turret;
        private AIEngine aiEngine;
        #endregion

        #region Public Properties
        public AIEngine AIEngine
        {
            get { return this.aiEngine; }
        }
        #endregion

        #region Constructors
        public SixSidedTurretAgent(ISixSidedTurret turret, AIEngine aiEngine)
        {
            this.turret = turret;
            this.aiEngine = aiEngine;
            // The inherited globalState and currentState fields start as a global state and a null
            // state, both bound to this agent.
            this.globalState = new SixSidedTurretGlobalState(this);
            this.currentState = new SixSidedTurretNullState(this);
        }
        #endregion

    }
    internal abstract class SixSidedTurretBaseState : TurretBaseState
    {
        #region Protected Fields
        protected SixSidedTurretAgent sixSidedAgent;
        #endregion

        #region Constructors
        public SixSidedTurretBaseState(SixSidedTurretAgent agent)
            : base(agent)
        {
            // Stored as the concrete SixSidedTurretAgent, so subclasses can reach its members,
            // such as AIEngine, without a cast.
            sixSidedAgent = agent;
        }
        #endregion

    }
}
