/*
 * Collects colored, optionally textured triangles into a fixed vertex array and draws them as
 * triangle lists through one BasicEffect. Callers must call Begin, then any number of DrawTriangle
 * calls, then End. Begin sets the effect's matrices and texture and applies its pass. DrawTriangle
 * appends three vertices and flushes when the array is nearly full, and End draws whatever
 * remains. The hasBegun flag guards this order, and a call made out of order throws
 * InvalidOperationException.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AlriVik.SOLVEDOR.Framework.Graphics
{
    /// <summary>
    /// Draws colored triangles using a basic effect.
    /// </summary>
    public sealed class PrimitiveTriangleBatch
    {
        #region Fields

        /// <summary>
        /// Capacity in vertices. DrawTriangle flushes when three more vertices would reach this
        /// count, so a single draw call holds at most 5997 vertices, or 1999 triangles.
        /// </summary>
        private const int BUFFER_SIZE = 6000;

        private readonly BasicEffect basicEffect;
        private readonly GraphicsDevice graphicsDevice;

        /// <summary>
        /// Reused for every batch. Entries past vertexCount hold stale data from earlier flushes
        /// and are never drawn.
        /// </summary>
        private readonly VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[BUFFER_SIZE];

        /// <summary>
        /// Number of filled entries in vertices. It stays a multiple of three because triangles are
        /// appended whole, and Flush resets it to zero.
        /// </summary>
        private int vertexCount;

        #endregion

        #region Properties
        
        public bool HasBegun
        {
            get
            {
                return hasBegun;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new PrimitiveTriangleBatch instance.
        /// </summary>
        /// <param name="graphicsDevice">GraphicsDevice that will be used to create the new instance.</param>
        public PrimitiveTriangleBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
                throw new ArgumentNullException("graphicsDevice");

            this.graphicsDevice = graphicsDevice;
            basicEffect = new BasicEffect(graphicsDevice);
            // Colors come from each vertex rather than from a single diffuse color on the effect.
            basicEffect.VertexColorEnabled = true;
        }

        #endregion

        #region Methods
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private bool hasBegun;

        private bool isDisposed;
        
        private void Dispose(bool disposing)
        {
            // The isDisposed flag makes repeated Dispose calls release the effect only once.
            if (!disposing || isDisposed)
                return;

            if (basicEffect != null)
                basicEffect.Dispose();

            isDisposed = true;
        }

        /// <summary>
        /// Begins a new rendering batch.
        /// </summary>
        public void Begin()
        {
            // The orthographic matrix goes in the view slot and identity in the projection slot.
            // The effect combines them, so positions are read as viewport pixels with the origin
            // at the top left and y growing downward.
            Begin(Matrix.CreateOrthographicOffCenter(
                0, graphicsDevice.Viewport.Width,
                graphicsDevice.Viewport.Height, 0,
                0, 1), Matrix.Identity, null);
        }

        /// <summary>
        /// Begins a new rendering batch.
        /// </summary>
        /// <param name="view">Custom view matrix.</param>
        /// <param name="projection">Custom projecton matrix.</param>
        public void Begin(Matrix view, Matrix projection)
        {
            Begin(view, projection, null);
        }

        /// <summary>
        /// Begins a new rendering batch.
        /// </summary>
        /// <param name="view">Custom view matrix.</param>
        /// <param name="projection">Custom projecton matrix.</param>
        /// <param name="texture">Custom texture to use during rendering.</param>
        public void Begin(Matrix view, Matrix projection, Texture2D texture)
        {
            if (hasBegun)
                throw new InvalidOperationException("End must be called before Begin can be called again.");

            basicEffect.Projection = projection;
            basicEffect.View = view;
            basicEffect.Texture = texture;
            // Texturing is switched on only when a texture is given. The overloads without texture
            // coordinates supply Vector2.Zero for all three corners, which would sample a single
            // texel if a texture were set.
            basicEffect.TextureEnabled = (texture != null);

            // The pass is applied once here, so every Flush until End draws with these matrices
            // and this texture.
            basicEffect.CurrentTechnique.Passes[0].Apply();

            hasBegun = true;
        }

        /// <summary>
        /// Adds triangle
        /// </summary>
        public void DrawTriangle(Vector3 p1, Vector3 p2, Vector3 p3, Color color)
        {
            // Texture coordinates are zero and only matter if Begin was given a texture.
            DrawTriangle(p1, Vector2.Zero, p2, Vector2.Zero, p3, Vector2.Zero, color);
        }

        /// <summary>
        /// Adds triangle
        /// </summary>
        public void DrawTriangle(Triangle triangle, Color color)
        {
            DrawTriangle(
                triangle.P1, Vector2.Zero,
                triangle.P2, Vector2.Zero,
                triangle.P3, Vector2.Zero, color);
        }

        /// <summary>
        /// Adds triangle
        /// </summary>
        public void DrawTriangle(Vector3 p1, Vector2 t1, Vector3 p2, Vector2 t2, Vector3 p3, Vector2 t3, Color color)
        {
            if (hasBegun == false)
                throw new InvalidOperationException("Begin must be called before DrawTriangle can be called.");

            // Example: with 5997 vertices stored, 5997 + 3 = 6000 reaches the limit, so the stored
            // 1999 triangles are drawn and the new triangle starts at index 0.
            if (vertexCount + 3 >= vertices.Length)
                Flush();

            vertices[vertexCount].Position = p1;
            vertices[vertexCount].Color = color;
            vertices[vertexCount].TextureCoordinate = t1;
            ++vertexCount;

            vertices[vertexCount].Position = p2;
            vertices[vertexCount].Color = color;
            vertices[vertexCount].TextureCoordinate = t2;
            ++vertexCount;

            vertices[vertexCount].Position = p3;
            vertices[vertexCount].Color = color;
            vertices[vertexCount].TextureCoordinate = t3;
            ++vertexCount;
        }

        /// <summary>
        /// Ends a rendering batch.
        /// </summary>
        public void End()
        {
            if (!hasBegun)
                throw new InvalidOperationException("Begin must be called before End can be called.");

            // Flush requires hasBegun, so the remaining vertices are drawn before the flag is
            // cleared.
            Flush();

            hasBegun = false;
        }

        private void Flush()
        {
            if (!hasBegun)
                throw new InvalidOperationException("Begin must be called before Flush can be called.");

            // An empty batch issues no draw call, so End right after Begin does nothing on the
            // device.
            if (vertexCount == 0)
                return;

            // Draws straight from the array. vertexCount / 3 is the triangle count, so 12 vertices
            // give 4 triangles.
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertexCount / 3);

            vertexCount = 0;
        }
        #endregion
    }
}
