/*
 * Global state of a rotating turret that requests the attack state on every frame the player is
 * within sense range; Enter and Exit do nothing.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{
    class RotatingTurretGlobalState : RotatingTurretBaseState
    {
        public RotatingTurretGlobalState(RotatingTurretAgent agent) : base(agent){}

        public override void Enter()
        {
        }

        public override void Execute()
        {
            if (rotatingAgent.PlayerIsSensible())
            {
                rotatingAgent.ChangeState(new RotatingTurretAttackState(rotatingAgent));
            }
        }

        public override void Exit()
        {
        }
    }
}
