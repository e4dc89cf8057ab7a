/*
 * Model for the opening sequence with one Back item, whose selection goes to the main menu; its
 * view and its control both call Select.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class OpeningScreen : MenuScreenBase
    {
        public OpeningScreen(IModelFacade facade) : base(facade)
        {
            var back = new MenuItem("Back", true);
            back.Selected += Back_Selected;
            this.AddItem(back);
        }

        void Back_Selected(object sender, EventArgs e)
        {
            Facade.GoToMainMenuScreen();
        }
    }
}
