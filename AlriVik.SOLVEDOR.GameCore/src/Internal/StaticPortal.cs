/*
 * Pairs two portal ends with the physics portal that links them and a color. Remove unregisters
 * that physics portal and clears the reference, while the ends and color stay as they were.
 */
using AlriVik.SOLVEDOR.Physics;

namespace AlriVik.SOLVEDOR.GameCore.Internal
{
    sealed class StaticPortal : IStaticPortal
    {

        private readonly IPhysicsEngine physics;
        private IPhysicsPortal portal;

        public IStaticPortalEnd PortalEnd1 { get { return portalEnd1; } }
        public IStaticPortalEnd PortalEnd2 { get { return portalEnd2; } }

        private readonly StaticPortalEnd portalEnd1;
        private readonly StaticPortalEnd portalEnd2;
        private DataContracts.StaticPortalData.StaticPortalColor color;

        public DataContracts.StaticPortalData.StaticPortalColor Color { get { return color; } set { color = value; } }

        /// <summary>
        /// Ends and portal are stored as passed in; the constructor checks none of them for null.
        /// </summary>
        public StaticPortal(IPhysicsEngine physics, IPhysicsPortal portal, StaticPortalEnd portalEnd1, StaticPortalEnd portalEnd2)
        {
            this.physics = physics;
            this.portal = portal;
            this.portalEnd1 = portalEnd1;
            this.portalEnd2 = portalEnd2;
        }


        public void Remove()
        {
            physics.RemovePortal(portal);
            // Clearing the field drops this object's reference to the removed physics portal.
            portal = null;
        }
    }
}
