/*
 * A popup titled "Audio" over its InGameAudioScreen model; Draw defers to the popup base, which
 * dims the screen first.
 */
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class InGameAudioView : PopupViewBase<InGameAudioScreen>
	{
		public InGameAudioView(IViewFacade facade, InGameAudioScreen model)
			: base(facade, model, "Audio")
		{
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
		}

	}
}
