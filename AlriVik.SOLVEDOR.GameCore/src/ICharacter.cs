/*
 * Declares a player-like character with a collision sphere, movement and look inputs, and ground
 * and orientation state. It also exposes an eye position, whether the crosshair is over a surface
 * that accepts portals, and a health value, with events for jumping, damage, healing and death.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface ICharacter
    {
        Vector3 Center { get; }
        float Radius { get; }
        Vector2 MoveDirection { get; set; }
        float HorizontalRotation { get; set; }
        float VerticalRotation { get; set; }
        float MoveSpeed { get; set; }
        float JumpSpeed { get; set; }
        bool IsOnGround { get; }
        Vector3 Down { get; }
        Vector3 Forward { get; }
        Vector3 EyePosition { get; }
        bool IsCrossHairOverPortalableSurface { get; }
        int Health { get; set; }

        void Jump();

        event EventHandler Jumped;

        event EventHandler<HealthEventArgs> Damaged;

        event EventHandler<HealthEventArgs> Healed;
        
        event EventHandler Died;
    }
}
