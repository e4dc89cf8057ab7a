/*
 * Menu view for the level selector screen, drawn by its base under "Select a Level".
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class LevelSelectorView : MenuViewBase<LevelSelectorScreen>
    {
        public LevelSelectorView(IViewFacade facade, LevelSelectorScreen model)
            : base(facade, model, "Select a Level")
        { }
    }
}
