/*
 * Attack state of a rotating turret. Each frame it aims at the player's position and fires while
 * the player is attackable, and it returns to the lookout state once the player leaves sense
 * range. Between those two ranges it does nothing.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.NPC.Turret
{
    class RotatingTurretAttackState : RotatingTurretBaseState
    {
        public RotatingTurretAttackState(RotatingTurretAgent agent) : base(agent){}

        public override void Enter()
        {
        }

        public override void Execute()
        {
            if (rotatingAgent.PlayerIsAttackable())
            {
                Vector3 turretCenter = rotatingAgent.Turret.Center;
                Vector3 playerToShootAt = rotatingAgent.AIEngine.GetPlayerPosition();

                // Direction is set to the raw, unnormalized offset from the turret's center to the
                // player.
                rotatingAgent.Turret.Direction = playerToShootAt - turretCenter;
                rotatingAgent.Turret.Shoot();
            }
            else if (!rotatingAgent.PlayerIsSensible())
            {
                rotatingAgent.ChangeState(new RotatingTurretLookoutState(rotatingAgent));
            }
        }

        public override void Exit()
        {
        }
    }
}
