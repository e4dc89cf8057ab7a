/*
 * Shows the level editor's pause screen through the popup base with the title "Pause".
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class LevelEditorPauseView : PopupViewBase<LevelEditorPauseScreen>
    {
        public LevelEditorPauseView(IViewFacade facade, LevelEditorPauseScreen model)
            : base(facade, model, "Pause")
        { }
    }
}
