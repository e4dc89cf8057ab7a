/*
 * Offers to create a level under a random name that is not already in use. Create opens the editor
 * on empty level data, and Cancel returns to the level editor menu.
 */
using System;
using System.Collections.Generic;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.MapEditor;

namespace AlriVik.SOLVEDOR.GameState.Model
{
	internal sealed class LevelEditorNewScreen : MenuScreenBase
	{
		/// <summary>
		/// A fixed seed, shared by all instances, gives the same sequence of names on every run.
		/// </summary>
		private static readonly Random r = new Random(1);
		string name;

		public string Name
		{
			get { return name; }
		}

		#region Initialize
		public LevelEditorNewScreen(IModelFacade facade)
			: base(facade)
		{
			name = GenerateUniqueLevelName();

			MenuItem menuItem;

			menuItem = new MenuItem("Create \"" + name + "\"");
			menuItem.Selected += new EventHandler(Ok_Selected);
			AddItem(menuItem);

			menuItem = new MenuItem("Cancel");
			menuItem.Selected += new EventHandler(Cancel_Selected);
			AddItem(menuItem);
		}

		private string GenerateUniqueLevelName()
		{
			var existingNameSet = new HashSet<string>(Facade.GetCustomLevelNames());

			string foundName;

			// Draws four digits, such as "Level 0427", and draws again while the name matches an
			// existing custom level.
			do
			{
				int i1 = r.Next(10);
				int i2 = r.Next(10);
				int i3 = r.Next(10);
				int i4 = r.Next(10);

				foundName = "Level " + i1 + i2 + i3 + i4;
			} while (existingNameSet.Contains(foundName));
			return foundName;
		}

		void Ok_Selected(object sender, EventArgs e)
		{
			// The editor starts from a new, empty LevelData under the name shown in the menu.
			var levelEditor = new GameLevelEditor(name, new LevelData());
			Facade.GoToLevelEditorScreen(levelEditor); ;
		}

		void Cancel_Selected(object sender, EventArgs e)
		{
			Facade.GoToLevelEditorMenuScreen();
		}
		#endregion
	}
}
