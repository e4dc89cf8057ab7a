/*
 * Ties the quit screen model to the shared menu control behaviour without adding any of its own.
 */
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.Control
{
	internal sealed class QuitControl : MenuControlBase<QuitScreen>
	{
		public QuitControl(IControlFacade facade, QuitScreen model)
			: base(facade, model)
		{
		}

	}
}
