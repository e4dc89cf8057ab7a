/*
 * Binds the keyboard menu handling of MenuControlBase to a LevelSelectorScreen model; this sealed
 * class adds no behaviour itself.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal sealed class LevelSelectorControl : MenuControlBase<LevelSelectorScreen>
    {
        public LevelSelectorControl(IControlFacade facade, Model.LevelSelectorScreen model)
            : base(facade, model)
        {

        }
    }
}
