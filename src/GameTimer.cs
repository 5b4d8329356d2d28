/*
 * Keeps two clocks, each stored as DateTime.MinValue plus elapsed time. Play time grows by real
 * frame time, or by PauseManager.DeltaTime while paused. In-game time grows by frame time
 * multiplied by GameTimeScale and localTimeScale, unless a load, an event scene, the current
 * main-quest task or PlayerSleeper stops it. The sun position follows the in-game time of day
 * while syncing is on. The Reset methods can only move a clock forward, and both clocks are saved
 * and loaded as ticks. Debug builds add keys that cycle Time.timeScale and an IMGUI window that
 * edits localTimeScale.
 */
using System;
using UnityEngine;
using System.Text;

namespace BRIMELIN
{
	/// <summary>
	/// ゲーム内の時間を管理するクラス
	/// プレイ時間はアプリケーション時間に乗算され、
	/// ゲーム内時間はプレイ時間に乗算されます。
	/// 
	/// 1プレイ秒===1ゲーム分となるよう調整可能です。
	/// 
	/// すべてのTimeScaleは値が0以上でなくてはなりません。
	/// そうでないと正常に時間が過ぎません。
	/// </summary>
	public class GameTimer : SingletonMonoBehaviour<GameTimer>, IPausable, ISavedataSerializer
	{
		[SerializeField, Range(0, 59)]
		private int startMinutes;

		/// <summary>
		/// Real seconds per in-game hour. With the default 120, GameTimeScale is 3600 / 120 = 30
		/// game seconds per real second, and a zero value makes it infinite.
		/// </summary>
		[SerializeField]
		private float RealSecPerGameHour = 120f;

		[SerializeField, Range(0, 23)]
		private int startHours = 9;

		[Header("Debug")]
		[SerializeField]
		private KeyCode keyMinusTimeScale = KeyCode.F2;
		[SerializeField]
		private KeyCode keyPlusTimeScale = KeyCode.F3;

		[SerializeField]
		//! デバッグコマンドで値が変わる前提があるため0以上必須
		private float localTimeScale = 1f;

		[SerializeField]
		private DebugDateTime debugDateTime = new DebugDateTime();

		/// <summary>
		/// Steps cycled by the debug keys and written back to Time.timeScale on resume. The index
		/// wraps at both ends.
		/// </summary>
		private static readonly float[] TimeScales = new float[]
		{
			0f, 0.5f, 1f, 2f, 4f, 8f, 16f, 32f
		};

		/// <summary>
		/// Static, so every GameTimer shares the chosen step and it outlives any one instance.
		/// </summary>
		private static int timeScaleIndex = 2;	// == 1.0f

		/// <summary>
		/// Subtracting DateTime.MinValue gives the elapsed span, so day 0 is the first day.
		/// </summary>
		private DateTime playDateTime = DateTime.MinValue;
		private DateTime gameDateTime = DateTime.MinValue;

		private TimeSpan sunPosition = TimeSpan.Zero;
		private bool syncSunPositionGameTime = true;

		/// <summary>
		/// Holds the debug window's text fields as strings so partial input can be typed. Numbers
		/// are parsed only when read.
		/// </summary>
		private class DebugDateTime
		{
			public string days = "0";
			public string hours = "0";
			public string minutes = "0";
			public string seconds = "0";

			public int Days { get { return ToInt(days); } }
			public int Hours { get { return ToInt(hours); } }
			public int Minutes { get { return ToInt(minutes); } }
			public int Seconds { get { return ToInt(seconds); } }

			/// <summary>
			/// Clamps each field and writes it back. For example, minutes "75" becomes "59" and
			/// unparsable text becomes "0".
			/// </summary>
			public void OnValidate()
			{
				Validate(ref days, 0, 99);
				Validate(ref hours, 0, 23);
				Validate(ref minutes, 0, 59);
				Validate(ref seconds, 0, 59);
			}

			private static void Validate(ref string str, int min, int max)
			{
				int value = ToInt(str);
				value = Mathf.Clamp(value, min, max);
				str = value.ToString();
			}

			/// <summary>
			/// Returns defaultValue for text that is not an int, such as empty or non-digit input.
			/// </summary>
			private static int ToInt(string str, int defaultValue = 0)
			{
				int result;
				if (int.TryParse(str, out result))
				{
					return result;
				}
				return defaultValue;
			}
		}

		/// <summary>
		/// ゲームプレイした時間
		/// </summary>
		public TimeSpan PlayTime
		{
			get
			{
				return this.playDateTime - DateTime.MinValue;
			}
		}

		/// <summary>
		/// ゲーム内の時間
		/// </summary>
		public TimeSpan GameTime
		{
			get
			{
				return this.gameDateTime - DateTime.MinValue;
			}
		}

