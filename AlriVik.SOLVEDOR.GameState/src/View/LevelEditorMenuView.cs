/*
 * Shows the level editor menu through the shared menu view, titled "Level Editor".
 */
namespace AlriVik.SOLVEDOR.GameState.View
{
    using Model;

    internal sealed class LevelEditorMenuView : MenuViewBase<LevelEditorMenuScreen>
    {
        public LevelEditorMenuView(IViewFacade facade, LevelEditorMenuScreen model)
            : base(facade, model, "Level Editor")
        {            
        }
    }
}
