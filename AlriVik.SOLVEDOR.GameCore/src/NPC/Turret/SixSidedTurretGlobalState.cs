/*
 * Global state for the six-sided turret; Enter, Execute and Exit do nothing, so it never requests
 * a state change.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{
    class SixSidedTurretGlobalState : SixSidedTurretBaseState
    {
        public SixSidedTurretGlobalState(SixSidedTurretAgent agent) : base(agent){}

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
