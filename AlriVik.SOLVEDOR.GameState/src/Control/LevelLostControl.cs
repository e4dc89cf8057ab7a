/*
 * Drives the level-lost screen with the base menu input handling alone and adds no behavior of its
 * own.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal sealed class LevelLostControl : MenuControlBase<LevelLostScreen>
    {
     
        public LevelLostControl(IControlFacade facade, LevelLostScreen model)
            : base(facade, model)
        { }
        
    }
}
