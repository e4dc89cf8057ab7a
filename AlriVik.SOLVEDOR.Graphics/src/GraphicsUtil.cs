using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.Graphics.TexGen;

namespace AlriVik.SOLVEDOR.Graphics
{
    /// <summary>
    /// Mesh builders and render states shared by the renderer. Every triangle is wound clockwise
    /// seen from outside, so (P3 - P1) x (P2 - P1) points out, as the level's collision faces do,
    /// and the default cull mode drops the back faces.
    /// </summary>
    internal static class GraphicsUtil
    {
        public sealed class ModelColorNormal
        {
            public VertexPositionColorNormal[] verts;
            public short[] inds;

            public ModelColorNormal(VertexPositionColorNormal[] verts, short[] inds)
            {
                this.verts = verts;
                this.inds = inds;
            }
        }

        public sealed class ModelColorNormalTexture
        {
            public VertexPositionColorNormalTexture[] verts;
            public short[] inds;

            public ModelColorNormalTexture(VertexPositionColorNormalTexture[] verts, short[] inds)
            {
                this.verts = verts;
                this.inds = inds;
            }
        }

        private const int SLICES = 16;
        private const int STACKS = 8;
        private const float OUTLINE_THICKNESS = 0.15f;

        /// <summary>
        /// The cube's corners, named as the level's collision faces name them, and its six faces
        /// in the order the face mask bits count them.
        /// </summary>
        private static readonly Vector3 NEB = new Vector3(-1, -1, -1), NWB = new Vector3(1, -1, -1), SWB = new Vector3(1, -1, 1), SEB = new Vector3(-1, -1, 1),
            NWT = new Vector3(-1, 1, -1), NET = new Vector3(1, 1, -1), SET = new Vector3(1, 1, 1), SWT = new Vector3(-1, 1, 1);
        private static readonly Vector3[][] cubeFaces =
        {
            new[] { SEB, SWB, NWB, NEB }, new[] { NWT, NET, SET, SWT }, new[] { NET, NWT, NEB, NWB },
            new[] { SET, NET, NWB, SWB }, new[] { SWT, SET, SWB, SEB }, new[] { NWT, SWT, SEB, NEB }
        };

        /// <summary>
        /// The ramp's six corners and five faces, as the level's collision faces build them.
        /// </summary>
        private static readonly Vector3 R1 = new Vector3(-1, -1, -1), R2 = new Vector3(1, -1, -1), R3 = new Vector3(1, -1, 1),
            R4 = new Vector3(-1, -1, 1), R5 = new Vector3(-1, 1, -1), R6 = new Vector3(1, 1, -1);
        private static readonly Vector3[][] rampFaces =
        {
            new[] { R4, R3, R2, R1 }, new[] { R5, R6, R3, R4 }, new[] { R1, R2, R6, R5 }, new[] { R2, R3, R6 }, new[] { R4, R1, R5 }
        };

        /// <summary>
        /// Shifts every index by offset, for meshes appended to a vertex list that already holds
        /// offset vertices.
        /// </summary>
        public static short[] Rebase(short[] inds, short offset)
        {
            return inds.Select(i => (short)(i + offset)).ToArray();
        }

        public static ModelColorNormalTexture BeveledCube(Vector3 min, Vector3 max, IProceduralTexture.PreferredBounds bounds, Color borderColor, Color faceColor, float bevelAmount, float bevelRaise, uint faceMask)
        {
            return Beveled(cubeFaces, min, max, Quaternion.Identity, bounds, borderColor, faceColor, bevelAmount, bevelRaise, faceMask);
        }

        public static ModelColorNormalTexture BeveledRamp(Vector3 min, Vector3 max, IProceduralTexture.PreferredBounds bounds, Color borderColor, Color faceColor, float bevelAmount, float bevelRaise, Quaternion orientation, uint faceMask)
        {
            return Beveled(rampFaces, min, max, orientation, bounds, borderColor, faceColor, bevelAmount, bevelRaise, faceMask);
        }

