/*
 * Defines the engine's public surface: read-only sequences of triangles, spheres, crawlers, zones
 * and bullets; paired add and remove methods for each kind, plus portals; a settable gravity; a
 * per-step Update; and ray queries.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using AlriVik.SOLVEDOR.Framework;



namespace AlriVik.SOLVEDOR.Physics
{
    public interface IPhysicsEngine
    {
        IEnumerable<IPhysicsTriangle> Triangles { get; }

        IEnumerable<IPhysicsSphere> Ellipsoids { get; }

        IEnumerable<IPhysicsCrawler> Crawlers { get; }

        IEnumerable<IPhysicsBoxZone> Zones { get; }

        IEnumerable<IPhysicsBullet> Bullets { get; }

        float Gravity { get; set; }

        IPhysicsTriangle AddTriangle(Vector3 p1, Vector3 p2, Vector3 p3);

        /// <summary>
        /// Each remove method takes the interface type its matching add method returns and reports
        /// success as a bool.
        /// </summary>
        bool RemoveTriangle(IPhysicsTriangle triangle);

        IPhysicsSphere AddEllipsoid(Vector3 center, float radius, float mass, float bounciness, float velocityMultiplier);

        bool RemoveEllipsoid(IPhysicsSphere ellipsoid);

        IPhysicsBoxZone AddZone(BoundingBox bounds);

        bool RemoveZone(IPhysicsBoxZone zone);

        IPhysicsCrawler AddCrawler(Vector3 position);

        bool RemoveCrawler(IPhysicsCrawler crawler);

        /// <summary>
        /// Both portal ends are given as separate transformations but share one width and one
        /// height.
        /// </summary>
        IPhysicsPortal AddPortal(Matrix transformation1, Matrix transformation2, float width, float height, bool flipGravity);

        bool RemovePortal(IPhysicsPortal portal);

        IPhysicsBullet AddBullet(Vector3 position, Vector3 direction, float speed);

        bool RemoveBullet(IPhysicsBullet bullet);

        void Update();


        /// <summary>
        /// Returns a RayCollisionResult for the closest triangle intersecting the ray
        /// </summary>
        RayCollisionResult? Intersects(Ray ray);


        /// <summary>
        /// Returns object rather than a typed result, so callers must cast what they get.
        /// </summary>
        object RayCast(Vector3 EyePosition, Vector3 Forward);
    }
}
