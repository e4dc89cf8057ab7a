/*
 * Builds and draws the mesh of a button set on the IGravityButton's Surface quad: a base with
 * rounded edges and a round, stepped button on top, both kept as vertex and index buffers on the
 * GPU. The constructor derives the arc step from precision and a corner radius from the quad's
 * shortest side. It then runs getRect, generateBase and generateButton in that order, since the
 * base reads the inset rectangle that getRect fills. All geometry is generated once; Draw only
 * sets World on the shared BasicEffect and issues one indexed triangle-list draw per buffer.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.GameCore;

namespace AlriVik.SOLVEDOR.Graphics.ModelGen
{
    class ButtonModel
    {
        GraphicsDevice graphicsDevice;
        VertexBuffer vboBase;
        VertexBuffer vboButton;
        IndexBuffer indexBase;
        IndexBuffer indexButton;
        double incr, incr_s;   /* arc increment */
        IGravityButton gb;
        Quad surface;
        float radius; /* Radius of button divet */
        Vector3[] rect; /* Representation of the Quad */
        BasicEffect effect;


        /*
            c ^  
              |     
            b | a   
            --0---> a   
              |   
            d |     
              V     
                d
         */

        public ButtonModel(GraphicsDevice graphics, BasicEffect be, int precision, IGravityButton gb )
        {
            graphicsDevice = graphics;
            this.gb = gb;

            // With precision 8, incr is PI/16 (one corner-arc vertex per step) and incr_s is PI/8
            // (the step between base rings); a precision of zero makes both infinite, and the base
            // generation then divides by a zero segment count.
            incr = Math.PI / 2.0 / precision;
            incr_s = incr * 2.0;

            surface = gb.Surface;
            // Corner radius is a fifth of the shortest side, e.g. 2 for a 10 by 20 quad; the
            // button's own radius is scaled from it later.
            radius = gb.Surface.ShortestSide() / 5.0f;

            getRect();
            generateBase();
            generateButton();

            effect = be;
        }


        /// <summary>
        /// Moves each surface corner inward by radius along both of its edges: with radius 2,
        /// corner (0,0) whose neighbours are (10,0) and (0,10) becomes (2,2); the corners must be
        /// listed in order round the quad, so that (i+3)%4 and (i+1)%4 are its neighbours.
        /// </summary>
        void getRect()
        {
            Vector3[] a = new Vector3[] { 
                surface.P1, surface.P2, surface.P3, surface.P4        
            };

            rect = new Vector3[4];
            for (int i = 0; i < 4; ++i)
            {
                Vector3 b = (a[(i + 3) % 4] - a[i]);
                Vector3 d = (a[(i + 1) % 4] - a[i]);
                b.Normalize();
                d.Normalize();

                rect[i] = a[i] + (b + d) * radius;

            }
        }



        /// <summary>
        /// Builds the base as rings of vertices, one per q step, each running round all four inset
        /// corners with a spherical arc at each; neighbouring rings are stitched into quads, the
        /// first ring is fanned out to the flat top, and the top is filled with corner triangles
        /// and a midpoint quad.
        /// </summary>
        void generateBase()
        {
            int arcSegments = 0;
            List<VertexPositionColorNormal> verts = new List<VertexPositionColorNormal>();
            Vector3 normal;

            Color dark = new Color(240, 240, 240, 255);
            Color light = new Color(200, 200, 200, 255);

            /* These are the two radial edges of the pie wedge */
            double q = incr_s;
            double zsin, zcos;
            // Each pass emits one ring at polar angle q, starting at incr_s and staying below
            // PI/2; later rings lie further behind the top plane and further out from rect.
            while (q < (Math.PI / 2.0))
            {
                zsin = Math.Sin(q);
                zcos = Math.Cos(q);
                // Reset per ring, so after the loop it holds one ring's vertex count; every ring
                // must yield the same count for the division below to give the number of rings.
                arcSegments = 0;

                /* For each segment of the surface */
                for (int i = 0; i < 4; ++i)
                {
                    // Get relevant vectors
                    Vector3 a = rect[(i + 3) % 4] - rect[i];
                    Vector3 b = rect[(i + 1) % 4] - rect[i];
                    Vector3 v1 = a, v2 = b;
                    v1.Normalize();
                    v2.Normalize();

                    // The corner's interior angle, PI/2 for a rectangle, which bounds the arc
                    // sweep below.
                    double sweepAngle = Math.Acos(Vector3.Dot(v1, v2));

                    /* Forward face is a*zcos + b*zsin... 
                     * For point p */
                    Vector3 p = Vector3.Cross(v1, v2) * (float)zcos * radius;
                    // p lies along the top normal with length radius*cos q, and n is radius
                    // against that normal, so rect[i] + n + p sits radius*(1 - cos q) behind the
                    // top plane: about 0.29*radius at q = PI/4.
                    Vector3 n = p;
                    n.Normalize();
                    n *= -radius;
                    v1 *= radius;
                    v2 *= radius;

                    // Each corner contributes two vertices here, one per arc step and one after
                    // the arc; arcSegments counts all of them.
                    arcSegments += 2;

                    /* These two points are the lightest we have */
                    Vector3 offset = (p - v2 * (float)zsin) * 0.65f;
                    normal = offset;
                    normal.Normalize();
                    verts.Add(new VertexPositionColorNormal(
                        rect[i] + n * 0.625f + a * 0.5f + offset,
                        dark, normal));

                    normal = (p - v2 * (float)zsin) * 0.625f - v1 * 0.375f;
                    normal.Normalize();
                    verts.Add(new VertexPositionColorNormal(
                        rect[i] + n * 0.625f + a * 0.45f + (p - v2 * (float)zsin) * 0.625f,
                        light, normal));

                    // The arc runs from an offset along -v2 at angle 0 towards -v1 as the angle
                    // nears PI/2, at horizontal distance radius*sin q, e.g. about 0.71*radius at q
                    // = PI/4 for a right-angled corner.
                    for (double angle = incr; angle < sweepAngle; angle += incr)
                    {
                        normal = (p - v1 * (float)(zsin * Math.Sin(angle)) - v2 * (float)(zsin * Math.Cos(angle)));
                        normal.Normalize();
                        verts.Add(new VertexPositionColorNormal(
                            rect[i] + n + p - v1 * (float)(zsin * Math.Sin(angle)) - v2 * (float)(zsin * Math.Cos(angle)),
                            dark,
                            normal
                            ));
                        ++arcSegments;
                    }

                    normal = (p - v1 * (float)(zsin)) * 0.625f - v2 * 0.375f;
                    normal.Normalize();
                    verts.Add(new VertexPositionColorNormal(
                        rect[i] + n * 0.625f + b * 0.45f + (p - v1 * (float)(zsin)) * 0.625f,
                        light, normal));

                    ++arcSegments;
                }
                q += incr_s;
            }

            // Ring count, e.g. 120 vertices in rings of 40 gives 3.
            int surfacingLayer = verts.Count / arcSegments;


            // Sized with room to spare; Array.Resize trims it to the filled length before upload.
            short[] indices = new short[
                (verts.Count + arcSegments) * 6   /* Each vert with arcSegment next to it */
                + 3 * 4 + 3 * 2                  /* Front and back fin */
                ];

            /* For each layer */
            for (int j = 1; j < surfacingLayer; ++j)
            {
                // Joins each ring vertex i and its predecessor (the last vertex when i is 0) with
                // the same pair on the previous ring as two triangles; the six indices go in the
                // predecessor's slot of band j-1, so no two quads share a slot.
                int prevAngleIndex = arcSegments - 1;
                for (int i = 0; i < arcSegments; ++i)
                {
                    int layer = j * arcSegments;
                    int index = 6 * (layer - arcSegments + prevAngleIndex);
                    indices[index] = (short)(layer + i);
                    indices[index + 1] = (short)(layer + i - arcSegments);
                    indices[index + 2] = (short)(layer + prevAngleIndex - arcSegments);

                    indices[index + 3] = (short)(layer + prevAngleIndex - arcSegments);
                    indices[index + 4] = (short)(layer + prevAngleIndex);
                    indices[index + 5] = (short)(layer + i);

                    prevAngleIndex = i;
                }

            }

            // Rim and top indices start at surfacingLayer * arcSegments * 6, past every band slot
            // written above.
            int ind = surfacingLayer * arcSegments * 6;
            /* Top */
            int vertexNum = 0;
            short[] edgeIndices = new short[8];

            // Flat normal of the top; for corner 0 it has the same direction as Cross(v1, v2) in
            // the ring loop, so the ring depths above are measured along it.
            normal = Vector3.Cross(rect[3] - rect[0], rect[1] - rect[0]);
            normal.Normalize();

            // For corner i, the even slot gets a new vertex at the midpoint of the edge to the
            // previous corner and the odd slot a new vertex at rect[i], both with the flat normal.
            for (int i = 0; i < 4; ++i)
            {
                edgeIndices[(i << 1)] = (short)verts.Count;
                verts.Add(new VertexPositionColorNormal((rect[i] + rect[(i + 3) & 3]) / 2.0f, light, normal));

                edgeIndices[(i << 1) + 1] = (short)verts.Count;
                verts.Add(new VertexPositionColorNormal(rect[i], dark, normal));
            }


            // Joins the first ring (vertices 0 to arcSegments-1, nearest the top plane) to the top
            // edge: each corner consumes arcSegments/4 ring vertices, e.g. 10 of 40, fanning most
            // of them to its rect vertex; the last corner reaches vertex 0 again through vertexNum
            // % arcSegments.
            for (int i = 0; i < 4; ++i)
            {
                indices[ind++] = (short)(vertexNum);
                indices[ind++] = (short)(vertexNum + 1);
                indices[ind++] = (edgeIndices[(i << 1)]);

                indices[ind++] = (edgeIndices[(i << 1)]);
                indices[ind++] = (short)(vertexNum + 1);
                indices[ind++] = (edgeIndices[(i << 1) + 1]);
                vertexNum++;

                for (int j = 1; j < arcSegments / 4 - 1; ++j)
                {
                    indices[ind++] = (short)(vertexNum++);
                    indices[ind++] = (short)(vertexNum);
                    indices[ind++] = (edgeIndices[(i << 1) + 1]);
                }

                vertexNum++;
                indices[ind++] = (short)(vertexNum - 1);
                indices[ind++] = (edgeIndices[((i << 1) + 2) & 7]);
                indices[ind++] = (edgeIndices[((i << 1) + 1) & 7]);


                indices[ind++] = (short)(vertexNum % arcSegments);
                indices[ind++] = (edgeIndices[((i << 1) + 2) & 7]);
                indices[ind++] = (short)(vertexNum - 1);

            }

            // One triangle per corner: midpoint, corner and the next midpoint.
            for (int i = 0; i < 8; i += 2)
                for (int j = 0; j < 3; ++j)
                    indices[ind++] = edgeIndices[(i + j) & 7];

            // Two triangles over the midpoints (edgeIndices 0,2,4 and 4,6,0) fill the centre of
            // the top.
            for (int i = 0; i < 8; i += 4)
                for (int j = 0; j < 3; ++j)
                    indices[ind++] = edgeIndices[(i + (j << 1)) & 7];

            // Indices are 16-bit, so the vertex count must stay within short range.
            vboBase = new VertexBuffer(graphicsDevice, typeof(VertexPositionColorNormal), verts.Count, BufferUsage.WriteOnly);
            Array.Resize<short>(ref indices, ind);
            indexBase = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            VertexPositionColorNormal[] cache = verts.ToArray();
            vboBase.SetData(cache);
            indexBase.SetData(indices);

        }

        /// <summary>
        /// d is the angle's distance to the nearest multiple of PI/2, as a fraction of PI/2; the
        /// result is darkValue below 1/64, lightValue above 1/32, and a linear blend between, so
        /// darkValue 0.95 and lightValue 1.0 with d = 0.0234375 give 0.975.
        /// </summary>
        float gvals(double angle, float darkValue, float lightValue)
        {
            double b = Math.PI / 2;
            double d = Math.Abs(angle - Math.Round(angle / b) * b) / b;
            if (d < 0.015625)
                return darkValue;
            if (d > 0.03125)
                return lightValue;
            return (float)((d - 0.015625) / 0.015625 * (lightValue - darkValue)) + darkValue;
        }

        /// <summary>
        /// Returns lightValue except when d lies between 1/32 and 0.13125; there it ramps from
        /// darkValue up to lightValue, since (0.13125 - 0.03125) * 10 = 1, so with 200 and 255 a d
        /// of 0.08125 gives 227.5.
        /// </summary>
        float gval(double angle, float darkValue, float lightValue)
        {
            double b = Math.PI / 2;
            double d = Math.Abs(angle - Math.Round(angle / b) * b) / b;
            if (d < 0.03125)
                return lightValue;
            if (d > 0.13125)
                return lightValue;
            return (float)((d - 0.03125) *10.0 * (lightValue - darkValue)) + darkValue;
        }

        /// <summary>
        /// An opaque pure-red colour whose red channel comes from gval, truncated to an integer,
        /// e.g. 227 for the case above.
        /// </summary>
        Color gcol(double angle, int darkValue, int lightValue)
        {
            return new Color((int)gval(angle, (darkValue), (lightValue)), 0, 0, 255);
        }

        /// <summary>
        /// Builds the button as four rings of equal vertex count round the quad's centre, a lower
        /// and an upper side ring, a smaller top ring and a still smaller red ring, joined by three
        /// bands, plus a centre vertex fanned to the red ring.
        /// </summary>
        public void generateButton()
        {
            List<VertexPositionColorNormal> verts = new List<VertexPositionColorNormal>();
            // 1.45 times the corner radius, e.g. 2.9 when radius is 2.
            float buttonRadius = radius * 1.45f;
            Vector3 v1 = surface.P2 - surface.P1;
            // These two edges meet at P1; they span a circle only when the quad's edges are at
            // right angles.
            Vector3 v2 = surface.P1 - surface.P4;
            Vector3 center = (surface.P1 + surface.P2 + surface.P3 + surface.P4) / 4.0f;

            Vector3 pos;

            // Centernorm
            Vector3 center_norm = Vector3.Cross(v1, v2);
            center_norm.Normalize();

            // Half a unit along the normal: the side rings sit at -0.5 and +0.5 from the centre
            // and the top ring at +0.5.
            center_norm *= 0.5f;

            Color end1 = new Color(200, 0, 0);

            // gvals scales the whole offset, height included, by this value near the four axis
            // directions, pulling both side rings in by 5% there.
            float square = 0.95f;


            //Create conical "sides"
            v2.Normalize();
            v2 *= buttonRadius;
            v1.Normalize();
            v1 *= buttonRadius;

            int edges = 0;
            // m = -1 gives the lower ring and m = 1 the upper one; previous starts at angle -incr
            // so that the first vertex also has a neighbour for its side normal.
            for (int m = -1; m <= 1; m += 2)
            {
                Vector3 previous = gvals(-incr, square, 1.0f) * (m * center_norm + v1 * (float)Math.Cos(-incr) + v2 * (float)Math.Sin(-incr));
                for (double angle = 0; angle < Math.PI * 2.0; angle += incr)
                {

                    pos = gvals(angle, square, 1.0f) * (m * center_norm + v1 * (float)Math.Cos(angle) + v2 * (float)Math.Sin(angle));
                    Vector3 sideNorm = -Vector3.Cross(-center_norm, previous - pos);
                    sideNorm.Normalize();
                    verts.Add(new VertexPositionColorNormal(center + pos, gcol(angle, 200, 255),
                        sideNorm));
                    previous = pos;
                }

                // Records one ring's vertex count after the first ring; every ring steps the same
                // angles, which the index loops rely on.
                if (edges == 0) edges = verts.Count;
            }


            // The top ring ends up at 0.9 * 0.4 = 0.36 of buttonRadius, at the full center_norm
            // (0.5) above the centre.
            v1 *= 0.9f;
            v2 *= 0.9f;

            Vector3 norm = center_norm;
            norm.Normalize();
            v1 *= 0.4f;
            v2 *= 0.4f;
            for (double angle = 0; angle < Math.PI * 2.0; angle += incr)
            {

                verts.Add(new VertexPositionColorNormal(center + center_norm + v1 * (float)Math.Cos(angle) + v2 * (float)Math.Sin(angle), gcol(angle, 200, 210),
                    norm));
            }

            // The red ring shrinks by a further 0.8, to 0.288 of buttonRadius, and sits 0.75 * 0.5
            // = 0.375 above the centre.
            v1 *= 0.8f;
            v2 *= 0.8f;

            // draw red edge

            Vector3 height = center_norm * 0.75f;
            for (double angle = 0; angle < Math.PI * 2.0; angle += incr)
            {
                pos = v1 * (float)Math.Cos(angle) + v2 * (float)Math.Sin(angle);
                norm = center_norm * 10.0f - pos;
                norm.Normalize();
                verts.Add(new VertexPositionColorNormal(center + height + pos, end1,
                    norm));

            }

            // Index of the centre vertex added next, the apex of the closing fan.
            int cjnt = verts.Count;
            // center top vert
            norm = height;
            norm.Normalize();
            verts.Add(new VertexPositionColorNormal(center + height, Color.Red, norm
                ));


            int prevAngle = 0;
            short[] ind = new short[edges * 30];



            int edge2 = edges * 3;
            // z steps through the ring starts 0, edges and 2*edges, joining each ring to the next
            // with two triangles per vertex; next wraps the last vertex back to the first vertex
            // of its ring.
            for (int z = 0; z < edge2; z += edges)
            {
                for (int i = 0; i < edges; ++i)
                {
                    int next = (i + 1) % edges;
                    ind[prevAngle++] = (short)(z + next + edges);
                    ind[prevAngle++] = (short)(z + next);
                    ind[prevAngle++] = (short)(z + i);

                    ind[prevAngle++] = (short)(z + i);
                    ind[prevAngle++] = (short)(z + i + edges);
                    ind[prevAngle++] = (short)(z + next + edges);
                }

            }

            // Fan from the centre vertex over the red ring, which starts at edge2.
            for (int i = 0; i < edges; ++i)
            {
                ind[prevAngle++] = (short)(cjnt);
                ind[prevAngle++] = (short)(edge2 + ((i + 1) % edges));
                ind[prevAngle++] = (short)(edge2 + (i));
            }



            vboButton = new VertexBuffer(graphicsDevice, typeof(VertexPositionColorNormal), verts.Count, BufferUsage.WriteOnly);
            indexButton = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, ind.Length, BufferUsage.WriteOnly);
            vboButton.SetData(verts.ToArray());
            indexButton.SetData(ind);

        }


        /// <summary>
        /// Sets World on the effect and applies its current pass; the pass, projection and
        /// view arguments are not used here.
        /// </summary>
        public void Draw(Matrix world, EffectPass pass, Matrix projection, Matrix view)
        {
            // Both meshes use this World; View and Projection must already be set on the effect,
            // and World and both flags remain as set here after return.
            effect.World = (world);
            effect.TextureEnabled = false;
            effect.VertexColorEnabled = true;
            effect.CurrentTechnique.Passes[0].Apply();

            graphicsDevice.SetVertexBuffer(vboBase);
            graphicsDevice.Indices = (indexBase);
            // Each mesh is a plain triangle list, so its triangle count is its index count divided
            // by 3.
            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vboBase.VertexCount, 0, indexBase.IndexCount / 3);

            graphicsDevice.SetVertexBuffer(vboButton);
            graphicsDevice.Indices = (indexButton);
            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vboButton.VertexCount, 0, indexButton.IndexCount / 3);

        }
    }


}
