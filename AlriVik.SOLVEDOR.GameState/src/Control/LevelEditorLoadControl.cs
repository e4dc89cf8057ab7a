/*
 * Drives the level editor load screen with the shared menu control behavior, adding no handling of
 * its own.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal class LevelEditorLoadControl : MenuControlBase<LevelEditorLoadScreen>
    {        
        public LevelEditorLoadControl(IControlFacade facade, LevelEditorLoadScreen model)
            : base(facade, model)
        {
        }
    }
}
