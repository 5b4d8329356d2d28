/*
 * Save section that holds the timer's game clock and play time as raw tick counts.
 */
namespace BRIMELIN
{
	[System.Serializable]
	public class GameTimerSavedata : Savedata
	{
		public long gameDateTime;	// DateTime.Ticks
		public long playDateTime;	// DateTime.Ticks
	}
}
