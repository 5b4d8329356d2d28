/*
 * Serializable weather state extending Savedata: current and previous WeatherType, an interval,
 * and two flags.
 */
namespace BRIMELIN
{
	[System.Serializable]
	public class WeatherSavedata : Savedata
	{
		public long previousTime;	// TimeSpan.Ticks
		public int updateInterval;
		public WeatherType currentWeather;
		public WeatherType previousWeather;
		public bool isForceChange;
		public bool isFixedWeather;
	}
}