        /// <summary>
        /// Each face whose bit is set in the mask becomes an inner face in faceColor, pulled in from
        /// the corners toward the centre by bevelAmount and lifted by bevelRaise, ringed by a
        /// border in borderColor. Texture coordinates run tex00, tex01, tex11, tex10 around the
        /// corners.
        /// </summary>
        private static ModelColorNormalTexture Beveled(Vector3[][] faces, Vector3 min, Vector3 max, Quaternion orientation, IProceduralTexture.PreferredBounds bounds, Color borderColor, Color faceColor, float bevelAmount, float bevelRaise, uint faceMask)
        {
            var verts = new List<VertexPositionColorNormalTexture>();
            var inds = new List<short>();
            Vector3 center = (min + max) / 2, half = (max - min) / 2;
            Vector2[] tex = { bounds.tex00, bounds.tex01, bounds.tex11, bounds.tex10 };

            for (int f = 0; f < faces.Length; f++)
            {
                if ((faceMask & (1u << f)) == 0)
                    continue;
                int n = faces[f].Length;
                Vector3[] outer = faces[f].Select(c => center + Vector3.Transform(c * half, orientation)).ToArray();
                Vector3 normal = Vector3.Normalize(Vector3.Cross(outer[2] - outer[0], outer[1] - outer[0]));
                Vector3 mid = outer.Aggregate(Vector3.Zero, (a, b) => a + b) / n;
                Vector2 midTex = tex.Take(n).Aggregate(Vector2.Zero, (a, b) => a + b) / n;
                int start = verts.Count;

                for (int i = 0; i < n; i++)
                    verts.Add(new VertexPositionColorNormalTexture(outer[i], borderColor, normal, tex[i]));
                for (int i = 0; i < n; i++)
                    verts.Add(new VertexPositionColorNormalTexture(Vector3.Lerp(outer[i], mid, bevelAmount) + normal * bevelRaise,
                        faceColor, normal, Vector2.Lerp(tex[i], midTex, bevelAmount)));

                for (int i = 1; i < n - 1; i++)
                    inds.AddRange(new[] { (short)(start + n), (short)(start + n + i), (short)(start + n + i + 1) });
                for (int i = 0; i < n; i++)
                {
                    short c0 = (short)(start + i), c1 = (short)(start + (i + 1) % n);
                    inds.AddRange(new[] { c0, c1, (short)(c1 + n), c0, (short)(c1 + n), (short)(c0 + n) });
                }
            }
            return new ModelColorNormalTexture(verts.ToArray(), inds.ToArray());
        }

        /// <summary>
        /// The twelve edges of the box as thin bars, a triangle list.
        /// </summary>
        public static VertexPositionColor[] CubeOutline(Vector3 min, Vector3 max, Color color)
        {
            var verts = new List<VertexPositionColor>();
            Vector3 t = new Vector3(OUTLINE_THICKNESS);
            for (int i = 0; i < 8; i++)
            {
                for (int bit = 1; bit < 8; bit <<= 1)
                {
                    if ((i & bit) != 0)
                        continue;
                    Vector3 a = Corner(min, max, i), b = Corner(min, max, i | bit);
                    Vector3 barMin = Vector3.Min(a, b) - t, barMax = Vector3.Max(a, b) + t;
                    foreach (Vector3[] face in cubeFaces)
                    {
                        Vector3[] p = face.Select(c => Corner(barMin, barMax, (c.X > 0 ? 1 : 0) | (c.Y > 0 ? 2 : 0) | (c.Z > 0 ? 4 : 0))).ToArray();
                        foreach (int k in new[] { 0, 1, 2, 2, 3, 0 })
                            verts.Add(new VertexPositionColor(p[k], color));
                    }
                }
            }
            return verts.ToArray();
        }

        private static Vector3 Corner(Vector3 min, Vector3 max, int bits)
        {
            return new Vector3((bits & 1) != 0 ? max.X : min.X, (bits & 2) != 0 ? max.Y : min.Y, (bits & 4) != 0 ? max.Z : min.Z);
        }

        /// <summary>
        /// A shaft of the given radius over the first 70% of the way, then a cone twice as wide
        /// to the end point.
        /// </summary>
        public static ModelColorNormal Arrow3D(Vector3 start, Vector3 end, float radius, Color color)
        {
            Vector3 neck = Vector3.Lerp(start, end, 0.7f);
            var verts = new List<VertexPositionColorNormal>();
            var inds = new List<short>();
            AddTube(verts, inds, start, neck, radius, radius, color, color);
            AddTube(verts, inds, neck, end, radius * 2, 0, color, color);
            return new ModelColorNormal(verts.ToArray(), inds.ToArray());
        }

