/*
 * Exposes a physics portal end to game code, reading its transformation and quad from the wrapped
 * object on each access.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.Internal
{
    internal sealed class StaticPortalEnd : IStaticPortalEnd
    {
        private readonly AlriVik.SOLVEDOR.Physics.IPhysicsPortalEnd portalEnd;

        public AlriVik.SOLVEDOR.Physics.IPhysicsPortalEnd PortalEnd
        {
            get { return portalEnd; }
        }

        public Matrix Transformation
        {
            get { return portalEnd.Transformation; }
        }

        /// <summary>
        /// Built from the translation part of the transformation on every read; how a fractional
        /// position becomes whole coordinates is up to the IntVector3 constructor.
        /// </summary>
        public AlriVik.SOLVEDOR.Framework.IntVector3 TileCoordinates
        {
            get { return new AlriVik.SOLVEDOR.Framework.IntVector3(portalEnd.Transformation.Translation); }
        }

        public AlriVik.SOLVEDOR.Framework.Quad Surface
        {
            get { return portalEnd.Quad; }
        }

        public StaticPortalEnd(AlriVik.SOLVEDOR.Physics.IPhysicsPortalEnd portalEnd)
        {
            this.portalEnd = portalEnd;
        }
    }
}
