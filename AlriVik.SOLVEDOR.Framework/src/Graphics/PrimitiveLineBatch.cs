#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AlriVik.SOLVEDOR.Framework.Graphics
{
    /// <summary>
    /// Draws colored lines using a basic effect.
    /// </summary>
    public sealed class PrimitiveLineBatch
    {
        #region Fields

        private const int BUFFER_SIZE = 6000;

        /// <summary>
        /// Segments of each of the three circles DrawSphere draws.
        /// </summary>
        private const int SPHERE_SEGMENTS = 16;

        private readonly BasicEffect basicEffect;
        private readonly GraphicsDevice graphicsDevice;

        private readonly VertexPositionColor[] vertices = new VertexPositionColor[BUFFER_SIZE];

        private int vertexCount;

        private bool hasBegun;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new PrimitiveLineBatch instance.
        /// </summary>
        /// <param name="graphicsDevice">GraphicsDevice that will be used to create the new instance.</param>
        public PrimitiveLineBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
                throw new ArgumentNullException("graphicsDevice");

            this.graphicsDevice = graphicsDevice;
            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.VertexColorEnabled = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Begins a new rendering batch in pixel coordinates.
        /// </summary>
        public void Begin()
        {
            Begin(Matrix.CreateOrthographicOffCenter(
                0, graphicsDevice.Viewport.Width,
                graphicsDevice.Viewport.Height, 0,
                0, 1), Matrix.Identity);
        }

        /// <summary>
        /// Begins a new rendering batch.
        /// </summary>
        /// <param name="view">Custom view matrix.</param>
        /// <param name="projection">Custom projecton matrix.</param>
        public void Begin(Matrix view, Matrix projection)
        {
            if (hasBegun)
                throw new InvalidOperationException("End must be called before Begin can be called again.");

            basicEffect.Projection = projection;
            basicEffect.View = view;
            basicEffect.CurrentTechnique.Passes[0].Apply();

            hasBegun = true;
        }

        public void DrawLine(Vector3 p1, Vector3 p2, Color color)
        {
            if (hasBegun == false)
                throw new InvalidOperationException("Begin must be called before DrawLine can be called.");

            if (vertexCount + 2 > vertices.Length)
                Flush();

            vertices[vertexCount++] = new VertexPositionColor(p1, color);
            vertices[vertexCount++] = new VertexPositionColor(p2, color);
        }

        /// <summary>
        /// Draws the three edges of a triangle.
        /// </summary>
        public void DrawTriangle(Vector3 p1, Vector3 p2, Vector3 p3, Color color)
        {
            DrawLine(p1, p2, color);
            DrawLine(p2, p3, color);
            DrawLine(p3, p1, color);
        }

        /// <summary>
        /// Draws the four edges of a quad.
        /// </summary>
        public void DrawQuad(Quad quad, Color color)
        {
            DrawLine(quad.P1, quad.P2, color);
            DrawLine(quad.P2, quad.P3, color);
            DrawLine(quad.P3, quad.P4, color);
            DrawLine(quad.P4, quad.P1, color);
        }

        public void DrawBox(BoundingBox box, Color color)
        {
            DrawBox(Matrix.CreateScale(box.Max - box.Min) * Matrix.CreateTranslation((box.Min + box.Max) / 2), color);
        }

        /// <summary>
        /// Draws the twelve edges of the unit cube centred on the origin, transformed.
        /// </summary>
        public void DrawBox(Matrix transformation, Color color)
        {
            Vector3[] c = new Vector3[8];
            for (int i = 0; i < 8; i++)
                c[i] = Vector3.Transform(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f), transformation);

            // Corners whose indices differ in one bit share an edge.
            for (int i = 0; i < 8; i++)
                for (int bit = 1; bit < 8; bit <<= 1)
                    if ((i & bit) == 0)
                        DrawLine(c[i], c[i | bit], color);
        }

        /// <summary>
        /// Draws a sphere as three circles, one about each axis.
        /// </summary>
        public void DrawSphere(Vector3 center, float radius, Color color)
        {
            for (int i = 0; i < SPHERE_SEGMENTS; i++)
            {
                float a1 = MathHelper.TwoPi * i / SPHERE_SEGMENTS;
                float a2 = MathHelper.TwoPi * (i + 1) / SPHERE_SEGMENTS;
                Vector2 p1 = new Vector2((float)Math.Cos(a1), (float)Math.Sin(a1)) * radius;
                Vector2 p2 = new Vector2((float)Math.Cos(a2), (float)Math.Sin(a2)) * radius;
                DrawLine(center + new Vector3(p1.X, p1.Y, 0), center + new Vector3(p2.X, p2.Y, 0), color);
                DrawLine(center + new Vector3(p1.X, 0, p1.Y), center + new Vector3(p2.X, 0, p2.Y), color);
                DrawLine(center + new Vector3(0, p1.X, p1.Y), center + new Vector3(0, p2.X, p2.Y), color);
            }
        }

        /// <summary>
        /// Ends a rendering batch.
        /// </summary>
        public void End()
        {
            if (!hasBegun)
                throw new InvalidOperationException("Begin must be called before End can be called.");

            Flush();

            hasBegun = false;
        }

        private void Flush()
        {
            if (vertexCount == 0)
                return;

            graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, vertexCount / 2);

            vertexCount = 0;
        }

        #endregion
    }
}