        /// <summary>
        /// A closed cylinder: sides in sideColor, the two end caps in capColor.
        /// </summary>
        public static ModelColorNormal CylinderColored(float radius, Vector3 start, Vector3 end, Color sideColor, Color capColor)
        {
            var verts = new List<VertexPositionColorNormal>();
            var inds = new List<short>();
            AddTube(verts, inds, start, end, radius, radius, sideColor, capColor);
            return new ModelColorNormal(verts.ToArray(), inds.ToArray());
        }

        /// <summary>
        /// A tube from start to end whose radius goes from r1 to r2, closed by a cap at each end
        /// that has a radius.
        /// </summary>
        private static void AddTube(List<VertexPositionColorNormal> verts, List<short> inds, Vector3 start, Vector3 end, float r1, float r2, Color sideColor, Color capColor)
        {
            Vector3 axis = Vector3.Normalize(end - start);
            Vector3 u = Vector3.Normalize(Vector3.Cross(axis, Math.Abs(axis.Y) < 0.9f ? Vector3.Up : Vector3.Right));
            Vector3 v = Vector3.Cross(axis, u);
            int side = verts.Count;
            for (int j = 0; j <= SLICES; j++)
            {
                float a = MathHelper.TwoPi * j / SLICES;
                Vector3 radial = u * (float)Math.Cos(a) + v * (float)Math.Sin(a);
                // The side normal leans toward the narrow end of a cone.
                Vector3 normal = Vector3.Normalize(radial * (end - start).Length() + axis * (r1 - r2));
                verts.Add(new VertexPositionColorNormal(start + radial * r1, sideColor, normal));
                verts.Add(new VertexPositionColorNormal(end + radial * r2, sideColor, normal));
            }
            for (int j = 0; j < SLICES; j++)
            {
                int a = side + 2 * j;
                AddTriangle(verts, inds, a, a + 2, a + 1, verts[a].Normal);
                AddTriangle(verts, inds, a + 2, a + 3, a + 1, verts[a + 2].Normal);
            }
            AddCap(verts, inds, start, -axis, u, v, r1, capColor);
            AddCap(verts, inds, end, axis, u, v, r2, capColor);
        }

        private static void AddCap(List<VertexPositionColorNormal> verts, List<short> inds, Vector3 center, Vector3 normal, Vector3 u, Vector3 v, float radius, Color color)
        {
            if (radius <= 0)
                return;
            int c = verts.Count;
            verts.Add(new VertexPositionColorNormal(center, color, normal));
            for (int j = 0; j < SLICES; j++)
            {
                float a = MathHelper.TwoPi * j / SLICES;
                verts.Add(new VertexPositionColorNormal(center + (u * (float)Math.Cos(a) + v * (float)Math.Sin(a)) * radius, color, normal));
            }
            for (int j = 0; j < SLICES; j++)
                AddTriangle(verts, inds, c, c + 1 + j, c + 1 + (j + 1) % SLICES, normal);
        }

        /// <summary>
        /// Adds the triangle wound so that it faces along outward.
        /// </summary>
        private static void AddTriangle(List<VertexPositionColorNormal> verts, List<short> inds, int i1, int i2, int i3, Vector3 outward)
        {
            Vector3 p1 = verts[i1].Position, p2 = verts[i2].Position, p3 = verts[i3].Position;
            if (Vector3.Dot(Vector3.Cross(p3 - p1, p2 - p1), outward) < 0)
                inds.AddRange(new[] { (short)i1, (short)i3, (short)i2 });
            else
                inds.AddRange(new[] { (short)i1, (short)i2, (short)i3 });
        }

