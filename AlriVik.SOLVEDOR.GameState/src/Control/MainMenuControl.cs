/*
 * Main menu input handling, supplied entirely by the generic menu control base.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    sealed class MainMenuControl : MenuControlBase<MainMenuScreen>
    {
        public MainMenuControl(IControlFacade facade, MainMenuScreen model) : base(facade, model) { }
    }
}
