/*
 * Describes a sound source by its position, its forward and up orientation vectors and its
 * velocity, all read-only.
 */
namespace AlriVik.SOLVEDOR.GameState
{
    using Microsoft.Xna.Framework;

    public interface IAudioEmitter
    {
        Vector3 Position
        { get; }

        Vector3 Forward
        { get; }

        Vector3 Up
        { get; }

        Vector3 Velocity
        { get; }
    }
}
