/*
 * Drives the game's start-up end to end through the engine host: each test boots, types keys
 * through the game's bindings, then checks loaded scenes, the highlighted title button and the
 * state of the game's singletons. Booting resets the process-wide statics, registers the main
 * quest for a region, loads the boot scene and steps frames until the title is idle. Save files in
 * the per-user folder are shared between tests, so the constructor and Dispose both clear them.
 * Tests that need a save write slot 3 through SaveSlot3, which resets the engine, and then boot
 * again.
 */
using System;
using System.IO;
using BRIMELIN;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// The program's start as example/Program.cs runs it: the same scenes (example/TitleScenes.cs), keys typed through the
	// game's bindings, frames stepped until the screen is up.
	public class ProgramStartTests : EngineTest, IDisposable
	{
		/// <summary>
		/// Clearing saves first keeps a file left by an earlier test from making Load Game appear
		/// or a slot count as used.
		/// </summary>
		public ProgramStartTests()
		{
			DeleteSaves();
		}

		/// <summary>
		/// Hides the base Dispose with new, so the saves are cleared here before the base class's
		/// clean-up runs.
		/// </summary>
		public new void Dispose()
		{
			DeleteSaves();
			base.Dispose();
		}

		static string SaveFolder
		{
			// The trailing slash lets file names be appended directly, as
			// ABrokenSaveLoadsTheTitleAgain does with "Save0003.dat".
			get { return Application.persistentDataPath + "/" + Steamworks.SteamUser.GetSteamID() + "/"; }
		}

		static void DeleteSaves()
		{
			// Only files directly inside the folder are deleted; with no folder nothing happens.
			if (Directory.Exists(SaveFolder))
			{
				foreach (string file in Directory.GetFiles(SaveFolder, "*.*"))
				{
					File.Delete(file);
				}
			}
		}

		// The story's data: the first task opens the prologue, then a first chapter and the closing task.
		static Quest MainQuest()
		{
			// Each List pairs a name with a scene path; the Prologue is where the new-game test
			// expects to arrive.
			return TitleScenes.Quest("Main", TitleScenes.List("Prologue", "Assets/BRIMELIN/Scenes/Story/Prologue.unity"),
				TitleScenes.List("Chapter1", "Assets/BRIMELIN/Scenes/Story/Chapter1.unity"),
				TitleScenes.List("Ending", "Assets/BRIMELIN/Scenes/Story/Ending.unity"));
		}

		static void Boot(BuildInformation.PublishRegion region = BuildInformation.PublishRegion.US)
		{
			// The Asia test calls Start directly instead, because its first screen is the language
			// choice, where TitleUp would never hold.
			Start(region);
			StepUntil(TitleUp);
		}

		// A fresh process: the statics the game keeps for the whole run back to a first start, then the first scene.
		static void Start(BuildInformation.PublishRegion region)
		{
			// These fields are private statics, so they are set by reflection; this way a second
			// Start in one process begins as a first launch instead of keeping the earlier run's
			// locale and text state.
			SetStatic(typeof(LocaleRepository), "initialized", false);
			SetStatic(typeof(LocalizedTextRepository), "initialized", false);
			SetStatic(typeof(LocalizedTextRepository), "textDictionary", null);
			// Handlers left by the previous run's objects are dropped so they are not called
			// again.
			LocaleRepository.OnLanguageChanged = null;
			OptionSystemContorol.OnApplyOptions = null;
			TitleScenes.Register(region, MainQuest());
			EngineHost.LoadScene(TitleScenes.Boot);
		}

		static void SetStatic(Type type, string field, object value)
		{
			// GetField returns null for a name that does not exist, and SetValue then throws, so a
			// renamed field fails the test at once.
			type.GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, value);
		}

		static bool TitleUp()
		{
			GameObject title = GameObject.Find("GameTitle");
			// Because && stops at the first false, the component and its private isLoading field
			// are read only once the GameTitle object is found.
			return title != null && !(bool)TitleScenes.Get(title.GetComponent<GameTitle>(), "isLoading") && TransitionFadeScreen.Instance.finished;
		}

		// Steps frames (giving the game's worker threads real time) until the condition holds.
		static void StepUntil(Func<bool> done, int frames = 600)
		{
			// The condition is checked before each step, so one that already holds costs no
			// frames; the default 600 frames with 1 ms sleeps waits at least about 0.6 s.
			for (int i = 0; i < frames && !done(); i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			// The final check also counts the last frame stepped; a timeout shows up as an
			// assertion failure.
			Assert.True(done());
		}

		// A key typed as the example program types it: down for one frame, then the screen reacts.
		static void Type(string key, int frames = 30)
		{
			// Held for exactly one frame, so the press registers once instead of repeating.
			EngineInput.Press(TitleScenes.Keys[key]);
			EngineHost.Step();
			EngineInput.Release(TitleScenes.Keys[key]);
			EngineHost.Step(frames);
		}

		// The title button drawn in the selected colour.
		static string Selected()
		{
			foreach (ColorButton button in GameObject.Find("GameTitle").GetComponentsInChildren<ColorButton>())
			{
				// White marks the selection; with no white button null is returned, so a name
				// assertion fails visibly.
				if (button.GetComponent<Image>().color == Color.white)
				{
					return button.name;
				}
			}
			return null;
		}

		static DialogueBoxHorizontal Dialog()
		{
			return UnityEngine.Object.FindObjectOfType<DialogueBoxHorizontal>();
		}

		[Fact]
		public void BootReachesTheTitleWithMusic()
		{
			Boot();
			Assert.True(GameStartPrefabInstantiator.Instance.Finished);
			Assert.Equal("FieldTitle", SceneManager.GetActiveScene().name);
			Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.False(SceneManager.GetSceneByName("StartFlow").isLoaded);
			Assert.True(BGMPlayer.Instance.IsPlaying());
			Assert.Equal("New Game", Selected());
		}

		[Fact]
		public void CursorSkipsLoadWhileNoSaveExists()
		{
			Boot();
			// With no save the cursor cycles New Game, Option, Exit and wraps both ways, skipping
			// Load Game.
			Type("right");
			Assert.Equal("Option", Selected());
			Type("right");
			Type("right");
			Assert.Equal("New Game", Selected());
			Type("left");
			Assert.Equal("Exit", Selected());
		}

		[Fact]
		public void NewGameGoesThroughSlotAndCharacterSelectToTheFirstQuestScene()
		{
			Boot();
			Type("decide");
			var slots = UnityEngine.Object.FindObjectOfType<MenuSaveDataInfoView>();
			Assert.Equal(GameSavedata.Mode.NewGame, GameSavedata.Instance.CurrentMode);
			Assert.Equal(GameSavedata.SaveFileNum, slots.MenuItems.Length);
			// The cursor starts on slot 1, so one down picks slot 2, as the later assertion shows.
			Type("down");
			Type("decide");
			Assert.Equal(2, GameSavedata.Instance.SaveFileNo);
			Assert.True(SceneManager.GetSceneByName("CharacterSelect").isLoaded);
			// Right then decide picks the second character, the Girl; the names are then typed for
			// her first and the Boy second.
			Type("right");
			Type("decide");
			Assert.True(TitleScenes.TypeText("Mia"));
			Type("decide");
			Assert.True(TitleScenes.TypeText("Leo"));
			Type("decide");
			Type("decide");
			StepUntil(() => SceneManager.GetActiveScene().name == "Prologue" && !SceneSequencer.Instance.IsLoading);
			Assert.Same(TitleScenes.Girl, CharacterRollDefiner.Instance.playerCharacter);
			Assert.Equal("Mia", CharacterConditionRepository.Instance.Find(TitleScenes.Girl).ArrangementName);
			Assert.Equal("Leo", CharacterConditionRepository.Instance.Find(TitleScenes.Boy).ArrangementName);
			Assert.Equal(1, QuestConditionRepository.Instance.QuestMainProgress);
			Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
		}

		[Fact]
		public void LoadGameListsTheSaveAndLoadsTheSavedScene()
		{
			Boot();
			// The second Boot starts over with the save on disk, so Load Game is highlighted
			// first.
			SaveSlot3(20001);
			Boot();
			Assert.Equal("Load Game", Selected());
			Type("decide");
			var slots = UnityEngine.Object.FindObjectOfType<MenuSaveDataInfoView>();
			Assert.Equal(GameSavedata.Mode.LoadGame, GameSavedata.Instance.CurrentMode);
			// Load mode lists only slots that hold a save, here just slot 3.
			Assert.Equal(3, Assert.Single(slots.MenuItems).FileNo);
			Type("decide");
			StepUntil(() => SceneManager.GetActiveScene().name == "Cafe01" && !SceneSequencer.Instance.IsLoading);
			Assert.Equal(3, GameSavedata.Instance.SaveFileNo);
			Assert.Equal(20001, QuestConditionRepository.Instance.QuestMainProgress);
			Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
		}

		// Saves slot 3 from the running game: a named player, the story at the given progress.
		static void SaveSlot3(int progress)
		{
			CharacterConditionRepository.Instance.Find(TitleScenes.Boy).ArrangementName = "Ray";
			QuestConditionRepository.Instance.QuestMainCondition.progress = progress;
			GameSavedata.Instance.SaveFileNo = 3;
			GameSaveThread.Instance.StartSave();
			// Reset follows the save so the next Boot starts a fresh game over the file just
			// written.
			StepUntil(() => !GameSaveThread.Instance.InProcess);
			EngineHost.Reset();
		}

		[Fact]
		public void NewGameOnAUsedSlotAsksBeforeOverwriting()
		{
			Boot();
			SaveSlot3(20001);
			Boot();
			// With a save, left from Load Game reaches New Game; two downs then move from slot 1
			// to the used slot 3.
			Type("left");
			Type("decide");
			Type("down");
			Type("down");
			Type("decide");
			Assert.Equal("Overwrite this save?", Dialog().DialogueElement.MessageText);
			// The first decide takes the dialog's default answer, which declines, so character
			// select does not open.
			Type("decide");
			Assert.Null(Dialog());
			Assert.False(SceneManager.GetSceneByName("CharacterSelect").isLoaded);
			Type("decide");
			// Reopening the question and moving right selects the other answer, which overwrites.
			Type("right");
			Type("decide");
			Assert.Equal(3, GameSavedata.Instance.SaveFileNo);
			Assert.True(SceneManager.GetSceneByName("CharacterSelect").isLoaded);
		}

		[Fact]
		public void CancelStepsBackFromCharacterSelectToTheSlotsAndToTheTitle()
		{
			Boot();
			Type("decide");
			Type("decide");
			Assert.True(SceneManager.GetSceneByName("CharacterSelect").isLoaded);
			Type("cancel");
			Assert.False(SceneManager.GetSceneByName("CharacterSelect").isLoaded);
			Assert.True(SceneManager.GetSceneByName("SaveDataSelect").isLoaded);
			Assert.False(GameObject.Find("GameTitle").GetComponent<Canvas>().enabled);
			Type("cancel");
			Assert.False(SceneManager.GetSceneByName("SaveDataSelect").isLoaded);
			Assert.True(GameObject.Find("GameTitle").GetComponent<Canvas>().enabled);
			Type("right");
			Assert.Equal("Option", Selected());
		}

		[Fact]
		public void ABrokenSaveLoadsTheTitleAgain()
		{
			Boot();
			SaveSlot3(20001);
			string file = SaveFolder + "Save0003.dat";
			byte[] bytes = File.ReadAllBytes(file);
			// The second half is zeroed: for 101 bytes, the clear starts at 50 and spans 50, so
			// bytes 50 to 99 become zero and byte 100 is unchanged.
			Array.Clear(bytes, bytes.Length / 2, bytes.Length / 2);
			File.WriteAllBytes(file, bytes);
			Boot();
			Type("decide");
			Type("decide");
			StepUntil(() => UnityEngine.Object.FindObjectOfType<DialoguePopup>() != null);
			Type("decide");
			// Dismissing the failure popup loads the title again, and the saved progress is not
			// applied.
			StepUntil(() => !SceneSequencer.Instance.IsLoading && SceneManager.GetSceneByName("Title").isLoaded && TitleUp());
			Assert.Equal("FieldTitle", SceneManager.GetActiveScene().name);
			Assert.NotEqual(20001, QuestConditionRepository.Instance.QuestMainProgress);
		}

		[Fact]
		public void OptionsOpenOverTheTitleAndCloseBackToIt()
		{
			Boot();
			Type("right");
			Type("decide");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<OptionSystemContorol>());
			Assert.False(GameObject.Find("GameTitle").GetComponent<Canvas>().enabled);
			Type("cancel");
			Assert.Null(UnityEngine.Object.FindObjectOfType<OptionSystemContorol>());
			Assert.True(GameObject.Find("GameTitle").GetComponent<Canvas>().enabled);
			// Closing the options clears the overlay flag; the following right reaches Exit,
			// showing the cursor stayed on Option.
			Assert.False(SceneSequencer.Instance.IsOverlayUIScene);
			Type("right");
			Assert.Equal("Exit", Selected());
		}

		[Fact]
		public void ExitAsksAndOnlyYesQuits()
		{
			Boot();
			// Left from New Game wraps to Exit; the second decide answers no, and no quit is
			// requested.
			Type("left");
			Type("decide");
			Assert.NotNull(Dialog());
			Type("decide");
			Assert.Null(Dialog());
			Assert.False(EngineHost.IsQuitRequested);

			Type("decide");
			Type("right");
			// The worker thread is captured through two private fields before quitting, so the
			// test can check it has ended.
			var worker = (System.Threading.Thread)TitleScenes.Get(TitleScenes.Get(BackgroundWorkThread.Instance, "thread"), "thread");
			// Sixty frames give the quit and the worker's shutdown time to finish.
			Type("decide", 60);
			Assert.True(EngineHost.IsQuitRequested);
			Assert.False(worker.IsAlive);
		}

		[Fact]
		public void ASceneChangeAskedForDuringAnotherIsRefused()
		{
			Boot();
			var loaded = new System.Collections.Generic.List<string>();
			SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
			// The second request comes while the first is still loading; the sceneLoaded handler
			// records that only Cafe01 loads.
			SceneSequencer.Instance.StartChangeScene(TitleScenes.CafeDaily);
			SceneSequencer.Instance.StartChangeScene(TitleScenes.FieldDaily);
			StepUntil(() => !SceneSequencer.Instance.IsLoading);
			Assert.Equal(new[] { "Cafe01" }, loaded);
			Assert.Same(TitleScenes.CafeDaily, SceneSequencer.Instance.CurrenSceneList);
		}

		[Fact]
		public void AsiaFirstLaunchAsksTheLanguageThenShowsTheTitle()
		{
			Start(BuildInformation.PublishRegion.Asia);
			StepUntil(() => SceneManager.GetActiveScene().name == "LanguageSelect" && TransitionFadeScreen.Instance.finished);
			Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
			// Right then decide picks the second language, which the assertion shows is "ko"; the
			// choice is written to the option file.
			Type("right");
			Type("decide");
			StepUntil(TitleUp);
			Assert.Equal("ko", LocaleRepository.Language);
			Assert.True(SavefileService.Exists(OptionInfoSaveThread.OptionFileName));
			Assert.False(SceneManager.GetSceneByName("LanguageSelect").isLoaded);

			EngineHost.Reset();
			// The second launch in the same region reaches the title directly and keeps "ko" from
			// that file.
			Start(BuildInformation.PublishRegion.Asia);
			StepUntil(TitleUp);
			Assert.Equal("ko", LocaleRepository.Language);
		}
	}
}
