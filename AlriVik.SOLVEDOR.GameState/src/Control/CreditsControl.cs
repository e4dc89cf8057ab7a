/*
 * Handles input for the credits menu: while the screen is uncovered, Escape calls the model's
 * Select before the shared menu handling runs, and a covered screen skips both.
 */
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.GameState.Control
{
	sealed class CreditsControl : MenuControlBase<CreditsScreen>
	{
		public CreditsControl(IControlFacade facade, CreditsScreen model) : base(facade, model) { }

		public override void Update(GameTime gameTime, bool coveredByScreen)
		{
			if (coveredByScreen)
				return;

			if (base.Facade.IsKeyPressed(Keys.Escape))
				Model.Select();

			base.Update(gameTime, coveredByScreen);
		}
	}
}
