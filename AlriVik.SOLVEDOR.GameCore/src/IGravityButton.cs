/*
 * Describes a gravity button by its surface quad, its integer translation, its rotation and the
 * action it carries, and raises an event when it is pressed.
 */
using System;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.Framework;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IGravityButton
    {
        Quad Surface { get; }

        IntVector3 Translation { get; }

        Quaternion Rotation { get; }

        ButtonAction Action { get; }

        event EventHandler<GravityButtonPressedArgs> ButtonPressed;
    }
}