        /// <summary>
        /// A sphere around the origin; ring j, slice i is vertex j * (SLICES + 1) + i.
        /// </summary>
        private static IEnumerable<Vector3> SpherePoints(out short[] inds)
        {
            var points = new List<Vector3>();
            for (int j = 0; j <= STACKS; j++)
            {
                double theta = Math.PI * j / STACKS;
                for (int i = 0; i <= SLICES; i++)
                {
                    double phi = 2 * Math.PI * i / SLICES;
                    points.Add(new Vector3((float)(Math.Sin(theta) * Math.Cos(phi)), (float)Math.Cos(theta), (float)(Math.Sin(theta) * Math.Sin(phi))));
                }
            }
            var list = new List<short>();
            for (int j = 0; j < STACKS; j++)
            {
                for (int i = 0; i < SLICES; i++)
                {
                    short a = (short)(j * (SLICES + 1) + i), b = (short)(a + SLICES + 1);
                    // Seen from outside, a + 1 lies left of a and b below it.
                    list.AddRange(new[] { a, b, (short)(a + 1), (short)(a + 1), b, (short)(b + 1) });
                }
            }
            inds = list.ToArray();
            return points;
        }

        public static ModelColorNormal SphereColored(float radius, Color color)
        {
            short[] inds;
            var verts = SpherePoints(out inds).Select(p => new VertexPositionColorNormal(p * radius, color, p)).ToArray();
            return new ModelColorNormal(verts, inds);
        }

        /// <summary>
        /// A unit sphere, the texture wrapped once around it.
        /// </summary>
        public static (VertexPositionNormalTexture[] verts, short[] inds) SphereTextured()
        {
            short[] inds;
            var verts = SpherePoints(out inds).Select((p, k) => new VertexPositionNormalTexture(p, p,
                new Vector2((float)(k % (SLICES + 1)) / SLICES, (float)(k / (SLICES + 1)) / STACKS))).ToArray();
            return (verts, inds);
        }

        /// <summary>
        /// Replaces the projection's near plane with the given world plane (an oblique near
        /// plane), so nothing between the camera and that plane is drawn. The side away from the
        /// camera is kept.
        /// </summary>
        public static void CreateArbClipPlane(ref Matrix view, ref Matrix projection, ref Plane plane)
        {
            Plane p = Plane.Transform(Plane.Normalize(plane), view);
            Vector4 c = new Vector4(p.Normal, p.D);
            if (c.W > 0)
                c = -c;
            // The corner of the view frustum opposite the plane, in view space.
            Vector4 q = Vector4.Transform(new Vector4(Math.Sign(c.X), Math.Sign(c.Y), 1, 1), Matrix.Invert(projection));
            c *= 1 / Vector4.Dot(c, q);
            projection.M13 = c.X;
            projection.M23 = c.Y;
            projection.M33 = c.Z;
            projection.M43 = c.W;
        }

        public static RasterizerState EnableScissorTest(RasterizerState state)
        {
            return Rasterizer(state.CullMode, state.FillMode, state.DepthBias, true);
        }

        /// <summary>
        /// The portal states are asked for every frame, so each distinct one is made once and kept.
        /// </summary>
        private static readonly Dictionary<(CullMode, FillMode, float, bool), RasterizerState> rasterizerStates =
            new Dictionary<(CullMode, FillMode, float, bool), RasterizerState>();

        public static RasterizerState Rasterizer(CullMode cullMode, FillMode fillMode, float depthBias, bool scissorTest)
        {
            var key = (cullMode, fillMode, depthBias, scissorTest);
            RasterizerState state;
            if (!rasterizerStates.TryGetValue(key, out state))
            {
                rasterizerStates[key] = state = new RasterizerState
                {
                    CullMode = cullMode,
                    FillMode = fillMode,
                    DepthBias = depthBias,
                    ScissorTestEnable = scissorTest
                };
            }
            return state;
        }

        /// <summary>
        /// Depth and stencil states for drawing views through portals. A portal seen at nesting
        /// level n marks its pixels with stencil value n + 1 over the enclosing level's value n;
        /// the top level starts from a cleared stencil of 0.
        /// </summary>
        public static class DepthStencilState
        {
            /// <summary>
            /// Ordinary depth testing and writing, no stencil.
            /// </summary>
            public static readonly Microsoft.Xna.Framework.Graphics.DepthStencilState StencilNone = Microsoft.Xna.Framework.Graphics.DepthStencilState.Default;

            /// <summary>
            /// The top-level portal disk sets stencil 1 where it passes the depth test.
            /// </summary>
            public static readonly Microsoft.Xna.Framework.Graphics.DepthStencilState StencilWrite = new Microsoft.Xna.Framework.Graphics.DepthStencilState
            {
                DepthBufferWriteEnable = false,
                StencilEnable = true,
                StencilFunction = CompareFunction.Always,
                StencilPass = StencilOperation.Replace,
                ReferenceStencil = 1
            };

