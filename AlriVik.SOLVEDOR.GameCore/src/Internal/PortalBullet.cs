/*
 * Pairs a physics bullet with the portal colour it carries; the colour is fixed at construction.
 */
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.Physics;

namespace AlriVik.SOLVEDOR.GameCore.Internal
{
    internal sealed class PortalBullet : IPortalBullet
    {
        private readonly IPhysicsBullet bullet;
        private readonly DynamicPortalColor color;

        public DynamicPortalColor Color
        {
            get { return color; }
        }

        /// <summary>
        /// Read from the wrapped bullet on every access, so it follows the bullet as it moves.
        /// </summary>
        public Vector3 Position
        {
            get { return bullet.Position; }
        }

        public Vector3 Direction
        {
            get { return bullet.Direction; }
        }

        public PortalBullet(IPhysicsBullet bullet, DynamicPortalColor color)
        {
            this.bullet = bullet;
            this.color = color;
        }
    }
}
