/*
 * Builds the level editor menu of New Level, Load Level and Back, sending each choice to the model
 * facade. New Level builds a random name from an adjective, a noun and today's long date, makes it
 * unique against the saved custom level names, and opens the editor on an empty LevelData.
 */
using System;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.MapEditor;
using System.Collections.Generic;

namespace AlriVik.SOLVEDOR.GameState.Model
{
	class LevelEditorMenuScreen : MenuScreenBase
	{
		static readonly Random r = new Random();

		public LevelEditorMenuScreen(IModelFacade facade)
			: base(facade)
		{
			var NewLevel = new MenuItem("New Level", isSelectable: true);
			NewLevel.Selected += NewLevel_Selected;
			AddItem(NewLevel);

			var LoadLevel = new MenuItem("Load Level", isSelectable: true);
			LoadLevel.Selected += LoadLevel_Selected;
			AddItem(LoadLevel);

			var back = new MenuItem("Back", isSelectable: true);
			back.Selected += Quit_Selected;
			AddItem(back);
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool coveredByScreen)
		{
			base.Update(gameTime, coveredByScreen);
		}

		/// <summary>
		/// Accepts a name only if it is not null, empty or whitespace and has at most 20
		/// characters.
		/// </summary>
		bool IsValidLevel(string levelName)
		{
			if (string.IsNullOrWhiteSpace(levelName))
				return false;
			if (levelName.Length > 20)
				return false;
			return true;
		}

		void LoadLevel_Selected(object sender, EventArgs e)
		{
			Facade.GoToLevelEditorLoadScreen();
		}

		void MakeNewLevel(string levelName)
		{
			var hs = new HashSet<string>(Facade.GetCustomLevelNames());
			int tail = 1;
			string prelevelName = levelName;
			// Each suffix is added to the original name: if "Hot Dog (date)" exists it tries "Hot
			// Dog (date)001", then "002"; D3 pads to three digits and grows longer past 999.
			while (hs.Contains(levelName))
			{
				levelName = prelevelName + tail.ToString("D3");
				tail += 1;
			}

			var engine = new GameLevelEditor(levelName, new LevelData());
			Facade.GoToLevelEditorScreen(engine);
		}

		void NewLevel_Selected(object sender, EventArgs e)
		{
			var names1 = new String[] { "Dog", "Cat", "Lawn Mower", "Pizza", "Carrot", "Lettuce", "Turnip", "Ball", "Truck", "Dinosaur", "Mother-in-Law", "Lizard", "Crab", "Tuna", "Sponge" };
			var names2 = new String[] { "Hot", "Cold", "Hard", "Soft", "Cuddly", "Fuzzy", "Lazy", "Crazy", "Moldy", "Rampaging", "Promiscuous", "Evil", "Deadly", "Monsterous", "Annoying" };
			// Random name
			var levelName = names2[r.Next(names2.Length)] + " " + names1[r.Next(names1.Length)] + " (" + DateTime.Now.ToLongDateString() + ")";
			MakeNewLevel(levelName);
		}

		void Quit_Selected(object sender, EventArgs e)
		{
			Facade.GoToMainMenuScreen();
		}
	}
}
