using System;
using AlriVik.SOLVEDOR.GameCore.NPC;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    /// <summary>
    /// Base interface for all turrets on the leveles
    /// </summary>
    public interface ITurret: INPC
    {
        ///<summary>
        ///Raised when the turret fires
        ///</summary>
        event Action Fired;

        /// <summary>
        /// The center of the turret
        /// </summary>
        Vector3 Center { get; }
    }
}
