/*
 * Popup view for the pause screen, adding only the title "Pause" to its base.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class PauseView : PopupViewBase<PauseScreen>
    {
       
        public PauseView(IViewFacade facade, PauseScreen model)
            : base(facade, model, "Pause")
        { }
    }
}
