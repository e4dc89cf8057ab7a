using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState.View
{
    /// <summary>
    /// View for the new-level editor menu, titled "New Level".
    /// </summary>
    sealed class LevelEditorNewView : MenuViewBase<LevelEditorNewScreen>
    {
        public LevelEditorNewView(IViewFacade facade, LevelEditorNewScreen model) : base(facade, model, "New Level") { }
    }
}
