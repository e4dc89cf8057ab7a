/*
 * Describes a spider enemy by its position, its associated triangle, its rotation matrix, its
 * movement setting, whether it is attacking, and its legs. It also offers methods to push it with
 * a force, turn it toward a point and make it attack.
 */
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.GameCore.NPC;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface ISpider: INPC
    {
        Vector3 Position { get; }

        Triangle Triangle { get; }
        
        Matrix Rotation { get; }
        
        MoveDirection Movement { get; set; }
        
        bool IsAttacking { get; }
        
        SpiderLeg[] Legs { get; }

        /// <summary>
        /// Damage outcomes are reported as two separate parameterless events, one for damage
        /// applied and one for a miss.
        /// </summary>
        event System.Action DamageApplied;

        event System.Action DamageMissed;

        void ApplyForce(Vector2 direction);

        void LookTowards(Vector3 position);

        void Attack();
    }
}
