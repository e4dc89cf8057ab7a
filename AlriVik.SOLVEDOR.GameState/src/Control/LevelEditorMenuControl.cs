/*
 * Gives the level editor menu screen the shared menu input handling of its base and adds nothing
 * to it.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal class LevelEditorMenuControl : MenuControlBase<LevelEditorMenuScreen>
    {
        public LevelEditorMenuControl(IControlFacade facade, LevelEditorMenuScreen model) : base(facade, model)
        {
            
        }
    }
        
}
