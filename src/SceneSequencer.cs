/*
 * Runs every scene change as a single coroutine. Each Start* method records a mode and, usually, a
 * target SceneList, and StartChangeSceneInner refuses to begin while IsLoading is true. LoadScene
 * then fades out, unloads the current scenes except those on the keep list, waits for saving to
 * finish and frees assets. It then settles the final target from the mode, loads each scene
 * additively in list order and fades back in. CurrentSceneNames, the mode, the target lists and
 * the SceneLoadTracker are shared by that coroutine, LoadAddScene and AppendDebugText, which is
 * why only one load may run at a time. Static helpers turn asset paths into scene names, test the
 * active scene, and buffer debug log lines until OutputLog flushes them in one call.
 */
using BRIMELIN.Localize;
using System;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace BRIMELIN
{
	/// <summary>
	/// シーン統括クラス
	/// </summary>
	public class SceneSequencer : SingletonMonoBehaviour<SceneSequencer> 
	{
        /// <summary>
        /// Awake puts this name on dontDestroySceneList, so LoadScene never unloads it and never
        /// loads it again when a target list names it.
        /// </summary>
        public static readonly string CommonSceneName = "Common";
        public static readonly string CommonScenePath = "Assets/BRIMELIN/Scenes/Common/Common.unity";

        /// <summary>
        /// The cafe and field lists are the only ones IsPlayableScene accepts; any other target
        /// makes the load count as an event scene.
        /// </summary>
        public SceneList cafeDailyScene;
		public SceneList fieldDailyScene;
		/// <summary>
		/// Whenever this list is the resolved target, GameSavedata.NewGame is called first. It is
		/// also the fallback when loading a save fails.
		/// </summary>
		public SceneList titleScene;

		/// <summary>
		/// Optional. It is enabled once the fade-out has finished and disabled after the loading
		/// animation stops, just before OnStartedScenes is raised.
		/// </summary>
		[SerializeField]
		private Camera loadingCamera;
		/// <summary>
		/// One-shot flag: when true, the next LoadScene skips its closing fade-in, then clears the
		/// flag so later loads fade normally.
		/// </summary>
		public bool DisableStartFadeIn { get; set; }

		public delegate void OnBeforeLoadSceneCallback();
		/// <summary>
		/// Raised once at the very start of LoadScene, before the cursor GUI is turned off and the
		/// fade-out begins.
		/// </summary>
		public static event OnBeforeLoadSceneCallback OnBeforeLoadScene;

		public delegate void OnAfterLoadSceneCallback(Scene scene);
		/// <summary>
		/// Raised after each scene that is not on the keep list finishes loading. For the first
		/// scene in the list, this happens after it has been made active.
		/// </summary>
		public static event OnAfterLoadSceneCallback OnAfterLoadScene;

		public delegate void OnLoadSavedGameCallback();
		/// <summary>
		/// Raised only when a saved game loads successfully, after the target list and start point
		/// have been chosen.
		/// </summary>
		public static event OnLoadSavedGameCallback OnLoadSavedGame;

		/// <summary>
		/// Forwards directly to SceneManager.sceneUnloaded, so handlers also fire for unloads that
		/// do not come from LoadScene, such as RemoveScene.
		/// </summary>
		public static event UnityAction<Scene> OnSceneUnloaded {
			add { SceneManager.sceneUnloaded += value; }
			remove { SceneManager.sceneUnloaded -= value; }
		}

		/// <summary>
		/// Passed to StartFadeIn at the end of LoadScene, so it never fires for a load whose
		/// fade-in was suppressed by DisableStartFadeIn.
		/// </summary>
		public static event Action OnFadeInFinished;

		/// <summary>
		/// シーンを破棄する前に通知。
		/// </summary>
		public Action OnDestroyedScenes;
		/// <summary>
		/// シーン配置が終わった時に通知。
		/// </summary>
		public Action OnStartedScenes;

        /// <summary>Field用 リレート名</summary>
        public string RelocatorName { get; set; }

        /// <summary>
        /// Empty until the first LoadScene, which fills it from the scenes SceneManager reports as
        /// loaded. After that, it is replaced with every name in the resolved target list.
        /// </summary>
        public List<string> CurrentSceneNames { get; private set; }
		/// <summary>
		/// Null before the first load. Afterwards it holds a copy of the names that load started
		/// from, taken before they were unloaded.
		/// </summary>
		public List<string> PrevSceneNames { get; private set; }


		/// <summary>
		/// True from the first step of LoadScene until just before its two closing frames and the
		/// fade-in. Other components poll it to wait for a transition to end.
		/// </summary>
		public bool IsLoading { get; private set; }


		/// <summary>
		/// 今のシーンがUIなのかどうか
		/// </summary>
		public bool IsOverlayUIScene { get; set; }


		/// <summary>PlayerStartPoint名</summary>
		public string PlayerStartPointName { get; set; }

		/// <summary>
		/// Rebuilt by UpdateNextSceneNames from the resolved target list, keeping the list's order.
		/// </summary>
		private List<string> nextSceneNames;
		/// <summary>
		/// Scenes that LoadScene neither unloads nor loads. Entries are unique because
		/// AddDontDestroyScene skips names already present.
		/// </summary>
		private List<string> dontDestroySceneList;
		private SceneList targetSceneList;
		public SceneList TargetSceneList { get { return targetSceneList; } }
		/// <summary>
		/// Updated only when a load completes, so during LoadScene it still holds the target of the
		/// previous transition.
		/// </summary>
		private SceneList previousTargetSceneList;


		/// <summary>
		/// イベントシーンならTrue。CafeMorningなど、トリガー試練なシーンはFalse。
		/// </summary>
		public bool IsEventScene { get; set; }


		/// <summary>
		/// Updated together with PrevTargetSceneList right after the target is resolved;
		/// PrevTargetSceneList receives this property's old value.
		/// </summary>
		public SceneList CurrenSceneList
		{
			get; private set;
		}

		public SceneList PrevTargetSceneList
		{
			get; private set;
		}
		/// <summary>
		/// True when both the previous and the current target are the cafe or field daily list,
		/// e.g. field to cafe or cafe to cafe. Once a load completes, both fields point at the same
		/// list, so the result then depends only on that list.
		/// </summary>
		public bool TransitionBetweenCafeAndField
		{
			get
			{
				bool isPrevCafeAndField = previousTargetSceneList == cafeDailyScene
					|| previousTargetSceneList == fieldDailyScene;
				bool isCurrentCafeAndField = targetSceneList == cafeDailyScene
					|| targetSceneList == fieldDailyScene;

				return isPrevCafeAndField && isCurrentCafeAndField;
			}
		}
		/// <summary>
		/// Chooses how LoadScene resolves its target. Each Start* method sets it, and LoadScene
		/// puts it back to SceneTransition as soon as the target is resolved.
		/// </summary>
		private enum Mode
		{
			SceneTransition,
			NewGame,
			LoadSavedGame,
			LoadSavedGameFromJson,
			CafeMorning,
			StoryConversationAfter,
			Title,
		}
		private Mode mode;
		/// <summary>
		/// Holds per-scene progress and load times for one LoadScene run. Entries are initialised
		/// before loading and cleared at the end.
		/// </summary>
		private SceneLoadTracker sceneLoadTracker = new SceneLoadTracker();
		private static readonly string LogPrefix = "<Scene> ";
		/// <summary>
		/// Static, so log lines from LoadScene, LoadAddScene and UnloadUnusedAssets build up
		/// together until OutputLog writes them as one entry.
		/// </summary>
		private static StringBuilder logStackBuilder = new StringBuilder();
		/// <summary>
		/// Shared by the timings in LoadScene and UnloadUnusedAssets; each use resets it before
		/// starting.
		/// </summary>
		private Stopwatch stopwatch;
		private StringBuilder stringBuilder = new StringBuilder();

		public float TotalProgress { get { return sceneLoadTracker.GetTotalProgress(); } }

		/// <summary>
		/// Common is the only scene on the keep list at start, and CurrentSceneNames starts empty
		/// so the first load will gather the scenes already open.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			RelocatorName = string.Empty;
			PlayerStartPointName = string.Empty;
			CurrentSceneNames = new List<string>();
			PrevSceneNames = null;
			IsLoading = false;
			IsOverlayUIScene = false;
			IsEventScene = false;
			dontDestroySceneList = new List<string>();
			dontDestroySceneList.Add(CommonSceneName);
			stopwatch = new Stopwatch();
		}

		/// <summary>
		/// Removes every "Assets/" and ".unity" substring, e.g.
		/// "Assets/BRIMELIN/Scenes/Common/Common.unity" becomes "BRIMELIN/Scenes/Common/Common".
		/// </summary>
		public static string ToSceneFullName(string scenePath)
		{
			string fullName = scenePath.Replace("Assets/", string.Empty);
			return fullName.Replace(".unity", string.Empty);
		}

		public static string ToSceneName(string scenePath)
		{
			string name = ToSceneFullName(scenePath);
			// Keeps the text after the last '/', e.g. "Common". A path with no '/' gives
			// LastIndexOf -1, so Substring(0) returns the whole string.
			return name.Substring(name.LastIndexOf('/') + 1);
		}

		/// <summary>
		/// Loads one scene additively through LoadAddScene without fading, without the IsLoading
		/// check and without changing CurrentSceneNames.
		/// </summary>
		public static void AddScene(string scenePaht)
		{
			Instance.StartLoadAddScene(ToSceneName(scenePaht));
		}
		public static void RemoveScene(string scenePath)
		{
			var name = ToSceneName(scenePath);
			// The unload is not awaited, and CurrentSceneNames still lists the scene afterwards.
			SceneManager.UnloadSceneAsync(name);
		}


		public bool IsDontDestroyScene(string sceneName)
		{
			// Exact, case-sensitive name match.
			return dontDestroySceneList.Exists(name => { return name == sceneName; });
		}

		public void AddDontDestroyScene(string sceneName)
		{
			bool result = dontDestroySceneList.Exists(name => { return name == sceneName; });
			if (!result)
			{
				dontDestroySceneList.Add(sceneName);
			}
		}
		public void RemoveDontDestroyScene(string sceneName)
		{
			int index = dontDestroySceneList.FindIndex(name => { return name == sceneName; });
			if (index >= 0)
			{
				dontDestroySceneList.RemoveAt(index);
			}
		}

		/// <summary>
		/// Compares names only, so any loaded scene sharing the active scene's name counts as
		/// active.
		/// </summary>
		public static bool IsBelongActiveScene(GameObject obj)
		{
			Scene activeScene = SceneManager.GetActiveScene();
			return activeScene.name == obj.scene.name;
		}

		public static bool IsInTitle()
		{
			return SceneManager.GetActiveScene().name == "FieldTitle";
		}

		public static bool IsInCafe()
		{
			return SceneManager.GetActiveScene().name == "Cafe01";
		}

		public static bool IsInField()
		{
			return SceneManager.GetActiveScene().name == "Field";
		}

		public static bool IsInAnimationViewer()
		{
			return SceneManager.GetActiveScene().name == "AnimationViewer";
		}

		/// <summary>
		/// アクティブシーン以外のAudioListenerを無効にする。
		/// </summary>
		public static void ResolveMultipleAudioListener()
		{
			// Only listeners on cameras outside the active scene are touched, and listeners
			// disabled here are never enabled again by this method.
			foreach (var camera in Camera.allCameras)
			{
				if (!IsBelongActiveScene(camera.gameObject))
				{
					AudioListener audioListener = camera.GetComponent<AudioListener>();
					if (audioListener)
					{
						audioListener.enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Does nothing outside debug builds. The line is buffered with the prefix and a newline
		/// rather than logged immediately.
		/// </summary>
		public static void LogFormat(string format, params object[] args)
		{
			if (!Debug.isDebugBuild)
			{
				return;
			}
			logStackBuilder.AppendFormat(SceneSequencer.LogPrefix + format + "\n", args);
		}

		/// <summary>
		/// [timestamp Logger] 吐き出す。
		/// </summary>
		public static void OutputLog()
		{
			// Writes the whole buffer as one Debug.Log entry, then empties it by setting Length to
			// 0.
			if (logStackBuilder.Length > 0)
			{
				Debug.Log(logStackBuilder.ToString());
				logStackBuilder.Length = 0;
			}
		}

		/// <summary>
		/// Unlike LogFormat, this logs at once in every build.
		/// </summary>
		public static void LogErrorFormat(string format, params object[] args)
		{
			Debug.LogErrorFormat(SceneSequencer.LogPrefix + format, args);
		}

		public void StartChangeScene(SceneList sceneList)
		{
			StartChangeSceneInner(Mode.SceneTransition, sceneList);
		}

		public void StartChangeSceneStoryConversationAfter(SceneList sceneList)
		{
			StartChangeSceneInner(Mode.StoryConversationAfter, sceneList);
		}

		/// <summary>
		/// The target is left null because LoadScene chooses it from the save data or quest state.
		/// </summary>
		public void StartLoadGame()
		{
			StartChangeSceneInner(Mode.LoadSavedGame, null);
		}
		/// <summary>
		/// targetSceneList is not set here; LoadScene replaces it with the list
		/// QuestExecuter.OnGameStart returns.
		/// </summary>
		public void StartNewGame()
		{
			StartChangeSceneInner(Mode.NewGame, targetSceneList);
		}
		/// <summary>
		/// LoadScene sets this same target again for this mode and also resets NPCs.
		/// </summary>
		public void StartCafeMorning()
		{
			StartChangeSceneInner(Mode.CafeMorning, cafeDailyScene);
		}
		public void StartTitle()
		{
			StartChangeSceneInner(Mode.Title, titleScene);
		}

		/// <summary>
		/// A request made while a load is running is logged as an error and dropped; it is not
		/// queued.
		/// </summary>
		private void StartChangeSceneInner(Mode mode, SceneList sceneList)
		{
			if (IsLoading)
			{
				SceneSequencer.LogErrorFormat("SceneSequencer::StartChangeScene Now loading");
				return;
			}
			this.mode = mode;
			targetSceneList = sceneList;

			StartCoroutine(LoadScene());
		}

		/// <summary>
		/// The names keep the list's order, which matters because LoadScene makes the first one the
		/// active scene.
		/// </summary>
		private void UpdateNextSceneNames(SceneList sceneList)
		{

			if (sceneList == null)
			{
				Debug.LogError("SceneList is Null");
			}

			nextSceneNames = new List<string>();
			for (int i = 0; i < sceneList.ScenePaths.Count; ++i)
			{
				string name = ToSceneName(sceneList.ScenePaths[i]);
				nextSceneNames.Add(name);
			}
		}

		/// <summary>
		/// One-shot: LoadScene passes it to StartLoadingAnimation and then clears it.
		/// </summary>
		bool disableLoadingAnimationText;
		public bool DisableLoadingAnimationText
		{
			get { return disableLoadingAnimationText; }
			set { disableLoadingAnimationText = value; }
		}

		/// <summary>
		/// シーンのロード
		/// </summary>
		private IEnumerator LoadScene()
		{
			// Set before the first yield, so a Start* call made during any later step of this
			// coroutine is rejected.
			IsLoading = true;
			if (OnBeforeLoadScene != null)
			{
				OnBeforeLoadScene();
			}
			MouseCursor.EnableGUI = false;
			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut();
			// Checks once per frame until the fade-out reports finished, so scenes are only
			// unloaded after the fade-out has finished.
			while (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
			{
				yield return new WaitForEndOfFrame();
			}
			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartLoadingAnimation(disableLoadingAnimationText);
			disableLoadingAnimationText = false;

			if (loadingCamera)
			{
				loadingCamera.enabled = true;
			}

			var totalStopwatch = new Stopwatch();
			totalStopwatch.Start();

			// Only happens on the first load: every loaded scene that is not on the keep list is
			// treated as current.
			if (CurrentSceneNames.Count == 0)
			{
				for (int idx = 0; idx < SceneManager.sceneCount; ++idx)
				{
					Scene scene = SceneManager.GetSceneAt(idx);
					if (!scene.isLoaded)
					{
						continue;
					}
					if (IsDontDestroyScene(scene.name))
					{
						continue;
					}
					CurrentSceneNames.Add(scene.name);
				}
			}

			// Raised before any unload, so handlers can still reach objects in the outgoing
			// scenes.
			if (OnDestroyedScenes != null)
			{
				OnDestroyedScenes();
			}

			PrevSceneNames = new List<string>(CurrentSceneNames);
			if (PrevSceneNames != null)
			{
				for (int idx = 0; idx < PrevSceneNames.Count; ++idx)
				{
					string sceneName = PrevSceneNames[idx];
					if (IsDontDestroyScene(sceneName))
					{
						continue;
					}
					SceneSequencer.LogFormat("UnloadScene: '{0}'", sceneName);
					// Each unload is awaited before the next one starts.
					yield return SceneManager.UnloadSceneAsync(sceneName);
				}
				yield return new WaitForEndOfFrame();
			}

			// ゲームデータの保存が終わるまで待つ
			while (SingletonMonoBehaviour<GameSaveThread>.Instance.InProcess)
			{
				yield return null;
			}

			// Cleanup runs twice with one frame between the passes.
			yield return UnloadUnusedAssets();
			yield return null;
			yield return UnloadUnusedAssets();

			if (Debug.isDebugBuild)
			{
				stringBuilder.Length = 0;
				// Profiler figures are logged only in debug builds, once the old scenes are gone
				// and assets have been freed.
				float monoUsed = (float)UnityEngine.Profiling.Profiler.GetMonoUsedSize();
				float monoHeap = (float)UnityEngine.Profiling.Profiler.GetMonoHeapSize();
				float totalAllocated = (float)UnityEngine.Profiling.Profiler.GetTotalAllocatedMemory();
				float totalReserved = (float)UnityEngine.Profiling.Profiler.GetTotalReservedMemory();
				stringBuilder.AppendFormat("mono: {0:f1} / {1:f1} MB ({2:f1}%)\ntotal: {3:f1} / {4:f1} MB ({5:f1}%)\n",
					monoUsed / (1024f * 1024f), monoHeap / (1024f * 1024f), monoUsed / monoHeap * 100f,
					totalAllocated / (1024f * 1024f), totalReserved / (1024f * 1024f), totalAllocated / totalReserved * 100f);
				Debug.Log(stringBuilder.ToString());
			}

			// Set by the mode branches below and acted on after every scene has loaded.
			bool resetNpc = false;
			switch (mode)
			{
			case Mode.NewGame:
				SingletonMonoBehaviour<GameTimer>.Instance.NewGame();
				targetSceneList = SingletonMonoBehaviour<QuestExecuter>.Instance.OnGameStart();
				break;
			case Mode.LoadSavedGame:
				// On PS4 no load is started here, so the Success flag below reflects whatever
				// GameLoadThread already holds.
				if (Application.platform != RuntimePlatform.PS4)
				{
					SingletonMonoBehaviour<GameLoadThread>.Instance.LoadStart
										(SingletonMonoBehaviour<GameSavedata>.Instance.GetCurrentSaveFileName());

					while (SingletonMonoBehaviour<GameLoadThread>.Instance.InProcess)
					{
						yield return null;
					}
				}
				if (SingletonMonoBehaviour<GameLoadThread>.Instance.Success)
				{
					QuestTask prevTask = null;
					SceneList afterScene = null;
					if (!SingletonMonoBehaviour<QuestConditionRepository>.IsNullInstance)
					{
						prevTask = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestPrevTask;
					}
					// A main quest progress value at or below 10000 takes the OnGameStart path;
					// higher values ask OnPlayerSleep for the resume list.
					if (SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress <= 10000)
					{
						// タイトルは強制。
						afterScene = SingletonMonoBehaviour<QuestExecuter>.Instance.OnGameStart();
					}
					else
					{
						// セーブ後のクエストによって、再開場所を変更できるように。
						afterScene = SingletonMonoBehaviour<QuestExecuter>.Instance.OnPlayerSleep();
					}
					// A non-null quest result wins. Otherwise the list and start point come from
					// the save, and a preceding auto-save task overrides the start point with its
					// own.
					if (afterScene)
					{
						targetSceneList = afterScene;
					}
					else if (afterScene == null)
					{
						targetSceneList = SingletonMonoBehaviour<GameSavedata>.Instance.LoadAfterTransitionSecene;
						PlayerStartPointName = SingletonMonoBehaviour<GameSavedata>.Instance.LoadAfterPlayerStartPointName;
						if (prevTask != null && prevTask.autoSave)
						{
							// Auto Saveによる強制セーブタスク。以降、読み込みによって再開場所の変更はない。
							PlayerStartPointName = prevTask.playerStartPointName;
						}

						// トリガーヘルプ ゲーム読み込みをした時のトリガー      
						SingletonMonoBehaviour<HelpTipsManager>.Instance.OnTrigger(HelpTips.TriggerType.EventEnd, DialogueManager.Timing.OnFadeInFinished);
					}



					if (OnLoadSavedGame != null) OnLoadSavedGame();
				}
				else
				{
					// On failure, save data is reset and the title loads instead.
					SceneSequencer.LogErrorFormat("ゲームデータのロードに失敗しました。 {0}", SingletonMonoBehaviour<GameSavedata>.Instance.GetCurrentSaveFileName());
					SingletonMonoBehaviour<GameSavedata>.Instance.NewGame();
					targetSceneList = titleScene;
				}
				break;
			case Mode.CafeMorning:
				targetSceneList = cafeDailyScene;
				resetNpc = true;
				break;
			case Mode.StoryConversationAfter:
				// Non-playable targets never reset NPCs. For playable ones, resetting is the
				// default; forceResetNpc keeps it on, and otherwise
				// NeedStoryConversationAfterResetNpc returning false turns it off and lets
				// NpcSystem run OnQuestConversationAfter instead.
				if (IsPlayableScene(targetSceneList))
				{
					resetNpc = true;
					if (SingletonMonoBehaviour<QuestConditionRepository>.CheckInstance)
					{
						QuestTask prevTask = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestPrevTask;
						if (prevTask != null)
						{
							// 強制リセットにしてある場合は、強制リセット。
							if (prevTask.forceResetNpc)
							{
								resetNpc = true;
							}
							else if (!SingletonMonoBehaviour<QuestConditionRepository>.Instance.NeedStoryConversationAfterResetNpc())
							{
								resetNpc = false;

								NpcSystem npcSys = SingletonMonoBehaviour<NpcSystem>.CheckInstance;
								if (npcSys != null)
									npcSys.OnQuestConversationAfter();
							}
						}
					}
				}
				break;
			}

			if (targetSceneList == titleScene)
			{
				SingletonMonoBehaviour<GameSavedata>.Instance.NewGame();
			}

			// Order matters here: the names and event flag come from the resolved target, and
			// CurrentSceneNames must be replaced before the loops below read it.
			UpdateNextSceneNames(targetSceneList);

			CheckEventScene(targetSceneList);

			CurrentSceneNames = new List<string>(nextSceneNames);
			PrevTargetSceneList = CurrenSceneList;
			CurrenSceneList = targetSceneList;

			// Every scene is registered before any load starts, so TotalProgress covers the whole
			// list from the beginning.
			for (int i = 0; i < CurrentSceneNames.Count; ++i)
			{
				string sceneName = CurrentSceneNames[i];
				if (IsDontDestroyScene(sceneName))
				{
					continue;
				}
				sceneLoadTracker.InitProgress(sceneName);
			}

			for (int i = 0; i < CurrentSceneNames.Count; ++i)
			{
				string sceneName = CurrentSceneNames[i];

				if (IsDontDestroyScene(sceneName))
				{
					// Kept scenes are recorded with a load time of 0 and skipped.
					sceneLoadTracker.UpdateLoadTime(sceneName, 0);
					continue;
				}

				// Scenes load one after another, each waiting for the previous one.
				yield return StartCoroutine(LoadAddScene(sceneName));

				Scene scene = SceneManager.GetSceneByName(sceneName);
				// The first scene in the target list becomes the active scene, which is what
				// IsInCafe, IsInField and IsBelongActiveScene compare against.
				if ((i == 0) && (scene != SceneManager.GetActiveScene()))
				{
					// 最初に読み込まれたシーンをアクティブに設定
					SceneManager.SetActiveScene(scene);
				}
				if (OnAfterLoadScene != null)
				{
					OnAfterLoadScene(scene);
				}
			}

			if (resetNpc)
			{
				NpcSystem npcSys = SingletonMonoBehaviour<NpcSystem>.CheckInstance;
				if (npcSys != null)
				{
					// Runs only after every target scene has loaded.
					npcSys.NpcResetImmediately();
					if (mode == Mode.StoryConversationAfter)
					{
						SingletonMonoBehaviour<CustomerSpawner>.Instance.SpawnAlreadyCustomers();
					}
				}
			}
			mode = Mode.SceneTransition;

			// Real time, so the 0.1 s pause also passes when Time.timeScale is 0.
			yield return new WaitForSecondsRealtime(0.1f);

			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StopLoadingAnimation();

			if (loadingCamera)
			{
				loadingCamera.enabled = false;
			}

			if (OnStartedScenes != null)
			{
				// Times the OnStartedScenes handlers together and adds the result to the buffered
				// log.
				stopwatch.Reset();
				stopwatch.Start();
				OnStartedScenes();
				stopwatch.Stop();
				SceneSequencer.LogFormat("OnStartedScenes = {0} ms", stopwatch.ElapsedMilliseconds);
			}

			totalStopwatch.Stop();
			SceneSequencer.LogFormat("TotalLoadTime = {0} ms", totalStopwatch.ElapsedMilliseconds);

			OutputLog();

			// Recorded only here, so TransitionBetweenCafeAndField compares against the last
			// completed load.
			previousTargetSceneList = targetSceneList;
			sceneLoadTracker.ClearProgresses();
			// Cleared two frames before the fade-in starts, so waiters polling IsLoading resume
			// while the screen is still faded out.
			IsLoading = false;
			yield return null;
			yield return null;

			if (!DisableStartFadeIn)
			{
				SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeIn(null, OnFadeInFinished);
			}
			DisableStartFadeIn = false;
		}


		private void CheckEventScene(SceneList sceneList)
		{
			bool isPlayableScene = IsPlayableScene(sceneList);
			// Any target other than the cafe or field daily list is an event scene.
			IsEventScene = !isPlayableScene;
			SceneSequencer.LogFormat("CheckEventScene: {0}, IsEventScene = {1}", sceneList.name, IsEventScene);
		}

		private bool IsPlayableScene(SceneList sceneList)
		{
			return sceneList == cafeDailyScene
				|| sceneList == fieldDailyScene;
		}


		public void StartLoadAddScene(string sceneName)
		{
			// A standalone load, so its buffered log is flushed as soon as it finishes.
			StartCoroutine(LoadAddScene(sceneName, false, true));
		}



		/// <summary>
		/// 指定されたシーンを追加でロードする
		/// </summary>
		/// <param name="sceneName">シーン名.</param>
		private IEnumerator LoadAddScene(string sceneName, bool allowSceneActivation = false, bool outputLog = false)
		{
			// These callbacks pass the loader's activation and progress events to
			// sceneLoadTracker, between the StartLoad and StopLoad calls below.
			Action beforeActivation = () =>
			{
				sceneLoadTracker.BeforeActivation();
			};

			Action afterActivation = () =>
			{
				sceneLoadTracker.AfterActivation();
			};

			Action<float> onProgress = (float progress) =>
			{
				sceneLoadTracker.UpdateProgress(progress);
			};

			sceneLoadTracker.StartLoad(sceneName);
            AssetBundleSceneLoader sceneLoader = new AssetBundleSceneLoader();
			yield return sceneLoader.LoadAddScene(sceneName, beforeActivation, afterActivation, onProgress, false, allowSceneActivation);
            sceneLoadTracker.StopLoad();
			SceneSequencer.LogFormat(sceneLoadTracker.GetLog());

			if (outputLog)
			{
				OutputLog();
			}
		}


		/// <summary>
		/// The per-scene section appears only while loading. A negative load time from the tracker
		/// leaves the time blank, and a scene that is not loaded is shown in red using Unity rich
		/// text.
		/// </summary>
		public void AppendDebugText(ref StringBuilder builder)
		{
			string targetName = (targetSceneList != null) ? targetSceneList.name : string.Empty;
			string sceneType = IsEventScene ? "Event" : "Playable";
			builder.AppendFormat("SceneSequencer: {0}, {1}\n", targetName, sceneType);

			if (IsLoading)
			{
				builder.AppendFormat("\n--- LoadScenes --- {0:000.0}\n", TotalProgress * 100f);

				for (int i = 0; i < CurrentSceneNames.Count; ++i)
				{
					string sceneName = CurrentSceneNames[i];
					var scene = SceneManager.GetSceneByName(sceneName);
					string timeText = string.Empty;
					long loadTIme = sceneLoadTracker.GetLoadTime(sceneName);
					if (loadTIme >= 0)
					{
						timeText = loadTIme.ToString() + " ms";
					}
					float progress = sceneLoadTracker.GetProgress(sceneName);
					builder.AppendFormat("{0}: {1}, {2:000.0}\n", sceneName, scene.isLoaded ? timeText : "<color=red>Unloaded</color>", progress * 100f);
				}
			}
		}


		public IEnumerator UnloadUnusedAssets()
		{

			// アセットバンドルをいったんクリーンする。
			if (!SingletonMonoBehaviour<AssetBundleRepository>.IsNullInstance)
			{
				stopwatch.Reset();
				stopwatch.Start();
				SingletonMonoBehaviour<AssetBundleRepository>.Instance.CleanupAll();
				stopwatch.Stop();
				SceneSequencer.LogFormat("AssetBundleRepository.CleanupAll = {0} ms", stopwatch.ElapsedMilliseconds);
			}

			// どこかの参照が付いているアセットはぐ解放されなかったり、ロードしたシーンの一部は参照がないものもあり GCしきれないことがある。
			// 適切なオブジェクトのキャッシュ化と参照を消すタイミングの調整が必要。
			// どこかの参照が残っているオブジェクトは、保存対象だったり、他のシーンの間でも継続的に扱うオブジェクト、一時的な状態で使われているオブジェクトなので、
			// やみくもにUnloadできない。
			// 場面場面で使われる設定を見直す必要あり。
			stopwatch.Reset();
			stopwatch.Start();
			// The coroutine waits for Unity's unload operation to complete before the garbage
			// collection below.
			yield return Resources.UnloadUnusedAssets();
			stopwatch.Stop();
			SceneSequencer.LogFormat("Resources.UnloadUnusedAssets = {0} ms", stopwatch.ElapsedMilliseconds);
			// The second collection reclaims objects whose finalizers ran during
			// WaitForPendingFinalizers.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}
		
	}
}
