/*
 * Popup view for quit confirmation; the newline in the title splits the question over two lines.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class QuitView : PopupViewBase<QuitScreen>
    {
        public QuitView(IViewFacade facade, QuitScreen model)
            : base(facade, model, "Are you sure you\n   want to quit?")
        { }
    }
}