		/// <summary>
		/// ゲーム内時間のタイムライン
		/// 
		/// 「08:00」という表記を「8.0f」として返却する
		/// 「13:30」という表記を「13.5f」として返却する
		/// </summary>
		public float Timeline
		{
			get{
				// TimeOfDay drops the day part, so day 2 06:45 gives 6.75.
				var ts = gameDateTime.TimeOfDay;
				float p = (float)(ts.Ticks / (double)TimeSpan.TicksPerHour);
				return Mathf.Clamp(p, 0f, 24f);
			}
		}

		/// <summary>
		/// ゲーム内時間のタイムライン
		/// 
		/// Timelineをベースに別問題でずらします。
		/// </summary>
		public float SunPositionTimeline
		{
			get
			{
				// Same hour conversion as Timeline, but sunPosition may be set to any span, so the
				// clamp matters: a 30-hour span reads as 24.
				float p = (float)(sunPosition.Ticks / (double)TimeSpan.TicksPerHour);
				return Mathf.Clamp(p, 0f, 24f);
			}
		}

		/// <summary>
		/// タイムラインによって固定されてない時間の起点（ゲーム内「太陽の」位置調整するために使う
		/// Sunポジションの値を時間だと勘違いしないよう型はTimeSpanとした。
		/// </summary>
		public TimeSpan SunPosition
		{
			get
			{
				return sunPosition;
			}
			set
			{
				sunPosition = value;
			}
		}

		public bool SyncSunPositionGameTime
		{
			get
			{
				return syncSunPositionGameTime;
			}
			set
			{
				syncSunPositionGameTime = value;
			}
		}

	    private float GameTimeScale
		{
			get
			{
				const float SecInHour = 3600f;
				return SecInHour / RealSecPerGameHour;
			}
		}

		//! ゲーム内時間の時間の進みを調整する係数
		public float LocalTimeScale
		{
			get
			{
				return localTimeScale;
			}
			set
			{
				localTimeScale = value;
			}
		}

		/// <summary>
		/// プレイ時間を遡ることは出来ない。
		/// </summary>
		/// <param name="days">Days.</param>
		/// <param name="hours">Hours.</param>
		/// <param name="minutes">Minutes.</param>
		/// <param name="seconds">Seconds.</param>
		public void ResetPlayTime(int days, int hours, int minutes, int seconds)
		{
			// The target is applied only if it is later than the current value; an earlier one is
			// ignored. TimeSpan carries over large parts, so 0 days 25 hours means day 1 01:00.
			DateTime time = DateTime.MinValue + new TimeSpan(days, hours, minutes, seconds);
			if (playDateTime < time)
			{
				playDateTime = time;
			}
		}

		/// <summary>
		/// ゲーム内時間を遡ることは出来ない。
		/// </summary>
		/// <param name="days">Days.</param>
		/// <param name="hours">Hours.</param>
		/// <param name="minutes">Minutes.</param>
		/// <param name="seconds">Seconds.</param>
		public void ResetGameTime(int days, int hours, int minutes, int seconds)
		{
			DateTime time = DateTime.MinValue + new TimeSpan(days, hours, minutes, seconds);
			if (gameDateTime < time)
			{
				gameDateTime = time;
			}
		}

		/// <summary>
		/// 未来のゲーム時間を、指定した時間にする。
		/// </summary>
		/// <param name="targetHours">Target hours.</param>
		public void ResetGameTimeHours(int targetHours)
		{
			// 次に来るであろう指定時間（10:00->2:00ならば, 説明のため）ゲーム内時間の算出  
			int hours = this.GameTime.Hours;
			// Example: at day 3 10:15 a target of 2 gives 2 - 10 <= 0, so the clock jumps to day 4
			// 02:00, while a target of 15 gives day 3 15:00. A target equal to the current hour
			// also rolls to the next day.
			int days = this.GameTime.Days;
			// ターゲットが現在ゲーム内時間より過去だった場合 翌日となるよう
			if(targetHours - hours <= 0)
			{
				days += 1;
			}
			ResetGameTime(days, targetHours, 0, 0);
		}

		/// <summary>
		/// レートに適用されたゲーム内時間を返す
		/// </summary>
		/// <returns>割合調整された時間.</returns>
		/// <param name="deltaTime">Delta time.</param>
		public float GetGameTimeAddSeconds(float deltaTime)
		{
			// With the default 120 real seconds per game hour, a 0.02 s frame at localTimeScale 1
			// adds 0.02 × 30 = 0.6 game seconds. A localTimeScale of 0 freezes in-game time.
			return deltaTime * GameTimeScale * localTimeScale;
		}

