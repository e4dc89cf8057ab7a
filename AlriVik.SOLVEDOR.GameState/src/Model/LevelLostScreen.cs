/*
 * Menu model shown after a level is lost. It offers Replay, which restarts the same level by its
 * stored name, and Main Menu.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class LevelLostScreen : MenuScreenBase
    {
        readonly string levelName;

        public string LevelName
        {
            get { return this.levelName; }
        }

        public LevelLostScreen(IModelFacade facade, string levelName) : base(facade)
        {
            // The name must be non-null because Replay later passes it to GoToGameScreen.
            if (levelName == null)
                throw new ArgumentNullException("levelName");

            this.levelName = levelName;

            // Replay comes first and Main Menu second, in the order the items are added.
            var replay = new MenuItem("Replay", true);
            replay.Selected += Replay_Selected;
            this.AddItem(replay);

            var mainMenu = new MenuItem("Main Menu", true);
            mainMenu.Selected += MainMenu_Selected;
            this.AddItem(mainMenu);
        }

        void Replay_Selected(object sender, EventArgs e)
        {
            Facade.GoToGameScreen(this.levelName);
        }

        void MainMenu_Selected(object sender, EventArgs e)
        {
            Facade.GoToMainMenuScreen();
        }
    }
}
