/*
 * Moves the GameTimer forward to the next time the clock shows the given hour and minute, then
 * lets StaffConditionRepository reset its time-bound state.
 */
using System;

namespace BRIMELIN
{
	/// <summary>
	/// ゲーム内時間を次に来る指定時刻まで進める(就寝など)
	/// 時間は戻らないので、指定時刻が今日のうちに過ぎていれば翌日のその時刻になる。
	/// </summary>
	public static class GameTimeResetter
	{
		public static void Reset(int hours, int minutes)
		{
			GameTimer timer = SingletonMonoBehaviour<GameTimer>.Instance;
			TimeSpan now = timer.GameTime;
			TimeSpan target = new TimeSpan(hours, minutes, 0);

			int days = now.Days;
			// If it is day 2 at 22:00 and the target is 06:00, then 06:00 <= 22:00 and the time
			// becomes day 3 at 06:00. A target equal to the current time also moves to the next
			// day.
			if (target <= new TimeSpan(now.Hours, now.Minutes, now.Seconds))
			{
				days += 1;
			}
			timer.ResetGameTime(days, hours, minutes, 0);

			// ゲーム内時間に結び付いた状態(従業員のトラブル等)を新しい時間に合わせてリセット
			if (!SingletonMonoBehaviour<StaffConditionRepository>.IsNullInstance)
			{
				SingletonMonoBehaviour<StaffConditionRepository>.Instance.ResetGameTime();
			}
		}
	}
}
