/*
 * Saved plant state: its type as an integer, produce stopwatch ticks and a produce hour reduction.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class PlantConditionSavedata : Savedata
    {
        public int plantType;
        public long produceStopwatchTicks;
        public int reduceProduceHour;
    }
}
