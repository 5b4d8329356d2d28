/*
 * One scene is timed at a time. StartLoad resets the stopwatch and activation marks,
 * UpdateProgress and the activation calls fill in that scene, and StopLoad stores its time, sets
 * its progress to 1, builds the log line and clears the current scene.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace BRIMELIN
{
	/// <summary>
	/// シーンロードの進捗と時間の記録
	/// InitProgressで登録したシーンの進捗(0～1)の平均が全体の進捗になる。
	/// StartLoad～StopLoadの間は、そのシーンの進捗と読み込み時間(アクティベーション前後を含む)を記録する。
	/// </summary>
	public class SceneLoadTracker
	{
		private Dictionary<string, float> progresses = new Dictionary<string, float>();
		private Dictionary<string, long> loadTimes = new Dictionary<string, long>();

		private string currentScene;
		private Stopwatch stopwatch = new Stopwatch();
		private long beforeActivationTime;
		private long afterActivationTime;
		private string log = string.Empty;

		public void InitProgress(string sceneName)
		{
			this.progresses[sceneName] = 0f;
			// -1 marks a scene not yet loaded; calling this again resets a scene already done.
			this.loadTimes[sceneName] = -1;
		}

		public void ClearProgresses()
		{
			this.progresses.Clear();
			this.loadTimes.Clear();
		}

		public void StartLoad(string sceneName)
		{
			this.currentScene = sceneName;
			this.beforeActivationTime = -1;
			this.afterActivationTime = -1;
			this.stopwatch.Reset();
			this.stopwatch.Start();
		}

		public void StopLoad()
		{
			this.stopwatch.Stop();
			// StopLoad with no scene started, or called twice, only stops the stopwatch.
			if (this.currentScene == null)
			{
				return;
			}

			long total = this.stopwatch.ElapsedMilliseconds;
			UpdateLoadTime(this.currentScene, total);
			// A scene never passed to InitProgress is added here and joins the average.
			this.progresses[this.currentScene] = 1f;

			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("LoadAddScene {0} = {1} ms", this.currentScene, total);
			if (this.beforeActivationTime >= 0)
			{
				builder.AppendFormat(" (load {0} ms", this.beforeActivationTime);
				if (this.afterActivationTime >= 0)
				{
					// For example, a total of 1200 ms with BeforeActivation at 900 and
					// AfterActivation at 1150 logs as 1200 ms (load 900 ms, activation 250 ms).
					builder.AppendFormat(", activation {0} ms", this.afterActivationTime - this.beforeActivationTime);
				}
				builder.Append(")");
			}
			this.log = builder.ToString();
			this.currentScene = null;
		}

		public void BeforeActivation()
		{
			this.beforeActivationTime = this.stopwatch.ElapsedMilliseconds;
		}

		public void AfterActivation()
		{
			this.afterActivationTime = this.stopwatch.ElapsedMilliseconds;
		}

		public void UpdateProgress(float progress)
		{
			// Calls made between StopLoad and the next StartLoad are ignored.
			if (this.currentScene != null)
			{
				this.progresses[this.currentScene] = progress;
			}
		}

		public void UpdateLoadTime(string sceneName, long milliseconds)
		{
			this.loadTimes[sceneName] = milliseconds;
		}

		/// <summary>
		/// 読み込み時間(ms)。まだ読み込んでいなければ-1。
		/// </summary>
		public long GetLoadTime(string sceneName)
		{
			long time;
			return this.loadTimes.TryGetValue(sceneName, out time) ? time : -1;
		}

		public float GetProgress(string sceneName)
		{
			float progress;
			return this.progresses.TryGetValue(sceneName, out progress) ? progress : 0f;
		}

		public float GetTotalProgress()
		{
			if (this.progresses.Count == 0)
			{
				return 0f;
			}

			float total = 0f;
			foreach (float progress in this.progresses.Values)
			{
				total += progress;
			}
			// For example, scenes at 1 and 0.5 give 0.75. With none registered the result is 0
			// rather than a division by zero.
			return total / this.progresses.Count;
		}

		/// <summary>
		/// 最後に読み込んだシーンの記録
		/// </summary>
		public string GetLog()
		{
			return this.log;
		}
	}
}
