/*
 * Menu view for the options screen, titled "Options", with nothing added.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
	sealed class OptionsView : MenuViewBase<OptionsScreen>
	{
		public OptionsView(IViewFacade facade, OptionsScreen model) : base(facade, model, "Options") { }
	}
}