		/// <summary>
		/// ゲーム開始時間に合わせて初期化します。
		/// </summary>
		public void NewGame()
		{
			// In-game time starts on day 0 at startHours:startMinutes, which is 09:00 by default.
			playDateTime = DateTime.MinValue + new TimeSpan(0, 0, 0, 0);
			gameDateTime = DateTime.MinValue + new TimeSpan(0, startHours, startMinutes, 0);
		}

		public void OnPause()
		{
			Time.timeScale = 0f; // pause game
		}

		public void OnResume()
		{
			// Restores the debug-selected step rather than a fixed 1, so a debug speed-up survives
			// a pause.
			Time.timeScale = TimeScales[timeScaleIndex]; // normal speed
		}

		protected override void Awake()
		{
			base.Awake();
			// Runs in Awake so both clocks hold valid values before any Start method reads them.
			this.NewGame();
		}

		void Start()
		{
			InitDebugWindow();

			// シーン遷移のため
			if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance)
			{
				SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes += OnStartedScenes;
			}

			if (!SingletonMonoBehaviour<PauseManager>.IsNullInstance)
			{
				SingletonMonoBehaviour<PauseManager>.Instance.AddPausable(this);
			}
		}

		void OnDestroy()
		{
			if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance)
			{
				SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes -= OnStartedScenes;
			}

