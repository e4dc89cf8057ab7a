/*
 * Menu screen holding a single Back item; selecting it asks the facade to switch to the main menu
 * screen.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class CreditsScreen : MenuScreenBase
    {
        public CreditsScreen(IModelFacade facade)
            : base(facade)
        {
            var back = new MenuItem("Back", true);
            back.Selected += Back_Selected;
            this.AddItem(back);
        }

        void Back_Selected(object sender, EventArgs e)
        {
            this.Facade.GoToMainMenuScreen();
        }
    }
}
