/*
 * Pause menu during an editor playtest: Resume Playtest removes this screen, and Back to Editor
 * reopens the editor screen with the same GameLevelEditor that was passed in.
 */
using System;
using AlriVik.SOLVEDOR.MapEditor;

namespace AlriVik.SOLVEDOR.GameState.Model
{
	class LevelEditorPlayPauseScreen : MenuScreenBase
	{
		readonly GameLevelEditor levelEditor;

		public LevelEditorPlayPauseScreen(IModelFacade facade, GameLevelEditor levelEditor) : base(facade)
		{
			// Throws on a null editor, which Back to Editor needs.
			if (levelEditor == null) throw new ArgumentNullException("levelEditor");

			this.levelEditor = levelEditor;

			var resume = new MenuItem("Resume Playtest", isSelectable: true);
			resume.Selected += Resume_Selected;
			AddItem(resume);

			var back = new MenuItem("Back to Editor", isSelectable: true);
			back.Selected += BackToEditor_Selected;
			AddItem(back);
		}

		void Resume_Selected(object sender, EventArgs e)
		{
			Facade.RemoveScreen(this);
		}

		void BackToEditor_Selected(object sender, EventArgs e)
		{
			Facade.GoToLevelEditorScreen(levelEditor);
		}
	}
}
