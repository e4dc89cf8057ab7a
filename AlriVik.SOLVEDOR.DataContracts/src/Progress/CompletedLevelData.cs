/*
 * Records one finished level: its name, how long it took and when it was finished.
 */
using System;

namespace AlriVik.SOLVEDOR.DataContracts.Progress
{
    public sealed class CompletedLevelData
    {
        public string Name { get; set; }
        public TimeSpan TimeToComplete { get; set; }
        public DateTime TimeCompleted { get; set; }
    }
}
