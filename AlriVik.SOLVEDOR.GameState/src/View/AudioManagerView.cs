/*
 * Shows the audio screen's menu under the title "Audio"; drawing is left entirely to the menu base
 * view.
 */
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameState.View
{
	sealed class AudioManagerView : MenuViewBase<AudioScreen>
	{
        public AudioManagerView(IViewFacade facade, AudioScreen model) : base(facade, model, "Audio") { }
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
		}
	}
}