			if (!SingletonMonoBehaviour<PauseManager>.IsNullInstance)
			{
				SingletonMonoBehaviour<PauseManager>.Instance.RemovePausable(this);
			}
		}

		void OnStartedScenes()
		{
			InitDebugWindow();
		}

		void Update()
		{
			UpdateDebugTimeScale();

			// Time.deltaTime is scaled by Time.timeScale, so it is zero while OnPause holds the
			// scale at 0. Play time then takes PauseManager.DeltaTime instead, while in-game time
			// stands still.
			float deltaTime = Time.deltaTime;
			float playDeltaTime = deltaTime;
			if (PauseManager.IsPaused)
			{
				playDeltaTime = PauseManager.DeltaTime;
			}

			// プレイ時間は積算すること
			playDateTime = playDateTime.AddSeconds(playDeltaTime);

			// ゲーム内時間ストップ中は加算しない
			bool gameTimeStop = false;
			if (!SingletonMonoBehaviour<QuestConditionRepository>.IsNullInstance)
			{
				var questRepository = SingletonMonoBehaviour<QuestConditionRepository>.Instance;
				gameTimeStop = questRepository.MainQuestCurrentTask.gameTimeStop;
			}

			// Play time keeps running in every one of these stop cases; only in-game time is held.
			if (!SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading &&
				!SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene &&
				!gameTimeStop &&
				!PlayerSleeper.GameTimeStop)
			{
				float gameDeltaTime = GetGameTimeAddSeconds(deltaTime);
				gameDateTime = gameDateTime.AddSeconds(gameDeltaTime);
			}

			// While syncing is on, any value assigned to SunPosition is overwritten every frame,
			// so turn syncing off to hold a custom sun position.
			if (syncSunPositionGameTime)
			{
				sunPosition = gameDateTime.TimeOfDay;
			}
		}

		//! デバッグ表示文面作成
		public void AppendDebugText(ref StringBuilder builder)
		{
			AppendTimes(ref builder);
			builder.AppendFormat("Time.timeScale ({0}, {1}): {2:f1}\n",
								 keyMinusTimeScale, keyPlusTimeScale, Time.timeScale);
		}

		private void AppendTimes(ref StringBuilder builder)
		{
			builder.Append("PlayTime: ");
			AppendTimeString(ref builder, this.PlayTime);

			builder.Append("GameTime: ");
			AppendTimeString(ref builder, this.GameTime);
		}

		public static void AppendTimeString(ref StringBuilder builder, TimeSpan timeSpan)
		{
			// Example output: "1 Days, 09:05:03.250". Only the days field is unpadded.
			builder.AppendFormat("{0} Days, {1:d2}:{2:d2}:{3:d2}.{4:d3}\n",
								 timeSpan.Days,
								 timeSpan.Hours,
								 timeSpan.Minutes,
								 timeSpan.Seconds,
								 timeSpan.Milliseconds);
		}

		/// <summary>
		/// TimeScaleを変更できる。
		/// </summary>
		private void UpdateDebugTimeScale()
		{
			// Only debug builds react to the keys, and PS4 returns before reading them.
			if (!Debug.isDebugBuild)
			{
				return;
			}

			int direction = 0;	// 移動無し

			// 特定プラットホームでは外部コントローラからの入力が切れない時がある
			if (Application.platform == RuntimePlatform.PS4)
			{
				return;
			}

			// The minus key is checked first, so pressing both keys in one frame only steps down.
			if (Input.GetKeyDown(keyMinusTimeScale))
			{
				direction = -1;
			}
			else if (Input.GetKeyDown(keyPlusTimeScale))
			{
				direction = 1;
			}

			//! @note 負数を含めた %演算を行う
			if (direction < 0)
			{
				// Adding the length before the modulo keeps the index non-negative: from 0 it
				// becomes (-1 + 8) % 8 = 7, the 32× step. Going up, 7 wraps to 0, which stops
				// time.
				timeScaleIndex = ((--timeScaleIndex) + TimeScales.Length) % TimeScales.Length;
				Time.timeScale = TimeScales[timeScaleIndex];
			}
			else if (direction > 0)
			{
				timeScaleIndex = (++timeScaleIndex) % TimeScales.Length;
				Time.timeScale = TimeScales[timeScaleIndex];
			}
		}

		private void InitDebugWindow()
		{
			// The window is placed at (0, 120) with size 280×80. It is not added when no owner
			// exists or the animation viewer is running.
			var owner = IMGUIWindowOwner.Instance;
			if (owner && !SceneSequencer.IsInAnimationViewer())
			{
				Vector2 guiScreenSize = owner.GuiScreenSize;
				Vector2 windowSize = new Vector2(280f, 80f);
				Rect windowRect = new Rect(0, 120f, windowSize.x, windowSize.y);

				var entry = new IMGUIWindowOwner.Entry(windowRect, "GameTimer", WindowCallback);
				owner.AddEntry(entry);
			}
		}

		private void WindowCallback(int windowID)
		{
			GUILayout.Label(string.Format("localTimeScale: {0:f1}", localTimeScale));

			GUILayout.BeginHorizontal();
			{
				if (GUILayout.Button("0.0"))
				{
					localTimeScale = 0f;
				}
				if (GUILayout.Button("1.0"))
				{
					localTimeScale = 1f;
				}
				if (GUILayout.Button("-"))
				{
					// The buttons and the slider keep localTimeScale between 0 and 500.
					localTimeScale = Mathf.Max(localTimeScale - 1f, 0f);
				}
				if (GUILayout.Button("+"))
				{
					localTimeScale = Mathf.Min(localTimeScale + 1f, 500f);
				}
				if (GUILayout.Button("<<"))
				{
					localTimeScale = Mathf.Max(localTimeScale - 100f, 0f);
				}
				if (GUILayout.Button(">>"))
				{
					localTimeScale = Mathf.Min(localTimeScale + 100f, 500f);
				}
			}
			GUILayout.EndHorizontal();

			localTimeScale = GUILayout.HorizontalSlider(localTimeScale, 0f, 500f);

			// Text fields borrow the label font size for this window, and the original size is
			// restored at the end of the callback.
			int fontSize = GUI.skin.textField.fontSize;
			GUI.skin.textField.fontSize = GUI.skin.label.fontSize;
			var options = new GUILayoutOption[]
			{
				GUILayout.MinWidth(  28f),
				GUILayout.MinHeight( 28f),
			};
			GUILayout.Label("debugDateTime: ");
			GUILayout.BeginHorizontal();
			{
				debugDateTime.days = GUILayout.TextField(debugDateTime.days, 2, options);
				GUILayout.Label(" Days, ");
				debugDateTime.hours = GUILayout.TextField(debugDateTime.hours, 2, options);
				GUILayout.Label(":");
				debugDateTime.minutes = GUILayout.TextField(debugDateTime.minutes, 2, options);
				GUILayout.Label(":");
				debugDateTime.seconds = GUILayout.TextField(debugDateTime.seconds, 2, options);
			}
			GUILayout.EndHorizontal();
			if (GUILayout.Button("ResetGameTime (FutureOnly)"))
			{
				// The typed values are clamped first, and ResetGameTime then applies them only if
				// they lie in the future.
				debugDateTime.OnValidate();
				this.ResetGameTime(debugDateTime.Days, debugDateTime.Hours, debugDateTime.Minutes, debugDateTime.Seconds);
			}
			GUI.skin.textField.fontSize = fontSize;

			// ドラッグできる領域
			GUI.DragWindow();
		}

		public Savedata OnSave()
		{
			var savedata = new GameTimerSavedata();
			// Only the two clocks are saved. Sun position and the time scales are not.
			savedata.playDateTime = playDateTime.Ticks;
			savedata.gameDateTime = gameDateTime.Ticks;

			return savedata;
		}

		public void OnLoad(Savedata ld)
		{
			GameTimerSavedata sd = ld as GameTimerSavedata;
			// Unlike the Reset methods, loading may move either clock backwards.
			playDateTime = new DateTime(sd.playDateTime);
			gameDateTime = new DateTime(sd.gameDateTime);
		}

		public Type GetSavedataType()
		{
			return typeof(GameTimerSavedata);
		}
	}
}
