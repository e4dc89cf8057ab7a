/*
 * Builds a game engine for a level, exposing the internal GameEngine only as IGameEngine.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
	using AlriVik.SOLVEDOR.DataContracts;
    using AlriVik.SOLVEDOR.GameCore.Internal;

	public static class GameCoreFactory
	{
		public static IGameEngine CreateEngine(LevelData levelData)
		{
			return new GameEngine(levelData);
		}
	}
}
