/*
 * isPaused is static, so IsPaused can be read with no instance and outlives one, while pausables
 * belong to the instance. OnDestroy of the current instance clears the flag without calling
 * OnResume.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// ゲームのポーズを管理する
	/// Pause/Resumeで登録されたIPausableに通知する(二重に呼ばれても通知は一度)。
	/// ポーズ中はTime.timeScaleが止まるので、メニュー等はDeltaTime(実時間の経過)で動かす。
	/// </summary>
	public class PauseManager : SingletonMonoBehaviour<PauseManager>
	{
		private static bool isPaused = false;

		private List<IPausable> pausables = new List<IPausable>();

		public static bool IsPaused
		{
			get { return isPaused; }
		}

		/// <summary>
		/// ポーズ中も進む経過時間
		/// </summary>
		public static float DeltaTime
		{
			get { return Time.unscaledDeltaTime; }
		}

		public void Pause()
		{
			if (isPaused)
			{
				return;
			}
			isPaused = true;

			// 通知中に登録が変わってもよいように複製して回す
			foreach (IPausable pausable in pausables.ToArray())
			{
				pausable.OnPause();
			}
		}

		public void Resume()
		{
			if (!isPaused)
			{
				return;
			}
			isPaused = false;

			foreach (IPausable pausable in pausables.ToArray())
			{
				pausable.OnResume();
			}
		}

		public void AddPausable(IPausable pausable)
		{
			// Duplicates are skipped so each object gets one call per change.
			if (!pausables.Contains(pausable))
			{
				pausables.Add(pausable);
			}
		}

		public void RemovePausable(IPausable pausable)
		{
			// Removing an object that is not in the list does nothing.
			pausables.Remove(pausable);
		}

		void OnDestroy()
		{
			// 破棄されたのが今のインスタンスならポーズ状態も終わる
			if (instance == this)
			{
				isPaused = false;
			}
		}
	}
}
