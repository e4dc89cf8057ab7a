/*
 * Confirmation menu with Yes and No items: Yes asks the facade to quit the game, and No asks it to
 * remove this screen. Yes is added first, so if it is focusable it takes the initial focus.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class QuitScreen : MenuScreenBase
    {
        public QuitScreen(IModelFacade facade)
            : base(facade)
        {
            var yes = new MenuItem("Yes", true);
            yes.Selected += Yes_Selected;
            this.AddItem(yes);

            var no = new MenuItem("No", true);
            no.Selected += No_Selected;
            this.AddItem(no);
        }

        void Yes_Selected(object sender, EventArgs e)
        {
            this.Facade.QuitGame();
        }

        void No_Selected(object sender, EventArgs e)
        {
            // Exit this screen.
            this.Facade.RemoveScreen(this);
        }
    }
}
