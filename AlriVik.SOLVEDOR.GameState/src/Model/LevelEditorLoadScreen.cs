/*
 * Lists each custom level as a bracketed menu entry, followed by Back. Picking an entry loads that
 * level's data and opens the editor on it. Back returns to the level editor menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlriVik.SOLVEDOR.GameState.Model
{
	internal sealed class LevelEditorLoadScreen : MenuScreenBase
	{
		public LevelEditorLoadScreen(IModelFacade facade)
			: base(facade)
		{
			List<string> customLevelNames = facade.GetCustomLevelNames().ToList();
			MenuItem menuItem;
			foreach (string customLevelName in customLevelNames)
			{
				menuItem = new MenuItem(string.Format("[{0}]", customLevelName));
				menuItem.Selected += new EventHandler(Item_Selected);
				AddItem(menuItem);
			}

			menuItem = new MenuItem("Back");
			menuItem.Selected += new EventHandler(Back_Selected);
			AddItem(menuItem);
		}
		private void Item_Selected(object sender, EventArgs e)
		{
			string menuItemText = ((MenuItem)sender).Text;
			// Drops the first and last characters, which are the brackets added in the
			// constructor, so "[Cave]" becomes "Cave".
			string levelName = menuItemText.Substring(1, menuItemText.Length - 2);

			DataContracts.LevelData levelContent;
			try
			{
				levelContent = Facade.LoadCustomLevel(levelName);
			}
			catch
			{
				// If loading throws any exception, the screen stays as it is and the error is not
				// shown.
				return;
			}
			MapEditor.GameLevelEditor editor = new MapEditor.GameLevelEditor(levelName, levelContent);
			Facade.GoToLevelEditorScreen(editor);
		}

		private void Back_Selected(object sender, System.EventArgs e)
		{
			Facade.GoToLevelEditorMenuScreen();
		}
	}
}
