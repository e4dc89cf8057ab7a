/*
 * Gives the level completed screen its menu control, with all behaviour coming from the generic
 * menu base class.
 */
namespace AlriVik.SOLVEDOR.GameState.Control
{
    using AlriVik.SOLVEDOR.GameState.Model;

    internal sealed class LevelCompletedControl : MenuControlBase<LevelCompletedScreen>
    {
        public LevelCompletedControl(IControlFacade facade, LevelCompletedScreen model)
            : base(facade, model)
        {
        }
    }
}
