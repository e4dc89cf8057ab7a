/*
 * Menu view for the level completed screen, drawn by the shared menu view under the title "Level
 * Complete".
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
	sealed class LevelCompletedView : MenuViewBase<LevelCompletedScreen>
	{
		public LevelCompletedView(IViewFacade facade, LevelCompletedScreen model) : base(facade, model, "Level Complete") { }
	}
}
