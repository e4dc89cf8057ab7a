/*
 * Gives the editor pause menu the shared menu input handling with no additions.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
	class LevelEditorPauseControl : MenuControlBase<LevelEditorPauseScreen>
	{
		public LevelEditorPauseControl(IControlFacade facade, LevelEditorPauseScreen model)
			: base(facade, model)
		{

		}
	}
}
