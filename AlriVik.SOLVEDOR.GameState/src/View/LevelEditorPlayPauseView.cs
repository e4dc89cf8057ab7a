/*
 * Shows the pause popup for a level played from the editor through the shared popup view, titled
 * "Pause".
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class LevelEditorPlayPauseView : PopupViewBase<LevelEditorPlayPauseScreen>
    {
        public LevelEditorPlayPauseView(IViewFacade facade, LevelEditorPlayPauseScreen model)
            : base(facade, model, "Pause")
        {            
        }
    }
}
