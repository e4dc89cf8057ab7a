/*
 * Describes a turret with a settable aim direction that fires when Shoot is called.
 */
using AlriVik.SOLVEDOR.GameCore.NPC;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IRotatingTurret: ITurret, INPC
    {
        Vector3 Direction { get; set; }

        void Shoot();
    }
}
