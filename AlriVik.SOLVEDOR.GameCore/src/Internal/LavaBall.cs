/*
 * Binds a physics sphere to the game engine. Whenever the sphere reports a sphere-to-sphere
 * collision, it asks the engine whether the other sphere belongs to a character and, if so,
 * removes 72 health through the Health setter, which clamps at 0 and raises Damaged and possibly
 * Died.
 */
using AlriVik.SOLVEDOR.Physics;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.Internal
{
    sealed class LavaBall : ILavaBall
    {
        private readonly GameEngine engine;
        private readonly IPhysicsSphere ellipsoid;

        public Vector3 Center
        {
            get { return this.ellipsoid.Center; }
        }

        public float Radius
        {
            get { return this.ellipsoid.Radius; }
        }

        public LavaBall(GameEngine engine, IPhysicsSphere ellipsoid)
        {
            this.engine = engine;
            this.ellipsoid = ellipsoid;
            this.ellipsoid.SphereCollided += this.Ellipsoid_SphereCollided;
        }

        private void Ellipsoid_SphereCollided(SphereSphereCollisionArgs obj)
        {
            Character character;
            if (this.engine.TryGetCharacter(obj.Sphere2, out character))
            {
                character.Health -= 72;
            }
        }
    }
}
