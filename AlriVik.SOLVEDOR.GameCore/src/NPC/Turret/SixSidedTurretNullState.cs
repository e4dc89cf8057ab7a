/*
 * A six-sided turret state whose Enter, Execute and Exit all take no action.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{
    class SixSidedTurretNullState : SixSidedTurretBaseState
    {
        public SixSidedTurretNullState(SixSidedTurretAgent agent) : base(agent) {}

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
