/*
 * Holds a TimeSpan tick count in a struct that Unity can serialize, so game time can sit in saved
 * fields. Days, Hours and Minutes rebuild a TimeSpan on every read, and the comparison operators
 * go straight to the ticks.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// シリアライズ可能なゲーム内時間(TimeSpanのTicksを保持する)
	/// 構造体なので未設定のフィールドも0時間として扱える。
	/// </summary>
	[Serializable]
	public struct GameTime
	{
		[SerializeField]
		private long ticks;

		public GameTime(long ticks)
		{
			this.ticks = ticks;
		}

		public GameTime(TimeSpan timeSpan)
		{
			this.ticks = timeSpan.Ticks;
		}

		public long Ticks
		{
			get { return this.ticks; }
		}

		public int Days
		{
			get { return new TimeSpan(this.ticks).Days; }
		}

		public int Hours
		{
			// This is the hour of the day, 0 to 23, not the total number of hours: 30 hours of
			// ticks gives Days 1 and Hours 6.
			get { return new TimeSpan(this.ticks).Hours; }
		}

		public int Minutes
		{
			get { return new TimeSpan(this.ticks).Minutes; }
		}

		/// <summary>
		/// GameTime is a struct, so calling this on a copy changes only that copy.
		/// </summary>
		public void SetTicks(long ticks)
		{
			this.ticks = ticks;
		}

		public override string ToString()
		{
			return new TimeSpan(this.ticks).ToString();
		}

		public static bool operator <(GameTime a, GameTime b) { return a.ticks < b.ticks; }
		public static bool operator >(GameTime a, GameTime b) { return a.ticks > b.ticks; }
		public static bool operator <=(GameTime a, GameTime b) { return a.ticks <= b.ticks; }
		public static bool operator >=(GameTime a, GameTime b) { return a.ticks >= b.ticks; }
	}
}
