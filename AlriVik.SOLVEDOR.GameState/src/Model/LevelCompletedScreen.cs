/*
 * Menu model shown after a level is won. Its constructor first records the level in the saved
 * progress and then builds the menu: Continue when the facade reports a next level, otherwise
 * Credits, followed by Replay and Main Menu. The level name is kept so that Continue and Replay
 * can reach the next level or the same one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AlriVik.SOLVEDOR.DataContracts.Progress;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class LevelCompletedScreen : MenuScreenBase
    {
        readonly string levelName;

        public string LevelName
        {
            get { return this.levelName; }
        }

        public LevelCompletedScreen(IModelFacade facade, string levelName)
            : base(facade)
        {
            // Rejects a null name before any progress is read or saved.
            if (levelName == null)
                throw new ArgumentNullException("levelName");

            // See if the level is already saved. If not, save it

            GameProgressData progressData = new GameProgressData();
            bool progressRead = true;
            try
            {
                // No save file yet leaves an empty progress object; after any other failure while
                // reading nothing is saved, so the stored progress is kept.
                progressData = facade.GetSaveGameData();
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch
            {
                progressRead = false;
            }

            // progressRead is still true after a missing file, so this level becomes the first
            // entry saved.
            List<CompletedLevelData> completedLevels = progressData.CompletedLevels;
            // Names compare with case-sensitive ordinal equality, and a name already in the list
            // causes no write.
            if (progressRead && completedLevels.All(p => p.Name != levelName))
            {
                // Any exception from adding or saving is swallowed, so the menu is still built.
                try
                {
                    progressData.CompletedLevels.Add(new CompletedLevelData
                    {
                        Name = levelName
                    });

                    facade.UpdateSaveGameData(progressData);
                }
                catch
                {
                }
            }


            this.levelName = levelName;

            // The first item, Continue or Credits, depends on whether another level follows this
            // one.
            if (facade.NextLevelExists(levelName))
            {
                var resume = new MenuItem("Continue", true);
                resume.Selected += this.NextLevel_Selected;
                this.AddItem(resume);
            }
            else
            {
                var credit = new MenuItem("Credits", true);
                credit.Selected += this.Credits_Selected;
                this.AddItem(credit);
            }

            var replay = new MenuItem("Replay", true);
            replay.Selected += Replay_Selected;
            this.AddItem(replay);

            var mainMenu = new MenuItem("Main Menu", true);
            mainMenu.Selected += MainMenu_Selected;
            this.AddItem(mainMenu);
        }

        void Credits_Selected(object sender, EventArgs e)
        {
            Facade.GoToCreditsScreen();
        }

        void NextLevel_Selected(object sender, EventArgs e)
        {
            Facade.GoToLevelAfter(levelName);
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
