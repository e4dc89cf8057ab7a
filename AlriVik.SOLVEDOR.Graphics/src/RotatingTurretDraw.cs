/*
 * Builds and draws a rotating turret mesh: a main part of four curved struts and three coaxial
 * cylinders, plus a decor ring of four wider arcs, each merged into one vertex and index buffer at
 * construction. PipeSection makes the arc pieces, and genVBOs joins them with shifted indices and
 * uploads them. Draw aims the model's +Z axis along the turret's Direction at its Center and spins
 * the two parts in opposite directions from total game time, restoring the caller's World
 * afterwards.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.GameCore;

namespace AlriVik.SOLVEDOR.Graphics
{
    class RotatingTurretDraw
    {

        /// <summary>
        /// length sets the struts' z span (-2 to 2) and, divided by 2.5, the decor's start (-1.6);
        /// decorOff is the decor's far z end.
        /// </summary>
        const float length = 4.0f;
        const float decorOff = 0.4f;

        GraphicsDevice device;
        VertexBuffer vbo;
        VertexBuffer vboDecor;
        IndexBuffer ibo;
        IndexBuffer iboDecor;
        /// <summary>
        /// Builds an annular sector from four rings of arc samples taken every PI/16 from theta1 to
        /// below theta2, in the order (z1, r1), (z1, r2), (z2, r2), (z2, r1), so consecutive rings
        /// walk round the cross-section; angle 0 points along +Y, turning towards +X, and every
        /// normal is radial with no z part.
        /// </summary>
        private GraphicsUtil.ModelColorNormal PipeSection(float r1, float r2, float theta1, float theta2, float z1, float z2, Color c)
        {
            List<VertexPositionColorNormal> verts = new List<VertexPositionColorNormal>();
            List<short> inds = new List<short>();

            float angle, x, y;
            foreach (float z in new float[] { z1, z2 })
            {
                foreach (float r in new float[] { z == z1 ? r1 : r2, z == z1 ? r2 : r1 })
                {
                        
                    for(angle = theta1; angle < theta2; angle += MathHelper.Pi/16){
                        y = (float)Math.Cos(angle);
                        x = (float)Math.Sin(angle);

                        verts.Add(new VertexPositionColorNormal(new Vector3(x*r, y*r, z), c,
                            new Vector3(x, y, 0)));
                    }
                }
            }

            // One ring's sample count.
            int len = verts.Count >> 2;
            for (int i = 0; i < verts.Count; i += len)
            {
                for (int j = 0; j < len; ++j)
                {
                    int jnk = (j + 1) % len;
                    // Offset to the same sample on the next ring; for the last ring it equals -i,
                    // so that ring joins back to the first.
                    int count2 = ((i + len) % verts.Count) - i;

                    inds.Add((short)(i + j));
                    inds.Add((short)(i + jnk));
                    inds.Add((short)(i + j + count2));

                    inds.Add((short)(i + jnk));
                    inds.Add((short)(i + jnk + count2));
                    inds.Add((short)(i + j + count2));
                }
            }

            return new GraphicsUtil.ModelColorNormal(verts.ToArray(), inds.ToArray());
        }

        public RotatingTurretDraw(GraphicsDevice g)
        {
            device = g;
            genVBOs();
        }
        void genVBOs()
        {
            // Four struts between radii 0.6 and 0.8, each 3PI/8 wide and starting PI/16 past a
            // quarter turn, leaving PI/8 gaps, followed by three cylinders stacked along z from
            // 2.1 to 3.5.
            GraphicsUtil.ModelColorNormal[] struts = new GraphicsUtil.ModelColorNormal[] 
            {
                PipeSection(0.6f, 0.8f, MathHelper.Pi/16, MathHelper.Pi/16 + MathHelper.Pi*3/8, -length/2, length/2, 
                    new Color(200, 220, 255)),
                PipeSection(0.6f, 0.8f, MathHelper.Pi/16 + MathHelper.Pi/2, MathHelper.Pi/16 +MathHelper.Pi*3/8 + MathHelper.Pi/2, -length/2, length/2, 
                    new Color(200, 220, 255)),
                PipeSection(0.6f, 0.8f, MathHelper.Pi/16 + 2 * MathHelper.Pi/2, MathHelper.Pi/16 +MathHelper.Pi*3/8 + 2 * MathHelper.Pi/2, -length/2, length/2, 
                    new Color(200, 220, 255)),
                PipeSection(0.6f, 0.8f, MathHelper.Pi/16 + 3 * MathHelper.Pi/2, MathHelper.Pi/16 +MathHelper.Pi*3/8 + 3 * MathHelper.Pi/2, -length/2, length/2, 
                    new Color(200, 220, 255)),
            	
                GraphicsUtil.CylinderColored(0.7f, new Vector3(0, 0, 2.1f), new Vector3(0, 0, 2.3f), new Color(30, 35, 50), Color.White),
                GraphicsUtil.CylinderColored(0.1f, new Vector3(0, 0, 2.3f), new Vector3(0, 0, 3.0f), new Color(230, 235, 250), Color.Black),
                GraphicsUtil.CylinderColored(0.2f, new Vector3(0, 0, 3.0f), new Vector3(0, 0, 3.5f), new Color(30, 35, 50), Color.Black)
            };


            List<VertexPositionColorNormal> verts = new List<VertexPositionColorNormal>();
            List<short> inds = new List<short>();

            foreach (GraphicsUtil.ModelColorNormal m in struts)
            {
                // Each part's indices are rebased by the number of vertices already collected, so
                // they point at its own vertices in the merged buffer; that count must fit in a
                // short.
                inds.AddRange(GraphicsUtil.Rebase(m.inds, (short)verts.Count));
                verts.AddRange(m.verts);
            }
            vbo = new VertexBuffer(device, typeof(VertexPositionColorNormal), verts.Count, BufferUsage.WriteOnly);
            ibo = new IndexBuffer(device, IndexElementSize.SixteenBits, inds.Count, BufferUsage.WriteOnly);
            vbo.SetData(verts.ToArray());
            ibo.SetData(inds.ToArray());

            // Decor arcs span 5PI/16 to 11PI/16 in each quarter turn, between radii 1.1 and 1.3,
            // along z from -1.6 to 0.4.
            struts = new GraphicsUtil.ModelColorNormal[] 
            {
                PipeSection(1.1f, 1.3f, MathHelper.Pi/16 *5, MathHelper.Pi/16 *11, -length/ 2.5f, decorOff, 
                    new Color(220, 240, 255)),
                PipeSection(1.1f, 1.3f, MathHelper.Pi/16 *5 + MathHelper.Pi/2, MathHelper.Pi/16 *11 + MathHelper.Pi/2, -length/ 2.5f, decorOff, 
                    new Color(220, 240, 255)),
                PipeSection(1.1f, 1.3f, MathHelper.Pi/16 *5 + MathHelper.Pi/2*2, MathHelper.Pi/16 *11 + MathHelper.Pi/2*2, -length/ 2.5f, decorOff, 
                    new Color(220, 240, 255)),
                PipeSection(1.1f, 1.3f, MathHelper.Pi/16 *5 + MathHelper.Pi/2*3, MathHelper.Pi/16 *11 + MathHelper.Pi/2*3, -length/ 2.5f, decorOff, 
                    new Color(220, 240, 255))	
            };

            verts.Clear();
            inds.Clear();

            foreach (GraphicsUtil.ModelColorNormal m in struts)
            {
                inds.AddRange(GraphicsUtil.Rebase(m.inds, (short)verts.Count));
                verts.AddRange(m.verts);
            }
            vboDecor = new VertexBuffer(device, typeof(VertexPositionColorNormal), verts.Count, BufferUsage.WriteOnly);
            iboDecor = new IndexBuffer(device, IndexElementSize.SixteenBits, inds.Count, BufferUsage.WriteOnly);
            vboDecor.SetData(verts.ToArray());
            iboDecor.SetData(inds.ToArray());
        }

        public void Draw(BasicEffect effect, EffectPass pass, IRotatingTurret rt, GameTime gt)
        {
            Matrix old = effect.World;

            // Pitch about X, then yaw about Y, then translation turns model +Z onto Direction;
            // e.g. Direction (0,0,1) makes both angles zero, so w only moves the model to Center.
            Matrix w = Matrix.CreateFromAxisAngle(Vector3.Right, (float)Math.Atan2(-rt.Direction.Y,
                new Vector2(rt.Direction.X, rt.Direction.Z).Length())) 
                * Matrix.CreateFromAxisAngle(Vector3.Up, (float)Math.Atan2(rt.Direction.X, rt.Direction.Z)) 
                * Matrix.CreateTranslation(rt.Center);

            // Spins the main part about the model z axis by one radian per 300 ms of total game
            // time, about 3.3 rad/s; the decor below uses the opposite sign.
            effect.World = (Matrix.CreateFromAxisAngle(Vector3.Forward, (float)gt.TotalGameTime.TotalMilliseconds / -300.0f) * w);

            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;
            effect.LightingEnabled = true;

            // The pass argument is not used; pass 0 of the effect's current technique is applied
            // instead.
            effect.CurrentTechnique.Passes[0].Apply();

            device.SetVertexBuffer(vbo);
            device.Indices = (ibo);
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vbo.VertexCount, 0, ibo.IndexCount / 3);
            

            effect.World = (Matrix.CreateFromAxisAngle(Vector3.Forward, (float)gt.TotalGameTime.TotalMilliseconds / 300.0f) * w);
            
            // Applied again so that the changed World reaches the device before the decor is
            // drawn.
            effect.CurrentTechnique.Passes[0].Apply();
            device.SetVertexBuffer(vboDecor);
            device.Indices = (iboDecor);
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vboDecor.VertexCount, 0, iboDecor.IndexCount / 3);

            // Restores the World saved on entry; the vertex-colour, texture and lighting flags
            // stay as set here.
            effect.World = (old);
        }
    }
}
