using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BRIMELIN;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Menus, dialogs, help tips, achievements and the other screens (issue 17), driven through the
	/// game's input bindings and the engine loop.
	/// </summary>
	public class MenusDialogsTests : EngineTest
	{
		static MenusDialogsTests()
		{
			if (Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") == null)
			{
				Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "j17-persistent"));
			}
		}

		// ---------- rig: what the Common scene holds ----------

		static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		static T Asset<T>(Action<T> fill = null) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			if (fill != null) fill(asset);
			return asset;
		}

		// action, keyboard key
		static readonly string[,] Bindings =
		{
			{ "Decide", "Return" },
			{ "Cancel", "Backspace" },
			{ "MoveCursorUp", "UpArrow" },
			{ "MoveCursorDown", "DownArrow" },
			{ "MoveCursorLeft", "LeftArrow" },
			{ "MoveCursorRight", "RightArrow" },
			{ "MainMenu", "M" },
			{ "DishMenu", "N" },
			{ "Pause", "P" },
			{ "PageLeft", "Q" },
			{ "PageRight", "E" },
		};

		static KeyBindList BindList()
		{
			var list = new List<KeyBind>();
			for (int i = 0; i < Bindings.GetLength(0); i++)
			{
				list.Add(new KeyBind { action = Bindings[i, 0], key = Bindings[i, 1], changeable = true });
			}
			return Asset<KeyBindList>(l => { l.list = list.ToArray(); l.keyList = Asset<InputKeyList>(k => k.list = new InputKey[0]); });
		}

		static LocalizedTextPath MenuText;

		static BRIMELIN.TextAsset Table(params string[] pairs)
		{
			var table = Asset<BRIMELIN.TextAsset>();
			for (int i = 0; i < pairs.Length; i += 2) table.Add(pairs[i], pairs[i + 1]);
			return table;
		}

		static void Clip(string file)
		{
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", file, "wav"), AudioClip.Create(file, 4410, 1, 44100, false));
		}

		static T Single<T>(GameObject go, Action<T> fill = null) where T : Component
		{
			T c = go.AddComponent<T>();
			if (fill != null) fill(c);
			return c;
		}

		/// <summary>The Common scene: input, texts, sound, pause, fade and dialogs (started by one frame).</summary>
		static GameObject Common()
		{
			typeof(LocalizedTextRepository).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, false);
			typeof(LocalizedTextRepository).GetField("textDictionary", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
			typeof(LocaleRepository).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, false);
			MouseCursor.EnableGUI = false;
			MenuScrollBar.MousePushed = false;
			Steamworks.SteamUserStats.ResetAll();

			MenuText = Asset<LocalizedTextPath>(p => p.Path = "ui/menu");
			Resources.Register(BuildInformation.resourcePath, Asset<BuildInformation>());
			BuildInformation.instance = null;
			AssetBundle.Register(AssetBundleEntity.GetPath("localize/texts/en"), "assets/brimelin/localize/texts/en/ui/menu.asset",
				Table("Tips_Cafe", "Welcome to the cafe", "Tips_Menu", "Open the menu"));

			var go = new GameObject("Common");
			go.SetActive(false);
			var keyBinds = go.AddComponent<KeyBindConditionRepository>();
			Set(keyBinds, "gamePadKeybinds", new[] { BindList() });
			Set(keyBinds, "windowsKeyBindList", BindList());
			Set(keyBinds, "actionNamePath", MenuText);
			Set(keyBinds, "keyNameText", new LocalizedTextReference(MenuText, string.Empty));
			var inputKeys = go.AddComponent<InputKeyRepository>();
			Set(inputKeys, "mouseKeyList", Asset<InputKeyList>(k => k.list = new InputKey[0]));
			Set(inputKeys, "gamePadKeyList", Asset<InputKeyList>(k => k.list = new InputKey[0]));
			go.AddComponent<ButtonClickToInputReplacer>();
			Set(go.AddComponent<OptionInfo>(), "overwriteQualitySettings", Asset<OverwriteQualitySettings>());
			var locales = go.AddComponent<LocaleRepository>();
			var en = Asset<Locale>(l => { l.code = "en"; l.language = SystemLanguage.English; l.text = new LocalizedTextReference(MenuText, "Lang_en"); });
			Set(locales, "localeListNone", Asset<LocaleList>(l => l.list = new List<Locale> { en }));
			go.AddComponent<LocalizedTextRepository>();
			go.AddComponent<AssetBundleRepository>();
			var se = go.AddComponent<SEPlayer>();
			foreach (string file in (string[])typeof(SEPlayer).GetField("SoundFileName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(se))
			{
				if (file.Length > 0) Clip(file);
			}
			Clip("UiWindow");
			Clip("UiPage");
			go.AddComponent<BGMPlayer>();
			go.AddComponent<PauseManager>();
			go.AddComponent<TransitionFadeScreen>();
			Set(go.AddComponent<GameStartPrefabInstantiator>(), "assetBundleNames", new List<string>());
			var dialogs = go.AddComponent<DialogueManager>();
			var creator = go.AddComponent<DialogueCreator>();
			Set(creator, "parent", Rect("Dialogs", go.transform));
			Set(dialogs, "naviFlame", Navi(Rect("DialogNavi", go.transform)));
			Set(dialogs, "horizontalDialogBox", YesNoDialogPrefab());
			go.AddComponent<MenuBlurController>();
			go.AddComponent<BackgroundWorkThread>();
			go.AddComponent<GameSaveThread>();
			go.AddComponent<SceneSequencer>();
			UnityEngine.Object.DontDestroyOnLoad(go);
			go.SetActive(true);
			EngineHost.Step();
			return go;
		}

		static void Tap(KeyCode key)
		{
			EngineInput.Press(key);
			EngineHost.Step();
			EngineInput.Release(key);
			EngineHost.Step();
		}

		static RectTransform Rect(string name, Transform parent)
		{
			var rect = new GameObject(name).AddComponent<RectTransform>();
			if (parent != null) rect.SetParent(parent, false);
			return rect;
		}

		static Image Img(string name, Transform parent)
		{
			return Rect(name, parent).gameObject.AddComponent<Image>();
		}

		static Text Label(string name, Transform parent)
		{
			return Rect(name, parent).gameObject.AddComponent<Text>();
		}

		static NaviFlameUI Navi(Transform place)
		{
			var navi = place.gameObject.AddComponent<NaviFlameUI>();
			Set(navi, "buttonImage", new Image[0]);
			Set(navi, "buttonText", new Text[0]);
			Set(navi, "menuText", MenuText);
			Set(navi, "steamText", MenuText);
			return navi;
		}

		static ColorButton Button(string name, Transform parent)
		{
			var image = Img(name, parent);
			Label("Label", image.transform);
			return image.gameObject.AddComponent<ColorButton>();
		}

		static GameObject YesNoDialogPrefab()
		{
			var prefab = EngineHost.CreatePrefab("HorizontalDialog");
			prefab.AddComponent<RectTransform>();
			var dialog = prefab.AddComponent<DialogueBoxHorizontal>();
			Set(dialog, "messageText", Label("Message", prefab.transform));
			Set(dialog, "cursor", Rect("Cursor", prefab.transform));
			Set(dialog, "buttons", new[] { Button("Yes", prefab.transform), Button("No", prefab.transform) });
			return prefab;
		}

		static DialogueBoxHorizontal[] OpenDialogs()
		{
			return UnityEngine.Object.FindObjectsOfType<DialogueBoxHorizontal>();
		}

		static string Message(DialogueBase dialog)
		{
			return dialog.transform.Find("Message").GetComponent<Text>().text;
		}

		// ---------- 2. dialogs ----------

		[Fact]
		public void YesNoDialogIsAnsweredWithTheKeysAndCallsBackWithTheChosenButton()
		{
			Common();
			var answers = new List<int>();
			DialogueManager.Instance.CreateHorizontalDialog("Quit the game?", "Yes", "No", 0, answers.Add, Vector3.zero);
			EngineHost.Step();
			var dialog = Assert.Single(OpenDialogs());
			Assert.Equal("Quit the game?", Message(dialog));
			Assert.True(MouseCursor.EnableGUI);

			Tap(KeyCode.RightArrow);
			Tap(KeyCode.Return);

			Assert.Equal(new[] { 1 }, answers);
			Assert.Empty(OpenDialogs());
			Assert.Equal(0, DialogueManager.Instance.GetCurrentDialogueCount());
			Assert.False(MouseCursor.EnableGUI);
		}

		[Fact]
		public void DialogsQueueByTimingAndCancelAnswersMinusOne()
		{
			Common();
			var answers = new List<string>();
			var manager = DialogueManager.Instance;
			manager.CreateHorizontalDialog("first", "Yes", "No", 0, i => answers.Add("first " + i), Vector3.zero);
			manager.CreateHorizontalDialog("second", "Yes", "No", 0, i => answers.Add("second " + i), Vector3.zero);
			EngineHost.Step();
			// NoWait waits behind the dialog on screen
			Assert.Equal("first", Message(Assert.Single(OpenDialogs())));

			Tap(KeyCode.Backspace);
			Assert.Equal(new[] { "first -1" }, answers);
			Assert.Equal("second", Message(Assert.Single(OpenDialogs())));
			Tap(KeyCode.Return);
			Assert.Equal(new[] { "first -1", "second 0" }, answers);
			Assert.Empty(OpenDialogs());

			// OnFadeInFinished waits for the fade even with no dialog on screen
			manager.CreateHorizontalDialog("after fade", "Yes", "No", 0, i => answers.Add("after fade " + i), Vector3.zero, DialogueManager.Timing.OnFadeInFinished);
			EngineHost.Step(2);
			Assert.Empty(OpenDialogs());

			// the next scene fades in: the reserved dialog comes up
			EngineHost.RegisterScene("Cafe01", s => new GameObject("Counter"));
			var sequencer = SceneSequencer.Instance;
			sequencer.StartChangeScene(Asset<SceneList>(l => l.ScenePaths.Add("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity")));
			for (int i = 0; i < 600 && OpenDialogs().Length == 0; i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			Assert.False(sequencer.IsLoading);
			EngineHost.Step();
			Assert.Equal("after fade", Message(Assert.Single(OpenDialogs())));
			Tap(KeyCode.Return);
			Assert.Equal("first -1|second 0|after fade 0", string.Join("|", answers));
		}

		// ---------- 5. achievements ----------

		[Fact]
		public void FullCafeMenuUnlocksTheAchievementOnceAndStoresItOnSteam()
		{
			Common();
			var unlocks = new List<string>();
			Application.logMessageReceived += (text, stack, type) => { if (text.StartsWith("Achievement Unlock")) unlocks.Add(text); };
			var game = new GameObject("Game");
			game.AddComponent<AchievementService>();
			game.AddComponent<AchievementUnlocker>().quests = new AchievementUnlocker.AchievementQuestTask[0];
			var menu = game.AddComponent<CafeMenu>();
			EngineHost.Step(2);

			var dish = new Dish();
			Set(dish, "recipe", Asset<Recipe>());
			for (int i = 0; i < menu.Length - 1; i++) menu[i] = dish;
			EngineHost.Step();
			Assert.False(AchievementService.Instance.IsUnlocked(AchievementID.ColorfulMenu));

			menu[menu.Length - 1] = dish;
			EngineHost.Step();
			Assert.True(AchievementService.Instance.IsUnlocked(AchievementID.ColorfulMenu));
			Assert.True(Steamworks.SteamUserStats.IsStored("ColorfulMenu"));

			menu[0] = dish;
			EngineHost.Step();
			Assert.Single(unlocks);
		}

		// ---------- 8. quit ----------

		[Fact]
		public void EscapeQuitsTheGame()
		{
			Spawn<QuitScript>();
			EngineHost.Step();
			Assert.False(EngineHost.IsQuitRequested);
			Tap(KeyCode.Escape);
			Assert.True(EngineHost.IsQuitRequested);
		}
	}
}
