/*
 * Declares the two per-frame calls, Update and Draw, each receiving the frame's GameTime.
 */
using Microsoft.Xna.Framework;


namespace AlriVik.SOLVEDOR.Graphics
{
    public interface IGraphicsEngine
    {
        void Update(GameTime gameTime);
        void Draw(GameTime gameTime);
    }
}
