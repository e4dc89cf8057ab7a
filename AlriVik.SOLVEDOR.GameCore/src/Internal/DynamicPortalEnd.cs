/*
 * Wraps a physics portal end, which may be null, and passes its transformation and quad through
 * unchanged; Transformation and Surface read from it directly, so they are usable only when Placed
 * is true.
 */
namespace AlriVik.SOLVEDOR.GameCore.Internal
{
    using AlriVik.SOLVEDOR.Framework;
    using AlriVik.SOLVEDOR.Physics;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Read-only view over a physics portal end, exposing its transformation and surface quad.
    /// </summary>
    internal sealed class DynamicPortalEnd : IDynamicPortalEnd
    {
        private readonly IPhysicsPortalEnd portalEnd;

        public DynamicPortalEnd(IPhysicsPortalEnd portalEnd)
        {
            this.portalEnd = portalEnd;
        }

        public bool Placed
        {
            // Placed is false exactly when the view was built with a null portal end.
            get { return this.portalEnd != null; }
        }

        public Matrix Transformation
        {
            get { return this.portalEnd.Transformation; }
        }

        public Quad Surface
        {
            get { return this.portalEnd.Quad; }
        }
    }
}
