/*
 * Simulates a fixed-step world of static triangles, spheres, crawlers that slide along triangle
 * surfaces, box zones, linked portal pairs and bullets. Callers add and remove objects through the
 * Add and Remove methods, and the engine keeps triangles in a StaticBST that it queries with a box
 * or segment around each moving object. Each Update moves spheres first (sub-stepped integration
 * and triangle contacts, then sphere pairs, zone membership and portal crossing), then crawlers,
 * then bullets. A portal hides the scene triangles that match each end's quad and inserts rim
 * triangles in their place, and RemovePortal and RemoveTriangle undo that swap. Bullet hit events
 * are queued and raised only after every bullet has moved and zone membership is updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriVik.SOLVEDOR.Framework;
using Microsoft.Xna.Framework;
namespace AlriVik.SOLVEDOR.Physics.Internal {
    internal sealed class PhysicsEngine : IPhysicsEngine {
        /// <summary>
        /// Number of sphere sub-steps per Update. Both constructors overwrite the initializer
        /// value, and the parameterless one passes 3.
        /// </summary>
        private readonly int ellipsoidIterationCount = 5;
        /// <summary>
        /// Step used for crawlers and bullets: one whole Update of 0.017.
        /// </summary>
        private readonly float timeStep;
        /// <summary>
        /// Sphere sub-step length, 0.017 divided by the iteration count; with 3 iterations it is
        /// about 0.00567.
        /// </summary>
        private readonly float ellipsoidTimeStep;
        /// <summary>
        /// Applied along each sphere's Rotation.Up, so the negative default pulls toward
        /// Rotation.Down, which is -Y for the identity rotation a sphere starts with.
        /// </summary>
        private float gravity = -50;
        /// <summary>
        /// About 0.7071. A contact normal counts as ground when it lies within 45 degrees of the
        /// sphere's own up axis.
        /// </summary>
        private static readonly float floorThreshold = (float) Math.Sin(MathHelper.ToRadians(45));

        /// <summary>
        /// Holds every collidable triangle, including portal rim triangles. It does not hold scene
        /// triangles a portal has hidden, which wait in that portal end's RemovedTriangles.
        /// </summary>
        private readonly StaticBST<PhysicsTriangle> triangles = new StaticBST<PhysicsTriangle>();
        private readonly List<Sphere> spheres = new List<Sphere>();
        private readonly List<Crawler> crawlers = new List<Crawler>();
        private readonly List<BoxZone> boxZones = new List<BoxZone>();
        private readonly List<Portal> portals = new List<Portal>();
        private readonly List<Bullet> bullets = new List<Bullet>();

        /// <summary>
        /// Builds a new list on each read, so callers get a snapshot that later adds and removes do
        /// not change.
        /// </summary>
        public IEnumerable<IPhysicsTriangle> Triangles {
            get {
                List<IPhysicsTriangle> list = new List<IPhysicsTriangle>();
                this.triangles.ForEach(p => list.Add(p));
                return list;
            }
        }

        /// <summary>
        /// ToList copies, so enumerating the result while spheres are added or removed is
        /// unaffected.
        /// </summary>
        public IEnumerable<IPhysicsSphere> Ellipsoids {
            get {
                return this.spheres.ToList();
            }
        }

        public IEnumerable<IPhysicsCrawler> Crawlers {
            get {
                return crawlers.ToList();
            }
        }

        /// <summary>
        /// Returns the live list itself, unlike the copying properties above, so it reflects later
        /// AddZone and RemoveZone calls.
        /// </summary>
        public IEnumerable<IPhysicsBoxZone> Zones {
            get {
                return this.boxZones;
            }
        }

        /// <summary>
        /// Also the live list, so enumerating it while calling AddBullet or RemoveBullet changes
        /// the list under the enumerator.
        /// </summary>
        public IEnumerable<IPhysicsBullet> Bullets {
            get {
                return bullets;
            }
        }

        /// <summary>
        /// No validation; a new value is read at the next sphere sub-step.
        /// </summary>
        public float Gravity {
            get {
                return gravity;
            }
            set {
                gravity = value;
            }
        }

        public PhysicsEngine()
            : this(3) {
        }

        /// <summary>
        /// The 0.017 step is split evenly across the sub-steps, so more iterations give finer
        /// sphere contact steps for the same total time per Update. A count of 0 or less makes the
        /// sub-step loop in UpdateSpheres run no times.
        /// </summary>
        public PhysicsEngine(int iterationCount) {
            ellipsoidIterationCount = iterationCount;
            ellipsoidTimeStep = 0.017f / iterationCount;
            timeStep = 0.017f;
        }

        /// <summary>
        /// Each Update moves the bullet along Direction by up to Speed times 0.017 times the length
        /// of Direction, so Speed is a distance per step only for a unit Direction.
        /// </summary>
        public IPhysicsBullet AddBullet(Vector3 position, Vector3 direction, float speed) {
            Bullet bullet = new Bullet(position, direction, speed);
            bullets.Add(bullet);
            return bullet;
        }

        public bool RemoveBullet(IPhysicsBullet bullet) {
            // A bullet from another IPhysicsBullet implementation casts to null, and the call
            // returns false.
            return bullets.Remove(bullet as Bullet);
        }

        public IPhysicsTriangle AddTriangle(Vector3 p1, Vector3 p2, Vector3 p3) {
            // Each vertex must have all three components finite and not NaN. Each of the three
            // blocks below checks one vertex in the same way.
            if (float.IsNaN(p1.X) ||
                float.IsInfinity(p1.X) ||
                float.IsNaN(p1.Y) ||
                float.IsInfinity(p1.Y) ||
                float.IsNaN(p1.Z) ||
                float.IsInfinity(p1.Z)) {
                throw new ArgumentException("points", "The vertices of triangles must be real finite vectors.");
            }

            if (float.IsNaN(p2.X) ||
                float.IsInfinity(p2.X) ||
                float.IsNaN(p2.Y) ||
                float.IsInfinity(p2.Y) ||
                float.IsNaN(p2.Z) ||
                float.IsInfinity(p2.Z)) {
                throw new ArgumentException("points", "The vertices of triangles must be real finite vectors.");
            }

            if (float.IsNaN(p3.X) ||
                float.IsInfinity(p3.X) ||
                float.IsNaN(p3.Y) ||
                float.IsInfinity(p3.Y) ||
                float.IsNaN(p3.Z) ||
                float.IsInfinity(p3.Z)) {
                throw new ArgumentException("points", "The vertices of triangles must be real finite vectors.");
            }

            // Distinctness uses exact vector equality, so only exact duplicate vertices are
            // rejected.
            if (p1 == p2) {
                throw new ArgumentException("The vertices of a triangle must be distinct.", "points");
            }

            if (p1 == p3) {
                throw new ArgumentException("The vertices of a triangle must be distinct.", "points");
            }

            if (p2 == p3) {
                throw new ArgumentException("The vertices of a triangle must be distinct.", "points");
            }

            // The PhysicsTriangle constructor computes the integer bounds that the tree uses to
            // place the triangle.
            PhysicsTriangle t = new PhysicsTriangle(p1, p2, p3);
            this.triangles.Add(t);
            return t;
        }

        /// <summary>
        /// Looks first in the live tree. It then looks in each portal end's hidden list, so a
        /// hidden triangle can be removed for good and RemovePortal will not restore it.
        /// </summary>
        public bool RemoveTriangle(IPhysicsTriangle triangle) {
            PhysicsTriangle t = triangle as PhysicsTriangle;
            if (t != null) {
                if (this.triangles.Remove(t)) {
                    return true;
                }

                // The first match ends the search, so a triangle that appears in more than one
                // hidden list is taken out of only one of them per call.
                foreach (Portal p in portals) {
                    if (p.PortalEnd1.RemovedTriangles.Remove(t)) {
                        return true;
                    }

                    if (p.PortalEnd2.RemovedTriangles.Remove(t)) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the values without checks. Radius later divides positions in the collision tests,
        /// and Bounciness scales the velocity that a bounce reflects.
        /// </summary>
        public IPhysicsSphere AddEllipsoid(Vector3 center, float radius, float mass, float bounciness,
            float velocityMultiplier) {
            Sphere e = new Sphere {
                Center = center,
                Radius = radius,
                Mass = mass,
                Bounciness = bounciness,
                VelocityMultiplier = velocityMultiplier
            };

            this.spheres.Add(e);
            return e;
        }

        /// <summary>
        /// Besides leaving the sphere list, the sphere is dropped from every zone, which raises
        /// EllipsoidExited for each zone that held it.
        /// </summary>
        public bool RemoveEllipsoid(IPhysicsSphere ellipsoid) {
            Sphere e = ellipsoid as Sphere;
            if (e != null && this.spheres.Remove(e)) {
                foreach (BoxZone zoneTrigger in this.boxZones) {
                    zoneTrigger.Remove(e);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The zone starts empty, and membership is filled in by later Updates.
        /// </summary>
        public IPhysicsBoxZone AddZone(BoundingBox bounds) {
            BoxZone zone = new BoxZone {
                Bounds = bounds
            };

            this.boxZones.Add(zone);
            return zone;
        }

        public bool RemoveZone(IPhysicsBoxZone zone) {
            BoxZone z = zone as BoxZone;
            return this.boxZones.Remove(z);
        }

        /// <summary>
        /// Finds the nearest triangle straight below the position and attaches the crawler to it.
        /// The returned crawler has no triangle when nothing is found, and UpdateCrawlers then
        /// never moves it.
        /// </summary>
        public IPhysicsCrawler AddCrawler(Vector3 position) {
            Ray ray = new Ray(position, Vector3.Down);
            PhysicsTriangle minTri = null;
            float minDist = float.MaxValue;
            Action<PhysicsTriangle> op = triangle => {
                float? result = triangle.Points.Intersects(ray, 0.1f);

                // Keeps the closest hit, since minDist only shrinks as triangles are visited.
                if (result != null && result.Value < minDist) {
                    minDist = result.Value;
                    minTri = triangle;
                }
            };

            // Query box from (ceil(x)-1, int.MinValue, ceil(z)-1) to ceil(position). For example,
            // a position of (2.3, 5.5, -1.2) gives X 2..3, Y from the minimum up to 6, and Z
            // -2..-1.
            IntVector3 loc = GameMath.ToIntVector3(GameMath.Ceiling(position));
            this.triangles.ForEachItemIntersecting(op,
                new IntBoundingBox(new IntVector3(loc.X - 1, int.MinValue, loc.Z - 1), loc));

            Crawler c = new Crawler();
            // Triangle is assigned before Position, so the Position setter already has a triangle
            // and moves the point onto the plane through its P1.
            if (minTri != null) {
                c.Triangle = minTri;
                c.Position = position + ray.Direction * minDist;
            }

            crawlers.Add(c);
            return c;
        }

        public bool RemoveCrawler(IPhysicsCrawler crawler) {
            return this.crawlers.Remove(crawler as Crawler);
        }

        /// <summary>
        /// Builds both ends, hides each end's matching scene triangles, and then adds both rim
        /// meshes to the tree so that spheres collide with the portal frame.
        /// </summary>
        public IPhysicsPortal AddPortal(Matrix transformation1, Matrix transformation2, float width, float height,
            bool flipGravity) {
            PortalEnd portalEnd1 = new PortalEnd(transformation1, width, height);
            PortalEnd portalEnd2 = new PortalEnd(transformation2, width, height);
            Portal portal = new Portal(portalEnd1, portalEnd2, flipGravity);
            this.portals.Add(portal);

            Quad quad1 = portalEnd1.Quad;
            Quad quad2 = portalEnd2.Quad;

            // Each pattern is three consecutive quad corners in the order P4, P3, P2, P1, starting
            // at a fixed corner, with a tolerance of 0.01. A quad split along either diagonal
            // therefore has both halves matched when its triangles list their vertices in that
            // order.
            this.triangles.ForEachItemIntersecting(p => {
                if (GameMath.Equals(p.P1, quad1.P1, 0.01f) &&
                    GameMath.Equals(p.P2, quad1.P4, 0.01f) &&
                    GameMath.Equals(p.P3, quad1.P3, 0.01f) ||

                    GameMath.Equals(p.P1, quad1.P2, 0.01f) &&
                    GameMath.Equals(p.P2, quad1.P1, 0.01f) &&
                    GameMath.Equals(p.P3, quad1.P4, 0.01f) ||

                    GameMath.Equals(p.P1, quad1.P3, 0.01f) &&
                    GameMath.Equals(p.P2, quad1.P2, 0.01f) &&
                    GameMath.Equals(p.P3, quad1.P1, 0.01f) ||

                    GameMath.Equals(p.P1, quad1.P4, 0.01f) &&
                    GameMath.Equals(p.P2, quad1.P3, 0.01f) &&
                    GameMath.Equals(p.P3, quad1.P2, 0.01f)) {
                    portalEnd1.RemovedTriangles.Add(p);
                }
            }, quad1.GetBounds());

            // Removal happens after the query finishes, so the tree is not changed while
            // ForEachItemIntersecting is walking it.
            foreach (PhysicsTriangle t in portalEnd1.RemovedTriangles) {
                this.triangles.Remove(t);
            }

            this.triangles.ForEachItemIntersecting(p => {
                if (GameMath.Equals(p.P1, quad2.P1, 0.01f) &&
                    GameMath.Equals(p.P2, quad2.P4, 0.01f) &&
                    GameMath.Equals(p.P3, quad2.P3, 0.01f) ||

                    GameMath.Equals(p.P1, quad2.P2, 0.01f) &&
                    GameMath.Equals(p.P2, quad2.P1, 0.01f) &&
                    GameMath.Equals(p.P3, quad2.P4, 0.01f) ||

                    GameMath.Equals(p.P1, quad2.P3, 0.01f) &&
                    GameMath.Equals(p.P2, quad2.P2, 0.01f) &&
                    GameMath.Equals(p.P3, quad2.P1, 0.01f) ||

                    GameMath.Equals(p.P1, quad2.P4, 0.01f) &&
                    GameMath.Equals(p.P2, quad2.P3, 0.01f) &&
                    GameMath.Equals(p.P3, quad2.P2, 0.01f)) {
                    portalEnd2.RemovedTriangles.Add(p);
                }
            }, quad2.GetBounds());

            foreach (PhysicsTriangle t in portalEnd2.RemovedTriangles) {
                this.triangles.Remove(t);
            }

            // The rim triangles go in only after both ends' matching passes, so the matching never
            // sees them.
            foreach (PhysicsTriangle t in portalEnd1.MeshTriangles) {
                this.triangles.Add(t);
            }

            foreach (PhysicsTriangle t in portalEnd2.MeshTriangles) {
                this.triangles.Add(t);
            }

            return portal;
        }

        /// <summary>
        /// Reverses AddPortal: hidden triangles return to the tree, the hidden lists are cleared,
        /// and the rim triangles leave the tree.
        /// </summary>
        public bool RemovePortal(IPhysicsPortal portal) {
            Portal p = portal as Portal;
            if (portals.Remove(p)) {
                foreach (PhysicsTriangle t in p.PortalEnd1.RemovedTriangles) {
                    this.triangles.Add(t);
                }

                // Clearing keeps a later RemoveTriangle from finding these triangles in the hidden
                // list once they are live again.
                p.PortalEnd1.RemovedTriangles.Clear();

                foreach (PhysicsTriangle t in p.PortalEnd2.RemovedTriangles) {
                    this.triangles.Add(t);
                }

                p.PortalEnd2.RemovedTriangles.Clear();

                foreach (PhysicsTriangle t in p.PortalEnd1.MeshTriangles) {
                    this.triangles.Remove(t);
                }

                foreach (PhysicsTriangle t in p.PortalEnd2.MeshTriangles) {
                    this.triangles.Remove(t);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs in this order: damping, sub-stepped integration with triangle contacts, one
        /// sphere-pair pass, zone membership, then portal crossing. The portal test relies on
        /// PrevCenter saved before any movement in this call.
        /// </summary>
        private void UpdateSpheres() {
            foreach (Sphere e in this.spheres) {
                // Records where the sphere starts this Update, so TryToPortal can test the whole
                // segment the sphere travelled.
                e.SavePrevCenter();
                // Splits velocity into a part along the sphere's own up axis and a sideways part.
                // Only the sideways part uses VelocityMultiplier; the vertical part loses 0.2% per
                // step.
                Vector3 uDir = Vector3.Dot(e.Velocity, e.Rotation.Up) * e.Rotation.Up;
                Vector3 vDir = e.Velocity - uDir;
                e.Velocity = uDir * 0.998f + vDir * e.VelocityMultiplier;
                // GroundCount is set to 5 on a ground contact and drops by one per Update, so
                // IsOnGround stays true through four more Updates without contact. After that the
                // count keeps falling below zero.
                e.GroundCount--;
            }
            // In each sub-step every sphere moves first, and only then does every sphere test
            // triangles, so contacts are checked at the positions after that sub-step's move.
            for (int iteration = 0; iteration < ellipsoidIterationCount; iteration++) {
                foreach (Sphere e in this.spheres) {
                    Vector3 displacement = e.Velocity;
                    // A sticky sphere on the ground feels only its own MoveAcceleration. All other
                    // spheres also get gravity along their own up axis.
                    Vector3 gravity = e.IsOnGround && e.IsSticky ?
                        e.MoveAcceleration : this.gravity * e.Rotation.Up + e.MoveAcceleration;

                    e.Velocity += gravity * ellipsoidTimeStep;
                    // Uses the velocity from before this sub-step plus the constant-acceleration
                    // term. From rest, with gravity -50 and a step of about 0.00567, the sphere
                    // falls about 0.0008 while its speed grows by about 0.283.
                    e.Center += displacement * ellipsoidTimeStep +
                        0.5f * gravity * ellipsoidTimeStep * ellipsoidTimeStep;
                }

                // Shared by all triangle tests in this sub-step. Its fields are read only after
                // Intersects returns true, and Intersects writes all three fields then.
                CollisionInfo collisionInfo = new CollisionInfo();
                foreach (Sphere e in this.spheres) {
                    // The collision event receives the velocity from before the bounce. initVel is
                    // then updated, so a later triangle in the same pass reports the velocity left
                    // by the previous bounce.
                    Vector3 initVel = e.Velocity;
                    Action<PhysicsTriangle> op = triangle => {
                        if (Intersects(e, triangle, ref collisionInfo)) {
                            if (IsGroundNormal(e, ref collisionInfo.Normal)) {
                                e.GroundCount = 5;
                            }

                            Bounce(e, triangle, ref collisionInfo);
                            triangle.FireEllipsoidCollided(e, collisionInfo.Point, initVel);

                            initVel = e.Velocity;
                        }
                    };
                    // Integer box around the sphere's bounds. A center of (1.5, 2.2, 0) with
                    // radius 0.5 gives min (1, 1, -1) and max (2, 3, 1).
                    IntVector3 min = GameMath.ToIntVector3(GameMath.Floor(e.Center -
                        new Vector3(e.Radius)));
                    IntVector3 max = GameMath.ToIntVector3(GameMath.Ceiling(e.Center +
                        new Vector3(e.Radius)));

                    this.triangles.ForEachItemIntersecting(op, new IntBoundingBox(min, max));
                }
            }

            // check for sphere collisions
            for (int i = 0; i < spheres.Count; i++) {
                Sphere c1 = spheres[i];
                for (int j = i + 1; j < spheres.Count; j++) {
                    Sphere c2 = spheres[j];
                    Vector3 diff = c2.Center - c1.Center;
                    float lengthSquared = diff.LengthSquared();
                    float sumOfRadii = c1.Radius + c2.Radius;
                    float sqrSumOfRadii = sumOfRadii * sumOfRadii;
                    if (lengthSquared < sqrSumOfRadii && lengthSquared > 0) {
                        float length = (float) Math.Sqrt(lengthSquared);
                        Vector3 normal = diff / length;

                        // Velocities are exchanged before separating. Each sphere then moves half
                        // the overlap along the center line: radii 1 and 1 with centers 1.5 apart
                        // overlap by 0.5, so each moves 0.25.
                        Bounce(c1, c2);
                        float depth = sumOfRadii - length;
                        c1.Center -= normal * depth / 2;
                        c2.Center += normal * depth / 2;

                        c1.FireSphereCollided(c2, (c1.Center + c2.Center) / 2);
                        c2.FireSphereCollided(c1, (c1.Center + c2.Center) / 2);

                        // normal points from c1 to c2, so for c2 it is the direction pushing c2
                        // away from c1. c2 is grounded when c1 lies below it relative to c2's own
                        // up; the negated normal then does the same test for c1.
                        if (IsGroundNormal(c2, ref normal)) {
                            c2.GroundCount = 5;
                        }

                        normal = -normal;
                        if (IsGroundNormal(c1, ref normal)) {
                            c1.GroundCount = 5;
                        }
                    }
                }
            }

            // BoxZone.Add and Remove raise events only when membership actually changes. Running
            // this every Update therefore yields one enter event and one exit event per visit.
            foreach (Sphere t in spheres) {
                foreach (BoxZone zoneTrigger in boxZones) {
                    if (Intersects(t, zoneTrigger.Bounds)) {
                        zoneTrigger.Add(t);
                    }
                    else {
                        zoneTrigger.Remove(t);
                    }
                }
            }

            // A successful crossing resets PrevCenter to the new center, so later portals in this
            // loop see no movement. A sphere therefore crosses at most one portal per Update.
            foreach (Sphere t in spheres) {
                foreach (Portal p in this.portals) {
                    // The reverse direction is tried only if the sphere did not pass through end
                    // 1, so the same end cannot send it back in the same Update.
                    if (!TryToPortal(t, p, p.PortalEnd1, p.PortalEnd2)) {
                        TryToPortal(t, p, p.PortalEnd2, p.PortalEnd1);
                    }
                }
            }
        }

        /// <summary>
        /// Detects a segment from PrevCenter to Center that goes from p1's Forward side to behind
        /// it within p1's rectangle. The sphere is then moved to the matching place at p2, and its
        /// velocity, and sometimes its rotation, are turned to match.
        /// </summary>
        private static bool TryToPortal(Sphere sphere, Portal portal, PortalEnd p1, PortalEnd p2) {
            Vector3 prev = sphere.PrevCenter;
            Vector3 cur = sphere.Center;
            Vector3 v1 = prev - p1.Transformation.Translation;
            Vector3 v2 = cur - p1.Transformation.Translation;
            Vector3 vv = p1.Transformation.Forward;

            float dot1 = Vector3.Dot(vv, v2);
            float dot2 = Vector3.Dot(vv, v1);
            // dot2 is the signed distance of the start from p1's plane and dot1 that of the end. A
            // start exactly on the plane counts as in front.
            if (dot1 < 0 && dot2 >= 0) {
                // Linear interpolation to the plane. With dot2 = 0.3 and dot1 = -0.1 the weights
                // are 0.25 on prev and 0.75 on cur, which gives a distance of 0.3 - 0.75 × 0.4 =
                // 0.
                Vector3 pointOfIntersection = prev * -dot1 / (-dot1 + dot2) + cur * dot2 / (-dot1 + dot2);
                float portalWidth = p1.Width / 2f;
                float portalHeight = p1.Height / 2f;

                Vector3 diff = pointOfIntersection - p1.Transformation.Translation;
                float dist1 = Vector3.Dot(diff, p1.Transformation.Right);
                float dist2 = Vector3.Dot(diff, p1.Transformation.Up);

                // Bounds are inclusive half extents measured along p1's Right and Up axes.
                if (dist1 <= portalWidth && dist1 >= -portalWidth && dist2 <= portalHeight && dist2 >= -portalHeight) {
                    // Maps p1's local frame, turned half a turn about Up, onto p2. Local forward
                    // and right both flip, so a sphere that went behind p1 comes out on p2's
                    // Forward side.
                    Matrix matrix = Matrix.Invert(p1.Transformation) * Matrix.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi) * p2.Transformation;
                    Matrix rotMatrix = matrix;
                    rotMatrix.Translation = Vector3.Zero;
                    // The translation is dropped first so that the result can turn velocity and
                    // rotation. It is then passed through GameMath.SnapRotationMatrix.
                    rotMatrix = GameMath.SnapRotationMatrix(rotMatrix);

                    sphere.Center = Vector3.Transform(cur, matrix);
                    Matrix newRotation = GameMath.SnapRotationMatrix((sphere.Rotation * rotMatrix));
                    // Without FlipGravity the rotation changes only when the new up matches the
                    // old one within 0.01, so gravity keeps its direction. The velocity below is
                    // turned in either case.
                    if (portal.FlipGravity || GameMath.Equals(newRotation.Up, sphere.Rotation.Up, 0.01f)) {
                        sphere.Rotation = newRotation;
                    }
                    sphere.Velocity = Vector3.Transform(sphere.Velocity, rotMatrix);

                    // Saving the new center makes PrevCenter equal Center, so the crossing test
                    // cannot fire again this Update.
                    sphere.SavePrevCenter();
                    sphere.FirePortaled(portal);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Treats the exchange along the center line as a one-dimensional collision between the two
        /// masses and keeps the sideways parts. Each sphere's new normal component is scaled by its
        /// own Bounciness.
        /// </summary>
        private static void Bounce(Sphere c1, Sphere c2) {
            Vector3 normal = c1.Center - c2.Center;
            Vector3 relVelocity = c1.Velocity - c2.Velocity;

            // normal points from c2 to c1. A positive dot with the relative velocity means the
            // spheres are already separating, so velocities are left alone.
            if (Vector3.Dot(normal, relVelocity) > 0) {
                return;
            }

            // Holds the squared length. Dividing the dot product by it projects onto normal
            // without normalizing, and it is never zero here because the caller skips coincident
            // centers.
            float normalLength = normal.LengthSquared();

            Vector3 v1Parallel = Vector3.Dot(c1.Velocity, normal) * normal / normalLength;
            Vector3 v2Parallel = Vector3.Dot(c2.Velocity, normal) * normal / normalLength;

            Vector3 v1Perpendicular = c1.Velocity - v1Parallel;
            Vector3 v2Perpendicular = c2.Velocity - v2Parallel;

            // Masses are used as given, and their sum is a divisor. With masses 1 and 1,
            // v1Parallel 2 and v2Parallel 0, the result is v1Prime 0 and v2Prime 2.
            Vector3 v1Prime = (v1Parallel * (c2.Mass - c1.Mass) + 2 * c2.Mass * v2Parallel) / (c1.Mass + c2.Mass);
            Vector3 v2Prime = (v2Parallel * (c1.Mass - c2.Mass) + 2 * c1.Mass * v1Parallel) / (c1.Mass + c2.Mass);

            float bounce = c1.Bounciness;
            c1.Velocity = v1Perpendicular + v1Prime * bounce;
            bounce = c2.Bounciness;
            c2.Velocity = v2Perpendicular + v2Prime * bounce;
        }

        /// <summary>
        /// Each crawler's velocity gains input along its Orientation times MoveSpeed and is then
        /// damped. The crawler moves at most one 0.017 step, stopping at the first edge it leaves
        /// or the first other triangle it meets.
        /// </summary>
        private void UpdateCrawlers() {
            foreach (Crawler crawler in crawlers) {
                crawler.Velocity += (crawler.Orientation.Forward * crawler.MoveDirection.Forward +
                crawler.Orientation.Right * crawler.MoveDirection.Right) * crawler.MoveSpeed;
                // The multiplier is 1 - VelocityControl, clamped. With MoveSpeed 100,
                // VelocityControl 0.9 and full forward input, the speed settles where v = (v +
                // 100) × 0.1, which is about 11.1.
                crawler.Velocity *= crawler.VelocityMultiplier;
                // Skips crawlers slower than 0.1 and crawlers with no triangle. This also keeps
                // the zero-length displacement from being normalized below.
                if (!(crawler.Velocity.LengthSquared() < 0.01f) && crawler.Triangle != null) {
                    Vector3 displacement = crawler.Velocity * timeStep;
                    float magnitude = displacement.Length();

                    Ray ray = new Ray(crawler.Position, displacement / magnitude);
                    PhysicsTriangle minTri = null;
                    float minTriDist = magnitude;
                    // Only triangles other than the current one count, and hits nearer than 0.01
                    // are ignored. minTriDist starts at the step length, so only hits within this
                    // step are kept, and the nearest one wins.
                    Action<PhysicsTriangle> op = triangle => {
                        if (triangle != crawler.Triangle) {
                            Triangle t = new Triangle(triangle.P1, triangle.P2, triangle.P3);
                            float? result = t.Intersects(ray, 0.1f);
                            if (result != null && result.Value > 0.01f && result.Value < minTriDist) {
                                minTriDist = result.Value;
                                minTri = triangle;
                            }
                        }
                    };

                    this.triangles.ForEachItemIntersecting(op,
                        new LineSegment(ray.Position, ray.Position + ray.Direction * magnitude));

                    // Each call passes one edge and the third vertex, which marks the inner side
                    // of that edge.
                    float? edgeDist1 = IsLeavingTri(ray, crawler.Triangle.P1, crawler.Triangle.P2, crawler.Triangle.P3);
                    float? edgeDist2 = IsLeavingTri(ray, crawler.Triangle.P2, crawler.Triangle.P3, crawler.Triangle.P1);
                    float? edgeDist3 = IsLeavingTri(ray, crawler.Triangle.P3, crawler.Triangle.P1, crawler.Triangle.P2);

                    // dist is the smallest of the step length, the nearest other triangle and any
                    // edge exit. The rest of the step past that point is not used this Update.
                    float dist = minTriDist;
                    dist = (edgeDist1.HasValue && edgeDist1.Value < dist) ? edgeDist1.Value : dist;
                    dist = (edgeDist2.HasValue && edgeDist2.Value < dist) ? edgeDist2.Value : dist;
                    dist = (edgeDist3.HasValue && edgeDist3.Value < dist) ? edgeDist3.Value : dist;

                    // The exact equality checks pick an edge before another triangle, in the order
                    // P1P2, P2P3, P3P1. Without a neighbor the crawler stops on the edge and keeps
                    // its current triangle.
                    if (edgeDist1.HasValue && edgeDist1.Value == dist) {
                        var t = FindAdjacent(crawler.Triangle.P1, crawler.Triangle.P2);
                        if (t != null) {
                            crawler.Position += ray.Direction * dist;
                            crawler.Triangle = t;
                        } else {
                            crawler.Position += ray.Direction * dist;
                        }
                    } else if (edgeDist2.HasValue && edgeDist2.Value == dist) {
                        var t = FindAdjacent(crawler.Triangle.P2, crawler.Triangle.P3);
                        if (t != null) {
                            crawler.Position += ray.Direction * dist;
                            crawler.Triangle = t;
                        } else {
                            crawler.Position += ray.Direction * dist;
                        }
                    } else if (edgeDist3.HasValue && edgeDist3.Value == dist) {
                        var t = FindAdjacent(crawler.Triangle.P3, crawler.Triangle.P1);
                        if (t != null) {
                            crawler.Position += ray.Direction * dist;
                            crawler.Triangle = t;
                        } else {
                            crawler.Position += ray.Direction * dist;
                        }
                    } else if (minTri != null) {
                        crawler.Position += ray.Direction * dist;
                        crawler.Triangle = minTri;
                    } else {
                        crawler.Position += ray.Direction * dist;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the distance along ray.Direction at which the ray crosses the line through lp1
        /// and lp2 on its way out. It returns null when the ray runs along that line or points
        /// inward, or when the position is already outside it.
        /// </summary>
        internal static float? IsLeavingTri(Ray ray, Vector3 lp1, Vector3 lp2, Vector3 otherP) {
            Vector3 parallel = lp2 - lp1;
            Vector3 otherEnd = otherP - lp1;
            // perp is the part of the vector to otherP that is perpendicular to the edge, so it
            // points from the edge into the triangle.
            Vector3 proj = (Vector3.Dot(otherEnd, parallel) / parallel.LengthSquared()) * parallel;
            Vector3 perp = otherEnd - proj;

            float denom = Vector3.Dot(ray.Direction, perp);
            if (denom >= 0) {
                return null;
            }

            // A negative numer means the position is on the inner side. The quotient of two
            // non-positive values is then a non-negative distance. With edge (0,0,0)-(1,0,0),
            // otherP (0,0,1), position (0.5,0,0.25) and direction (0,0,-1), the result is 0.25.
            float numer = Vector3.Dot(lp1 - ray.Position, perp);
            if (numer > 0) {
                return null;
            }

            float dist = numer / denom;
            return dist;
        }

        /// <summary>
        /// Finds a triangle that has the edge p1-p2 in the reverse order among its own three edges.
        /// That is how a neighbor with the same winding shares it. Matching uses exact equality,
        /// and the last match visited wins.
        /// </summary>
        internal PhysicsTriangle FindAdjacent(Vector3 p1, Vector3 p2) {
            PhysicsTriangle result = null;
            Action<PhysicsTriangle> op = tri => {
                if (tri.P1 == p2 && tri.P2 == p1 ||
                    tri.P2 == p2 && tri.P3 == p1 ||
                    tri.P3 == p2 && tri.P1 == p1) {
                    result = tri;
                }
            };
            this.triangles.ForEachItemIntersecting(op, new LineSegment(p1, p2));
            return result;
        }

        /// <summary>
        /// Moves each bullet up to Speed × 0.017 and stops it at the nearest hit. At the same
        /// distance a portal goes before a triangle, and a sphere before both.
        /// </summary>
        private void UpdateBullets() {
            // Hit events are held until every bullet has moved and zones are updated, so handlers
            // see the state after the whole step.
            Queue<Action> queue = new Queue<Action>();
            foreach (Bullet bullet in bullets) {
                float distance = bullet.Speed * timeStep;
                Ray ray = new Ray(bullet.Position, bullet.Direction);
                // Starting at the step length keeps only hits within this step. Each later check
                // uses <=, which lets portals and then spheres take a tie.
                float minDist = distance;

                PhysicsTriangle tri = null;
                Action<PhysicsTriangle> op = triangle => {
                    float? result = triangle.Points.Intersects(ray);
                    if (result != null && result.Value <= minDist) {
                        tri = triangle;
                        minDist = result.Value;
                    }
                };
                // The query box spans the bullet's start and its end point for this step.
                triangles.ForEachItemIntersecting(op,
                    BoundingBox.CreateFromPoints(new[] { bullet.Position, bullet.Position + bullet.Direction * distance }));

                PortalEnd p1 = null;
                PortalEnd p2 = null;
                foreach (Portal p in portals) {
                    // The hit test uses a circle of radius Width / 2 at the portal's center,
                    // whatever the Height.
                    Circle c = p.PortalEnd1.Circle;
                    float? result ;

                    result = c.Intersects(ray);
                    if (result != null && result.Value <= minDist) {
                        p1 = p.PortalEnd1;
                        p2 = p.PortalEnd2;
                        minDist = result.Value;
                    }

                    result = p.PortalEnd2.Circle.Intersects(ray);
                    if (result != null && result.Value <= minDist) {
                        p1 = p.PortalEnd2;
                        p2 = p.PortalEnd1;
                        minDist = result.Value;
                    }
                }

                Sphere sphere = null;
                foreach (Sphere e in spheres) {
                    float? result = new BoundingSphere(e.Center, e.Radius).Intersects(ray);
                    // A hit must be at a positive distance, so a result of exactly 0 is ignored.
                    // Clearing p1 and tri makes a sphere hit override the earlier portal or
                    // triangle hit.
                    if (result != null && result.Value <= minDist && result.Value > 0) {
                        sphere = e;
                        minDist = result.Value;
                        p1 = null;
                        tri = null;
                    }
                }

                // Places the bullet 0.001 past the portal surface and carries it through with the
                // same mapping TryToPortal uses. No event is raised, and the rest of this step is
                // not used.
                if (p1 != null) {
                    Matrix matrix = Matrix.Invert(p1.Transformation) * Matrix.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi) * p2.Transformation;
                    bullet.Position = bullet.Position + bullet.Direction * (minDist + 0.001f);
                    bullet.Position = Vector3.Transform(bullet.Position, matrix);
                    bullet.Direction = Vector3.TransformNormal(bullet.Direction, matrix);
                } else if (tri != null) {
                    // tri, ray and minDist are declared inside the loop body, so each queued
                    // closure captures its own bullet's values.
                    queue.Enqueue(() => bullet.FireIntersectedTriangle(tri, ray.Position + ray.Direction * minDist));
                    bullet.Position = bullet.Position + bullet.Direction * minDist;
                } else if (sphere != null) {
                    queue.Enqueue(() => bullet.FireIntersectedSphere(sphere, ray.Position + ray.Direction * minDist));
                    bullet.Position = bullet.Position + bullet.Direction * minDist;
                } else {
                    bullet.Position = bullet.Position + bullet.Direction * minDist;
                }
            }

            // Zone membership for a bullet depends on its end position only, with no test along
            // its path.
            for (int i = bullets.Count - 1; i >= 0; i--) {
                Bullet t = bullets[i];
                foreach (BoxZone zoneTrigger in boxZones) {
                    if (zoneTrigger.Bounds.Contains(t.Position) == ContainmentType.Contains) {
                        zoneTrigger.Add(t);
                    } else {
                        zoneTrigger.Remove(t);
                    }
                }
            }

            // Writes the number of queued hit events to the console whenever there are any.
            if (queue.Count != 0) {
                Console.WriteLine(queue.Count);
            }
            foreach (Action a in queue) {
                a();
            }
        }

        /// <summary>
        /// Spheres move first, so crawlers and bullets in this Update see the sphere positions
        /// after this step.
        /// </summary>
        public void Update() {
            this.UpdateSpheres();
            this.UpdateCrawlers();
            UpdateBullets();
        }

        /// <summary>
        /// Holds fixed vertices and a bounciness. The base class gets integer bounds from the three
        /// points, which places the triangle in the tree.
        /// </summary>
        internal sealed class PhysicsTriangle : StaticBSTItem, IPhysicsTriangle {
            private readonly Vector3 p1;
            private readonly Vector3 p2;
            private readonly Vector3 p3;
            private float bounciness = .5f;

            public Vector3 P1 {
                get {
                    return this.p1;
                }
            }

            public Vector3 P2 {
                get {
                    return this.p2;
                }
            }

            public Vector3 P3 {
                get {
                    return this.p3;
                }
            }

            /// <summary>
            /// Multiplied by the sphere's Bounciness when a sphere hits this triangle. Negative,
            /// NaN and infinite values throw, and 0 removes all rebound.
            /// </summary>
            public float Bounciness {
                get {
                    return bounciness;
                }
                set {
                    if (value < 0) {
                        throw new ArgumentOutOfRangeException("Bounciness must be positive.", "value");
                    }

                    if (float.IsNaN(value)) {
                        throw new ArgumentOutOfRangeException("Bounciness must be real.", "value");
                    }

                    if (float.IsInfinity(value)) {
                        throw new ArgumentOutOfRangeException("Bounciness must be finite.", "value");
                    }

                    bounciness = value;
                }
            }

            /// <summary>
            /// Builds a new Triangle on every read.
            /// </summary>
            public Triangle Points {
                get {
                    return new Triangle(p1, p2, p3);
                }
            }

            public PhysicsTriangle(Triangle t)
                : this(t.P1, t.P2, t.P3) {
            }

            public PhysicsTriangle(Vector3 p1, Vector3 p2, Vector3 p3)
                : base(IntBoundingBox.CreateFromPoints(new[] { p1, p2, p3 })) {
                this.p1 = p1;
                this.p2 = p2;
                this.p3 = p3;
            }

            /// <summary>
            /// Reads the event into a local once, so the null test and the call see the same
            /// delegate.
            /// </summary>
            public void FireEllipsoidCollided(Sphere ellipsoid, Vector3 collisionPoint, Vector3 initialVelocity) {
                Action<TriangleSphereCollisionArgs> h = this.EllipsoidCollided;
                if (h != null) {
                    h(new TriangleSphereCollisionArgs(this, ellipsoid, collisionPoint, initialVelocity));
                }
            }

            public event Action<TriangleSphereCollisionArgs> EllipsoidCollided;
        }

        /// <summary>
        /// Holds one sphere body's state. Rotation sets the sphere's own up axis, which gravity,
        /// damping and the ground test use.
        /// </summary>
        internal sealed class Sphere : DynamicBSTItem, IPhysicsSphere, IPhysicsBody {
            private Vector3 center;
            private float radius = 1;
            private float mass;
            private float bounciness;
            private float velocityMultiplier;
            private Vector3 velocity;
            private Vector3 moveAcceleration;
            private int groundCount;
            private bool isSticky;
            private Matrix rotation = Matrix.Identity;
            private Vector3 prevCenter;

            public Sphere() {
            }

            public Vector3 PrevCenter {
                get {
                    return prevCenter;
                }
            }

            public bool IsSticky {
                get {
                    return isSticky;
                }
                set {
                    isSticky = value;
                }
            }

            /// <summary>
            /// Counts down once per Update in UpdateSpheres and is reset to 5 on a ground contact.
            /// IsOnGround is true while it is positive.
            /// </summary>
            public int GroundCount {
                get {
                    return this.groundCount;
                }
                set {
                    this.groundCount = value;
                }
            }

            public Vector3 Center {
                get {
                    return this.center;
                }
                set {
                    this.center = value;
                }
            }

            public float Radius {
                get {
                    return this.radius;
                }
                set {
                    this.radius = value;
                }
            }

            public float Mass {
                get {
                    return this.mass;
                }
                set {
                    this.mass = value;
                }
            }

            public float Bounciness {
                get {
                    return this.bounciness;
                }
                set {
                    this.bounciness = value;
                }
            }

            public float VelocityMultiplier {
                get {
                    return this.velocityMultiplier;
                }
                set {
                    this.velocityMultiplier = value;
                }
            }

            public Vector3 Velocity {
                get {
                    return this.velocity;
                }
                set {
                    this.velocity = value;
                }
            }

            public Vector3 MoveAcceleration {
                get {
                    return this.moveAcceleration;
                }
                set {
                    this.moveAcceleration = value;
                }
            }

            public bool IsOnGround {
                get {
                    return this.groundCount > 0;
                }
            }

            /// <summary>
            /// Starts as identity. UpdateSpheres reads only its Up and Down axes, and TryToPortal
            /// may turn it.
            /// </summary>
            public Matrix Rotation {
                get {
                    return rotation;
                }
                set {
                    rotation = value;
                }
            }

            /// <summary>
            /// TryToPortal uses the saved point as the start of the segment that the sphere
            /// travelled.
            /// </summary>
            public void SavePrevCenter() {
                prevCenter = center;
            }

            public void FireSphereCollided(Sphere other, Vector3 contactPoint) {
                Action<SphereSphereCollisionArgs> h = this.SphereCollided;
                if (h != null) {
                    h(new SphereSphereCollisionArgs(this, other, contactPoint));
                }
            }

            public void FirePortaled(IPhysicsPortal portal) {
                Action<IPhysicsPortal> afterPortal = this.Portaled;
                if (afterPortal != null) {
                    afterPortal(portal);
                }
            }

            public event Action<SphereSphereCollisionArgs> SphereCollided;

            public event Action<IPhysicsPortal> Portaled;
        }

        /// <summary>
        /// Keeps a point on a triangle together with an orthonormal Orientation whose Up is that
        /// triangle's normal. Velocity is kept in the triangle's plane, and changing triangles
        /// turns both.
        /// </summary>
        internal sealed class Crawler : IPhysicsCrawler {
            private Vector3 position;
            private Matrix orientation = Matrix.Identity;
            private PhysicsTriangle triangle;

            private float moveSpeed = 100;
            private MoveDirection moveDirection;

            private Vector3 velocity;
            private float velocityControl = 0.9f;
            private float velocityMultiplier;

            public Vector3 Position {
                get {
                    return position;
                }
                // Once a triangle is set, the component along Up measured from P1 is removed,
                // which puts the point on the plane of the triangle.
                internal set {
                    position = value;
                    if (triangle != null) {
                        Vector3 dist = position - triangle.P1;
                        position -= Vector3.Dot(dist, orientation.Up) * orientation.Up;
                    }
                }
            }

            IPhysicsTriangle IPhysicsCrawler.Triangle {
                get {
                    return triangle;
                }
            }

            internal PhysicsTriangle Triangle {
                get {
                    return triangle;
                }
                // Assigning the same triangle again does nothing. A real change first stores the
                // new triangle and then turns Orientation and velocity from the old normal to the
                // new one.
                set {
                    if (triangle != value) {
                        PhysicsTriangle old = triangle;
                        triangle = value;
                        RotateOrientation(triangle, old);
                    }
                }
            }

            public Matrix Orientation {
                get {
                    return orientation;
                }
                // Up is always replaced by the triangle's normal, Forward is rebuilt from Up and
                // Right, and then Right from Forward and Up. Whatever matrix is assigned, the
                // stored basis is orthonormal and lies on the surface.
                private set {
                    orientation = value;
                    if (triangle != null) {
                        orientation.Up = triangle.Points.NormalizedNormal();
                        orientation.Forward = Vector3.Normalize(Vector3.Cross(orientation.Up, orientation.Right));
                        orientation.Right = Vector3.Cross(orientation.Forward, orientation.Up);
                    }
                }
            }

            public MoveDirection MoveDirection {
                get {
                    return moveDirection;
                }
                set {
                    moveDirection = value;
                }
            }

            public Vector3 Velocity {
                get {
                    return velocity;
                }
                // Strips the component along Up, so a crawler on a triangle cannot gain speed off
                // its surface.
                internal set {
                    velocity = value;
                    if (triangle != null) {
                        velocity -= Vector3.Dot(velocity, orientation.Up) * orientation.Up;
                    }
                }
            }

            public float MoveSpeed {
                get {
                    return moveSpeed;
                }
                set {
                    // NaN passes the test above but is caught by the next check.
                    if (value < 0) {
                        throw new ArgumentOutOfRangeException("MoveSpeed must non-negative.", "value");
                    }

                    if (float.IsNaN(value)) {
                        throw new ArgumentOutOfRangeException("MoveSpeed must be real.", "value");
                    }

                    if (float.IsInfinity(value)) {
                        throw new ArgumentOutOfRangeException("MoveSpeed must be finite.", "value");
                    }
                    moveSpeed = value;
                    RefreshVelocityMultiplier();
                }
            }

            public float VelocityControl {
                get {
                    return velocityControl;
                }
                set {
                    // VelocityControl must lie between 0 and 1. RefreshVelocityMultiplier still
                    // clamps it to between 0.01 and 0.99.
                    if (value < 0 || value > 1) {
                        throw new ArgumentOutOfRangeException("VelocityControl must be between 0 and 1.", "value");
                    }

                    if (float.IsNaN(value)) {
                        throw new ArgumentOutOfRangeException("VelocityControl must be real.", "value");
                    }

                    if (float.IsInfinity(value)) {
                        throw new ArgumentOutOfRangeException("VelocityControl must be finite.", "value");
                    }

                    velocityControl = value;
                    RefreshVelocityMultiplier();
                }
            }

            internal float VelocityMultiplier {
                get {
                    return velocityMultiplier;
                }
            }

            public Crawler() {
                RefreshVelocityMultiplier();
            }

            /// <summary>
            /// Does nothing when either triangle is null, so the first attachment from no triangle
            /// keeps the identity orientation.
            /// </summary>
            private void RotateOrientation(PhysicsTriangle newTriangle, PhysicsTriangle oldTriangle) {
                if (newTriangle != null && oldTriangle != null) {
                    Vector3 oldNormal = oldTriangle.Points.NormalizedNormal();
                    Vector3 newNormal = newTriangle.Points.NormalizedNormal();
                    // Exact comparison of normals, so triangles on the same plane skip the
                    // rotation.
                    if (oldNormal != newNormal) {
                        Matrix q = Matrix.CreateFromQuaternion(GameMath.GetRotationBetweenVectors(oldNormal, newNormal));
                        // Assigning through the Orientation and Velocity setters re-aligns the
                        // basis to the new normal and drops any velocity left along it.
                        Orientation *= q;
                        Velocity = Vector3.Transform(velocity, q);
                    }
                }
            }

            private void RefreshVelocityMultiplier() {
                // VelocityControl 0.9 gives a multiplier of about 0.1, and the clamp keeps the
                // multiplier between 0.01 and 0.99.
                velocityMultiplier = 1 - MathHelper.Clamp(velocityControl, 0.01f, 0.99f);
            }

            /// <summary>
            /// Turns Forward toward the target's direction within the plane. Targets closer than
            /// about 0.316 in that plane are ignored, which also avoids normalizing a zero vector.
            /// </summary>
            public void LookTowards(Vector3 location) {
                Vector3 difference = location - position;
                difference -= Vector3.Dot(difference, orientation.Up) * orientation.Up;
                if (difference.LengthSquared() < 0.1f) {
                    return;
                }

                Vector3 forward = Vector3.Normalize(difference);
                Vector3 right = Vector3.Cross(forward, orientation.Up);
                Matrix matrix = Matrix.Identity;
                matrix.Up = orientation.Up;
                matrix.Forward = forward;
                matrix.Right = right;
                Orientation = matrix;
            }
        }

        /// <summary>
        /// Keeps separate sets for spheres and bullets. The sets make Add and Remove raise enter
        /// and exit events only on a real change.
        /// </summary>
        internal sealed class BoxZone : IPhysicsBoxZone {
            private BoundingBox bounds;
            private readonly HashSet<Sphere> ellipsoids = new HashSet<Sphere>();
            private readonly HashSet<Bullet> bullets = new HashSet<Bullet>();

            public BoxZone() {
            }

            public BoundingBox Bounds {
                get {
                    return bounds;
                }
                // Changing Bounds does not update membership here. The next Update does.
                set {
                    bounds = value;
                }
            }

            public void Add(Sphere ellipsoid) {
                if (ellipsoids.Add(ellipsoid)) {
                    FireEllipsoidEntered(ellipsoid);
                }
            }

            public void Remove(Sphere ellipsoid) {
                if (ellipsoids.Remove(ellipsoid)) {
                    FireEllipsoidExited(ellipsoid);
                }
            }

            private void FireEllipsoidEntered(Sphere ellipsoid) {
                Action<IPhysicsSphere> h = this.EllipsoidEntered;
                if (h != null) {
                    h(ellipsoid);
                }
            }

            private void FireEllipsoidExited(Sphere ellipsoid) {
                Action<IPhysicsSphere> h = this.EllipsoidExited;
                if (h != null) {
                    h(ellipsoid);
                }
            }

            public event Action<IPhysicsSphere> EllipsoidEntered;

            public event Action<IPhysicsSphere> EllipsoidExited;

            public void Add(Bullet bullet) {
                if (bullets.Add(bullet)) {
                    FireBulletEntered(bullet);
                }
            }

            public void Remove(Bullet bullet) {
                if (bullets.Remove(bullet)) {
                    FireBulletExited(bullet);
                }
            }

            private void FireBulletEntered(Bullet bullet) {
                Action<IPhysicsBullet> h = this.BulletEntered;
                if (h != null) {
                    h(bullet);
                }
            }

            private void FireBulletExited(Bullet bullet) {
                Action<IPhysicsBullet> h = this.BulletExited;
                if (h != null) {
                    h(bullet);
                }
            }

            public event Action<IPhysicsBullet> BulletEntered;

            public event Action<IPhysicsBullet> BulletExited;
        }

        /// <summary>
        /// FlipGravity decides in TryToPortal whether a sphere may take the turned rotation when
        /// its up axis would change.
        /// </summary>
        internal sealed class Portal : IPhysicsPortal {
            private readonly bool flipGravity;
            private readonly PortalEnd portalEnd1;
            private readonly PortalEnd portalEnd2;

            public bool FlipGravity {
                get {
                    return flipGravity;
                }
            }

            public PortalEnd PortalEnd1 {
                get {
                    return portalEnd1;
                }
            }

            public PortalEnd PortalEnd2 {
                get {
                    return portalEnd2;
                }
            }

            IPhysicsPortalEnd IPhysicsPortal.PortalEnd1 {
                get {
                    return portalEnd1;
                }
            }

            IPhysicsPortalEnd IPhysicsPortal.PortalEnd2 {
                get {
                    return portalEnd2;
                }
            }

            public Portal(PortalEnd portalEnd1, PortalEnd portalEnd2, bool flipGravity) {
                this.portalEnd1 = portalEnd1;
                this.portalEnd2 = portalEnd2;
                this.flipGravity = flipGravity;
            }
        }

        /// <summary>
        /// One side of a portal: its placement matrix, its size and two triangle lists.
        /// MeshTriangles is the rim placed in the world, and RemovedTriangles is the scene geometry
        /// hidden while the portal exists.
        /// </summary>
        internal sealed class PortalEnd : IPhysicsPortalEnd {
            private static readonly Triangle[] defaultTriangles;
            private readonly Matrix transformation;
            private readonly float width;
            private readonly float height;

            private readonly List<PhysicsTriangle> meshTriangles = new List<PhysicsTriangle>();
            private readonly List<PhysicsTriangle> removedTriangles = new List<PhysicsTriangle>();

            public List<PhysicsTriangle> RemovedTriangles {
                get {
                    return removedTriangles;
                }
            }

            public List<PhysicsTriangle> MeshTriangles {
                get {
                    return meshTriangles;
                }
            }

            public Matrix Transformation {
                get {
                    return transformation;
                }
            }

            public float Width {
                get {
                    return width;
                }
            }

            public float Height {
                get {
                    return height;
                }
            }

            /// <summary>
            /// Corners are (w,h), (w,-h), (-w,-h) and (-w,h) in local space, moved into place by
            /// Transformation. AddPortal matches scene triangles against this order.
            /// </summary>
            public Quad Quad {
                get {
                    float w = Width / 2;
                    float h = Height / 2;
                    Quad quad = new Quad(
                        new Vector3(w, h, 0),
                        new Vector3(w, -h, 0),
                        new Vector3(-w, -h, 0),
                        new Vector3(-w, h, 0));
                    return Quad.Transform(quad, Transformation);
                }
            }

            /// <summary>
            /// Used only by bullets. Its radius is half the Width, and its normal is the end's
            /// Backward axis.
            /// </summary>
            public Circle Circle {
                get {
                    Circle c = new Circle();
                    c.Center = Transformation.Translation;
                    c.Radius = Width / 2;
                    c.Normal = Transformation.Backward;
                    return c;
                }
            }

            /// <summary>
            /// Builds 40 local triangles, 10 per quadrant, that fill the part of the square from -1
            /// to 1 outside the unit circle. Each triangle joins the quadrant's square corner to
            /// two neighboring points on the arc.
            /// </summary>
            static PortalEnd() {
                const int subDivCount = 10;

                List<Vector3> v1 = new List<Vector3>() { Vector3.Down, Vector3.Right, Vector3.Up, Vector3.Left };
                List<Vector3> v2 = new List<Vector3>() { Vector3.Right, Vector3.Up, Vector3.Left, Vector3.Down };
                List<Triangle> triangles = new List<Triangle>();

                for (int i = 0; i < subDivCount; i++) {
                    // Quadrant j runs from v1[j] toward v2[j]. Step i covers the arc from i to i +
                    // 1 tenths of a right angle, for example 0 to 9 degrees when i is 0.
                    float angle0 = (float) (((double) i) / subDivCount * Math.PI / 2);
                    float angle1 = (float) (((double) (i + 1)) / subDivCount * Math.PI / 2);
                    float c0 = (float) Math.Cos(angle0);
                    float s0 = (float) Math.Sin(angle0);
                    float c1 = (float) Math.Cos(angle1);
                    float s1 = (float) Math.Sin(angle1);

                    for (int j = 0; j < v1.Count; j++) {
                        Vector3 a = v1[j];
                        Vector3 b = v2[j];
                        Vector3 newV1 = a + b;
                        Vector3 newV2 = c0 * a + s0 * b;
                        Vector3 newV3 = c1 * a + s1 * b;
                        triangles.Add(new Triangle(newV2, newV1, newV3));
                    }
                }

                defaultTriangles = triangles.ToArray();
            }

            public PortalEnd(Matrix transformation, float width, float height) {
                this.transformation = transformation;
                this.width = width;
                this.height = height;
                // Scaling the unit shape by half the width and height before placing it makes the
                // rim fill the rectangle outside an ellipse inscribed in it.
                Matrix trans = Matrix.CreateScale(new Vector3(width / 2, height / 2, 1)) * transformation;
                this.meshTriangles = defaultTriangles.Select(p => new PhysicsTriangle(Triangle.Transform(p, trans))).ToList();
            }
        }

        /// <summary>
        /// Holds a bullet's position, direction and fixed speed. Direction may be changed only
        /// inside the engine, when a portal turns it.
        /// </summary>
        internal sealed class Bullet : IPhysicsBullet {
            private Vector3 position;
            private Vector3 direction;
            private readonly float speed;
            
            public Vector3 Position {
                get {
                    return position;
                }
                set {
                    position = value;
                }
            }

            public Vector3 Direction {
                get {
                    return direction;
                }
                internal set {
                    direction = value;
                }
            }

            public float Speed {
                get {
                    return speed;
                }
            }

            public Bullet(Vector3 position, Vector3 direction, float speed) {
                this.position = position;
                this.direction = direction;
                this.speed = speed;
            }

            public event Action<BulletTriangleCollisionArgs> IntersectedTriangle;

            public event Action<BulletSphereCollisionArgs> IntersectedSphere;

            public void FireIntersectedTriangle(PhysicsTriangle triangle, Vector3 contactPoint) {
                Action<BulletTriangleCollisionArgs> h = this.IntersectedTriangle;
                if (h != null) {
                    h(new BulletTriangleCollisionArgs(this, triangle, contactPoint));
                }
            }

            public void FireIntersectedSphere(Sphere sphere, Vector3 contactPoint) {
                Action<BulletSphereCollisionArgs> h = this.IntersectedSphere;
                if (h != null) {
                    h(new BulletSphereCollisionArgs(this, sphere, contactPoint));
                }
            }
        }

        /// <summary>
        /// Filled in by the sphere-triangle test. Depth is a vector: the push that would move the
        /// sphere out of the triangle.
        /// </summary>
        internal struct CollisionInfo {
            public Vector3 Point;
            public Vector3 Normal;
            public Vector3 Depth;
        }

        #region Statics
        /// <summary>
        /// Works in space divided by the radius, so the sphere is a unit sphere. Only a center on
        /// the N side of the plane and at most one radius from it is tested. The closest point on
        /// the triangle to the center is then compared against radius 1.
        /// </summary>
        internal static bool Intersects(Sphere sphere, PhysicsTriangle triangle, ref CollisionInfo info) {
            Vector3 v01 = triangle.P1 / sphere.Radius;
            Vector3 v02 = triangle.P2 / sphere.Radius;
            Vector3 v03 = triangle.P3 / sphere.Radius;
            Vector3 N = Vector3.Normalize(Vector3.Cross(v03 - v01, v02 - v01));
            Vector3 P = sphere.Center / sphere.Radius;
            float t = Vector3.Dot(P - v01, N);
            // t is the signed distance of the center from the plane. Centers behind the plane or
            // more than one radius in front of it are rejected.
            if (t > 1 || t < 0) {
                return false;
            }

            Vector3 p0 = P - t * N;     // Project Point onto Triangle plane

            Vector3 edge0 = v02 - v01;
            Vector3 edge1 = v03 - v01;
            Vector3 pLessP0 = p0 - v01;

            Vector3 proj01 = (Vector3.Dot(edge1, edge0) / edge0.LengthSquared()) * edge0;
            Vector3 perp01 = edge1 - proj01;
            float dot = Vector3.Dot(pLessP0, perp01);

            // Edges are checked in the order P1P2, P2P3, P3P1. The first edge the projected point
            // lies outside of decides the closest point: the end vertex if past either end of that
            // edge, otherwise the point moved onto the edge line.
            if (dot < 0) {
                float dot2 = Vector3.Dot(pLessP0, edge0) / edge0.LengthSquared();
                if (dot2 <= 0) {
                    p0 = v01;
                } else if (dot2 >= 1) {
                    p0 = v02;
                } else {
                    // dot is negative here, so subtracting dot × perp / |perp|² moves p0 inward
                    // exactly onto the edge line.
                    p0 -= dot * perp01 / perp01.LengthSquared();
                }
            } else {
                Vector3 edge11 = v03 - v02;
                Vector3 edge01 = v01 - v02;
                Vector3 pLessP02 = p0 - v02;

                Vector3 proj011 = (Vector3.Dot(edge01, edge11) / edge11.LengthSquared()) * edge11;
                Vector3 perp011 = edge01 - proj011;
                float dot1 = Vector3.Dot(pLessP02, perp011);

                if (dot1 < 0) {
                    float dot2 = Vector3.Dot(pLessP02, edge11) / edge11.LengthSquared();
                    if (dot2 <= 0) {
                        p0 = v02;
                    } else if (dot2 >= 1) {
                        p0 = v03;
                    } else {
                        p0 -= dot1 * perp011 / perp011.LengthSquared();
                    }
                } else {
                    Vector3 edge12 = v01 - v03;
                    Vector3 edge02 = v02 - v03;
                    Vector3 pLessP03 = p0 - v03;
                    Vector3 proj012 = (Vector3.Dot(edge02, edge12) / edge12.LengthSquared()) * edge12;
                    Vector3 perp012 = edge02 - proj012;
                    float dot2 = Vector3.Dot(pLessP03, perp012);

                    if (dot2 < 0) {
                        float dot3 = Vector3.Dot(pLessP03, edge12) / edge12.LengthSquared();
                        if (dot3 <= 0) {
                            p0 = v03;
                        } else if (dot3 >= 1) {
                            p0 = v01;
                        } else {
                            p0 -= dot2 * perp012 / perp012.LengthSquared();
                        }
                    }
                }
            }

            // A zero displacement returns false, as does a displacement of one radius or more.
            Vector3 collisionDisp = P - p0;
            if (collisionDisp == Vector3.Zero) {
                return false;
            }

            float squaredLength = collisionDisp.LengthSquared();
            if (squaredLength >= 1.0f) {
                return false;
            }

            float depth = (float) Math.Sqrt(squaredLength);
            info.Point = p0 * sphere.Radius;
            info.Normal = Vector3.Normalize(collisionDisp * sphere.Radius);
            // The push is the unit direction times (1 - distance), scaled back to world units.
            // Radius 2 with the center 1.5 above a floor gives a scaled distance of 0.75 and a
            // push of 0.25 × 2 = 0.5, which brings the center to distance 2.
            info.Depth = (collisionDisp / depth) * (1.0f - depth) * sphere.Radius;

            return true;
        }

        /// <summary>
        /// Only velocity moving into the surface is changed. Its normal part is removed and
        /// reflected scaled by the product of both bouncinesses, while the center is pushed out by
        /// 99 percent of the overlap in every case.
        /// </summary>
        private static void Bounce(Sphere ellipsoid, PhysicsTriangle triangle, ref CollisionInfo info) {
            if (Vector3.Dot(ellipsoid.Velocity, info.Normal) < 0) {
                Vector3 projV = Vector3.Dot(ellipsoid.Velocity, info.Normal) * info.Normal;
                // A velocity of (0,-10,0) against an upward normal with both bouncinesses at 0.5
                // loses 1.25 times its normal part and becomes (0,2.5,0).
                ellipsoid.Velocity -= projV * (1 + ellipsoid.Bounciness * triangle.Bounciness);
            }
            ellipsoid.Center += info.Depth * 0.99f;
        }

        internal bool IsGroundNormal(Sphere ellipsoid, ref Vector3 normal) {
            // Since -Down is Up, this is the cosine between the normal and the sphere's up axis.
            // The normal is passed by reference but not changed.
            return -Vector3.Dot(normal, ellipsoid.Rotation.Down) >= floorThreshold;
        }

        /// <summary>
        /// Divides everything by the radius and clamps the scaled center into the scaled box. True
        /// when the nearest box point is strictly within one radius, so the edge of a contained
        /// sphere counts as touching.
        /// </summary>
        public static bool Intersects(Sphere ellipsoid, BoundingBox box) {
            Vector3 v1 = box.Min / ellipsoid.Radius;
            Vector3 v2 = box.Max / ellipsoid.Radius;
            Vector3 pt = ellipsoid.Center / ellipsoid.Radius;
            Vector3 nearestPoint;
            nearestPoint.X = MathHelper.Clamp(pt.X, v1.X, v2.X);
            nearestPoint.Y = MathHelper.Clamp(pt.Y, v1.Y, v2.Y);
            nearestPoint.Z = MathHelper.Clamp(pt.Z, v1.Z, v2.Z);
            return (nearestPoint - pt).LengthSquared() < 1;
        }

        /// <summary>
        /// Returns the nearest sphere or triangle along the ray, or null when nothing is hit. A
        /// sphere wins when its hit is at a positive distance no farther than the nearest triangle
        /// hit.
        /// </summary>
        public object RayCast(Vector3 position, Vector3 direction) {
            Ray ray = new Ray(position, direction);
            float minDist = float.MaxValue;
            PhysicsTriangle tri = null;
            Action<PhysicsTriangle> op = triangle => {
                float? result = triangle.Points.Intersects(ray);
                if (result != null && result.Value <= minDist) {
                    tri = triangle;
                    minDist = result.Value;
                }
            };
            // Triangles are gathered from the box between the position and 100000 times the
            // direction.
            triangles.ForEachItemIntersecting(op,
                BoundingBox.CreateFromPoints(new[] { position, position + direction * 100000 }));

            Sphere ellipsoid = null;
            foreach (Sphere e in spheres) {
                float? result = new BoundingSphere(e.Center, e.Radius).Intersects(ray);
                if (result != null && result.Value <= minDist && result.Value > 0) {
                    ellipsoid = e;
                    minDist = result.Value;
                }
            }

            if (ellipsoid != null) {
                return ellipsoid;
            }

            if (tri != null) {
                return tri;
            }

            return null;
        }

        /// <summary>
        /// Works in space divided by the radius, where the sphere has radius 1, and then scales the
        /// hit point and normal back to world units.
        /// </summary>
        internal static RayCollisionResult<IPhysicsSphere>? Intersects(Sphere ellipsoid, Ray ray) {
            BoundingSphere sphere = new BoundingSphere(ellipsoid.Center / ellipsoid.Radius, 1);
            Ray sphereRay = new Ray(ray.Position / ellipsoid.Radius, Vector3.Normalize(ray.Direction / ellipsoid.Radius));
            float? result = sphere.Intersects(sphereRay);

            // The direction's length is the range, as for triangles.
            if (result != null && result.Value * ellipsoid.Radius <= ray.Direction.Length()) {
                Vector3 point = sphereRay.Position + sphereRay.Direction * result.Value;
                RayCollisionResult<IPhysicsSphere> res = default(RayCollisionResult<IPhysicsSphere>);
                res.CollisionObject = ellipsoid;
                res.Point = point * ellipsoid.Radius;
                res.Normal = Vector3.Normalize((point - sphere.Center) * ellipsoid.Radius);
                return res;
            }

            return null;
        }

        /// <summary>
        /// Dividing the direction by its squared length and comparing the result against that
        /// squared length keeps the range at the direction's length, when the result is measured
        /// along a. A direction of length 2 gives a of length 0.5, and a result of up to 4 reaches
        /// 2 units.
        /// </summary>
        internal static RayCollisionResult<IPhysicsTriangle>? Intersects(PhysicsTriangle triangle, Ray ray) {
            float length = ray.Direction.LengthSquared();
            Vector3 a = ray.Direction / length;
            float? result = triangle.Points.Intersects(new Ray(ray.Position, a), 0.1f);

            if (result != null && result <= length) {
                RayCollisionResult<IPhysicsTriangle> t = default(RayCollisionResult<IPhysicsTriangle>);
                t.CollisionObject = triangle;
                t.Point = ray.Position + a * result.Value;
                t.Normal = triangle.Points.NormalizedNormal();
                return t;
            }

            return null;
        }

        /// <summary>
        /// Each hit shortens ray.Direction so that it ends at the hit point, and later candidates
        /// must be at least as near. The last accepted result is therefore the nearest. ray is a
        /// copy of the argument, so the caller's ray is not changed.
        /// </summary>
        public RayCollisionResult? Intersects(Ray ray) {
            RayCollisionResult<IPhysicsSphere>? ellipsoidResult = null;
            Action<Sphere> op = ellipsoid => {
                RayCollisionResult<IPhysicsSphere>? result = Intersects(ellipsoid, ray);
                if (result != null) {
                    ellipsoidResult = result;
                    ray.Direction = ellipsoidResult.Value.Point - ray.Position;
                }
            };
            foreach (Sphere e in spheres) {
                op(e);
            }

            RayCollisionResult<IPhysicsTriangle>? triangleResult = null;
            // The triangle query uses the ray after the sphere pass has shortened it. Any triangle
            // hit is then no farther than the sphere hit, which is why the triangle result is
            // returned first.
            Action<PhysicsTriangle> op2 = triangle => {
                RayCollisionResult<IPhysicsTriangle>? result = Intersects(triangle, ray);
                if (result != null) {
                    triangleResult = result;
                    ray.Direction = triangleResult.Value.Point - ray.Position;
                }
            };
            this.triangles.ForEachItemIntersecting(op2, new LineSegment(ray.Position, ray.Position + ray.Direction));

            if (triangleResult != null) {
                return (RayCollisionResult) triangleResult.Value;
            }

            if (ellipsoidResult != null) {
                return (RayCollisionResult) ellipsoidResult.Value;
            }

            return null;
        }
        #endregion
    }
}
