/*
 * Defines a HUD element that receives the view facade and the game screen model in Initialize, and
 * is then updated and drawn with the game time.
 */
namespace AlriVik.SOLVEDOR.GameState.View.HUD
{
    using AlriVik.SOLVEDOR.GameState.Model;
    using Microsoft.Xna.Framework;

    interface IHUDObject
    {
        void Initialize(IViewFacade Facade, GameScreen Model);

        void Update(GameTime gameTime);

        void Draw(GameTime gameTime);
    }
}