            /// <summary>
            /// Lowers the stencil count where the disk passes the same depth test that raised it.
            /// </summary>
            public static readonly Microsoft.Xna.Framework.Graphics.DepthStencilState StencilSubtract = new Microsoft.Xna.Framework.Graphics.DepthStencilState
            {
                DepthBufferWriteEnable = false,
                StencilEnable = true,
                StencilFunction = CompareFunction.Always,
                StencilPass = StencilOperation.Decrement
            };

            /// <summary>
            /// Writes depth with no stencil test, so the disk hides what lies behind the portal.
            /// </summary>
            public static readonly Microsoft.Xna.Framework.Graphics.DepthStencilState DepthWrite = new Microsoft.Xna.Framework.Graphics.DepthStencilState
            {
                DepthBufferEnable = true,
                DepthBufferWriteEnable = true
            };

            /// <summary>
            /// A nested portal disk raises the enclosing level's mark by one.
            /// </summary>
            public static Microsoft.Xna.Framework.Graphics.DepthStencilState StencilAddFrom(int level)
            {
                return Stencil(level, CompareFunction.Equal, StencilOperation.Increment, true, false, CompareFunction.LessEqual);
            }

            /// <summary>
            /// Draws only on the pixels marked for the portal one level inside, testing and
            /// writing depth as usual.
            /// </summary>
            public static Microsoft.Xna.Framework.Graphics.DepthStencilState StencilReadFrom(int level)
            {
                return Stencil(level + 1, CompareFunction.Equal, StencilOperation.Keep, true, true, CompareFunction.LessEqual);
            }

            /// <summary>
            /// On the pixels marked for the portal one level inside, passes every depth test and
            /// writes the drawn depth, so a quad at the far plane resets depth there.
            /// </summary>
            public static Microsoft.Xna.Framework.Graphics.DepthStencilState DepthIncreaseFrom(int level)
            {
                return Stencil(level + 1, CompareFunction.Equal, StencilOperation.Keep, true, true, CompareFunction.Always);
            }

            /// <summary>
            /// The given state's stencil settings with depth testing off.
            /// </summary>
            public static Microsoft.Xna.Framework.Graphics.DepthStencilState DepthNone(Microsoft.Xna.Framework.Graphics.DepthStencilState state)
            {
                return Stencil(state.ReferenceStencil, state.StencilFunction, state.StencilPass, false, false, CompareFunction.Always, state.StencilEnable);
            }

            /// <summary>
            /// The given state's stencil settings with depth tested but not written.
            /// </summary>
            public static Microsoft.Xna.Framework.Graphics.DepthStencilState DepthRead(Microsoft.Xna.Framework.Graphics.DepthStencilState state)
            {
                return Stencil(state.ReferenceStencil, state.StencilFunction, state.StencilPass, true, false, CompareFunction.LessEqual, state.StencilEnable);
            }

            /// <summary>
            /// The states are asked for every frame, so each distinct one is made once and kept.
            /// </summary>
            private static readonly Dictionary<(int, CompareFunction, StencilOperation, bool, bool, CompareFunction, bool), Microsoft.Xna.Framework.Graphics.DepthStencilState> states =
                new Dictionary<(int, CompareFunction, StencilOperation, bool, bool, CompareFunction, bool), Microsoft.Xna.Framework.Graphics.DepthStencilState>();

            private static Microsoft.Xna.Framework.Graphics.DepthStencilState Stencil(int reference, CompareFunction function, StencilOperation pass, bool depth, bool depthWrite, CompareFunction depthFunction, bool stencil = true)
            {
                var key = (reference, function, pass, depth, depthWrite, depthFunction, stencil);
                Microsoft.Xna.Framework.Graphics.DepthStencilState state;
                if (!states.TryGetValue(key, out state))
                {
                    states[key] = state = new Microsoft.Xna.Framework.Graphics.DepthStencilState
                    {
                        DepthBufferEnable = depth,
                        DepthBufferWriteEnable = depthWrite,
                        DepthBufferFunction = depthFunction,
                        StencilEnable = stencil,
                        StencilFunction = function,
                        StencilPass = pass,
                        ReferenceStencil = reference
                    };
                }
                return state;
            }
        }
    }
}
