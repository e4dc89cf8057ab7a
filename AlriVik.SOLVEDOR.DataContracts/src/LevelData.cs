/*
 * Holds the content of one level (tiles, buttons, spiders, static portals, a spawn point and an
 * end zone) and derives collision geometry from the tiles. AddCollisionShapes turns each tile into
 * quads and triangles. GetTriangles then gathers them across tiles and cancels faces that appear
 * twice, so a face where two tiles touch drops out. The Get*Triangles methods run that process
 * over differently filtered sets of tiles, and GetKillZone sizes its box from the collision
 * triangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.DataContracts
{
    public sealed class LevelData
    {
        private List<TileData> tiles = new List<TileData>();
        private List<ButtonData> buttons = new List<ButtonData>();
        private List<SpiderData> spiders = new List<SpiderData>();
        private List<StaticPortalData> staticPortals = new List<StaticPortalData>();
        private Vector3 spawnPoint = new Vector3();
        private BoundingBox endZone = new BoundingBox();

        public const int KILL_ZONE_EXPAND_SIZE = 300;

        public Vector3 SpawnPoint
        {
            get
            {
                return spawnPoint;
            }
            set
            {
                spawnPoint = value;
            }
        }

        public BoundingBox EndZone
        {
            get
            {
                return endZone;
            }
            set
            {
                endZone = value;
            }
        }

        public List<TileData> Tiles
        {
            get
            {
                return tiles;
            }
            set
            {
                tiles = value;
            }
        }

        public List<ButtonData> Buttons
        {
            get
            {
                return buttons;
            }
            set
            {
                buttons = value;
            }
        }

        public List<SpiderData> Spiders
        {
            get
            {
                return spiders;
            }
            set
            {
                spiders = value;
            }
        }

        public List<StaticPortalData> StaticPortals
        {
            get
            {
                return staticPortals;
            }
            set
            {
                staticPortals = value;
            }
        }

        /// <summary>
        /// The bounds of the tiles' collision faces, or the spawn point when there are none, grown
        /// by 300 on every side; leaving this box counts as falling out of the level.
        /// </summary>
        public BoundingBox GetKillZone()
        {
            BoundingBox levelDimensions;
            // Flattens every collision triangle into its three corners; repeated corners do not
            // change the bounds.
            var points = GetCollisionTriangles().SelectMany((p) => new Vector3[]{p.P1, p.P2, p.P3}).ToList();
            if (points.Count == 0)
            {
                // With no collision faces the box collapses to the spawn point, so a spawn at
                // (0,0,0) yields a kill zone from (-300,-300,-300) to (300,300,300).
                levelDimensions = new BoundingBox(SpawnPoint, SpawnPoint);
            }
            else
            {
                levelDimensions = BoundingBox.CreateFromPoints(points);
            }
            levelDimensions.Min -= new Vector3(KILL_ZONE_EXPAND_SIZE);
            levelDimensions.Max += new Vector3(KILL_ZONE_EXPAND_SIZE);
            return levelDimensions;
        }

        /// <summary>
        /// Appends one tile's faces to the shared lists: quads for four-sided faces, triangles for
        /// a ramp's two sides. Lava adds nothing here, whatever filter the caller applies, and a
        /// shape other than Cube or Ramp throws NotImplementedException.
        /// </summary>
        internal static void AddCollisionShapes(TileData tile, List<Triangle> triangles, List<Quad> quads)
        {
            if (tile.Texture == TileTexture.Lava)
            {
                return;
            }
            switch (tile.Shape)
            {
                // A cube is an axis-aligned 10-unit box centred on Translation; the tile's
                // Rotation is not applied, and the corners stay integral.
                case TileShape.Cube:
                    Vector3 NEB = (tile.Translation + new IntVector3(-5, -5, -5)).ToVector3();
                    Vector3 NWB = (tile.Translation + new IntVector3(5, -5, -5)).ToVector3();
                    Vector3 SWB = (tile.Translation + new IntVector3(5, -5, 5)).ToVector3();
                    Vector3 SEB = (tile.Translation + new IntVector3(-5, -5, 5)).ToVector3();
                    Vector3 NWT = (tile.Translation + new IntVector3(-5, 5, -5)).ToVector3();
                    Vector3 NET = (tile.Translation + new IntVector3(5, 5, -5)).ToVector3();
                    Vector3 SET = (tile.Translation + new IntVector3(5, 5, 5)).ToVector3();
                    Vector3 SWT = (tile.Translation + new IntVector3(-5, 5, 5)).ToVector3();
                    quads.Add(new Quad(SEB, SWB, NWB, NEB));
                    quads.Add(new Quad(NWT, NET, SET, SWT));
                    quads.Add(new Quad(NET, NWT, NEB, NWB));
                    quads.Add(new Quad(SET, NET, NWB, SWB));
                    quads.Add(new Quad(SWT, SET, SWB, SEB));
                    quads.Add(new Quad(NWT, SWT, SEB, NEB));
                    break;
                // A ramp uses the four bottom corners and the two top corners at z = -5. Each is
                // rotated by the tile's Rotation about the centre, shifted by Translation and
                // passed through GameMath.Round. GetTriangles compares corners with exact Vector3
                // equality, so faces from different tiles cancel only when their corners come out
                // identical.
                case TileShape.Ramp:
                    Vector3 p1 = GameMath.Round(tile.Translation.ToVector3() + Vector3.Transform(new IntVector3(-5, -5, -5).ToVector3(), tile.Rotation));
                    Vector3 p2 = GameMath.Round(tile.Translation.ToVector3() + Vector3.Transform(new IntVector3(5, -5, -5).ToVector3(), tile.Rotation));
                    Vector3 p3 = GameMath.Round(tile.Translation.ToVector3() + Vector3.Transform(new IntVector3(5, -5, 5).ToVector3(), tile.Rotation));
                    Vector3 p4 = GameMath.Round(tile.Translation.ToVector3() + Vector3.Transform(new IntVector3(-5, -5, 5).ToVector3(), tile.Rotation));
                    Vector3 p5 = GameMath.Round(tile.Translation.ToVector3() + Vector3.Transform(new IntVector3(-5, 5, -5).ToVector3(), tile.Rotation));
                    Vector3 p6 = GameMath.Round(tile.Translation.ToVector3() + Vector3.Transform(new IntVector3(5, 5, -5).ToVector3(), tile.Rotation));
                    // The faces are the base, the slope from the top edge at z = -5 down to the
                    // bottom edge at z = 5, the upright face at z = -5, and two triangular sides.
                    quads.Add(new Quad(p4, p3, p2, p1));
                    quads.Add(new Quad(p5, p6, p3, p4));
                    quads.Add(new Quad(p1, p2, p6, p5));
                    triangles.Add(new Triangle(p2, p3, p6));
                    triangles.Add(new Triangle(p4, p1, p5));
                    break;
                default:
                    throw new NotImplementedException(tile.Shape.ToString());
            }
        }

        public static IEnumerable<Triangle> GetTriangles(IEnumerable<TileData> tiles)
        {
            List<Triangle> triangles = new List<Triangle>();
            List<Quad> quads = new List<Quad>();
            foreach (TileData tile in tiles)
            {
                AddCollisionShapes(tile, triangles, quads);
            }
            HashSet<Triangle> triSet = new HashSet<Triangle>(new TriEqualityComparer());
            // Remove duplicate triangles - for portals etc
            foreach (var tri in triangles)
            {
                // Issue - if the same tri appears three times, we don't detect it
                if (!triSet.Add(tri))
                {
                    triSet.Remove(tri);
                }
            }
            // The surviving triangles are copied out before the quads are processed, so triangles
            // split from quads are never cancelled against them.
            triangles = new List<Triangle>(triSet);

            HashSet<Quad> quadSet = new HashSet<Quad>(new QuadEqualityComparer());
            // Quads use the same toggle. Cubes at x = 0 and x = 10 both emit the face at x = 5 in
            // a different corner order. The comparer treats the two as equal, the second Add fails
            // and the face is removed, so neither cube keeps it. An odd number of copies leaves
            // one.
            foreach (var quad in quads)
            {
                if (!quadSet.Add(quad))
                {
                    quadSet.Remove(quad);
                }
            }
            // Each quad splits along its P1 to P3 diagonal into P1,P2,P3 and P3,P4,P1, keeping the
            // quad's winding.
            foreach (var quad in quadSet)
            {
                triangles.Add(new Triangle(quad.P1, quad.P2, quad.P3));
                triangles.Add(new Triangle(quad.P3, quad.P4, quad.P1));
            }
            return triangles;
        }

        public IEnumerable<Triangle> GetCollisionTriangles()
        {
            // Lava, both turret textures and Rubber are left out. Cancelling happens only within
            // one call, so a face shared by a Metal tile and another included tile vanishes here
            // but survives in GetPortalTriangles, where only the Metal tile takes part.
            return GetTriangles(tiles.Where((p) => p.Texture != TileTexture.Lava && p.Texture != TileTexture.SixSidedTurret && p.Texture != TileTexture.RotatingTurret && p.Texture != TileTexture.Rubber));
        }

        public IEnumerable<Triangle> GetPortalTriangles()
        {
            return GetTriangles(tiles.Where((p) => p.Texture == TileTexture.Metal));
        }

        public IEnumerable<Triangle> GetRubberTriangles()
        {
            return GetTriangles(tiles.Where((p) => p.Texture == TileTexture.Rubber));
        }

        /// <summary>
        /// Two quads are equal when they have the same set of corners, whatever their order. The
        /// XOR hash also ignores order, so equal quads hash alike.
        /// </summary>
        private sealed class QuadEqualityComparer : IEqualityComparer<Quad>
        {
            public bool Equals(Quad x, Quad y)
            {
                if (new HashSet<Vector3>(new Vector3[] { x.P1, x.P2, x.P3, x.P4 }).SetEquals(new Vector3[] { y.P1, y.P2, y.P3, y.P4 }))
                {
                    return true;
                }
                return false;
            }

            public int GetHashCode(Quad obj)
            {
                return obj.P1.GetHashCode() ^ obj.P2.GetHashCode() ^ obj.P3.GetHashCode() ^ obj.P4.GetHashCode();
            }
        }

        /// <summary>
        /// The same order-independent rule, applied to triangles.
        /// </summary>
        private sealed class TriEqualityComparer : IEqualityComparer<Triangle>
        {
            public bool Equals(Triangle x, Triangle y)
            {
                return new HashSet<Vector3>(new Vector3[] { x.P1, x.P2, x.P3 }).SetEquals(new Vector3[] { y.P1, y.P2, y.P3 });
            }

            public int GetHashCode(Triangle obj)
            {
                return obj.P1.GetHashCode() ^ obj.P2.GetHashCode() ^ obj.P3.GetHashCode();
            }
        }
    }
}
