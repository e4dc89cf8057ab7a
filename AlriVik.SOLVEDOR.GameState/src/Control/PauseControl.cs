/*
 * Gives the pause screen its menu control, with all behaviour coming from the generic menu base
 * class.
 */
namespace AlriVik.SOLVEDOR.GameState.Control
{
    using AlriVik.SOLVEDOR.GameState.Model;

    internal sealed class PauseControl : MenuControlBase<PauseScreen>
    {
        public PauseControl(IControlFacade facade, PauseScreen model)
            : base(facade, model)
        {
        }
    }
}
