/*
 * Draws lava balls as textured spheres that share one mesh. The constructor uploads a sphere from
 * GraphicsUtil into vertex and index buffers once. Draw binds them and switches the effect to
 * unlit texturing. For each ball it then scales and moves the mesh to that ball before drawing.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.GameCore;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Graphics.ModelGen
{
    class LavaDraw
    {
        public LavaDraw(GraphicsDevice g)
        {
            device = g;
            var lavaBall = GraphicsUtil.SphereTextured();

            lavaballVBO = new VertexBuffer(device, typeof(VertexPositionNormalTexture), lavaBall.verts.Length, BufferUsage.WriteOnly);
            lavaballVBO.SetData<VertexPositionNormalTexture>(lavaBall.verts.ToArray());
            lavaballIBO = new IndexBuffer(device, IndexElementSize.SixteenBits, lavaBall.inds.Length, BufferUsage.WriteOnly);
            lavaballIBO.SetData<short>(lavaBall.inds.ToArray());
        }

        VertexBuffer lavaballVBO;
        IndexBuffer lavaballIBO;

        GraphicsDevice device;

        public void Draw(BasicEffect effect, EffectPass pass, Texture2D texture, IEnumerable<ILavaBall> balls)
        {
            device.SetVertexBuffer(lavaballVBO);
            device.Indices = lavaballIBO;
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = false;
            effect.LightingEnabled = false;
            effect.Texture = texture;


            foreach (var ball in balls)
            {
                // The caller's World is saved here and restored after each draw, so it is
                // unchanged when Draw returns.
                var wb = effect.World;
                // The mesh is scaled to 1.375 times the ball's radius, so a ball of radius 2 uses
                // scale 2.75, and then it is moved to the ball's centre.
                effect.World = Matrix.CreateScale(ball.Radius * 1.375f) * Matrix.CreateTranslation(ball.Center);
                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, lavaballVBO.VertexCount, 0, lavaballIBO.IndexCount / 3);
                effect.World = wb;
            }
        }
    }
}
