/*
 * Stores custom levels by name: lists the stored names, and creates, reads, updates and deletes
 * the level data for each name.
 */
namespace AlriVik.SOLVEDOR.GameState.DAL
{
    using System.Collections.Generic;
    using AlriVik.SOLVEDOR.DataContracts;

    internal interface ICustomLevelDAL
    {
        IEnumerable<string> GetLevelsNames();

        void Create(string levelName, LevelData levelData);

        LevelData Read(string levelName);

        void Update(string levelName, LevelData levelData);

        void Delete(string levelName);
    }
}
