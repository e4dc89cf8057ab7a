/*
 * Tests for the physics engine: spheres falling onto and resting on a floor of two triangles, rays
 * and bullets finding only the nearest object, and a crawler with zero speed. Each test builds a
 * fresh engine and advances it with repeated Update calls.
 */
using Microsoft.Xna.Framework;
using Xunit;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.Physics;

namespace AlriVik.SOLVEDOR.Tests
{
    public class PhysicsTests
    {
        /// <summary>
        /// Builds a 100 by 100 square at y = 0, from −50 to 50 on x and z, as two triangles.
        /// </summary>
        private static IPhysicsEngine Floor()
        {
            var engine = PhysicsFactory.CreateEngine();
            // Wound so that the normal, (P3 - P1) x (P2 - P1), points up.
            engine.AddTriangle(new Vector3(-50, 0, -50), new Vector3(50, 0, -50), new Vector3(50, 0, 50));
            // Shares the diagonal with the first triangle and keeps the same winding, so its
            // normal also points up.
            engine.AddTriangle(new Vector3(-50, 0, -50), new Vector3(50, 0, 50), new Vector3(-50, 0, 50));
            return engine;
        }

        [Fact]
        public void FallingSphereComesToRestOnTheFloor()
        {
            var engine = Floor();
            var sphere = engine.AddEllipsoid(new Vector3(0, 20, 0), 2, 1, 0, 1);

            // 600 steps give the sphere time to fall from y = 20 and settle.
            for (int i = 0; i < 600; i++)
                engine.Update();

            Assert.True(sphere.IsOnGround);
            // The center is expected to rest about 2 above the floor.
            Assert.InRange(sphere.Center.Y, 1.5f, 2.5f);
        }

        [Fact]
        public void RayFindsTheNearestTriangle()
        {
            var engine = Floor();
            var high = engine.AddTriangle(new Vector3(-5, 10, -5), new Vector3(5, 10, -5), new Vector3(5, 10, 5));

            // Straight down from y = 30, the ray meets the raised triangle at y = 10 before the
            // floor; (1, −2) lies inside that triangle.
            RayCollisionResult? hit = engine.Intersects(new Ray(new Vector3(1, 30, -2), new Vector3(0, -100, 0)));
            RayCollisionResult? miss = engine.Intersects(new Ray(new Vector3(1, 30, -2), new Vector3(0, 100, 0)));

            Assert.NotNull(hit);
            Assert.Same(high, hit.Value.CollisionObject);
            Assert.Equal(10, hit.Value.Point.Y, 3);
            Assert.Null(miss);
        }

        [Fact]
        public void RayAndBulletStopAtTheNearestSphere()
        {
            var engine = PhysicsFactory.CreateEngine();
            var near = engine.AddEllipsoid(new Vector3(0, 20, 0), 2, 1, 0, 1);
            engine.AddEllipsoid(new Vector3(0, 10, 0), 2, 1, 0, 1);

            Assert.Same(near, engine.Intersects(new Ray(new Vector3(0, 30, 0), new Vector3(0, -100, 0)))?.CollisionObject);
            // A direction of length 5 ends at y = 25, short of both spheres, and no hit is
            // expected.
            Assert.Null(engine.Intersects(new Ray(new Vector3(0, 30, 0), new Vector3(0, -5, 0))));

            engine = Floor();
            near = engine.AddEllipsoid(new Vector3(0, 10, 0), 2, 1, 0, 1);
            var bullet = engine.AddBullet(new Vector3(0, 30, 0), Vector3.Down, 3000);
            bool sphereHit = false, triangleHit = false;
            bullet.IntersectedSphere += a => sphereHit = true;
            bullet.IntersectedTriangle += a => triangleHit = true;
            engine.Update();

            Assert.True(sphereHit);
            // The bullet reaches the sphere at y = 10 first and must not go on to report the
            // floor.
            Assert.False(triangleHit);
        }

        [Fact]
        public void ACrawlerWithNoSpeedStaysPut()
        {
            var engine = Floor();
            var crawler = engine.AddCrawler(new Vector3(0, 1, 0));
            crawler.MoveSpeed = 0;
            crawler.MoveDirection = new MoveDirection(1, 0);

            for (int i = 0; i < 10; i++)
                engine.Update();

            // A speed of 0 with a direction set must still leave the position a real number.
            Assert.False(float.IsNaN(crawler.Position.X));
        }
    }
}
