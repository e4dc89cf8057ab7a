/*
 * Renders a wireframe view of the game state each frame, with no textures or lighting. Draw clears
 * the screen and builds a camera from the player's eye position and facing. It then sends the end
 * zone, collision triangles with their normals, gravity button surfaces, spiders and both ends of
 * each static portal through the line batch. Update does nothing, so all per-frame work happens in
 * Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.Framework.Graphics;

namespace AlriVik.SOLVEDOR.Graphics
{
    public sealed class SimpleGraphicsEngine : IGraphicsEngine
    {
        readonly GraphicsDevice device;
        readonly IGameEngine engine;

        readonly PrimitiveLineBatch lineBatch;
        readonly PrimitiveTriangleBatch triangleBatch;

        public SimpleGraphicsEngine(IGameEngine gameEngine, GraphicsDevice graphicsDevice)
        {
            this.engine = gameEngine;
            this.device = graphicsDevice;

            this.lineBatch = new PrimitiveLineBatch(graphicsDevice);
            this.triangleBatch = new PrimitiveTriangleBatch(graphicsDevice);
        }

        public void Update(GameTime gameTime)
        {

        }

        public void Draw(GameTime gameTime)
        {
            device.Clear(Color.DarkGray);
            

            // The camera looks from the eye one step along Forward, and its up vector is the
            // negated Down, so the view rolls with whichever way the player's Down points.
            Matrix view = Matrix.CreateLookAt(engine.Player.EyePosition, engine.Player.EyePosition + engine.Player.Forward, -engine.Player.Down);
            

            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 0.1f, 1000.0f);
            
            {
                lineBatch.Begin(view, projection);
                lineBatch.DrawBox(engine.EndZone, Color.White);
                lineBatch.End();
            }
            

            // Depth testing is off from here on, so every line below draws regardless of what lies
            // in front of it; the end zone box was drawn before these states were set.
            device.DepthStencilState = DepthStencilState.None;
            device.BlendState = BlendState.Opaque;
            device.RasterizerState = RasterizerState.CullNone;

            lineBatch.Begin(view, projection);
            foreach (ICollisionTriangle tri in engine.CollisionTriangles)
            {
                lineBatch.DrawTriangle(tri.P1, tri.P2, tri.P3, Color.Black);
                // A line from the triangle's center to center plus NormalizedNormal() shows which
                // way the face points; the next line repeats it from P1.
                lineBatch.DrawLine(tri.Points.NormalizedNormal() + tri.Points.Center(), tri.Points.Center(), Color.Black);
                lineBatch.DrawLine(tri.Points.NormalizedNormal() + tri.P1, tri.P1, Color.Black);
            }
            foreach (IGravityButton grav in engine.GravityButtons)
            {
                lineBatch.DrawQuad(grav.Surface, Color.Black);
            }

            foreach (ISpider spd in engine.Spiders)
            {
                // With XNA's row-vector order the scale applies first, doubling the box along its
                // own Z; Rotation then orients it and the translation moves it to Position.
                lineBatch.DrawBox(Matrix.CreateScale(new Vector3(1.0f, 1.0f, 2.0f)) * spd.Rotation * Matrix.CreateTranslation(spd.Position), Color.Black);
            }

            foreach (IStaticPortal prt in engine.StaticPortals)
            {
                lineBatch.DrawQuad(prt.PortalEnd1.Surface, Color.White);
                lineBatch.DrawQuad(prt.PortalEnd2.Surface, Color.White);
            }
            lineBatch.End();
        }
    }
}
