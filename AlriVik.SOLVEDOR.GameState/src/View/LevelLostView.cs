/*
 * Menu view for the level-lost screen, titled "Level Lost"; the base does the drawing.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class LevelLostView : MenuViewBase<LevelLostScreen>
    {

        public LevelLostView(IViewFacade facade, LevelLostScreen model)
            : base(facade, model, "Level Lost")
        { }
    }
}
