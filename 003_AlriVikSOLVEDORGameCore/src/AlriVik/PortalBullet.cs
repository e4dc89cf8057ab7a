namespace AlriVik
{
    namespace SOLVEDOR
    {
        namespace GameCore.Internal
        {
            /// <summary>
            /// Thin wrapper over a physics bullet. Position and Direction are read from the bullet
            /// on every access, so they track its movement, while the colour is fixed when the
            /// bullet is created.
            /// </summary>
            internal sealed class PortalBullet : IPortalBullet
            {
                private readonly AlriVik.SOLVEDOR.Physics.IPhysicsBullet bullet;
                private readonly DynamicPortalColor color;

                public DynamicPortalColor Color
                {
                    get { return color; }
                }

                public Microsoft.Xna.Framework.Vector3 Position
                {
                    get { return bullet.Position; }
                }

                public Microsoft.Xna.Framework.Vector3 Direction
                {
                    get { return bullet.Direction; }
                }

                public PortalBullet(AlriVik.SOLVEDOR.Physics.IPhysicsBullet bullet, DynamicPortalColor color)
                {
                    this.bullet = bullet;
                    this.color = color;
                }
            }
        }
    }
}
