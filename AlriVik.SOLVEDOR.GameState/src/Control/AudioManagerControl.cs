/*
 * Turns Right and Left key presses into Increase and Decrease calls on the audio screen model
 * while the screen is uncovered, then runs the shared menu control update.
 */
using Microsoft.Xna.Framework.Input;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal sealed class AudioManagerControl : MenuControlBase<AudioScreen>
    {
        public AudioManagerControl(IControlFacade facade, AudioScreen model)
            : base(facade, model)
        {
            
        }

        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            if (coveredByScreen)
            {
                // Returning early also skips the base update, so a covered screen handles no input
                // at all.
                return;
            }

            // Right is checked first, so pressing both keys in one frame only increases.
            if (Facade.IsKeyPressed(Keys.Right))
            {
                Model.Increase();
            }
            else if (Facade.IsKeyPressed(Keys.Left))
            {
                Model.Decrease();
            }

            base.Update(gameTime, coveredByScreen);
        }
    }
}
