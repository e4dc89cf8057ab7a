/*
 * Binds the keyboard menu handling of MenuControlBase to a LevelEditorNewScreen model and adds no
 * behaviour of its own.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal class LevelEditorNewControl : MenuControlBase<LevelEditorNewScreen>
    {
        public LevelEditorNewControl(IControlFacade facade, Model.LevelEditorNewScreen model)
            : base(facade, model)
        {

        }
    }
}
