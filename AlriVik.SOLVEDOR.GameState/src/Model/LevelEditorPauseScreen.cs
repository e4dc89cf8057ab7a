/*
 * Pause menu over the level editor: Resume removes this screen, Play test hands the stored editor
 * to the playtest screen, Save writes the editor's current level data under its name, and Back
 * goes to the editor menu.
 */
using System;
using AlriVik.SOLVEDOR.MapEditor;

namespace AlriVik.SOLVEDOR.GameState.Model
{
	class LevelEditorPauseScreen : MenuScreenBase
	{
		readonly GameLevelEditor levelEditor;

		public LevelEditorPauseScreen(IModelFacade facade, GameLevelEditor levelEditor) : base(facade)
		{
			// Play test and Save both use the editor, so a null one is rejected here.
			if (levelEditor == null) throw new ArgumentNullException("levelEditor");

			this.levelEditor = levelEditor;

			var resume = new MenuItem("Resume", isSelectable: true);
			resume.Selected += Resume_Selected;
			AddItem(resume);

			var play = new MenuItem("Play test", isSelectable: true);
			play.Selected += Play_Selected;
			AddItem(play);

			var save = new MenuItem("Save", isSelectable: true);
			save.Selected += Save_Selected;
			AddItem(save);

			var back = new MenuItem("Back", isSelectable: true);
			back.Selected += Quit_Selected;
			AddItem(back);
		}

		void Resume_Selected(object sender, EventArgs e)
		{
			Facade.RemoveScreen(this);
		}

		void Play_Selected(object sender, EventArgs e)
		{
			Facade.GoToLevelEditorPlayScreen(levelEditor);
		}

		void Save_Selected(object sender, EventArgs e)
		{
			// The menu stays open, and the item tells whether the level was saved.
			try
			{
				// Success sets the label back to "Save", so an earlier "Save failed" is cleared;
				// any exception sets the failure label.
				Facade.UpdateCustomLevel(levelEditor.LevelName, levelEditor.GetLevelData());
				((MenuItem)sender).Text = "Save";
			}
			catch (Exception) { ((MenuItem)sender).Text = "Save failed"; }
		}

		void Quit_Selected(object sender, EventArgs e)
		{
			// Leaves for the editor menu without calling save.
			Facade.GoToLevelEditorMenuScreen();
		}
	}
}
