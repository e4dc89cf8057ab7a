namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{
    using Microsoft.Xna.Framework;

    internal class RotatingTurretAgent : TurretAgent
    {
        // how close the player must be to be attacked.
        private const float turretAttackDistance = 30.0f * 30.0f;

        // how close the agent watches the player.
        private const float turretSenseDistance = 40.0f * 40.0f;

        // AIEngine passed to the turret agent to pass to the 
        private AIEngine aiEngine;

        // the RotatingTurret
        private IRotatingTurret turret;

        /// <summary>
        /// basic turretAgent and AIEngine.
        /// </summary>
        public RotatingTurretAgent(IRotatingTurret turret, AIEngine aiEngine)
        {
            // set starting states
            globalState = new RotatingTurretGlobalState(this);
            initialState = new RotatingTurretLookoutState(this);

            // get arguments
            this.turret = turret;
            this.aiEngine = aiEngine;

            // define current state
            currentState = initialState;
            // The global state's Enter runs before the initial state's Enter.
            globalState.Enter();
            currentState.Enter();
        }

        internal bool PlayerIsAttackable()
        {
            return Vector3.DistanceSquared(this.turret.Center, this.aiEngine.GetPlayerPosition()) < turretAttackDistance;
        }   

        internal bool PlayerIsSensible()
        {
            return Vector3.DistanceSquared(this.turret.Center, this.aiEngine.GetPlayerPosition()) < turretSenseDistance;
        }

        public AIEngine AIEngine
        {
            get {return this.aiEngine;}
        }

        public IRotatingTurret Turret
        {
            get {return this.turret;}
        }
    }
}
