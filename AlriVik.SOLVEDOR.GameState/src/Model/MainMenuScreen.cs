/*
 * Builds the five-entry top-level menu in the constructor, wiring each entry's Selected event to a
 * handler that makes one facade navigation call; the class keeps no state of its own beyond what
 * the base menu holds.
 */
using System;
namespace AlriVik.SOLVEDOR.GameState.Model
{
	/// <summary>
	/// Top-level menu. Items appear in the order they are added, and each one leads to another
	/// screen through the facade.
	/// </summary>
	internal sealed class MainMenuScreen : MenuScreenBase
	{
		#region Initialize

		public MainMenuScreen(IModelFacade facade)
			: base(facade)
		{
			// One local is reused for every entry, since each item is handed to AddItem before it
			// is reassigned.
			MenuItem menuItem;

			menuItem = new MenuItem("Play Game");
			menuItem.Selected += new EventHandler(PlayGame_Selected);
			AddItem(menuItem);

			menuItem = new MenuItem("Level Editor");
			menuItem.Selected += new EventHandler(LevelEditor_Selected);
			AddItem(menuItem);

			// Options is added before Credits, so it is listed above Credits even though its
			// handler is declared after it.
			menuItem = new MenuItem("Options");
			menuItem.Selected += new EventHandler(Options_Selected);
			AddItem(menuItem);
			
			menuItem = new MenuItem("Credits");
			menuItem.Selected += new EventHandler(Credits_Selected);
			AddItem(menuItem);

			menuItem = new MenuItem("Quit");
			menuItem.Selected += new EventHandler(Quit_Selected);
			AddItem(menuItem);
		}
		#endregion
		
		#region Handle input
		void PlayGame_Selected(object sender, EventArgs e)
		{
			Facade.GoToLevelSelectorScreen();
		}

		void LevelEditor_Selected(object sender, EventArgs e)
		{
			Facade.GoToLevelEditorMenuScreen();
		}

		void Credits_Selected(object sender, EventArgs e)
		{
			Facade.GoToCreditsScreen();
		}

		void Options_Selected(object sender, EventArgs e)
		{
			Facade.GoToOptionsScreen();
		}

		void Quit_Selected(object sender, EventArgs e)
		{
			// Opens the quit screen instead of exiting, so leaving the game is decided there.
			Facade.GoToQuitScreen();
		}
        #endregion
    }
}
