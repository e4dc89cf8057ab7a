/*
 * Draws six-sided turrets as one shared mesh: a sphere pierced by three axis-aligned barrels whose
 * six ends stick out past it. The mesh is built once into GPU buffers. Each turret passed to Draw
 * gets its own animation state, created on first draw, which turns it to a new random orientation
 * whenever the turret's Percent rises. Update advances the state of every turret drawn so far, and
 * Draw places the mesh at the turret's center with that rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.GameCore;

namespace AlriVik.SOLVEDOR.Graphics.ModelGen
{
    class SixTurretDraw
    {
        GraphicsDevice device;
        VertexBuffer vbo;
        IndexBuffer ibo;

        /// <summary>
        /// Barrels run from -maxRadius to +maxRadius, so with these values each end pokes 0.5
        /// beyond the sphere.
        /// </summary>
        float radius = 2f;
        float maxRadius = 2.5f;
        float barrelRadius = 0.75f;

        Dictionary<ISixSidedTurret, SixTurretDraw.InternalTurret> turrets =
            new Dictionary<ISixSidedTurret,InternalTurret>();

        class InternalTurret
        {
            ISixSidedTurret turret;
            public float previousPercent;
            public Random rand = new Random();
           
            public Vector3 angle = Vector3.Zero;
            public Vector3 destAngle = Vector3.Zero;
            public Vector3 prevAngle = Vector3.Zero;
            public InternalTurret(ISixSidedTurret t)
            {
                this.turret = t;
            }

            public void Update()
            {
                // A rise in Percent starts a new turn: the old target becomes the start, and a new
                // random yaw, pitch and roll becomes the target.
                if (turret.Percent > previousPercent)
                {
                    prevAngle = destAngle;
                    destAngle = GameMath.NextYawPitchRoll(rand);
                }

                previousPercent = turret.Percent;
                // Interpolates from destAngle toward prevAngle by Percent minus 0.1, clamped at 0.
                // For Percent 0.6 the angle is halfway between them, and at or below 0.1 it equals
                // destAngle.
                angle = Vector3.Lerp(destAngle, prevAngle, Math.Max(previousPercent - .1f, 0));

            }
        }

        public SixTurretDraw(GraphicsDevice g)
        {
            device = g;
            Generate();
        }

        void Generate()
        {
            List<short> ind = new List<short>();
            List<VertexPositionColorNormal> vert = new List<VertexPositionColorNormal>();

            Color bColor = Color.LightGray;

            GraphicsUtil.ModelColorNormal sphere = GraphicsUtil.SphereColored(radius, bColor);

            vert.AddRange(sphere.verts);
            ind.AddRange(sphere.inds);

            Vector3[] barrel = new Vector3[]
            {
                new Vector3(maxRadius, 0, 0),
                new Vector3(0, maxRadius, 0),
                new Vector3(0, 0, maxRadius)
            };


            for (int i = 0; i < barrel.Length; i++)
            {
                GraphicsUtil.ModelColorNormal cyl = GraphicsUtil.CylinderColored(
                    barrelRadius, -barrel[i], barrel[i], bColor, Color.Black);

                // Each cylinder's indices start at zero, so they are offset by the count of
                // vertices already added. The short cast and 16-bit index buffer limit the whole
                // mesh to 32767 vertices.
                short start = (short)vert.Count;

                vert.AddRange(cyl.verts);
                ind.AddRange(GraphicsUtil.Rebase(cyl.inds, start));
            }


            vbo = new VertexBuffer(device, typeof(VertexPositionColorNormal), vert.Count, BufferUsage.WriteOnly);
            ibo = new IndexBuffer(device, IndexElementSize.SixteenBits, ind.Count, BufferUsage.WriteOnly);



            vbo.SetData(vert.ToArray());
            ibo.SetData(ind.ToArray());
        }

        public void Update()
        {
            foreach (var kvp in turrets.AsEnumerable())
                kvp.Value.Update();
        }

        public void Draw(BasicEffect effect, EffectPass pass, ISixSidedTurret turret)
        {
            effect.LightingEnabled = true;
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;

            InternalTurret tur;

            // State is created lazily on first draw, so Update only animates turrets that have
            // been drawn at least once.
            if (!turrets.ContainsKey(turret))
                turrets.Add(turret, tur = new InternalTurret(turret));
            else
                tur = turrets[turret];

            Matrix old = effect.World;

            // Rotation comes before translation, so the mesh spins about its own origin and then
            // moves to the turret's center.
            effect.World = Matrix.CreateFromYawPitchRoll(tur.angle.X, tur.angle.Y, tur.angle.Z) * Matrix.CreateTranslation(turret.Center);

            // Applies pass 0 of the current technique rather than the pass argument, after World
            // changes so that the new matrix reaches the device.
            effect.CurrentTechnique.Passes[0].Apply();
            device.SetVertexBuffer(vbo);
            device.Indices = ibo;

            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vbo.VertexCount, 0, ibo.IndexCount / 3);

            // World is restored so that later draws sharing this effect are not placed at the
            // turret.
            effect.World = old;
        }

    }
}
