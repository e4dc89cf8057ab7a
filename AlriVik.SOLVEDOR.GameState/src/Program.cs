using System;
using AlriVik.SOLVEDOR.Framework.Input;

namespace AlriVik.SOLVEDOR.GameState
{
#if WINDOWS || XBOX

	static class Program
	{
		#region Entry point
		/// <summary>
		/// The main entry point for the application.
		/// </summary>

		[STAThread]
		static void Main(string[] args)
		{
			using (GameStateManager g = new GameStateManager(new InputService()))
				g.Run();
		}

		#endregion
	}
#endif
}
