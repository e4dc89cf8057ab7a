/*
 * Describes a turret that exposes the time until its next shot, a base time and a percentage.
 */
using System;
using AlriVik.SOLVEDOR.GameCore.NPC;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface ISixSidedTurret: ITurret, INPC
    {
        TimeSpan TimeUntilTheNextShotWillBeFired { get; }

        TimeSpan BaseTime { get; }

        float Percent { get; }
    }
}
