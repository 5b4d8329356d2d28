/*
 * Integration tests that run the game's save and load paths inside a stepped engine host. Helpers
 * build the resident objects a scene would hold by adding components to inactive GameObjects,
 * passing their serialized fields by name through Set, and then activating them. Save and Load set
 * the slot on GameSavedata, start the worker, and let StepWhile advance frames until the worker's
 * InProcess flag drops. Most tests change state, save, reset with NewGame, load, and check that
 * the values come back. Others cover refused versions, damaged files, the console file path,
 * options across a restart, the test kit, and the title's slot menus driven by simulated keys.
 */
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
	/// <summary>
	/// xUnit builds a fresh instance for each test, so the Dispose below runs after every test and
	/// each test starts with empty save folders.
	/// </summary>
	public class SaveLoadTests : EngineTest, IDisposable
	{
		// The save folder: persistentDataPath/<steam user id>/
		static string SaveFolder
		{
			// The Steam user id is part of the path, so each test writes to a per-user folder. The
			// trailing slash lets file names be appended directly, as in SaveFolder +
			// "Save0002.dat".
			get { return Application.persistentDataPath + "/" + Steamworks.SteamUser.GetSteamID() + "/"; }
		}

		// The kit's folder: dataPath/../savedata/
		static string KitFolder
		{
			// GetFullPath resolves the "..", so the kit folder sits beside dataPath rather than
			// inside it.
			get { return Path.GetFullPath(Application.dataPath + "/../savedata/"); }
		}

		void IDisposable.Dispose()
		{
			// The engine teardown runs first, inside try, so the folders are still deleted when
			// that teardown throws.
			try
			{
				base.Dispose();
			}
			finally
			{
				foreach (string folder in new[] { SaveFolder, KitFolder, Application.persistentDataPath + "/save/" })
				{
					// Not every test creates every folder, so each one is checked before the
					// recursive delete.
					if (Directory.Exists(folder))
					{
						Directory.Delete(folder, true);
					}
				}
			}
		}

		// The resident objects of the Common scene that saving and loading go through.
		static GameObject Common()
		{
			// Registered before any component is added, so it is already in place when the
			// components below start.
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
			common.AddComponent<Weather>();
			common.AddComponent<DragonStatus>();
			common.AddComponent<LocaleRepository>();
			common.AddComponent<LocalizedTextRepository>();
			common.AddComponent<TransitionFadeScreen>();
			GameObject canvas = new GameObject("DialogCanvas", typeof(RectTransform));
			// Kept across scene loads, so dialogs parented to it survive the tests that change the
			// active scene.
			UnityEngine.Object.DontDestroyOnLoad(canvas);
			Set(common.AddComponent<DialogueCreator>(), "parent", canvas.transform);
			// The prefab is named "ErrorDialog", so its instance shows up as "ErrorDialog(Clone)"
			// in the damaged-save test.
			Set(common.AddComponent<DialogueManager>(), "errMsgDialog", EngineHost.CreatePrefab("ErrorDialog"));
			Set(GameLoadThread.Instance, "loadErrorMessage", Text("menu/dialog", "LoadError"));
			Set(GameSaveThread.Instance, "saveErrorMessage", Text("menu/dialog", "SaveError"));
			// One frame lets the added components run their start-up before a test touches their
			// singletons.
			EngineHost.Step();
			return common;
		}

		// Steps frames (the worker thread runs beside them) until the job is done.
		static void StepWhile(Func<bool> inProcess)
		{
			// Allows at most 500 frames, with a 2 ms sleep after each, so the worker thread gets
			// real time to run. The loop stops as soon as the job reports it is done.
			for (int i = 0; i < 500 && inProcess(); i++)
			{
				EngineHost.Step();
				Thread.Sleep(2);
			}
			// If the job is still running after 500 frames, the test fails here instead of going
			// on with a half-finished save or load.
			Assert.False(inProcess());
		}

		static void Save(int fileNo)
		{
			// The worker reads the slot from GameSavedata, so it is set before the start call.
			// Slot 2 becomes "Save0002.dat".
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

		// The item inventory over an (empty) foodstuff table.
		static void Inventory()
		{
			GameObject items = new GameObject("Items");
			// A component added to an inactive object does not wake until the object is activated.
			// This lets the injected lists be in place before the repositories first read them.
			items.SetActive(false);
			Set(items.AddComponent<FoodstuffRepository>(), "foodstuffList", ScriptableObject.CreateInstance<FoodstuffList>());
			Set(items.AddComponent<ItemInventory>(), "foodstuffAddedValueList", ScriptableObject.CreateInstance<FoodstuffAddedValueList>());
			items.SetActive(true);
			EngineHost.Step();
		}

		// The recipe table and the cook's progress with each recipe.
		static void Recipes(params Recipe[] recipes)
		{
			RecipeList list = ScriptableObject.CreateInstance<RecipeList>();
			list.list.AddRange(recipes);
			GameObject cook = new GameObject("Recipes");
			cook.SetActive(false);
			Set(cook.AddComponent<RecipeRepository>(), "recipeList", list);
			// An empty start list, so no recipe is unlocked except by the test.
			Set(cook.AddComponent<RecipeConditionRepository>(), "startUnlockedRecipes", new System.Collections.Generic.List<Recipe>());
			cook.SetActive(true);
		}

		// The cafe's staff (one helper) and their conditions.
		static Staff Staffs()
		{
			Staff helper = Asset<Staff>("Helper");
			StaffList list = ScriptableObject.CreateInstance<StaffList>();
			list.list.Add(helper);
			GameObject staff = new GameObject("Staff");
			staff.SetActive(false);
			// The staff list is a public field, so it is assigned directly rather than through
			// Set.
			staff.AddComponent<StaffConditionRepository>().staffs = list;
			staff.SetActive(true);
			return helper;
		}

		[Fact]
		public void GameSavedToASlotLoadsBackIntoTheRepositories()
		{
			// Builds a game state that touches each repository, then checks every value after a
			// save, a reset and a load of slot 2.
			Common();
			Characters("Rita", "Ignis");
			Recipe omelette = Asset<Recipe>("Omelette");
			Dish dish = new Dish();
			// The 3 is the dish's rank, which is checked again as Rank after loading.
			dish.OnProduced(new DishProducer.ProduceParam() { recipe = omelette }, 3, 0, null, null, null, null, null, 0);
			CafeMenu.Instance[0] = dish;
			Inventory();
			Recipes(omelette);
			Staff helper = Staffs();
			StaffConditionRepository.Instance.Find(helper).SetExperience(120);
			RecipeConditionRepository.Instance.Find(omelette).SetAvailable(true);
			RecipeConditionRepository.Instance.Find(omelette).SetChefCookedCount(12);
			// The inventory gets a clone, so it holds a dish object separate from the one on the
			// menu.
			ItemInventory.Instance.AddDish(new ItemDataDish(dish.Clone() as Dish));
			ItemInventory.Instance.AddDragonManure(new ItemDataDragonManure(3));
			// Day 3 at 14:30:00, going by the sleep test, where the first two arguments are the
			// day and the hour.
			GameTimer.Instance.ResetGameTime(3, 14, 30, 0);
			CafeReputation.Instance.Reputation = 42f;
			CafeReputation.Instance.VisitorCount = 7;
			Weather.Instance.SetWeather(WeatherType.Rainy);
			Weather.Instance.IsFixedWeather = true;
			DragonStatus.Instance.CurrentBodyColor = 2;
			// Captured after setting the clock. Loading is then allowed to land within one second
			// of this value, because frames pass while saving.
			TimeSpan saved = GameTimer.Instance.GameTime;
			// a field spawn point given manure, and a condition that a spawner made at run time added for the same point
			FoodstuffSpawnPoint bush = Asset<FoodstuffSpawnPoint>("Bush");
			GameObject field = new GameObject("Field");
			field.SetActive(false);
			FoodstuffSpawnConditionRepository spawns = field.AddComponent<FoodstuffSpawnConditionRepository>();
			FoodstuffSpawnPointList points = ScriptableObject.CreateInstance<FoodstuffSpawnPointList>();
			points.list.Add(bush);
			Set(spawns, "foodstuffSpawnPointList", points);
			PlantProductionList plants = ScriptableObject.CreateInstance<PlantProductionList>();
			plants.list.Add(ScriptableObject.CreateInstance<PlantProduction>());
			Set(spawns, "plantProductionList", plants);
			field.SetActive(true);
			// UseDragonManure on the field point's condition should come back as a count of 1. The
			// condition under the "12345" key is only created, so the save has to hold both
			// conditions for the same point.
			spawns.Find(new FoodstuffSpawnKey(bush, string.Empty)).UseDragonManure();
			spawns.Find(new FoodstuffSpawnKey(bush, "12345"));

			Save(2);
			Assert.True(GameSaveThread.Instance.Success);
			Assert.True(File.Exists(SaveFolder + "Save0002.dat"));

			// NewGame clears the state. Reputation reads 0 here, so the later 42 can only come
			// from the file.
			GameSavedata.Instance.NewGame();
			Assert.Equal(0f, CafeReputation.Instance.Reputation);

			Load(2);
			Assert.True(GameLoadThread.Instance.Success);
			Assert.InRange((GameTimer.Instance.GameTime - saved).TotalSeconds, 0, 1);
			Assert.Equal(42f, CafeReputation.Instance.Reputation);
			Assert.Equal(7, CafeReputation.Instance.VisitorCount);
			Assert.Equal(WeatherType.Rainy, Weather.Instance.CurrentWeather);
			Assert.True(Weather.Instance.IsFixedWeather);
			// The dragon's name is looked up through the roll definer's dragon character, so the
			// character reference has to resolve again after loading.
			Assert.Equal("Ignis", CharacterConditionRepository.Instance.Find(CharacterRollDefiner.Instance.dragonCharacter).ArrangementName);
			Assert.Equal(2, DragonStatus.Instance.CurrentBodyColor);
			// the dish on the menu refers to the same recipe asset again
			Assert.Same(omelette, CafeMenu.Instance[0].Recipe);
			Assert.Equal(3, CafeMenu.Instance[0].Rank);
			Assert.Equal(120, StaffConditionRepository.Instance.Find(helper).ExperiencePoint);
			Assert.True(RecipeConditionRepository.Instance.Find(omelette).Available);
			Assert.Equal(12, RecipeConditionRepository.Instance.Find(omelette).ChefCookedCount);
			// The dish in the inventory resolves to the same recipe asset, through the SavedataID
			// that Asset gave it.
			Assert.Same(omelette, Assert.Single(ItemInventory.Instance.DishList).Dish.Recipe);
			Assert.Equal(3, ItemInventory.Instance.DragonManure.Count);
			Assert.Equal(1, spawns.Find(new FoodstuffSpawnKey(bush, string.Empty)).DragonManureCount);
		}

		[Fact]
		public void SaveOfANewerVersionIsRefused()
		{
			Common();
			CafeReputation.Instance.Reputation = 42f;
			// Starts from a real savedata object, so only the version differs from a valid save.
			GameSavedataSavedata newer = (GameSavedataSavedata)GameSavedata.Instance.OnSave();
			// One past the version the game writes, so the file claims to come from a newer build.
			newer.version = GameSavedata.SavedataVersion + 1;
			Directory.CreateDirectory(SaveFolder);
			using (BinaryWriter writer = new BinaryWriter(File.Create(SaveFolder + "Save0001.dat")))
			{
				// Written as a compressed GAME chunk with an MD5 hash, the layout the loader
				// reads. The refusal therefore comes from the version, not from a broken chunk.
				DataChunk.WriteChunk(writer, "GAME", 0, System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(newer)), DataChunk.Option.Compress, DataChunk.HashType.MD5);
			}
			GameSavedata.Instance.NewGame();

			Load(1);
			Assert.False(GameLoadThread.Instance.Success);
			// The loader left the state as NewGame set it, so none of the refused file reached the
			// repositories.
			Assert.Equal(0f, CafeReputation.Instance.Reputation);
		}

		[Fact]
		public void ConsoleSavePathWritesAndReadsASave()
		{
			Common();
			CafeReputation.Instance.Reputation = 42f;
			Save(1);
			// The save the game wrote is taken whole and pushed through the console file path.
			byte[] save = File.ReadAllBytes(SaveFolder + "Save0001.dat");
			string path = FsSavedata.dataPath + "/Save0001.dat";

			// A short write comes first, so the later Read must return the full second write, not
			// the first bytes or a mix of both.
			FsSavedata.Write(path, new byte[] { 1, 2, 3 });
			FsSavedata.Write(path, save);
			Assert.True(FsSavedata.Exists(path));
			// Exists has to answer per file, not per folder.
			Assert.False(FsSavedata.Exists(FsSavedata.dataPath + "/Save0002.dat"));
			byte[] read = FsSavedata.Read(path);

			GameSavedata.Instance.NewGame();
			using (BinaryReader reader = new BinaryReader(new MemoryStream(read)))
			{
				// Only the first size bytes of data are decoded, because the buffer can be longer
				// than the chunk's content.
				DataChunk.ReadResult game = DataChunk.Read(reader, "GAME");
				GameSavedata.Instance.LoadFromJson(System.Text.Encoding.UTF8.GetString(game.data, 0, game.size));
			}
			Assert.Equal(42f, CafeReputation.Instance.Reputation);
		}

		static KeyBind Bind(string action, string key)
		{
			// Builds a binding from an action name and a key name.
			return new KeyBind() { action = action, key = key };
		}

		// The key bindings (keyboard and one pad) the Common scene holds.
		static void KeyBinds(GameObject common)
		{
			KeyBindList keyboard = ScriptableObject.CreateInstance<KeyBindList>();
			// Six keyboard bindings. The test later changes MoveLeft and expects MoveRight's "D"
			// to stay as it is.
			keyboard.list = new[] { Bind("MoveLeft", "A"), Bind("MoveRight", "D"), Bind("MoveForward", "W"), Bind("MoveBack", "S"), Bind("Decide", "Return"), Bind("Cancel", "Backspace") };
			KeyBindList pad = ScriptableObject.CreateInstance<KeyBindList>();
			pad.list = new[] { Bind("MoveLeft", "Joystick1Axis1-"), Bind("MoveRight", "Joystick1Axis1+"), Bind("MoveForward", "Joystick1Axis2-"), Bind("MoveBack", "Joystick1Axis2+"), Bind("Decide", "JoystickButton0"), Bind("Cancel", "JoystickButton1") };
			KeyBindConditionRepository keyBinds = common.AddComponent<KeyBindConditionRepository>();
			Set(keyBinds, "windowsKeyBindList", keyboard);
			// The pad lists form an array, here with a single pad.
			Set(keyBinds, "gamePadKeybinds", new[] { pad });
		}

		// The options and key bindings the Common scene holds at each start of the program.
		static void StartWithOptions()
		{
			// Holds only what the options need, so this can be run again after the host is reset
			// to stand for a new start.
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			GameObject common = new GameObject("Common");
			common.AddComponent<BackgroundWorkThread>();
			common.AddComponent<LocaleRepository>();
			common.AddComponent<OptionInfo>();
			KeyBinds(common);
			common.AddComponent<OptionInfoSaveThread>();
			EngineHost.Step(2);
		}

		[Fact]
		public void OptionsAndKeyBindingsComeBackAtTheNextStart()
		{
			StartWithOptions();
			OptionInfo.Instance.MessageWaitIndex = 2;
			OptionInfo.Instance.IsCameraUDReverse = true;
			// Changes MoveLeft under index 2 and reads it back at once, so the check after the
			// restart cannot pass on a change that never took effect.
			KeyBindConditionRepository.Instance.ChangeKey("MoveLeft", "J", 2);
			Assert.Equal("J", KeyBindConditionRepository.Instance.FindKey("MoveLeft", 2));
			OptionInfoSaveThread.Instance.StartSave();
			StepWhile(() => OptionInfoSaveThread.Instance.InProcess);
			Assert.True(File.Exists(SaveFolder + "Option.bin"));

			// Resetting the host and loading a fresh scene throws away every object. The options
			// can then only come back through Option.bin.
			EngineHost.Reset();
			EngineHost.LoadScene("Test");
			StartWithOptions();

			Assert.Equal(2, OptionInfo.Instance.MessageWaitIndex);
			Assert.True(OptionInfo.Instance.IsCameraUDReverse);
			Assert.Equal("J", KeyBindConditionRepository.Instance.FindKey("MoveLeft", 2));
			// The binding left untouched also survives, so the saved file holds the whole list and
			// not just the changed entry.
			Assert.Equal("D", KeyBindConditionRepository.Instance.FindKey("MoveRight", 2));
		}

		// A data asset as the project holds it: its SavedataID is serialized, and OnEnable registers it.
		static T Asset<T>(string name) where T : SaveableReferenceScriptableObject
		{
			T data = ScriptableObject.CreateInstance<T>();
			// The ID is set on a template because CreateInstance runs OnEnable before Set could
			// assign anything.
			Set(data, "savedataID", SavedataID.NewID());
			// Instantiate copies the serialized ID, so the clone's OnEnable already sees it.
			T asset = UnityEngine.Object.Instantiate(data);
			asset.name = name;
			return asset;
		}

		// The characters (the player and the dragon, named by the player) that the Common scene holds.
		static void Characters(string playerName, string dragonName)
		{
			Character player = Asset<Character>("Player");
			Character dragon = Asset<Character>("Dragon");
			CharacterList list = ScriptableObject.CreateInstance<CharacterList>();
			list.list.AddRange(new[] { player, dragon });
			GameObject characters = new GameObject("Characters");
			characters.SetActive(false);
			Set(characters.AddComponent<CharacterRepository>(), "characterList", list);
			characters.AddComponent<CharacterConditionRepository>();
			CharacterRollDefiner roll = characters.AddComponent<CharacterRollDefiner>();
			roll.playerCharacter = player;
			roll.dragonCharacter = dragon;
			characters.SetActive(true);
			// The names are set after activation, when the repository holds a condition for each
			// character.
			CharacterConditionRepository.Instance.Find(player).ArrangementName = playerName;
			CharacterConditionRepository.Instance.Find(dragon).ArrangementName = dragonName;
		}

		[Fact]
		public void SaveTestKitWritesASaveItsSummaryLoaderLists()
		{
			// The kit writes into this folder, so it must exist before the save starts.
			Directory.CreateDirectory(KitFolder);
			SaveTestScriptableObject testAsset = Asset<SaveTestScriptableObject>("TestData");
			GameObject root = new GameObject("SaveTest");
			root.AddComponent<SaveTestRoot>();
			root.AddComponent<SaveTestConditionRepository>().list.Add(new SaveTestCondition() { testData = testAsset, intMember = 5 });
			SaveThread saveThread = root.AddComponent<SaveThread>();
			SummaryLoader summaryLoader = root.AddComponent<SummaryLoader>();
			EngineHost.Step();

			// The kit's thread takes the slot as an argument and writes "save0004.dat" in lower
			// case, unlike the game's "Save" files.
			saveThread.StartSave(4);
			StepWhile(() => saveThread.InProcess);
			summaryLoader.LoadStart();
			StepWhile(() => summaryLoader.InProcess);

			// The summary loader finds exactly the one file and reads its slot number from it.
			Assert.Equal(4, Assert.Single(summaryLoader.Summaries).FileNo);
			using (BinaryReader reader = new BinaryReader(File.OpenRead(KitFolder + "save0004.dat")))
			{
				DataChunk.ReadResult game = DataChunk.Read(reader, "GAME");
				Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);   // the file ends with its last chunk
				// Cleared before OnLoad, so the single entry checked afterwards comes from the
				// file and is not the original left behind.
				SaveTestConditionRepository.Instance.list.Clear();
				SaveTestRoot.Instance.OnLoad(Savedata.FromJson<SaveTestConditionRepositorySavedata>(System.Text.Encoding.UTF8.GetString(game.data, 0, game.size)));
			}
			SaveTestCondition loaded = Assert.Single(SaveTestConditionRepository.Instance.list);
			// The loaded condition points at the very asset that was saved, found again by its
			// SavedataID.
			Assert.Same(testAsset, loaded.testData);
			Assert.Equal(5, loaded.intMember);
		}

		static QuestTask Task(int progress)
		{
			// Each task is its own asset, named after its progress value.
			QuestTask task = Asset<QuestTask>("Task" + progress);
			task.progress = progress;
			return task;
		}

		/// <summary>
		/// The cafe scene's path. ResumeInCafe registers it and uses it as the resume target.
		/// </summary>
		const string Cafe01 = "Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity";

		// The story and the resident objects that loading a game asks (the Common scene's).
		static Quest Story()
		{
			Quest main = Asset<Quest>("Main");
			// Task progress thresholds 0, 10000, 30000 and 90000. The tests' progress of 20000
			// falls after the second task.
			main.list.AddRange(new[] { Task(0), Task(10000), Task(30000), Task(90000) });
			TimeSlot sleepTime = Asset<TimeSlot>("SleepTime");
			// Sleep ends at 06:00, which is the hour the sleep test expects after waking.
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
			// The sleeper also gets a minimum sleep of one hour and business hours from 10:00 to
			// 18:00.
			Set(sleeper, "minSleepTime", new GameTime(TimeSpan.FromHours(1)));
			TimeSlot businessHours = Asset<TimeSlot>("BusinessHours");
			businessHours.startTime = new GameTime(TimeSpan.FromHours(10));
			businessHours.endTime = new GameTime(TimeSpan.FromHours(18));
			Set(sleeper, "cafeBusinessHours", businessHours);
			story.SetActive(true);
			return main;
		}

		// Where a loaded game resumes (GameSavedata's scene values): the cafe, at the bed.
		static void ResumeInCafe()
		{
			// Loading the cafe scene builds a "CafeCounter" object, which the resume test looks
			// for.
			EngineHost.RegisterScene(Cafe01, scene => new GameObject("CafeCounter"));
			SceneList cafe = List("CafeDaily", Cafe01);
			SceneSequencer.Instance.cafeDailyScene = cafe;
			// GameSavedata's own fields pick the scene and the start point the loaded game goes
			// to.
			Set(GameSavedata.Instance, "loadAfterTransitionScene", cafe);
			Set(GameSavedata.Instance, "loadAfterPlayerStartPointName", "BedSide");
		}

		[Fact]
		public void LoadedGameResumesInTheSavedSceneAtTheSavedStartPoint()
		{
			Common();
			Story();
			ResumeInCafe();
			// A value that is not at any task threshold, so the check after loading shows the
			// exact progress was stored.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 20000;
			CafeReputation.Instance.Reputation = 42f;
			Save(2);
			GameSavedata.Instance.NewGame();
			Assert.Equal(0, QuestConditionRepository.Instance.QuestMainProgress);

			// the title's Load on slot 2
			GameSavedata.Instance.SaveFileNo = 2;
			SceneSequencer.Instance.StartLoadGame();
			// One frame first, so the load sequence is under way before IsLoading is polled.
			// Otherwise StepWhile could stop at once.
			EngineHost.Step();
			StepWhile(() => SceneSequencer.Instance.IsLoading);

			Assert.True(GameLoadThread.Instance.Success);
			// The game has moved into the cafe scene and placed the player at "BedSide".
			Assert.Equal("Cafe01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.NotNull(GameObject.Find("CafeCounter"));
			Assert.Equal("BedSide", SceneSequencer.Instance.PlayerStartPointName);
			Assert.Equal(20000, QuestConditionRepository.Instance.QuestMainProgress);
			Assert.Equal(42f, CafeReputation.Instance.Reputation);
		}

		// The sound player with the "audios/se" bundle: a clip for every name of its table, and the extra ones.
		static void Sounds(GameObject go, params string[] extra)
		{
			go.AddComponent<OptionInfo>();
			go.AddComponent<AssetBundleRepository>();
			SEPlayer se = go.AddComponent<SEPlayer>();
			// SEPlayer's private name tables are read by reflection, so a clip exists for every
			// sound it may ask for.
			var names = new System.Collections.Generic.List<string>((string[])typeof(SEPlayer).GetField("SoundFileName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(se));
			names.AddRange((string[])typeof(SEPlayer).GetField("preLoadClipFileName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(se));
			names.AddRange(extra);
			foreach (string file in names)
			{
				// Empty entries in the tables are skipped and get no clip.
				if (file.Length > 0)
				{
					// 44100 samples at 44100 Hz, one channel: a one-second silent clip for each
					// name.
					AudioClip clip = AudioClip.Create(file, 44100, 1, 44100, false);
					AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", file, "wav"), clip);
				}
			}
		}

		[Fact]
		public void SleepingSavesTheCurrentSlot()
		{
			Common();
			Story();
			GameObject cafe = new GameObject("Cafe");
			cafe.AddComponent<CafeDailyEvaluationUpdater>();
			Sounds(cafe, "EventMorning");
			GameSavedata.Instance.SaveFileNo = 5;
			// Day 2 at 23:00, the night before the morning the test expects.
			GameTimer.Instance.ResetGameTime(2, 23, 0, 0);
			EngineHost.Step();

			// the bed's event
			PlayerSleeper.Instance.SleepStart();
			EngineHost.Step();
			// The sleep runs through the bed event and the save it makes to slot 5.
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
			// An empty achievement list, so finishing the story unlocks nothing.
			new GameObject("Achievements").AddComponent<AchievementUnlocker>().quests = new AchievementUnlocker.AchievementQuestTask[0];
			QuestTask story = main.list[1];
			story.autoSave = true;
			story.scenes = new System.Collections.Generic.List<SceneList>() { List("Story", "Assets/BRIMELIN/Scenes/Story/Story01.unity") };
			// The progress is set to the task's own value, 10000, so StartQuest picks this task.
			QuestConditionRepository.Instance.QuestMainCondition.progress = story.progress;
			GameSavedata.Instance.SaveFileNo = 4;
			Assert.NotNull(QuestExecuter.Instance.StartQuest(QuestConditionRepository.Instance.QuestMainCondition, null));

			// the story's conversation ends
			string startPoint;
			// The start point the call hands back is not used here.
			QuestExecuter.Instance.OnStoryConversationFinished(out startPoint);
			// The end of the conversation starts the autosave, and this waits for that save to
			// finish.
			StepWhile(() => GameSaveThread.Instance.InProcess);

			GameSavedata.Instance.NewGame();
			Load(4);
			Assert.True(GameLoadThread.Instance.Success);
			// Finishing the task moves progress one step past it, 10000 + 1 = 10001, and the
			// autosave wrote that value to slot 4.
			Assert.Equal(story.progress + 1, QuestConditionRepository.Instance.QuestMainProgress);
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			// Passing false keeps the child's local layout instead of keeping its world position.
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static LocalizedTextReference Text(string path, string id)
		{
			// The text path is given only a folder path; the reference adds the text id.
			LocalizedTextPath textPath = ScriptableObject.CreateInstance<LocalizedTextPath>();
			textPath.Path = path;
			return new LocalizedTextReference(textPath, id);
		}

		// The save-slot screen the title's Load opens.
		static MenuSaveDataInfoView SaveDataSelect()
		{
			GameObject root = new GameObject("SaveDataSelect", typeof(RectTransform));
			// Built inactive, so the view and its items wake only after every field is wired.
			root.SetActive(false);
			GameObject prefab = EngineHost.CreatePrefab("SaveDataInfo");
			prefab.AddComponent<RectTransform>();
			MenuSaveDataInfo info = prefab.AddComponent<MenuSaveDataInfo>();
			// Each slot item has a "Data" part for a stored save and a separate "Empty" text.
			GameObject data = Child(prefab, "Data");
			Set(info, "thumbnail", Child(data, "Thumbnail").AddComponent<UnityEngine.UI.Image>());
			Set(info, "title", Child(data, "Title").AddComponent<UnityEngine.UI.Text>());
			Set(info, "nameData", Child(data, "Name").AddComponent<UnityEngine.UI.Text>());
			Set(info, "saveTime", Child(data, "SaveTime").AddComponent<UnityEngine.UI.Text>());
			Set(info, "playTime", Child(data, "PlayTime").AddComponent<UnityEngine.UI.Text>());
			Set(info, "emptyMessage", Child(prefab, "Empty").AddComponent<UnityEngine.UI.Text>());
			Set(info, "textReference", Text("menu/savedata", string.Empty));

			MenuSaveDataInfoView view = root.AddComponent<MenuSaveDataInfoView>();
			Set(view, "itemPrefab", prefab);
			Set(view, "itemParent", Child(root, "Items").transform);
			Set(view, "cursor", (RectTransform)Child(root, "Cursor").transform);
			GameObject bar = Child(root, "ScrollBar");
			MenuScrollBar scrollBar = bar.AddComponent<MenuScrollBar>();
			Set(scrollBar, "start", Child(bar, "Start").AddComponent<UnityEngine.UI.Image>().rectTransform);
			Set(scrollBar, "end", Child(bar, "End").AddComponent<UnityEngine.UI.Image>().rectTransform);
			Set(scrollBar, "bar", (RectTransform)Child(bar, "Bar").transform);
			Set(view, "scrollBar", scrollBar);
			Set(view, "textReference", Text("menu/story", string.Empty));
			GameObject naviObject = Child(root, "NaviFlame");
			NaviFlameUI navi = naviObject.AddComponent<NaviFlameUI>();
			Set(navi, "buttonImage", new UnityEngine.UI.Image[0]);
			Set(navi, "buttonText", new UnityEngine.UI.Text[0]);
			Set(view, "naviFlame", navi);
			MenuControllerKey keys = ScriptableObject.CreateInstance<MenuControllerKey>();
			keys.keys = new ControllerUIData.Key[0];
			keys.textIds = new string[0];
			Set(view, "controllerKey", keys);
			Set(view, "textReferenceDialog", Text("menu/dialog", string.Empty));
			root.SetActive(true);
			return view;
		}

		[Fact]
		public void TitleLoadListsTheSavesAndLoadsTheChosenSlot()
		{
			// Two saves with different play times, then a broken file, then the title's slot list
			// in load mode.
			GameObject common = Common();
			Story();
			Sounds(common);
			common.AddComponent<BGMPlayer>();
			KeyBinds(common);
			ResumeInCafe();
			Characters("Rita", "Ignis");
			QuestConditionRepository.Instance.QuestMainCondition.progress = 20000;
			GameTimer.Instance.ResetPlayTime(0, 2, 0, 0);
			Save(3);
			GameTimer.Instance.ResetPlayTime(0, 5, 30, 0);
			Save(1);
			// Three bytes cannot form a save, so this file must not appear in the list.
			File.WriteAllBytes(SaveFolder + "Broken.dat", new byte[] { 1, 2, 3 });
			// the title reads the summaries; its Load opens the list
			SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.LoadStart();
			StepWhile(() => SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.InProcess);
			// In load mode the list holds only readable saves, which is why it has two items here.
			GameSavedata.Instance.CurrentMode = GameSavedata.Mode.LoadGame;
			MenuSaveDataInfoView view = SaveDataSelect();
			EngineHost.Step();

			Assert.Equal(2, view.MenuItems.Length);
			// Items are ordered by slot, 1 then 3, so MenuItems[1] is slot 3, saved with two hours
			// of play.
			Assert.Equal(new[] { 1, 3 }, Array.ConvertAll(view.MenuItems, x => x.FileNo));
			Assert.Equal("2:00:00", ((UnityEngine.UI.Text)Example.TitleScenes.Get(view.MenuItems[1], "playTime")).text);
			Assert.Equal("Rita / Ignis", ((UnityEngine.UI.Text)Example.TitleScenes.Get(view.MenuItems[1], "nameData")).text);
			// The save time starts with today's date in yyyy/MM/dd form.
			Assert.StartsWith(DateTime.Now.ToString("yyyy/MM/dd"), ((UnityEngine.UI.Text)Example.TitleScenes.Get(view.MenuItems[1], "saveTime")).text);

			// S moves the cursor from slot 1 down to slot 3, and Return picks it.
			EngineInput.Press(KeyCode.S);
			EngineHost.Step(2);
			EngineInput.Release(KeyCode.S);
			EngineInput.Press(KeyCode.Return);
			EngineHost.Step(2);
			EngineInput.Release(KeyCode.Return);
			Assert.Equal(3, GameSavedata.Instance.SaveFileNo);
			Assert.True(SceneSequencer.Instance.IsLoading);
			StepWhile(() => SceneSequencer.Instance.IsLoading);
			Assert.True(GameLoadThread.Instance.Success);
			// The two hours stored in slot 3 come back, not the 5:30 of slot 1.
			Assert.Equal(2, GameTimer.Instance.PlayTime.Hours);
		}

		static GameObject YesNoDialogPrefab()
		{
			GameObject prefab = EngineHost.CreatePrefab("HorizontalDialog");
			prefab.AddComponent<RectTransform>();
			DialogueBoxHorizontal dialog = prefab.AddComponent<DialogueBoxHorizontal>();
			Set(dialog, "messageText", Child(prefab, "Message").AddComponent<UnityEngine.UI.Text>());
			Set(dialog, "cursor", (RectTransform)Child(prefab, "Cursor").transform);
			// The dialog has two buttons, each with an image and a "Label" text child.
			ColorButton[] buttons = new ColorButton[2];
			for (int i = 0; i < buttons.Length; i++)
			{
				GameObject button = Child(prefab, "Button" + i);
				button.AddComponent<UnityEngine.UI.Image>();
				Child(button, "Label").AddComponent<UnityEngine.UI.Text>();
				buttons[i] = button.AddComponent<ColorButton>();
			}
			Set(dialog, "buttons", buttons);
			return prefab;
		}

		static void Tap(KeyCode key)
		{
			// The key is held for two frames and released for two frames, so both the press and
			// the release reach the menu.
			EngineInput.Press(key);
			EngineHost.Step(2);
			EngineInput.Release(key);
			EngineHost.Step(2);
		}

		[Fact]
		public void NewGameOnAUsedSlotOverwritesItAfterConfirmation()
		{
			const string CharacterSelect = "Assets/BRIMELIN/Scenes/Title/CharacterSelect.unity";
			EngineHost.RegisterScene(CharacterSelect, scene => new GameObject("CharacterSelect"));
			GameObject common = Common();
			Story();
			Sounds(common);
			common.AddComponent<BGMPlayer>();
			KeyBinds(common);
			Set(DialogueManager.Instance, "horizontalDialogBox", YesNoDialogPrefab());
			Save(1);
			// The current slot is 9, so the test can see whether choosing slot 1 changes it before
			// the overwrite is confirmed.
			GameSavedata.Instance.SaveFileNo = 9;
			SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.LoadStart();
			StepWhile(() => SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.InProcess);
			GameSavedata.Instance.CurrentMode = GameSavedata.Mode.NewGame;
			MenuSaveDataInfoView view = SaveDataSelect();
			Set(view, "charaSelectScenePath", CharacterSelect);
			EngineHost.Step();
			// In new-game mode every slot is listed, used or not.
			Assert.Equal(GameSavedata.SaveFileNum, view.MenuItems.Length);

			Tap(KeyCode.Return);
			// slot 1 holds a save: asked first
			DialogueBoxHorizontal dialog = UnityEngine.Object.FindObjectOfType<DialogueBoxHorizontal>();
			Assert.NotNull(dialog);
			// The dialog is open and the slot is still 9, so nothing is taken before the player
			// answers.
			Assert.Equal(9, GameSavedata.Instance.SaveFileNo);
			// Sixty frames pass before any input reaches the dialog.
			EngineHost.Step(60);
			// A moves the dialog's cursor to the other button, and Return then confirms it.
			Tap(KeyCode.A);
			Tap(KeyCode.Return);

			Assert.Equal(1, GameSavedata.Instance.SaveFileNo);
			// Once confirmed, slot 1 is taken and the character-select scene is loaded.
			Assert.NotNull(GameObject.Find("CharacterSelect"));
		}

		static SceneList List(string name, params string[] paths)
		{
			SceneList list = ScriptableObject.CreateInstance<SceneList>();
			list.name = name;
			// A scene list named for its role, with the scene paths in order.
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
			// XOR with 0x5a changes the third byte from the end while the file keeps its length.
			bytes[bytes.Length - 3] ^= 0x5a;
			File.WriteAllBytes(SaveFolder + "Save0001.dat", bytes);
			using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
			{
				// Reading the chunk directly already fails its hash check.
				Assert.Throws<SavedataHashNotMatchException>(() => DataChunk.Read(reader, "GAME"));
			}

			// the title's Load on slot 1
			GameSavedata.Instance.SaveFileNo = 1;
			SceneSequencer.Instance.StartLoadGame();
			EngineHost.Step();
			StepWhile(() => SceneSequencer.Instance.IsLoading);

			// The load fails and the error dialog appears.
			Assert.False(GameLoadThread.Instance.Success);
			Assert.NotNull(GameObject.Find("ErrorDialog(Clone)"));
			// The game is back at the title scene with the state reset, since reputation was 42
			// before the load and no NewGame was called.
			Assert.Equal("FieldTitle", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(0f, CafeReputation.Instance.Reputation);
		}
	}
}
