/*
 * Keeps the list of completed levels; the constructor creates the list empty.
 */
using System.Collections.Generic;

namespace AlriVik.SOLVEDOR.DataContracts.Progress
{
    public sealed class GameProgressData
    {
        public List<CompletedLevelData> CompletedLevels { get; set; }

        public GameProgressData()
        {
            CompletedLevels = new List<CompletedLevelData>();
        }
    }
}
