/*
 * Builds the options menu with three items, each wired at construction to a handler that forwards
 * to the model facade: toggling full screen, opening the audio settings screen, or going to the
 * main menu.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class OptionsScreen : MenuScreenBase
    {
        public OptionsScreen(IModelFacade facade)
            : base(facade)
        {
            MenuItem fullScreen = new MenuItem("Full Screen", true);
            fullScreen.Selected += new EventHandler(FullScreen_Selected);
            AddItem(fullScreen);

            MenuItem audioSettings = new MenuItem("Audio Settings", true);
            audioSettings.Selected += new EventHandler(Audio_Selected);
            AddItem(audioSettings);

            MenuItem menuItem = new MenuItem("Back", true);
            menuItem.Selected += new EventHandler(Back_Selected);
            AddItem(menuItem);
        }

        /// <summary>
        /// Only toggles and does not navigate, so the options menu stays current.
        /// </summary>
        private void FullScreen_Selected(object sender, EventArgs e)
        {
            Facade.ToggleFullScreen();
        }

        private void Audio_Selected(object sender, EventArgs e)
        {
            Facade.GoToAudioScreen();
        }

        /// <summary>
        /// Always goes to the main menu, however the options screen was reached.
        /// </summary>
        private void Back_Selected(object sender, EventArgs e)
        {
            Facade.GoToMainMenuScreen();
        }
    }
}
