namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{
    internal abstract class TurretAgent
    {
        // Current enemy state of agent.
        protected TurretBaseState currentState;

        // Starting state of the Turret
        protected TurretBaseState initialState;

        // Additional State that each agent executes evety time the Execute is called
        protected TurretBaseState globalState;
        protected TurretBaseState previousState;

        public TurretBaseState CurrentState
        {
            get { return this.currentState; }
        }

        // interface for the states    
        public void ChangeState(TurretBaseState newState)
        {
            // Switching to a state of the same type does nothing, so Exit and Enter are not
            // re-run; currentState must not be null here.
            if (newState.GetType() == currentState.GetType())
                return;

            this.currentState.Exit();

            // Only one earlier state is kept, so reverting twice returns to where it started.
            this.previousState = this.currentState;

            this.currentState = newState;

            this.currentState.Enter();
        }

        public bool RevertToLastState()
        {
            bool ret;
            // False when there has never been a state change.
            if ((ret = (this.previousState != null)))
            {
                ChangeState(this.previousState);
            }

            return ret;
        }

        /// <summary>
        /// Updates the agent and it's current and glboal states .
        /// </summary>
        public void Update()
        {
            // The global state runs before the current state on every update.
            if (this.globalState != null)
            {
                this.globalState.Execute();
            }

            if (this.currentState != null)
            {
                this.currentState.Execute();
            }
        }
    }
}
