/*
 * Gives the options screen its menu control, with all behaviour coming from the generic menu base
 * class.
 */
namespace AlriVik.SOLVEDOR.GameState.Control
{
    using AlriVik.SOLVEDOR.GameState.Model;

    internal sealed class OptionsControl : MenuControlBase<OptionsScreen>
    {
        public OptionsControl(IControlFacade facade, OptionsScreen model)
            : base(facade, model)
        {
        }
    }
}
