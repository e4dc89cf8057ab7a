/*
 * Declares an AI engine that is advanced through Update with a GameTime.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.NPC
{
    public interface IAIEngine
    {
        void Update(GameTime gameTime);
    }
}
