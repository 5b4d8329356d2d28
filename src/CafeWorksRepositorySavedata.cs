/*
 * Saved cafe work counters for orders, serves and cleans, each kept for today, for yesterday and
 * as a best value.
 */
using System;

namespace BRIMELIN
{
	[Serializable]
	public class CafeWorksRepositorySavedata : Savedata
	{
		public int todaysOrderCount;
		public int todaysServeCount;
		public int todaysCleanCount;
		public int yesterdaysOrderCount;
		public int yesterdaysServeCount;
		public int yesterdaysCleanCount;
		public int bestOrderCount;
		public int bestServeCount;
		public int bestCleanCount;
	}
}
