/*
 * Routes keyboard input for the in-game audio screen: while no other screen covers it, a Right
 * press calls the model's Increase and a Left press its Decrease, and then the base menu handling
 * runs.
 */
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal sealed class InGameAudioControl : MenuControlBase<InGameAudioScreen>
    {
        public InGameAudioControl(IControlFacade facade, InGameAudioScreen model) : base(facade, model) { }
        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            if (coveredByScreen)
                return;

            if (Facade.IsKeyPressed(Keys.Right))
                Model.Increase();
            else if(Facade.IsKeyPressed(Keys.Left))
                Model.Decrease();

            base.Update(gameTime, coveredByScreen);
        }
    }
        
}
