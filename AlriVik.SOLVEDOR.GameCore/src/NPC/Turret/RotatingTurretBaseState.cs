/*
 * Base for rotating-turret states that keeps the agent typed as RotatingTurretAgent, so states can
 * use its range checks and turret.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{

    internal abstract class RotatingTurretBaseState : TurretBaseState
    {
        protected RotatingTurretAgent rotatingAgent;

        public RotatingTurretBaseState(RotatingTurretAgent agent) : base(agent)
        {
            this.rotatingAgent = agent;
        }
    }
}
