/*
 * Menu view for the new-level screen, titled "New Level", with base-class behaviour only.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    sealed class LevelEditorNewView : MenuViewBase<LevelEditorNewScreen>
    {
        public LevelEditorNewView(IViewFacade facade, LevelEditorNewScreen model) : base(facade, model, "New Level") { }
    }
}
