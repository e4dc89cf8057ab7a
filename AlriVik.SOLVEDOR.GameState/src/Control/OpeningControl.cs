/*
 * Lets the player skip the opening sequence: while the screen is uncovered, Escape calls the
 * model's Select, the same call OpeningView makes when the sequence runs out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal sealed class OpeningControl : MenuControlBase<OpeningScreen>
    {
        public OpeningControl(IControlFacade facade, OpeningScreen model)
            : base(facade, model)
        {
        }

        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            // Returning here also skips the base update, so a covered screen takes no input.
            if (coveredByScreen)
                return;

            if (Facade.IsKeyPressed(Keys.Escape))
            {
                Model.Select();
            }

            base.Update(gameTime, coveredByScreen);
        }
    }
}
