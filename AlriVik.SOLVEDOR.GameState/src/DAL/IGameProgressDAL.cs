/*
 * Creates, reads and updates game progress data, keyed by a username string.
 */
namespace AlriVik.SOLVEDOR.GameState.DAL
{
    using AlriVik.SOLVEDOR.DataContracts.Progress;

    internal interface IGameProgressDAL
    {
        void Create(string username, GameProgressData data);

        GameProgressData Get(string username);

        void Update(string username, GameProgressData data);
    }
}
