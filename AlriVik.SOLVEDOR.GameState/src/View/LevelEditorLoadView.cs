/*
 * Menu view for the level editor's load screen, drawn under the title "Load Level".
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class LevelEditorLoadView : MenuViewBase<LevelEditorLoadScreen>
    {
        public LevelEditorLoadView(IViewFacade facade, LevelEditorLoadScreen model) : base(facade, model, "Load Level")
        { }
    }
}
