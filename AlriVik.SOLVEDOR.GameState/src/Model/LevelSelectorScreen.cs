/*
 * Builds the level list shown to the player, unlocking levels in order from saved progress, with a
 * final Back row that returns to the main menu. Picking a level starts it by passing the row text
 * as the level name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriVik.SOLVEDOR.DataContracts.Progress;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    sealed class LevelSelectorScreen : MenuScreenBase
    {
        public LevelSelectorScreen(IModelFacade facade, IEnumerable<string> levels) : base(facade)
        {
            if (levels == null) throw new ArgumentNullException("levels");

            GameProgressData p = new GameProgressData();
            // Any failure while reading progress leaves the freshly constructed data in place.
            try { p = facade.GetSaveGameData(); }
            catch { }  // No save file? No big deal, just use empty GameProgress.
            
            // Each level is added before the check, so levels appear up to and including the first
            // uncompleted one; with A and B completed out of A, B, C, D, the menu lists A, B, C.
            foreach (string level in levels)
            {
                MenuItem item = new MenuItem(level, true);
                item.Selected += Item_Selected;
                AddItem(item);
                if (!p.CompletedLevels.Any(l => l.Name == level))
                    break;
            }
            
            MenuItem backItem = new MenuItem("Back", true);
            backItem.Selected += Back_Selected;
            AddItem(backItem);
        }

        private void Item_Selected(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            Facade.GoToGameScreen(item.Text);
        }

        private void Back_Selected(object sender, EventArgs e)
        {
            Facade.GoToMainMenuScreen();
        }
    }
}
