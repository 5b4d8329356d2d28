/*
 * Keeps the current weather and steps it to a new one at random intervals of game time, using a
 * table of transitions for each weather, and writes that state into save data. Update measures the
 * game time since previousTime. Once that reaches updateInterval minutes, UpdateWeather picks the
 * next weather from the row for the current weather, and SetNextInterval restarts the count.
 * SetWeather records the old value in previousWeather. OnSave and OnLoad carry the timer and both
 * weathers, so the count continues after a load.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class Weather : SingletonMonoBehaviour<Weather>, ISavedataSerializer
	{
		public WeatherType CurrentWeather
		{
			get { return currentWeather; }
		}

		public WeatherType PreviousWeather
		{
			get { return previousWeather; }
		}

		public bool IsForceChange { get; set; }
		public bool IsFixedWeather { get; set; }

		[SerializeField]
		private WeatherType currentWeather = WeatherType.Sunny;
		[SerializeField, ReadOnly]
		private WeatherType previousWeather = WeatherType.Sunny;
		private int updateInterval;
		[SerializeField]
		private int updateIntervalMin = 300;
		[SerializeField]
		private int updateIntervalMax = 420;
		private System.TimeSpan previousTime = new System.TimeSpan(0);

		private WeatherType startWeather;

		/// <summary>
		/// Resets to startWeather, the inspector value captured in Awake, with previous equal to
		/// current and both flags cleared, so a new game begins with no recorded change.
		/// </summary>
		public	void	NewGame( )
		{
			currentWeather = startWeather;
			previousWeather = currentWeather;
			IsForceChange   = false;
			IsFixedWeather  = false;
		}

		protected override void Awake()
		{
			base.Awake();
			// Must run before NewGame: currentWeather still holds the inspector value here, and
			// NewGame overwrites it.
			startWeather = currentWeather;
			NewGame();
		}

		private void Start()
		{
			SetNextInterval();
		}

		void Update()
		{
			// Skipped during conversations and scene loading, but previousTime is left as it was.
			// The next check therefore still measures from the last change rather than restarting
			// the interval.
			if (ConversationSequencer.InConversation) { 
				return;
			}

			var sceneSequencer = SceneSequencer.CheckInstance;

			if(sceneSequencer != null && sceneSequencer.IsLoading) {
				return;
			}

			var time = GameTimer.Instance.GameTime;
			// Example: with previousTime at 10:00 game time and updateInterval 300, the weather
			// changes once game time reaches 15:00.
			if ((time - previousTime).TotalMinutes >= updateInterval)
			{
				UpdateWeather();
				SetNextInterval();
			}
		}

		/// <summary>
		/// GetTransition finds each row by its weather field, so the order does not matter. The
		/// initializer only gives defaults, which serialized scene values replace.
		/// </summary>
		[SerializeField]
		private WeatherTransition[] transitions = new WeatherTransition[]
		{
			transitionSunny,
			transitionCloudy,
			transitionRainy,
			transitionSunnyStrongWind,
			transitionCloudyStrongWind,
			transitionRainyStrongWind
		};

		void OnValidate()
		{
			foreach (var it in transitions)
			{
				it.OnValidate();
			}
		}
		/// <summary>
		/// The numbers in each of these tables add up to 100, for example 15 + 15 + 10 + 60 here.
		/// </summary>
		static readonly WeatherTransition transitionSunny = new WeatherTransition(
			WeatherType.Sunny,
			new WeatherTransition.Data(WeatherType.Cloudy, 15),
			new WeatherTransition.Data(WeatherType.SunnyStrongWind, 15),
			new WeatherTransition.Data(WeatherType.CloudyStrongWind, 10),
			new WeatherTransition.Data(WeatherType.Sunny, 60)
		);
		static readonly WeatherTransition transitionCloudy = new WeatherTransition(
			WeatherType.Cloudy,
			new WeatherTransition.Data(WeatherType.Sunny, 10),
			new WeatherTransition.Data(WeatherType.CloudyStrongWind, 10),
			new WeatherTransition.Data(WeatherType.Rainy, 10),
			new WeatherTransition.Data(WeatherType.SunnyStrongWind, 5),
			new WeatherTransition.Data(WeatherType.RainyStrongWind, 5),
			new WeatherTransition.Data(WeatherType.Cloudy, 60)
		);
		static readonly WeatherTransition transitionRainy = new WeatherTransition(
			WeatherType.Rainy,
			new WeatherTransition.Data(WeatherType.Cloudy, 15),
			new WeatherTransition.Data(WeatherType.RainyStrongWind, 15),
			new WeatherTransition.Data(WeatherType.CloudyStrongWind, 10),
			new WeatherTransition.Data(WeatherType.Rainy, 60)
		);
		static readonly WeatherTransition transitionSunnyStrongWind = new WeatherTransition(
			WeatherType.SunnyStrongWind,
			new WeatherTransition.Data(WeatherType.Sunny, 15),
			new WeatherTransition.Data(WeatherType.CloudyStrongWind, 15),
			new WeatherTransition.Data(WeatherType.Cloudy, 10),
			new WeatherTransition.Data(WeatherType.SunnyStrongWind, 60)
		);
		static readonly WeatherTransition transitionCloudyStrongWind = new WeatherTransition(
			WeatherType.CloudyStrongWind,
			new WeatherTransition.Data(WeatherType.SunnyStrongWind, 10),
			new WeatherTransition.Data(WeatherType.Cloudy, 10),
			new WeatherTransition.Data(WeatherType.RainyStrongWind, 10),
			new WeatherTransition.Data(WeatherType.Sunny, 5),
			new WeatherTransition.Data(WeatherType.Rainy, 5),
			new WeatherTransition.Data(WeatherType.CloudyStrongWind, 60)
		);
		static readonly WeatherTransition transitionRainyStrongWind = new WeatherTransition(
			WeatherType.RainyStrongWind,
			new WeatherTransition.Data(WeatherType.Rainy, 15),
			new WeatherTransition.Data(WeatherType.CloudyStrongWind, 15),
			new WeatherTransition.Data(WeatherType.Cloudy, 10),
			new WeatherTransition.Data(WeatherType.RainyStrongWind, 60)
		);

		public void SetWeather(WeatherType weather)
		{
			// Returning early keeps previousWeather at the last different weather, so a transition
			// that picks the same weather does not erase the record of the prior change.
			if (currentWeather == weather)
			{
				return;
			}
			previousWeather = currentWeather;
			currentWeather = weather;
		}

		public bool HasWeatherFlag(WeatherFlags flag)
		{
			return HasWeatherFlag(currentWeather, flag);
		}
		public static bool HasWeatherFlag(WeatherType weather, WeatherFlags flag)
		{
			// All bits of flag must be set. Value 6 with flag 4 gives 6 & 4 = 4, so true; with
			// flag 5 it gives 4, not 5, so false. A flag of zero is always true.
			int value = (int)weather;
			int f = (int)flag;
			return (value & f) == f;
		}

		private void UpdateWeather()
		{
			// Update still calls SetNextInterval afterwards, so while the weather is fixed the
			// interval keeps being renewed, and the next change after unfixing waits for a fresh
			// interval.
			if (IsFixedWeather)
			{
				return;
			}

			var transition = GetTransition(currentWeather);
			SetWeather(transition.Next());
		}

		private void SetNextInterval()
		{
			previousTime = GameTimer.Instance.GameTime;
			// Random.Range with ints excludes the upper bound, hence the + 1: with 300 and 420 the
			// interval is 300 to 420 minutes inclusive.
			updateInterval = UnityEngine.Random.Range(updateIntervalMin, updateIntervalMax + 1);
		}

		private WeatherTransition GetTransition(WeatherType weather)
		{
			// Stays null when no row has this weather, so every weather that can be reached needs
			// a row in transitions.
			WeatherTransition transition = null;
			foreach (var tra in transitions)
			{
				if (tra.weather == weather)
				{
					transition = tra;
					break;
				}
			}
			return transition;
		}

		public void	AppendDebugText( ref System.Text.StringBuilder builder )
		{
			builder.AppendFormat( "Weather: {0} {1}\n"
								, currentWeather
								, IsFixedWeather ? "(Fixed)" : string.Empty );
		}

		public Savedata	OnSave()
		{
			var data = new WeatherSavedata();

			data.previousTime	= previousTime.Ticks;
			data.updateInterval	= updateInterval;
			data.currentWeather	= currentWeather;
			data.previousWeather= previousWeather;
			data.isForceChange	= IsForceChange;
			data.isFixedWeather	= IsFixedWeather;

			return data;
		}
		public void		OnLoad(Savedata ld)
		{
			// Expects the type returned by GetSavedataType. previousTime is rebuilt from its
			// ticks, so the pending interval resumes where it stood when saved.
			var data = ld as WeatherSavedata;

			previousTime	= new System.TimeSpan(data.previousTime);
			updateInterval	= data.updateInterval;
			currentWeather	= data.currentWeather;
			previousWeather	= data.previousWeather;
			IsForceChange	= data.isForceChange;
			IsFixedWeather	= data.isFixedWeather;
		}
		public System.Type	GetSavedataType()
		{
			return typeof(WeatherSavedata);
		}
	}
}
