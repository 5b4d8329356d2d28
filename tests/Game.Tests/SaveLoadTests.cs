using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using BRIMELIN;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveLoadTests : EngineTest, IDisposable
	{
		static string tempRoot;

		// The engine stand-in reads its folders once, on first use: point them at a temp folder before any test runs.
		[ModuleInitializer]
		internal static void UseTempDataFolders()
		{
			if (Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") != null)
			{
				return;
			}
			tempRoot = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(tempRoot, "Data"));
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(tempRoot, "persistent"));
			AppDomain.CurrentDomain.ProcessExit += (s, e) =>
			{
				try { Directory.Delete(tempRoot, true); } catch (IOException) { }
			};
		}

		// The save folder: persistentDataPath/<steam user id>/
		static string SaveFolder
		{
			get { return Application.persistentDataPath + "/" + Steamworks.SteamUser.GetSteamID() + "/"; }
		}

		// The kit's folder: dataPath/../savedata/
		static string KitFolder
		{
			get { return Path.GetFullPath(Application.dataPath + "/../savedata/"); }
		}

		void IDisposable.Dispose()
		{
			try
			{
				base.Dispose();
			}
			finally
			{
				foreach (string folder in new[] { SaveFolder, KitFolder, Application.persistentDataPath + "/save/" })
				{
					if (Directory.Exists(folder))
					{
						Directory.Delete(folder, true);
					}
				}
			}
		}

		/// <summary>Sets a serialized field as the scene file would.</summary>
		static T Set<T>(T target, string field, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					info.SetValue(target, value);
					return target;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// The resident objects of the Common scene that saving and loading go through.
		static GameObject Common()
		{
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			GameObject common = new GameObject("Common");
			common.AddComponent<SceneSequencer>();
			common.AddComponent<BackgroundWorkThread>();
			common.AddComponent<GameSaveThread>();
			common.AddComponent<GameLoadThread>();
			common.AddComponent<GameSummaryLoadThread>();
			common.AddComponent<GameSavedata>();
			common.AddComponent<GameTimer>();
			common.AddComponent<CafeReputation>();
			common.AddComponent<CafeMenu>();
			common.AddComponent<LocaleRepository>();
			common.AddComponent<LocalizedTextRepository>();
			common.AddComponent<TransitionFadeScreen>();
			GameObject canvas = new GameObject("DialogCanvas", typeof(RectTransform));
			UnityEngine.Object.DontDestroyOnLoad(canvas);
			Set(common.AddComponent<DialogueCreator>(), "parent", canvas.transform);
			Set(common.AddComponent<DialogueManager>(), "errMsgDialog", EngineHost.CreatePrefab("ErrorDialog"));
			Set(GameLoadThread.Instance, "loadErrorMessage", Text("LoadError"));
			Set(GameSaveThread.Instance, "saveErrorMessage", Text("SaveError"));
			EngineHost.Step();
			return common;
		}

		static LocalizedTextReference Text(string id)
		{
			LocalizedTextPath path = ScriptableObject.CreateInstance<LocalizedTextPath>();
			path.Path = "menu/dialog";
			return new LocalizedTextReference(path, id);
		}

		// Steps frames (the worker thread runs beside them) until the job is done.
		static void StepWhile(Func<bool> inProcess)
		{
			for (int i = 0; i < 500 && inProcess(); i++)
			{
				EngineHost.Step();
				Thread.Sleep(2);
			}
			Assert.False(inProcess());
		}

		protected void DumpExceptions()
		{
			foreach (string e in this.Exceptions) Console.WriteLine(e);
		}

		static void Save(int fileNo)
		{
			GameSavedata.Instance.SaveFileNo = fileNo;
			GameSaveThread.Instance.StartSave();
			StepWhile(() => GameSaveThread.Instance.InProcess);
		}

		static void Load(int fileNo)
		{
			GameSavedata.Instance.SaveFileNo = fileNo;
			GameLoadThread.Instance.LoadStart();
			StepWhile(() => GameLoadThread.Instance.InProcess);
		}

		[Fact]
		public void GameSavedToASlotLoadsBackIntoTheRepositories()
		{
			Common();
			Recipe omelette = Asset<Recipe>("Omelette");
			Dish dish = new Dish();
			dish.OnProduced(new DishProducer.ProduceParam() { recipe = omelette }, 3, 0, null, null, null, null, null, 0);
			CafeMenu.Instance[0] = dish;
			GameTimer.Instance.ResetGameTime(3, 14, 30, 0);
			CafeReputation.Instance.Reputation = 42f;
			CafeReputation.Instance.VisitorCount = 7;
			TimeSpan saved = GameTimer.Instance.GameTime;

			Save(2);
			Assert.True(GameSaveThread.Instance.Success);
			Assert.True(File.Exists(SaveFolder + "Save0002.dat"));

			GameSavedata.Instance.NewGame();
			Assert.Equal(0f, CafeReputation.Instance.Reputation);

			Load(2);
			Assert.True(GameLoadThread.Instance.Success);
			Assert.InRange((GameTimer.Instance.GameTime - saved).TotalSeconds, 0, 1);
			Assert.Equal(42f, CafeReputation.Instance.Reputation);
			Assert.Equal(7, CafeReputation.Instance.VisitorCount);
			// the dish on the menu refers to the same recipe asset again
			Assert.Same(omelette, CafeMenu.Instance[0].Recipe);
			Assert.Equal(3, CafeMenu.Instance[0].Rank);
		}

		[Fact]
		public void SaveListShowsTheSummaryOfEachSlot()
		{
			Common();
			GameTimer.Instance.ResetPlayTime(0, 2, 0, 0);
			Save(3);
			GameTimer.Instance.ResetPlayTime(0, 5, 0, 0);
			Save(1);
			File.WriteAllBytes(SaveFolder + "Broken.dat", new byte[] { 1, 2, 3 });

			SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.LoadStart();
			StepWhile(() => SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.InProcess);

			var summaries = SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.Summaries;
			Assert.Equal(new[] { 1, 3 }, summaries.ConvertAll(x => x.FileNo));
			Assert.Equal("Save0001.dat", summaries[0].FileName);
			Assert.Equal(5, TimeSpan.FromTicks(summaries[0].playTime).Hours);
			Assert.Equal(2, TimeSpan.FromTicks(summaries[1].playTime).Hours);
			Assert.Equal(DateTime.Now.Date, new DateTime(summaries[0].saveTime).Date);
		}

		[Fact]
		public void ConsoleSavePathWritesAndReadsASave()
		{
			Common();
			CafeReputation.Instance.Reputation = 42f;
			Save(1);
			byte[] save = File.ReadAllBytes(SaveFolder + "Save0001.dat");
			string path = FsSavedata.dataPath + "/Save0001.dat";

			FsSavedata.Write(path, new byte[] { 1, 2, 3 });
			FsSavedata.Write(path, save);
			Assert.True(FsSavedata.Exists(path));
			Assert.False(FsSavedata.Exists(FsSavedata.dataPath + "/Save0002.dat"));
			byte[] read = FsSavedata.Read(path);

			GameSavedata.Instance.NewGame();
			using (BinaryReader reader = new BinaryReader(new MemoryStream(read)))
			{
				DataChunk.ReadResult game = DataChunk.Read(reader, "GAME");
				GameSavedata.Instance.LoadFromJson(System.Text.Encoding.UTF8.GetString(game.data, 0, game.size));
			}
			Assert.Equal(42f, CafeReputation.Instance.Reputation);
		}

		static KeyBind Bind(string action, string key)
		{
			return new KeyBind() { action = action, key = key };
		}

		// The options and key bindings the Common scene holds at each start of the program.
		static void StartWithOptions()
		{
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			GameObject common = new GameObject("Common");
			common.AddComponent<BackgroundWorkThread>();
			common.AddComponent<LocaleRepository>();
			common.AddComponent<OptionInfo>();
			KeyBindList keyboard = ScriptableObject.CreateInstance<KeyBindList>();
			keyboard.list = new[] { Bind("MoveLeft", "A"), Bind("MoveRight", "D") };
			KeyBindList pad = ScriptableObject.CreateInstance<KeyBindList>();
			pad.list = new[] { Bind("MoveLeft", "Joystick1Axis1-"), Bind("MoveRight", "Joystick1Axis1+") };
			KeyBindConditionRepository keyBinds = common.AddComponent<KeyBindConditionRepository>();
			Set(keyBinds, "windowsKeyBindList", keyboard);
			Set(keyBinds, "gamePadKeybinds", new[] { pad });
			common.AddComponent<OptionInfoSaveThread>();
			EngineHost.Step(2);
		}

		[Fact]
		public void OptionsAndKeyBindingsComeBackAtTheNextStart()
		{
			StartWithOptions();
			OptionInfo.Instance.MessageWaitIndex = 2;
			OptionInfo.Instance.IsCameraUDReverse = true;
			KeyBindConditionRepository.Instance.ChangeKey("MoveLeft", "J", 2);
			Assert.Equal("J", KeyBindConditionRepository.Instance.FindKey("MoveLeft", 2));
			OptionInfoSaveThread.Instance.StartSave();
			StepWhile(() => OptionInfoSaveThread.Instance.InProcess);
			Assert.True(File.Exists(SaveFolder + "Option.bin"));

			EngineHost.Reset();
			EngineHost.LoadScene("Test");
			StartWithOptions();

			Assert.Equal(2, OptionInfo.Instance.MessageWaitIndex);
			Assert.True(OptionInfo.Instance.IsCameraUDReverse);
			Assert.Equal("J", KeyBindConditionRepository.Instance.FindKey("MoveLeft", 2));
			Assert.Equal("D", KeyBindConditionRepository.Instance.FindKey("MoveRight", 2));
		}

		// A data asset as the project holds it: its SavedataID is serialized, and OnEnable registers it.
		static T Asset<T>(string name) where T : SaveableReferenceScriptableObject
		{
			T data = ScriptableObject.CreateInstance<T>();
			Set(data, "savedataID", SavedataID.NewID());
			T asset = UnityEngine.Object.Instantiate(data);
			asset.name = name;
			return asset;
		}

		[Fact]
		public void SaveTestKitWritesASaveItsSummaryLoaderLists()
		{
			Directory.CreateDirectory(KitFolder);
			SaveTestScriptableObject testAsset = Asset<SaveTestScriptableObject>("TestData");
			GameObject root = new GameObject("SaveTest");
			root.AddComponent<SaveTestRoot>();
			root.AddComponent<SaveTestConditionRepository>().list.Add(new SaveTestCondition() { testData = testAsset, intMember = 5 });
			SaveThread saveThread = root.AddComponent<SaveThread>();
			SummaryLoader summaryLoader = root.AddComponent<SummaryLoader>();
			EngineHost.Step();

			saveThread.StartSave(4);
			StepWhile(() => saveThread.InProcess);
			summaryLoader.LoadStart();
			StepWhile(() => summaryLoader.InProcess);

			Assert.Equal(4, Assert.Single(summaryLoader.Summaries).FileNo);
			using (BinaryReader reader = new BinaryReader(File.OpenRead(KitFolder + "save0004.dat")))
			{
				DataChunk.ReadResult game = DataChunk.Read(reader, "GAME");
				SaveTestConditionRepository.Instance.list.Clear();
				SaveTestRoot.Instance.OnLoad(Savedata.FromJson<SaveTestConditionRepositorySavedata>(System.Text.Encoding.UTF8.GetString(game.data, 0, game.size)));
			}
			SaveTestCondition loaded = Assert.Single(SaveTestConditionRepository.Instance.list);
			Assert.Same(testAsset, loaded.testData);
			Assert.Equal(5, loaded.intMember);
		}

		static QuestTask Task(int progress)
		{
			QuestTask task = Asset<QuestTask>("Task" + progress);
			task.progress = progress;
			return task;
		}

		const string Cafe01 = "Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity";

		// The story and the resident objects that loading a game asks (the Common scene's).
		static Quest Story()
		{
			Quest main = Asset<Quest>("Main");
			main.list.AddRange(new[] { Task(0), Task(10000), Task(30000), Task(90000) });
			TimeSlot sleepTime = Asset<TimeSlot>("SleepTime");
			sleepTime.endTime = new GameTime(TimeSpan.FromHours(6));

			GameObject story = new GameObject("Story");
			story.SetActive(false);
			Set(story.AddComponent<QuestRepository>(), "quests", new System.Collections.Generic.List<Quest>() { main });
			Set(story.AddComponent<QuestConditionRepository>(), "questMain", main);
			story.AddComponent<QuestExecuter>();
			Set(story.AddComponent<HelpTipsConditionRepository>(), "tipsList", ScriptableObject.CreateInstance<HelpTipsList>());
			story.AddComponent<HelpTipsManager>();
			PlayerSleeper sleeper = story.AddComponent<PlayerSleeper>();
			Set(sleeper, "playerSleepTime", sleepTime);
			Set(sleeper, "minSleepTime", new GameTime(TimeSpan.FromHours(1)));
			TimeSlot businessHours = Asset<TimeSlot>("BusinessHours");
			businessHours.startTime = new GameTime(TimeSpan.FromHours(10));
			businessHours.endTime = new GameTime(TimeSpan.FromHours(18));
			Set(sleeper, "cafeBusinessHours", businessHours);
			story.SetActive(true);
			return main;
		}

		[Fact]
		public void LoadedGameResumesInTheSavedSceneAtTheSavedStartPoint()
		{
			EngineHost.RegisterScene(Cafe01, scene => new GameObject("CafeCounter"));
			Common();
			Story();
			SceneList cafe = List("CafeDaily", Cafe01);
			SceneSequencer.Instance.cafeDailyScene = cafe;
			Set(GameSavedata.Instance, "loadAfterTransitionScene", cafe);
			Set(GameSavedata.Instance, "loadAfterPlayerStartPointName", "BedSide");
			QuestConditionRepository.Instance.QuestMainCondition.progress = 20000;
			CafeReputation.Instance.Reputation = 42f;
			Save(2);
			GameSavedata.Instance.NewGame();
			Assert.Equal(0, QuestConditionRepository.Instance.QuestMainProgress);

			// the title's Load on slot 2
			GameSavedata.Instance.SaveFileNo = 2;
			SceneSequencer.Instance.StartLoadGame();
			EngineHost.Step();
			StepWhile(() => SceneSequencer.Instance.IsLoading);

			Assert.True(GameLoadThread.Instance.Success);
			Assert.Equal("Cafe01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.NotNull(GameObject.Find("CafeCounter"));
			Assert.Equal("BedSide", SceneSequencer.Instance.PlayerStartPointName);
			Assert.Equal(20000, QuestConditionRepository.Instance.QuestMainProgress);
			Assert.Equal(42f, CafeReputation.Instance.Reputation);
		}

		[Fact]
		public void SleepingSavesTheCurrentSlot()
		{
			Common();
			Story();
			GameObject cafe = new GameObject("Cafe");
			cafe.AddComponent<CafeDailyEvaluationUpdater>();
			cafe.AddComponent<OptionInfo>();
			cafe.AddComponent<AssetBundleRepository>();
			SEPlayer se = cafe.AddComponent<SEPlayer>();
			// the "audios/se" bundle: a clip for every name of the player's table, and the morning's
			var names = new System.Collections.Generic.List<string>((string[])typeof(SEPlayer).GetField("SoundFileName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(se));
			names.AddRange((string[])typeof(SEPlayer).GetField("preLoadClipFileName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(se));
			names.Add("EventMorning");
			foreach (string file in names)
			{
				AudioClip clip = AudioClip.Create(file, 44100, 1, 44100, false);
				AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", file, "wav"), clip);
			}
			GameSavedata.Instance.SaveFileNo = 5;
			GameTimer.Instance.ResetGameTime(2, 23, 0, 0);
			EngineHost.Step();

			// the bed's event
			PlayerSleeper.Instance.SleepStart();
			EngineHost.Step();
			StepWhile(() => PlayerSleeper.Instance.Running);

			GameSavedata.Instance.NewGame();
			Load(5);
			Assert.True(GameLoadThread.Instance.Success);
			// saved after waking up on the next morning
			Assert.Equal(3, GameTimer.Instance.GameTime.Days);
			Assert.Equal(6, GameTimer.Instance.GameTime.Hours);
		}

		[Fact]
		public void FinishingAStoryThatAutoSavesWritesTheCurrentSlot()
		{
			Common();
			Quest main = Story();
			new GameObject("Achievements").AddComponent<AchievementUnlocker>().quests = new AchievementUnlocker.AchievementQuestTask[0];
			QuestTask story = main.list[1];
			story.autoSave = true;
			story.scenes = new System.Collections.Generic.List<SceneList>() { List("Story", "Assets/BRIMELIN/Scenes/Story/Story01.unity") };
			QuestConditionRepository.Instance.QuestMainCondition.progress = story.progress;
			GameSavedata.Instance.SaveFileNo = 4;
			Assert.NotNull(QuestExecuter.Instance.StartQuest(QuestConditionRepository.Instance.QuestMainCondition, null));

			// the story's conversation ends
			string startPoint;
			QuestExecuter.Instance.OnStoryConversationFinished(out startPoint);
			StepWhile(() => GameSaveThread.Instance.InProcess);

			GameSavedata.Instance.NewGame();
			Load(4);
			Assert.True(GameLoadThread.Instance.Success);
			Assert.Equal(story.progress + 1, QuestConditionRepository.Instance.QuestMainProgress);
		}

		static SceneList List(string name, params string[] paths)
		{
			SceneList list = ScriptableObject.CreateInstance<SceneList>();
			list.name = name;
			list.ScenePaths.AddRange(paths);
			return list;
		}

		[Fact]
		public void DamagedSaveIsReportedAndTheGameGoesBackToAFreshTitle()
		{
			const string FieldTitle = "Assets/BRIMELIN/Scenes/Title/FieldTitle.unity";
			EngineHost.RegisterScene(FieldTitle, scene => new GameObject("TitleStage"));
			Common();
			SceneSequencer.Instance.titleScene = List("Title", FieldTitle);
			CafeReputation.Instance.Reputation = 42f;
			Save(1);
			byte[] bytes = File.ReadAllBytes(SaveFolder + "Save0001.dat");
			bytes[bytes.Length - 3] ^= 0x5a;
			File.WriteAllBytes(SaveFolder + "Save0001.dat", bytes);

			// the title's Load on slot 1
			GameSavedata.Instance.SaveFileNo = 1;
			SceneSequencer.Instance.StartLoadGame();
			EngineHost.Step();
			StepWhile(() => SceneSequencer.Instance.IsLoading);

			Assert.False(GameLoadThread.Instance.Success);
			Assert.NotNull(GameObject.Find("ErrorDialog(Clone)"));
			Assert.Equal("FieldTitle", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(0f, CafeReputation.Instance.Reputation);
		}
	}
}
