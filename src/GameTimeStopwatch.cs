/*
 * Keeps its start point as raw ticks so it serializes with its owner, and measures against the
 * live GameTimer. When no GameTimer exists, the current time reads as zero.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// ゲーム内時間で経過を計るストップウォッチ
	/// Resetした時点(LastTimeSpan)からの経過時間を返す。LastTimeSpanが0のものは未計測。
	/// </summary>
	[Serializable]
	public class GameTimeStopwatch
	{
		[SerializeField]
		private long lastTicks;

		/// <summary>
		/// 計測の起点となるゲーム内時間
		/// </summary>
		public TimeSpan LastTimeSpan
		{
			get { return new TimeSpan(this.lastTicks); }
		}

		/// <summary>
		/// 現在のゲーム内時間から計測し直す
		/// </summary>
		public void Reset()
		{
			this.lastTicks = CurrentGameTime().Ticks;
		}

		/// <summary>
		/// 指定したゲーム内時間を起点にする
		/// </summary>
		public void Reset(TimeSpan at)
		{
			this.lastTicks = at.Ticks;
		}

		public TimeSpan Elapsed()
		{
			// With no GameTimer the result is zero minus the start, which is negative whenever a
			// start was recorded.
			return CurrentGameTime() - LastTimeSpan;
		}

		/// <summary>
		/// 起点の日からdays日後のhour時を過ぎたか
		/// </summary>
		public bool IsPastOclock(int hour, int days)
		{
			// Only the start's day counts, and its hour is ignored. For a start on day 3 at 14:00,
			// IsPastOclock(8, 1) tests against day 4 at 08:00.
			TimeSpan target = new TimeSpan(LastTimeSpan.Days + days, hour, 0, 0);
			return CurrentGameTime() >= target;
		}

		private static TimeSpan CurrentGameTime()
		{
			GameTimer timer = SingletonMonoBehaviour<GameTimer>.Instance;
			if (timer == null)
			{
				return TimeSpan.Zero;
			}
			return timer.GameTime;
		}
	}
}
