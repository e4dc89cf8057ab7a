/*
 * Pause menu over a running level offering resume, restart and a return to the main menu, each
 * handled through the facade with the level name it was given.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    sealed class PauseScreen : MenuScreenBase
    {
        private readonly string levelName;

        public PauseScreen(IModelFacade facade, string levelName) : base(facade)
        {
            if (levelName == null) throw new ArgumentNullException("levelName");
            
            this.levelName = levelName;

            MenuItem resumeItem = new MenuItem("Resume", true);
            resumeItem.Selected += Resume_Selected;
            AddItem(resumeItem);

            MenuItem restartItem = new MenuItem("Restart", true);
            restartItem.Selected += Restart_Selected;
            AddItem(restartItem);

            MenuItem exitItem = new MenuItem("Back to Main Menu", true);
            exitItem.Selected += Quit_Selected;
            AddItem(exitItem);
        }
		
		private void Resume_Selected(object sender, EventArgs e)
        {
            Sound s = Sound.Instance;
            s.ResumeGameMusic();
            // Music resumes first, then removing this screen uncovers the game screen so its
            // updates continue.
            Facade.RemoveScreen(this);
        }

        private void Restart_Selected(object sender, EventArgs e)
        {
            Sound s = Sound.Instance;
            // Music is stopped rather than resumed before the level is loaded again by name.
            s.StopGameMusic();
            Facade.GoToGameScreen(levelName);
        }

        private void Quit_Selected(object sender, EventArgs e)
        {
            Facade.GoToMainMenuScreen();
        }
    }
}
