/*
 * Tests for how tiles become triangles: a cube is 12 triangles, a ramp 8, and faces shared by
 * touching cubes are left out. Further checks cover lava and turret tiles being dropped from
 * collision, the kill zone falling back to the spawn point, and gravity-turn actions being read
 * back from quaternions.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.Tests
{
    public class DataContractsTests
    {
        [Fact]
        public void TouchingCubesLoseTheirSharedFace()
        {
            // A cube is six square faces of two triangles each, so 12.
            var one = LevelData.GetTriangles(new[] { new TileData(new IntVector3(0, 0, 0), TileTexture.Metal, TileShape.Cube) }).ToList();
            var two = LevelData.GetTriangles(new[] {
                new TileData(new IntVector3(0, 0, 0), TileTexture.Metal, TileShape.Cube),
                new TileData(new IntVector3(10, 0, 0), TileTexture.Metal, TileShape.Cube) }).ToList();

            Assert.Equal(12, one.Count);
            // Two cubes make 24 triangles, less the two touching faces at two triangles each, so
            // 20.
            Assert.Equal(20, two.Count);
            // Tiles lie 10 apart, so the touching faces sit on the plane x = 5, and no triangle
            // may lie wholly in it.
            Assert.DoesNotContain(two, t => t.P1.X == 5 && t.P2.X == 5 && t.P3.X == 5);
        }

        [Fact]
        public void CollisionTrianglesLeaveOutLavaAndTurrets()
        {
            var level = new LevelData();
            level.Tiles.Add(new TileData(new IntVector3(0, 0, 0), TileTexture.Lava, TileShape.Cube));
            level.Tiles.Add(new TileData(new IntVector3(10, 0, 0), TileTexture.SixSidedTurret, TileShape.Cube));
            level.Tiles.Add(new TileData(new IntVector3(20, 0, 0), TileTexture.Wood, TileShape.Cube));

            // Only the wood cube counts here, giving its 12 triangles.
            Assert.Equal(12, level.GetCollisionTriangles().Count());
            Assert.Empty(level.GetPortalTriangles());
        }

        [Fact]
        public void ALevelWithNoSolidFacesHasItsKillZoneAroundTheSpawnPoint()
        {
            var level = new LevelData { SpawnPoint = new Vector3(0, 20, 0) };
            level.Tiles.Add(new TileData(new IntVector3(0, 0, 0), TileTexture.Lava, TileShape.Cube));

            // With no solid face to bound, the box is the spawn point ±300 on each axis: y = 20
            // gives −280 to 320.
            Assert.Equal(new BoundingBox(new Vector3(-300, -280, -300), new Vector3(300, 320, 300)), level.GetKillZone());
        }

        [Fact]
        public void RampHasFiveFaces()
        {
            var ramp = LevelData.GetTriangles(new[] { new TileData(new IntVector3(0, 0, 0), TileTexture.Metal, TileShape.Ramp) }).ToList();

            // Two triangular sides of one triangle each and three four-sided faces of two each
            // make 8.
            Assert.Equal(8, ramp.Count);
        }

        [Fact]
        public void ActionFromQuaternionsNamesTheGravityTurn()
        {
            foreach (var action in new[] { ButtonAction.RotateGravityForward90, ButtonAction.RotateGravityBackward90,
                ButtonAction.RotateGravityLeft90, ButtonAction.RotateGravityRight90, ButtonAction.RotateGravity180 })
            {
                // The view turns opposite to gravity, so the action is read from the inverse turn.
                var rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                Assert.Equal(action, ButtonData.ActionFromQuaternions(Quaternion.Inverse(ButtonData.QuaternionFromAction(action)) * rotation, rotation));
            }
            // A 45° turn about the right axis is none of the five actions, so the lookup throws.
            Assert.Throws<System.ArgumentException>(() =>
                ButtonData.ActionFromQuaternions(Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.PiOver4), Quaternion.Identity));
        }
    }
}
