/*
 * Tests for the game's options screen, pause menu, key binding, input reading, localisation and
 * sound, all driven through the engine host one frame at a time. Each test first builds the
 * persistent Common object with Common(), which resets the game's statics and deletes any saved
 * option file unless keepSavedOptions is set. Tests that need the options screen then load it with
 * Options(), which registers BuildOptions as the scene builder. Input is simulated with Tap or
 * EngineInput press and release, followed by EngineHost.Step so that components run their Update
 * before the assertions. Most values are put into private serialized fields through Set, so the
 * field name strings must match the components' own field names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BRIMELIN;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Builds scene objects by hand with the fields the real scenes would serialize, then checks
	/// the results through the game's singletons (OptionInfo, BGMPlayer, SEPlayer, LocaleRepository
	/// and others).
	/// </summary>
	public class OptionsInputTests : EngineTest
	{
		// ---------- rig: what the Common scene and the option scene would hold ----------

		static void SetStatic(Type type, string field, object value)
		{
			// Looks the field up among both public and non-public statics. A wrong name makes
			// GetField return null, so the test fails with a NullReferenceException rather than
			// passing silently.
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
		}

		static T Asset<T>(Action<T> fill = null) where T : ScriptableObject
		{
			// ScriptableObjects have to come from CreateInstance rather than a constructor. The
			// optional callback fills the fields before any component reads them.
			T asset = ScriptableObject.CreateInstance<T>();
			if (fill != null) fill(asset);
			return asset;
		}

		// action, gamepad key, keyboard key
		static readonly string[,] Bindings =
		{
			{ "Decide", "JoystickButton0", "Return" },
			{ "Cancel", "JoystickButton1", "Backspace" },
			{ "Sort", "JoystickButton3", "R" },
			{ "MoveForward", "Joy1 Axis 2-", "W" },
			{ "MoveBack", "Joy1 Axis 2+", "S" },
			{ "MoveLeft", "Joy1 Axis 1-", "A" },
			{ "MoveRight", "Joy1 Axis 1+", "D" },
			{ "MoveCursorUp", "Joy1 Axis 7+", "UpArrow" },
			{ "MoveCursorDown", "Joy1 Axis 7-", "DownArrow" },
			{ "MoveCursorLeft", "Joy1 Axis 6-", "None" },
			{ "MoveCursorRight", "Joy1 Axis 6+", "None" },
			{ "Jump", "JoystickButton2", "Space" },
			{ "Action", "JoystickButton4", "F" },
			{ "Pause", "JoystickButton7", "P" },
		};

		/// <summary>
		/// Turns one column of Bindings into a KeyBindList: column 1 is the gamepad key and column
		/// 2 the keyboard key, while column 0 is always the action name. Every action except
		/// "Decide" is marked changeable, so the key binding page can rebind all rows but that one.
		/// keys supplies the icon list; the keyboard list is built with null.
		/// </summary>
		static KeyBindList BindList(int column, InputKeyList keys)
		{
			var list = new List<KeyBind>();
			for (int i = 0; i < Bindings.GetLength(0); i++)
			{
				list.Add(new KeyBind { action = Bindings[i, 0], key = Bindings[i, column], changeable = Bindings[i, 0] != "Decide" });
			}
			return Asset<KeyBindList>(l => { l.list = list.ToArray(); l.keyList = keys; });
		}

		/// <summary>
		/// Each named input gets its own 1x1 sprite. Tests can therefore use Assert.Same on
		/// list[i].sprite to tell which device's icon a UI element shows.
		/// </summary>
		protected static InputKeyList KeyIcons(params string[] names)
		{
			var keys = new List<InputKey>();
			foreach (string name in names) keys.Add(new InputKey { inputName = name, sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero) });
			return Asset<InputKeyList>(l => l.list = keys.ToArray());
		}

		/// <summary>
		/// The one text path, "ui/menu", used by every localized reference in the rig. It is
		/// recreated by each call to Common().
		/// </summary>
		static LocalizedTextPath MenuText;

		/// <summary>
		/// Reads pairs as id, text, id, text. With an odd count the last index would be out of
		/// range, so callers pass an even number of strings.
		/// </summary>
		static BRIMELIN.TextAsset Table(params string[] pairs)
		{
			var table = Asset<BRIMELIN.TextAsset>();
			for (int i = 0; i < pairs.Length; i += 2) table.Add(pairs[i], pairs[i + 1]);
			return table;
		}

		/// <summary>
		/// Registers the table under the per-language bundle "localize/texts/&lt;language&gt;",
		/// with the asset path that text lookups for that language and path will ask for.
		/// </summary>
		static void RegisterTexts(string language, string path, BRIMELIN.TextAsset table)
		{
			AssetBundle.Register(AssetBundleEntity.GetPath("localize/texts/" + language),
				"assets/brimelin/localize/texts/" + language + "/" + path + ".asset", table);
		}

		static AudioClip Clip(string bundle, string file)
		{
			// Creates a one-second mono clip (44100 samples at 44100 Hz). The clip is registered
			// under the bundle and file name the game builds through
			// Utility.GetAssetBundleAssetPath, so a load by name finds it.
			AudioClip clip = AudioClip.Create(file, 44100, 1, 44100, false);
			AssetBundle.Register(AssetBundleEntity.GetPath(bundle), Utility.GetAssetBundleAssetPath(bundle, file, "wav"), clip);
			return clip;
		}

		/// <summary>
		/// When true, Common() keeps the option file from an earlier run, so the loading code reads
		/// it at start. Only StartAgainWithTheSavedOptions sets it, and it clears it in a finally
		/// block.
		/// </summary>
		static bool keepSavedOptions;

		/// <summary>The Common scene: option, input, locale, text and sound singletons (started by one frame).</summary>
		protected static GameObject Common(InputKeyList padIcons = null, InputKeyList keyIcons = null, BuildInformation.PublishRegion region = BuildInformation.PublishRegion.None)
		{
			// statics the game keeps for the whole run: back to a first start
			SetStatic(typeof(LocalizedTextRepository), "initialized", false);
			// The text dictionary is cleared together with its initialized flag. A second Common()
			// in the same test would otherwise reuse texts loaded from the earlier tables.
			SetStatic(typeof(LocalizedTextRepository), "textDictionary", null);
			SetStatic(typeof(LocaleRepository), "initialized", false);
			// These are static flags and events set by one test that would leak into the next.
			// Clearing the two events drops handlers from components destroyed in an earlier run.
			MouseCursor.EnableGUI = false;
			MenuScrollBar.MousePushed = false;
			OptionSystemContorol.OnApplyOptions = null;
			LocaleRepository.OnLanguageChanged = null;

			SavefileService.Initialize();
			// This path is used both to delete the file here and, in the tests, to check whether
			// leaving the options wrote it.
			string options = SavefileService.GetFullPath(OptionInfoSaveThread.OptionFileName);
			// Unless the saved options are kept on purpose, each test starts with the defaults:
			// BGM and SE at 0.7 and the keys in Bindings.
			if (!keepSavedOptions && File.Exists(options)) File.Delete(options);

			MenuText = Asset<LocalizedTextPath>(p => p.Path = "ui/menu");
			// The BuildInformation asset carries the publish region. None makes the locale
			// repository use localeListNone (en, ja); Asia makes it use localeListAsia (ja, ko,
			// zh-tw).
			Resources.Register(BuildInformation.resourcePath, Asset<BuildInformation>(b => b.publishRegion = region));
			// Cleared like the statics above, so this run starts without an earlier test's
			// instance.
			BuildInformation.instance = null;
			// English holds every id the tests read. The Japanese table has "Hello" and an empty
			// "Option_BGM", which the fallback test uses to see the empty entry replaced by the
			// English "BGM".
			RegisterTexts("en", "ui/menu", Table("Option_BGM", "BGM", "Option_SE", "SE", "Hello", "Hello"));
			RegisterTexts("ja", "ui/menu", Table("Hello", "Konnichiwa", "Option_BGM", ""));

			var go = new GameObject("Common");
			// The object stays inactive while components are added and their fields set. Unity
			// runs Awake and OnEnable only on activation, so each singleton sees its serialized
			// fields already filled in.
			go.SetActive(false);
			var keyBinds = go.AddComponent<KeyBindConditionRepository>();
			// Gamepad bindings are an array, one list per pad layout, with a single layout here.
			// Icons default to an empty list when the test gives none.
			Set(keyBinds, "gamePadKeybinds", new[] { BindList(1, padIcons ?? KeyIcons()) });
			// The keyboard column gets no icon list. Keyboard icons come instead from
			// InputKeyRepository's mouseKeyList just below.
			Set(keyBinds, "windowsKeyBindList", BindList(2, null));
			Set(keyBinds, "actionNamePath", MenuText);
			// An empty id: the component supplies the ids itself and only uses the reference for
			// its text path.
			Set(keyBinds, "keyNameText", new LocalizedTextReference(MenuText, string.Empty));
			var inputKeys = go.AddComponent<InputKeyRepository>();
			Set(inputKeys, "mouseKeyList", keyIcons ?? KeyIcons());
			Set(inputKeys, "gamePadKeyList", KeyIcons());
			go.AddComponent<ButtonClickToInputReplacer>();
			// OptionInfo needs a quality override asset. An empty instance keeps the engine's
			// quality presets as they are.
			Set(go.AddComponent<OptionInfo>(), "overwriteQualitySettings", Asset<OverwriteQualitySettings>());
			var locales = go.AddComponent<LocaleRepository>();
			var en = Asset<Locale>(l => { l.code = "en"; l.language = SystemLanguage.English; l.text = new LocalizedTextReference(MenuText, "Lang_en"); });
			var ja = Asset<Locale>(l => { l.code = "ja"; l.language = SystemLanguage.Japanese; l.text = new LocalizedTextReference(MenuText, "Lang_ja"); });
			// Both region lists reuse the same en and ja Locale assets, so a code resolves to the
			// same object in either list.
			Set(locales, "localeListNone", Asset<LocaleList>(l => l.list = new List<Locale> { en, ja }));
			var ko = Asset<Locale>(l => { l.code = "ko"; l.language = SystemLanguage.Korean; l.text = new LocalizedTextReference(MenuText, "Lang_ko"); });
			var zhtw = Asset<Locale>(l => { l.code = "zh-tw"; l.language = SystemLanguage.ChineseTraditional; l.text = new LocalizedTextReference(MenuText, "Lang_zhtw"); });
			Set(locales, "localeListAsia", Asset<LocaleList>(l => l.list = new List<Locale> { ja, ko, zhtw }));
			go.AddComponent<LocalizedTextRepository>();
			go.AddComponent<AssetBundleRepository>();
			var se = go.AddComponent<SEPlayer>();
			// the "audios/se" bundle: one clip for every name of the player's table
			foreach (string file in (string[])typeof(SEPlayer).GetField("SoundFileName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(se))
			{
				// An empty name in the player's table is skipped, so a lookup for that entry
				// registers no clip.
				if (file.Length > 0) Clip("audios/se", file);
			}
			// "UiWindow" is registered on its own, besides the names read from the player's table.
			Clip("audios/se", "UiWindow");
			go.AddComponent<BGMPlayer>();
			var dialogs = go.AddComponent<DialogueManager>();
			var creator = go.AddComponent<DialogueCreator>();
			// Dialogs are created under this child of Common. DontDestroyOnLoad keeps them
			// together with the managers across scene swaps.
			Set(creator, "parent", Rect("Dialogs", go.transform));
			var dialogNavi = Navi(Rect("DialogNavi", go.transform));
			Set(dialogs, "naviFlame", dialogNavi);
			// The yes/no prefab serves both the key-conflict confirmation and the quit and title
			// confirmations in the pause menu tests.
			Set(dialogs, "horizontalDialogBox", YesNoDialogPrefab());
			go.AddComponent<ConversationParameter>();
			go.AddComponent<SceneSequencer>();
			go.AddComponent<BackgroundWorkThread>();
			go.AddComponent<OptionInfoSaveThread>();
			// Common must survive the additive and single scene loads done by Options(), the pause
			// menu and StartAgainWithTheSavedOptions.
			UnityEngine.Object.DontDestroyOnLoad(go);
			go.SetActive(true);
			// One frame runs Start on every component, so the singletons, the loaded options and
			// the default key bindings exist before the caller continues.
			EngineHost.Step();
			return go;
		}


		/// <summary>
		/// Holds the key for the given number of frames, then releases it and runs one more frame.
		/// That extra frame lets the game see the key go up, so two Taps of the same key count as
		/// two presses and not one long hold.
		/// </summary>
		static void Tap(KeyCode key, int frames = 1)
		{
			EngineInput.Press(key);
			EngineHost.Step(frames);
			EngineInput.Release(key);
			EngineHost.Step();
		}

		// ---------- option screen parts ----------

		static RectTransform Rect(string name, Transform parent)
		{
			// Every UI part is a GameObject with a RectTransform, which the uGUI components added
			// later expect.
			var go = new GameObject(name);
			var rect = go.AddComponent<RectTransform>();
			// worldPositionStays is false, so the child keeps its local layout under the parent.
			// Passing a null parent leaves a scene root, as BuildOptions and PauseMenu use for
			// their roots.
			if (parent != null) rect.SetParent(parent, false);
			return rect;
		}

		static Image Img(string name, Transform parent)
		{
			return Rect(name, parent).gameObject.AddComponent<Image>();
		}

		static GameObject OptionItemPrefab()
		{
			// A prefab from the engine host acts as the template that option pages instantiate,
			// once per list entry.
			var prefab = EngineHost.CreatePrefab("OptionListItem");
			prefab.AddComponent<RectTransform>();
			var item = prefab.AddComponent<OptionListItem>();
			Set(item, "baseFrame", Img("Base", prefab.transform));
			Set(item, "nameText", Rect("Name", prefab.transform).gameObject.AddComponent<Text>());
			Set(item, "valueFrame", Img("ValueFrame", prefab.transform));
			Set(item, "arrowLeft", Img("Left", prefab.transform));
			var right = Img("Right", prefab.transform);
			// The right arrow sits at local x 300. ClickingTheArrowOfAnOptionActsAsTheRightKey
			// puts the mouse at that point to hit it.
			right.rectTransform.localPosition = new Vector3(300f, 0f, 0f);
			Set(item, "arrowRight", right);
			Set(item, "valueText", Rect("Value", prefab.transform).gameObject.AddComponent<Text>());
			Set(item, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(item, "slider", Img("Slider", prefab.transform));
			Set(item, "sliderBack", Img("SliderBack", prefab.transform));
			Set(item, "sliderRect", Img("SliderRect", prefab.transform));
			return prefab;
		}

		static MenuScrollBar ScrollBar(Transform parent)
		{
			// The scroll bar's start and end markers and its moving bar are separate children,
			// matching the three fields MenuScrollBar takes.
			var bar = Rect("ScrollBar", parent).gameObject.AddComponent<MenuScrollBar>();
			Set(bar, "start", Img("Start", bar.transform).rectTransform);
			Set(bar, "end", Img("End", bar.transform).rectTransform);
			Set(bar, "bar", Rect("Bar", bar.transform));
			return bar;
		}

		static GameObject License(Transform root)
		{
			var page = Rect("License", root);
			// The page starts inactive; the option control turns it on when its entry on the top
			// list is chosen.
			page.gameObject.SetActive(false);
			var license = page.gameObject.AddComponent<MenuLicense>();
			var text = Rect("Text", page);
			Set(license, "rectText", text);
			Set(license, "text", text.gameObject.AddComponent<Text>());
			Set(license, "scrollBar", ScrollBar(page));
			Set(license, "rectContent", Rect("Content", page));
			Set(license, "rectScrollView", Rect("View", page));
			Set(license, "rectScrollCenter", Rect("Center", page));
			return page.gameObject;
		}

		static NaviFlameUI Navi(Transform place)
		{
			var navi = place.gameObject.AddComponent<NaviFlameUI>();
			// Empty button arrays give the navi bar no hint slots. The navi test replaces them
			// with one icon, one label and one key name.
			Set(navi, "buttonImage", new Image[0]);
			Set(navi, "buttonText", new Text[0]);
			Set(navi, "menuText", MenuText);
			Set(navi, "steamText", MenuText);
			return navi;
		}

		static KeyBindButton KeyButton(string name, Transform parent, int inputNo)
		{
			var frame = Img(name, parent);
			var button = frame.gameObject.AddComponent<KeyBindButton>();
			Set(button, "text", Rect("Text", frame.transform).gameObject.AddComponent<Text>());
			Set(button, "image", Img("Icon", frame.transform));
			Set(button, "valueFrame", Img("Frame", frame.transform));
			// inputNo 1 marks the primary (gamepad) button and 2 the secondary (keyboard) one. The
			// tests read keyboard bindings with cInput.GetText(action, 2), the same index as the
			// secondary button.
			Set(button, "inputNo", inputNo);
			Set(button, "keyName", new LocalizedTextReference(MenuText, string.Empty));
			return button;
		}

		static GameObject KeyBindItemPrefab()
		{
			var prefab = EngineHost.CreatePrefab("OptionKeyBindListItem");
			prefab.AddComponent<RectTransform>();
			var item = prefab.AddComponent<OptionKeyBindListItem>();
			Set(item, "baseFrame", Img("Base", prefab.transform));
			Set(item, "nameText", Rect("Name", prefab.transform).gameObject.AddComponent<Text>());
			// Both frames come from KeyButton, so each row's primary and secondary frames carry a
			// KeyBindButton that the page can address.
			Set(item, "primaryFrame", KeyButton("Primary", prefab.transform, 1).GetComponent<Image>());
			Set(item, "secondaryFrame", KeyButton("Secondary", prefab.transform, 2).GetComponent<Image>());
			Set(item, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(item, "actionNamesPath", MenuText);
			return prefab;
		}

		static GameObject YesNoDialogPrefab()
		{
			var prefab = EngineHost.CreatePrefab("HorizontalDialog");
			prefab.AddComponent<RectTransform>();
			var dialog = prefab.AddComponent<DialogueBoxHorizontal>();
			Set(dialog, "messageText", Rect("Message", prefab.transform).gameObject.AddComponent<Text>());
			Set(dialog, "cursor", Rect("Cursor", prefab.transform));
			// The two ColorButtons are the dialog's choices. In the pause tests LeftArrow then
			// Return confirms, while Return alone keeps the current state.
			var buttons = new ColorButton[2];
			for (int i = 0; i < 2; i++)
			{
				var button = Img("Button" + i, prefab.transform);
				Rect("Label", button.transform).gameObject.AddComponent<Text>();
				buttons[i] = button.gameObject.AddComponent<ColorButton>();
			}
			Set(dialog, "buttons", buttons);
			return prefab;
		}

		static GameObject KeyWaitDialogPrefab()
		{
			var prefab = EngineHost.CreatePrefab("KeyWaitDialog");
			prefab.AddComponent<RectTransform>();
			var dialog = prefab.AddComponent<DialogueKeybind>();
			// The wait dialog is shown while the key binding page waits for a key. KeyBind_Wait
			// has no entry in the text tables, so its text is not checked here.
			prefab.AddComponent<GUIAnimationController>();
			Set(dialog, "messageText", Rect("Message", prefab.transform).gameObject.AddComponent<Text>());
			Set(dialog, "keyWaitDialogMsg", new LocalizedTextReference(MenuText, "KeyBind_Wait"));
			return prefab;
		}

		/// <summary>A list page (MenuOptionTop, MenuOptionSound...) on an inactive object, as the option scene holds them.</summary>
		static T Page<T>(string name, Transform parent, GameObject itemPrefab) where T : MonoBehaviour
		{
			var rect = Rect(name, parent);
			// The page stays inactive until the option control shows it, as each page would in the
			// option scene.
			rect.gameObject.SetActive(false);
			var page = rect.gameObject.AddComponent<T>();
			// Every list page shares these five field names. The item prefab and the item parent
			// decide where the rows are instantiated.
			Set(page, "scrollBar", ScrollBar(rect));
			Set(page, "itemPrefab", itemPrefab);
			Set(page, "itemParent", Rect("Items", rect));
			Set(page, "cursor", Rect("Cursor", rect));
			Set(page, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			return page;
		}

		/// <summary>
		/// Handles to the option scene's control and pages. Tests use them to check which page is
		/// active and to read rows and cursor positions.
		/// </summary>
		sealed class OptionScene
		{
			public OptionSystemContorol control;
			public MenuOptionTop top;
			public MenuOptionSound sound;
			public MenuOptionGeneral general;
			public GameObject graphics;
			public GameObject controls;
			public GameObject advanced;
			public MenuOptionKeyBind keyBind;
			public GameObject license;
		}

		/// <summary>The option scene, added over the game as the title or the pause menu adds it.</summary>
		static OptionScene Options()
		{
			// Registering under "Option" lets SceneSequencer's load of the Option scene path run
			// BuildOptions. The empty "Pause" scene is what leaving the options loads in these
			// tests.
			EngineHost.RegisterScene("Option", s => BuildOptions());
			EngineHost.RegisterScene("Pause", s => { });
			// The options are added over the current scene, as from the title or the pause menu.
			SceneSequencer.AddScene("Assets/BRIMELIN/Scenes/UI/Option.unity");
			// Three frames cover the scene load, the builder run and Start of the option
			// components before the lookups below.
			EngineHost.Step(3);
			// The children are then found by the names BuildOptions gave its pages. Renaming a
			// page in one method breaks the other.
			var control = UnityEngine.Object.FindObjectOfType<OptionSystemContorol>();
			return new OptionScene
			{
				control = control,
				top = control.transform.Find("Top").GetComponent<MenuOptionTop>(),
				sound = control.transform.Find("Sound").GetComponent<MenuOptionSound>(),
				general = control.transform.Find("General").GetComponent<MenuOptionGeneral>(),
				graphics = control.transform.Find("Graphics").gameObject,
				controls = control.transform.Find("Control").gameObject,
				advanced = control.transform.Find("Advanced").gameObject,
				keyBind = control.transform.Find("KeyBind").GetComponent<MenuOptionKeyBind>(),
				license = control.transform.Find("License").gameObject,
			};
		}

		/// <summary>
		/// Creates an OptionScene only as a holder while wiring; Options() rebuilds its own handles
		/// by searching the loaded objects.
		/// </summary>
		static void BuildOptions()
		{
			var scene = new OptionScene();
			var root = Rect("Option", null);
			// As in Common(), the root stays inactive until all serialized fields are set, so
			// OptionSystemContorol's Awake and Start see a complete scene.
			root.gameObject.SetActive(false);
			var itemPrefab = OptionItemPrefab();
			scene.control = root.gameObject.AddComponent<OptionSystemContorol>();
			scene.top = Page<MenuOptionTop>("Top", root, itemPrefab);
			scene.sound = Page<MenuOptionSound>("Sound", root, itemPrefab);
			var general = Page<MenuOptionGeneral>("General", root, itemPrefab);
			Set(general, "menuLanguageTextPath", MenuText);
			// The control knows each page only through these fields, and turns them on and off as
			// the cursor moves between the top list and the pages.
			Set(scene.control, "generalSettings", general.gameObject);
			scene.license = License(root);
			var keyBind = Page<MenuOptionKeyBind>("KeyBind", root, KeyBindItemPrefab());
			Set(scene.control, "menuOptionTop", scene.top);
			scene.keyBind = keyBind;
			Set(scene.control, "soundSettings", scene.sound.gameObject);
			Set(scene.control, "keybindSettings", keyBind.gameObject);
			Set(scene.control, "license", scene.license);
			Set(scene.control, "graphicsSettings", Page<MenuGraphicsSettings>("Graphics", root, itemPrefab).gameObject);
			var advanced = Page<MenuOptionAdvancedGraphics>("Advanced", root, itemPrefab);
			Set(advanced, "overwriteQualitySettings", Asset<OverwriteQualitySettings>());
			Set(advanced, "menuSteamTextPath", MenuText);
			Set(scene.control, "advancedGraphicsSettings", advanced.gameObject);
			var controlPage = Page<MenuOptionControl>("Control", root, itemPrefab);
			Set(controlPage, "menuSteamTextPath", MenuText);
			Set(scene.control, "controlSettings", controlPage.gameObject);
			// The option scene keeps its own navi bar, separate from the dialogue manager's bar
			// under Common.
			var navi = Navi(Rect("Navi", root));
			Set(keyBind, "keyWaitDialogPrefab", KeyWaitDialogPrefab());
			Set(scene.control, "naviFlame", navi);
			// The four controller hint sets are empty assets. The option screen can show its hints
			// but has no icons to draw.
			foreach (string key in new[] { "keySetDefault", "keySetKeyBind", "keyBack", "keyBackOK" })
			{
				Set(scene.control, key, Asset<MenuControllerKey>(k => { k.keys = new ControllerUIData.Key[0]; k.textIds = new string[0]; }));
			}
			// Leaving the option screen loads this path, which is why the first test checks the
			// Pause scene after the second Backspace.
			Set(scene.control, "scenePaths", "Assets/BRIMELIN/Scenes/UI/Pause.unity");
			// Activation runs Awake and OnEnable on the control and the visible pages, now that
			// everything is wired.
			root.gameObject.SetActive(true);
		}

		// ---------- 1. options screen ----------

		[Fact]
		public void FirstStartPlaysAtTheSoundPageVolumesAndRaisingBgmThereIsSavedOnLeaving()
		{
			// On the top list, index 2 is the sound page: two DownArrow taps and Return open it.
			// The first sound row is BGM, at index 7 out of the default 0.7.
			Common();
			var scene = Options();

			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			Assert.True(scene.sound.gameObject.activeSelf);
			Assert.False(scene.top.gameObject.activeSelf);
			Assert.Equal(7, scene.sound.MenuItems[0].ValueIndex);
			Assert.Equal(0.7f, BGMPlayer.Instance.MasterVolume, 3);
			Assert.Equal(0.7f, SEPlayer.Instance.SEMasterVolume, 3);

			// RightArrow moves BGM one step, from 0.7 to 0.8. The value reaches both OptionInfo
			// and BGMPlayer at once, before the options are saved.
			Tap(KeyCode.RightArrow);
			Assert.Equal(0.8f, OptionInfo.Instance.BGMVolume, 3);
			Assert.Equal(0.8f, BGMPlayer.Instance.MasterVolume, 3);

			// The first Backspace only returns to the top list. The option file must not exist
			// until the screen is left.
			Tap(KeyCode.Backspace);
			Assert.True(scene.top.gameObject.activeSelf);

			string file = SavefileService.GetFullPath(OptionInfoSaveThread.OptionFileName);
			Assert.False(File.Exists(file));
			// The second Backspace leaves the screen, and the save runs on OptionInfoSaveThread.
			// The loop waits up to 200 rounds of 5 ms plus a frame, for as long as the thread
			// reports InProcess.
			Tap(KeyCode.Backspace);
			for (int i = 0; i < 200 && OptionInfoSaveThread.Instance.InProcess; i++)
			{
				System.Threading.Thread.Sleep(5);
				EngineHost.Step();
			}
			EngineHost.Step(3);
			// A destroyed Unity object compares equal to null through its == operator, so this
			// checks that the option scene was unloaded.
			Assert.True(scene.control == null);
			Assert.True(SceneManager.GetSceneByName("Pause").isLoaded);
			Assert.True(File.Exists(file));
		}

		[Fact]
		public void GeneralPageSwitchesTheLanguageAndKeepsItInTheOptions()
		{
			Common();
			// The label is made before Options() so that it already displays "Hello" when the
			// language changes.
			var label = Label("Hello");
			var scene = Options();
			// The cursor starts on index 0, the general page. Its rows, as walked here, are
			// message wait (RightArrow moves the index to 2), HUD display (RightArrow turns it
			// off) and language (RightArrow goes from en to ja).
			Tap(KeyCode.Return);
			Assert.True(scene.general.gameObject.activeSelf);
			Tap(KeyCode.RightArrow);
			Assert.Equal(2, OptionInfo.Instance.MessageWaitIndex);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.RightArrow);
			Assert.False(OptionInfo.Instance.IsShowHUD);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.RightArrow);
			Assert.Equal("ja", LocaleRepository.Language);
			Assert.Equal("ja", OptionInfo.Instance.Language);
			// The language change reaches texts outside the option scene: the label now reads the
			// ja table's "Konnichiwa".
			Assert.Equal("Konnichiwa", label.text);
		}

		[Fact]
		public void GraphicsPageAppliesResolutionAndWindowModeOnlyOnApply()
		{
			// The test starts from a known 1920x1080 full screen, and the finally block restores
			// it so later tests see the same screen.
			Screen.SetResolution(1920, 1080, true);
			try
			{
				Common();
				var scene = Options();
				// Index 1 is the graphics page. Its rows here are resolution, window mode, an
				// apply entry and quality. LeftArrow on the first two only changes the selection.
				Tap(KeyCode.DownArrow);
				Tap(KeyCode.Return);
				Assert.True(scene.graphics.activeSelf);
				Tap(KeyCode.LeftArrow);
				Tap(KeyCode.DownArrow);
				Tap(KeyCode.LeftArrow);
				// Nothing has reached the screen yet: width and full screen are unchanged before
				// the apply row.
				Assert.Equal(1920, Screen.width);
				Assert.True(Screen.fullScreen);
				Tap(KeyCode.DownArrow);
				// Return on the apply row sets the chosen 1600x900 windowed mode.
				Tap(KeyCode.Return);
				Assert.Equal(1600, Screen.width);
				Assert.Equal(900, Screen.height);
				Assert.False(Screen.fullScreen);

				// Unlike resolution, the quality level takes effect as soon as it is changed.
				// LeftArrow lowers it by one, and OptionInfo records the same value.
				int level = QualitySettings.GetQualityLevel();
				Tap(KeyCode.DownArrow);
				Tap(KeyCode.LeftArrow);
				Assert.Equal(level - 1, QualitySettings.GetQualityLevel());
				Assert.Equal(level - 1, OptionInfo.Instance.QualityLevel);
			}
			finally
			{
				Screen.SetResolution(1920, 1080, true);
			}
		}

		[Fact]
		public void AdvancedShadowSettingTurnsTheQualityToCustomAndSetsTheShadowPreset()
		{
			Common();
			var scene = Options();
			// Index 4 of the graphics page opens the advanced page. There, index 4 is the shadow
			// row.
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			for (int i = 0; i < 4; i++) Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			Assert.True(scene.advanced.activeSelf);
			int level = QualitySettings.GetQualityLevel();
			for (int i = 0; i < 4; i++) Tap(KeyCode.DownArrow);
			Tap(KeyCode.LeftArrow);
			// Changing one advanced setting switches OptionInfo to custom quality, and the engine
			// quality level becomes 5.
			Assert.True(OptionInfo.Instance.CustomQuality);
			Assert.Equal(5, QualitySettings.GetQualityLevel());
			// Shadow quality is one below the starting level, and the distance is picked from the
			// listed values by that index. Starting at level 3, for example, gives shadow quality
			// 2 and a distance of 40.
			Assert.Equal(level - 1, OptionInfo.Instance.ShadowQuality);
			Assert.Equal(new[] { 0f, 20f, 40f, 70f, 100f }[level - 1], QualitySettings.shadowDistance);

			// Backspace on the advanced page goes back to the graphics page, not to the top list.
			Tap(KeyCode.Backspace);
			Assert.True(scene.graphics.activeSelf);
		}

		[Fact]
		public void ControlPageSettingsReachTheCameraOnLeavingAndTheMouseAtOnce()
		{
			Common();
			// The camera rig is made before the option screen, so that FreeLookCamInfoSetter
			// exists when the options are applied on leaving.
			var camera = new GameObject("CameraRig");
			var freeLook = camera.AddComponent<UnityStandardAssets.Cameras.FreeLookCam>();
			camera.AddComponent<FreeLookCamInfoSetter>();
			var scene = Options();
			// Index 3 is the control page. The taps below change three of its rows: LeftArrow on
			// row 0, RightArrow on row 2 and RightArrow on row 4.
			for (int i = 0; i < 3; i++) Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			Assert.True(scene.controls.activeSelf);
			Tap(KeyCode.LeftArrow);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.RightArrow);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.RightArrow);
			// Mouse sensitivity reaches cInput right away at 0.6, while the camera's up/down
			// reverse is still off.
			Assert.Equal(0.6f, cInput.mouseSensitivity, 3);
			Assert.False(freeLook.IsUpDownReverse);

			// Only after both Backspaces, when the screen closes, does the camera get the new
			// up/down reverse flag together with a turn speed of 4.
			Tap(KeyCode.Backspace);
			Tap(KeyCode.Backspace);
			Assert.True(freeLook.IsUpDownReverse);
			Assert.False(freeLook.IsLeftRightReverse);
			Assert.Equal(4f, freeLook.TurnSpeed);
		}

		[Fact]
		public void LicencePageShowsTheLicenceTextAndScrolls()
		{
			// Joining 200 null strings with "\n" gives 199 newlines and no other characters. The
			// licence page must show that text exactly as loaded.
			Resources.Register("BRIMELIN/License", new UnityEngine.TextAsset(string.Join("\n", new string[200])));
			Common();
			var scene = Options();
			// Index 5 on the top list is the licence page.
			for (int i = 0; i < 5; i++) Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			Assert.True(scene.license.activeSelf);
			Assert.Equal(new string('\n', 199), scene.license.GetComponentInChildren<Text>().text);
			Tap(KeyCode.DownArrow);
			// DownArrow scrolls the content: its anchored y rises above 0.
			Assert.True(scene.license.transform.Find("Content").GetComponent<RectTransform>().anchoredPosition.y > 0f);
			Tap(KeyCode.Backspace);
			Assert.True(scene.top.gameObject.activeSelf);
		}

		/// <summary>
		/// Two Backspaces go from a page to the top list and then out of the screen. The wait loop
		/// is the same as in the first test, so the file is written before the caller goes on.
		/// </summary>
		static void LeaveOptionsAndWaitForTheSave()
		{
			Tap(KeyCode.Backspace);
			Tap(KeyCode.Backspace);
			for (int i = 0; i < 200 && OptionInfoSaveThread.Instance.InProcess; i++)
			{
				System.Threading.Thread.Sleep(5);
				EngineHost.Step();
			}
		}

		[Fact]
		public void LeavingUnchangedOptionsWritesNothing()
		{
			Common();
			Options();
			// With no value changed, a single Backspace leaves the screen, and no save runs and no
			// file appears.
			Tap(KeyCode.Backspace);
			EngineHost.Step(3);
			Assert.Null(UnityEngine.Object.FindObjectOfType<OptionSystemContorol>());
			Assert.False(OptionInfoSaveThread.Instance.InProcess);
			Assert.False(File.Exists(SavefileService.GetFullPath(OptionInfoSaveThread.OptionFileName)));
		}

		static void StartAgainWithTheSavedOptions()
		{
			// Reset and a fresh "Test" scene drop every object, including those kept by
			// DontDestroyOnLoad, as a new game start would.
			EngineHost.Reset();
			EngineHost.LoadScene("Test");
			// The saved file is kept only for this Common() call. The finally block clears the
			// flag, so later tests still start from the defaults even if Common throws.
			keepSavedOptions = true;
			try
			{
				Common();
			}
			finally
			{
				keepSavedOptions = false;
			}
			// Two more frames let the loaded options be applied to keys, volumes and quality
			// before the asserts.
			EngineHost.Step(2);
		}

		[Fact]
		public void SavedOptionsKeysQualityAndAntiAliasingAreRestoredAtTheNextStart()
		{
			Common();
			Options();
			// MoveForward becomes I. Backspace returns to the top list at index 4, and two UpArrow
			// taps reach the sound page at index 2. LeftArrow then lowers BGM from 0.7 to 0.6.
			OpenKeyBindPage();
			Rebind(KeyCode.I);
			Tap(KeyCode.Backspace);
			Tap(KeyCode.UpArrow);
			Tap(KeyCode.UpArrow);
			Tap(KeyCode.Return);
			Tap(KeyCode.LeftArrow);
			LeaveOptionsAndWaitForTheSave();

			StartAgainWithTheSavedOptions();
			Assert.Equal("I", cInput.GetText("MoveForward", 2));
			Assert.Equal(0.6f, OptionInfo.Instance.BGMVolume, 3);
			Assert.Equal(0.6f, BGMPlayer.Instance.MasterVolume, 3);
			// The level read back after the restart must be 3.
			Assert.Equal(3, QualitySettings.GetQualityLevel());

			// advanced graphics: anti-aliasing up to 8x
			Options();
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			for (int i = 0; i < 4; i++) Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			// On the advanced page, index 2 is anti-aliasing. Three RightArrow taps raise it to
			// the 8x the next start must restore.
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			for (int i = 0; i < 3; i++) Tap(KeyCode.RightArrow);
			Tap(KeyCode.Backspace);
			LeaveOptionsAndWaitForTheSave();

			StartAgainWithTheSavedOptions();
			Assert.Equal(8, QualitySettings.antiAliasing);
		}

		// ---------- 2. pause menu ----------

		static OptionContorol PauseMenu()
		{
			// The pause menu root stays inactive until every field is set, like the option root.
			var root = Rect("PauseMenu", null);
			root.gameObject.SetActive(false);
			var menu = root.gameObject.AddComponent<OptionContorol>();
			// Options, title and exit are the three buttons, in the order DownArrow walks them:
			// index 0, 1 and 2.
			Set(menu, "Cursor", Rect("Cursor", root).gameObject);
			Set(menu, "optionButtom", Img("Options", root));
			Set(menu, "titleBackButton", Img("Title", root));
			Set(menu, "gameExitButton", Img("Exit", root));
			Set(menu, "buttonSprite", new Sprite[2]);
			Set(menu, "naviFlameUI", Navi(Rect("Navi", root)));
			Set(menu, "keySetDefault", Asset<MenuControllerKey>(k => { k.keys = new ControllerUIData.Key[0]; k.textIds = new string[0]; }));
			Set(menu, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(menu, "textReferenceSteam", new LocalizedTextReference(MenuText, string.Empty));
			// Choosing Options loads the Option scene path, which Options() or the test registers
			// to BuildOptions.
			Set(menu, "scenePaths", new[] { "Assets/BRIMELIN/Scenes/UI/Option.unity" });
			root.gameObject.SetActive(true);
			return menu;
		}

		/// <summary>A field with a controllable player and the pause menu behind the pause key.</summary>
		static PlayerController PausableField()
		{
			var common = Common();
			common.AddComponent<PauseManager>();
			common.AddComponent<GameStartPrefabInstantiator>();
			common.AddComponent<TransitionFadeScreen>();
			common.AddComponent<GameTimer>();
			common.AddComponent<DragonStatus>();
			common.AddComponent<PlayableCafeWorks>();
			// The pause manager opens the menu through MainMenuAction's optionScenePath, and the
			// engine host builds that path with PauseMenu.
			EngineHost.RegisterScene("Assets/BRIMELIN/Scenes/UI/Pause.unity", s => PauseMenu());
			var field = new GameObject("Field");
			Set(field.AddComponent<MainMenuAction>(), "optionScenePath", "Assets/BRIMELIN/Scenes/UI/Pause.unity");
			var body = new GameObject("Player");
			body.AddComponent<CharacterMovement>();
			var player = body.AddComponent<PlayerController>();
			// Start runs on the new components before control is enabled; the pause tests check
			// that pausing turns it off and resuming turns it back on.
			EngineHost.Step(2);
			player.IsEnableControll = true;
			return player;
		}

		[Fact]
		public void PauseKeyOpensThePauseMenuAndCancelResumes()
		{
			var player = PausableField();

			// P is the keyboard Pause key in Bindings. The extra frames let the Pause scene load.
			Tap(KeyCode.P);
			EngineHost.Step(2);
			Assert.True(PauseManager.IsPaused);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<OptionContorol>());
			Assert.False(player.IsEnableControll);

			// Backspace, the Cancel key, closes the menu, unpauses and gives control back to the
			// player.
			Tap(KeyCode.Backspace);
			EngineHost.Step(2);
			Assert.Null(UnityEngine.Object.FindObjectOfType<OptionContorol>());
			Assert.False(PauseManager.IsPaused);
			Assert.True(player.IsEnableControll);
		}

		[Fact]
		public void PauseMenuOptionsItemSwapsToTheOptionScreenAndBack()
		{
			PausableField();
			// The Option scene builder is registered here because PausableField does not call
			// Options().
			EngineHost.RegisterScene("Option", s => BuildOptions());
			Tap(KeyCode.P);
			EngineHost.Step(2);
			Tap(KeyCode.Return);
			EngineHost.Step(3);
			Assert.Null(UnityEngine.Object.FindObjectOfType<OptionContorol>());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<OptionSystemContorol>());

			// Leaving the options brings back the pause menu, and the game is still paused.
			Tap(KeyCode.Backspace);
			EngineHost.Step(3);
			Assert.Null(UnityEngine.Object.FindObjectOfType<OptionSystemContorol>());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<OptionContorol>());
			Assert.True(PauseManager.IsPaused);
		}

		[Fact]
		public void QuittingFromThePauseMenuNeedsAYesThenFadesOutAndQuits()
		{
			PausableField();
			Tap(KeyCode.P);
			EngineHost.Step(2);
			// Index 2 is Exit. Its confirmation is the one dialog counted by the dialogue manager.
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			Assert.Equal(1, DialogueManager.Instance.GetCurrentDialogueCount());
			Tap(KeyCode.LeftArrow);
			Tap(KeyCode.Return);
			// The yes choice does not quit at once; the quit comes only after the fade-out that
			// the 120 frames cover.
			Assert.False(EngineHost.IsQuitRequested);
			EngineHost.Step(120);
			Assert.True(EngineHost.IsQuitRequested);
		}

		[Fact]
		public void BackToTitleFromThePauseMenuAfterAYesStartsAFreshGame()
		{
			PausableField();
			var common = GameObject.Find("Common");
			// Returning to the title needs the blur, the save thread, the save data and a main
			// camera, so they are added here on top of the field.
			common.AddComponent<MenuBlurController>();
			common.AddComponent<GameSaveThread>();
			common.AddComponent<GameSavedata>();
			var eye = new GameObject("Camera");
			eye.tag = "MainCamera";
			eye.AddComponent<Camera>();
			Set(SceneSequencer.Instance, "titleScene", Asset<SceneList>(l => l.ScenePaths.Add("Assets/BRIMELIN/Scenes/Title/FieldTitle.unity")));
			EngineHost.RegisterScene("Assets/BRIMELIN/Scenes/Title/FieldTitle.unity", s => new GameObject("TitleStage"));
			// A game time of 20 hours marks the run, so the assertion can tell whether the game
			// was started afresh.
			GameTimer.Instance.ResetGameTimeHours(20);
			Tap(KeyCode.P);
			EngineHost.Step(2);
			Tap(KeyCode.DownArrow);
			// Index 1 is the title button. The second Return answers the dialog with its default
			// choice, which keeps the game and the pause menu.
			Tap(KeyCode.Return);
			Tap(KeyCode.Return);
			Assert.False(SceneSequencer.IsInTitle());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<OptionContorol>());

			// Return opens the dialog again, and LeftArrow with Return confirms. The 180 frames
			// cover the fade and the title load.
			Tap(KeyCode.Return);
			Tap(KeyCode.LeftArrow);
			Tap(KeyCode.Return);
			EngineHost.Step(180);
			Assert.True(SceneSequencer.IsInTitle());
			Assert.Null(UnityEngine.Object.FindObjectOfType<OptionContorol>());
			Assert.Null(GameObject.Find("Player"));
			// A fresh game has reset the clock, so the 20 hours set above are gone.
			Assert.NotEqual(20, GameTimer.Instance.GameTime.Hours);
		}

		// ---------- 3. key binding ----------

		static void OpenKeyBindPage()
		{
			// Key binding is index 4 on the top list. The cursor is left on the page's first row,
			// MoveForward.
			for (int i = 0; i < 4; i++) Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
		}

		[Fact]
		public void ScanningANewKeyRebindsTheActionAndItsButton()
		{
			Common();
			var scene = Options();
			OpenKeyBindPage();
			Assert.True(scene.keyBind.gameObject.activeSelf);
			var row = scene.keyBind.MenuItems[0];
			Assert.Equal("W", cInput.GetText("MoveForward", 2));

			// Return on a row starts the scan. The frames let the wait dialog open before the next
			// key is read.
			Tap(KeyCode.Return);
			EngineHost.Step(3);
			Assert.True(KeyBindConditionRepository.Instance.Scaning);
			// The next key pressed becomes the binding; it must not be a key bound to another
			// action of the same group.
			Tap(KeyCode.I);
			EngineHost.Step(3);

			Assert.False(KeyBindConditionRepository.Instance.Scaning);
			Assert.Equal("I", cInput.GetText("MoveForward", 2));
			Assert.Equal("I", row.KeyBindButtonSecondary.GetComponentInChildren<Text>().text);
			EngineInput.Press(KeyCode.I);
			EngineHost.Step();
			Assert.True(InputHelper.GetButton("MoveForward"));
			EngineInput.Release(KeyCode.I);
		}

		/// <summary>
		/// Return starts the scan and the key given is pressed. Extra frames after each step let
		/// the wait dialog and any confirmation appear.
		/// </summary>
		static void Rebind(KeyCode key)
		{
			Tap(KeyCode.Return);
			EngineHost.Step(3);
			Tap(key);
			EngineHost.Step(3);
		}

		[Fact]
		public void AKeyUsedInTheSameGroupNeedsConfirmingAndResetRestoresDefaults()
		{
			Common();
			Options();
			OpenKeyBindPage();

			// Space is already Jump, so the binding stays W and a confirmation dialog opens
			// instead.
			Rebind(KeyCode.Space);
			Assert.Equal("W", cInput.GetText("MoveForward", 2));
			Assert.Equal(1, DialogueManager.Instance.GetCurrentDialogueCount());
			// Return alone picks the dialog's default, which cancels: W is kept and the dialog
			// closes.
			Tap(KeyCode.Return);
			EngineHost.Step();
			Assert.Equal("W", cInput.GetText("MoveForward", 2));
			Assert.Equal(0, DialogueManager.Instance.GetCurrentDialogueCount());

			Rebind(KeyCode.Space);
			// LeftArrow then Return confirms, and MoveForward becomes Space.
			Tap(KeyCode.LeftArrow);
			Tap(KeyCode.Return);
			EngineHost.Step();
			Assert.Equal("Space", cInput.GetText("MoveForward", 2));

			// R is the Sort key in Bindings. On this page it restores the defaults: MoveForward
			// back to W and Jump to Space.
			Tap(KeyCode.R);
			Assert.Equal("W", cInput.GetText("MoveForward", 2));
			Assert.Equal("Space", cInput.GetText("Jump", 2));
		}


		// ---------- 4. reading input ----------

		[Fact]
		public void HeldCursorKeyMovesOnceThenRepeatsAfterAQuarterSecond()
		{
			Common();
			var scene = Options();

			// The key stays held. The first move comes within two frames, and a second move
			// arrives between 12 and 20 frames after the press.
			EngineInput.Press(KeyCode.DownArrow);
			EngineHost.Step(2);
			Assert.Equal(1, scene.top.CurrentListIndex);
			EngineHost.Step(10);
			Assert.Equal(1, scene.top.CurrentListIndex);
			EngineHost.Step(8);
			Assert.Equal(2, scene.top.CurrentListIndex);
			EngineInput.Release(KeyCode.DownArrow);
		}


		[Fact]
		public void NaviHintShowsTheIconOfTheLastUsedDevice()
		{
			// The icons match the Cancel action's keys in Bindings: JoystickButton1 on the pad and
			// Backspace on the keyboard.
			var pad = KeyIcons("JoystickButton1");
			var keys = KeyIcons("Backspace");
			Common(pad, keys);
			var navi = Navi(Rect("Navi", null));
			var icon = Img("Icon", navi.transform);
			Set(navi, "buttonImage", new[] { icon });
			Set(navi, "buttonText", new[] { Rect("Label", navi.transform).gameObject.AddComponent<Text>() });
			Set(navi, "keyNameText", new[] { Rect("KeyName", navi.transform).gameObject.AddComponent<Text>() });
			// The hint starts on the pad icon, before any keyboard input.
			navi.SetNavi(Asset<MenuControllerKey>(k => { k.keys = new[] { ControllerUIData.Key.Cancel }; k.textIds = new[] { "Back" }; }));
			Assert.Same(pad.list[0].sprite, icon.sprite);

			// Q is not bound to anything here. Any keyboard press is enough to switch the hint to
			// the keyboard icon.
			Tap(KeyCode.Q);
			EngineHost.Step(2);
			Assert.Same(keys.list[0].sprite, icon.sprite);
			Assert.NotNull(icon.GetComponent<InputKeyButton>());
			// The cursor stays locked while MouseCursor.EnableGUI is off, and is freed one frame
			// after it is turned on.
			Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
			MouseCursor.EnableGUI = true;
			EngineHost.Step();
			Assert.Equal(CursorLockMode.None, Cursor.lockState);
		}

		[Fact]
		public void ClickingTheArrowOfAnOptionActsAsTheRightKey()
		{
			Common();
			var scene = Options();
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			// On the sound page the cursor rests on BGM at 0.7. The mouse is placed over the right
			// arrow item at x 300 before the click.
			Tap(KeyCode.Return);
			MouseCursor.EnableGUI = true;
			EngineInput.SetMousePosition(new Vector3(300f, 0f, 0f));
			EngineHost.Step();
			Tap(KeyCode.Mouse0);
			Assert.Equal(0.8f, OptionInfo.Instance.BGMVolume, 3);
		}

		// ---------- 5. languages ----------

		static Text Label(string id)
		{
			// The object is inactive while its components are added. The setter then finds the
			// text path and the Text component when it is enabled.
			var go = new GameObject("Label");
			go.SetActive(false);
			go.AddComponent<LocalizedText>().TextPath = MenuText;
			var text = go.AddComponent<Text>();
			go.AddComponent<LocalizedTextSetter>().SetTextReference(new LocalizedTextReference(MenuText, id));
			go.SetActive(true);
			return text;
		}

		[Fact]
		public void ChangingTheLanguageRewritesTextsAndSprites()
		{
			Common();
			var label = Label("Hello");
			var jaLogo = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			var enLogo = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			var logoObject = new GameObject("Logo");
			logoObject.SetActive(false);
			var logo = logoObject.AddComponent<Image>();
			logo.sprite = jaLogo;
			// Only English has its own sprite. For any other language the switcher shows the
			// sprite the image had before, here jaLogo.
			Set(logoObject.AddComponent<LocalizeSpriteSwitcher>(), "infos", new[] { new LocalizeSpriteSwitcher.LocalizeInfo { language = "en", sprite = enLogo } });
			logoObject.SetActive(true);
			EngineHost.Step();
			Assert.Equal("Hello", label.text);
			Assert.Same(enLogo, logo.sprite);

			// ChangeLanguage returns true for a known code and updates every live text and sprite
			// at once.
			Assert.True(LocaleRepository.ChangeLanguage("ja"));
			Assert.Equal("Konnichiwa", label.text);
			Assert.Same(jaLogo, logo.sprite);
		}

		[Fact]
		public void AsiaBuildsShowTheSpriteOfTheChosenLanguage()
		{
			// In an Asia build the start language is ja, which has no entry in the switcher list,
			// so the original jaLogo stays.
			Common(region: BuildInformation.PublishRegion.Asia);
			var jaLogo = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			var enLogo = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			var koLogo = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			var logoObject = new GameObject("Logo");
			logoObject.SetActive(false);
			var logo = logoObject.AddComponent<Image>();
			logo.sprite = jaLogo;
			Set(logoObject.AddComponent<LocalizeSpriteSwitcher>(), "infos", new[]
			{
				new LocalizeSpriteSwitcher.LocalizeInfo { language = "en", sprite = enLogo },
				new LocalizeSpriteSwitcher.LocalizeInfo { language = "ko", sprite = koLogo },
			});
			logoObject.SetActive(true);
			EngineHost.Step();
			Assert.Same(jaLogo, logo.sprite);

			Assert.True(LocaleRepository.ChangeLanguage("ko"));
			Assert.Same(koLogo, logo.sprite);
		}

		[Fact]
		public void EmptyTranslationFallsBackToTheDefaultLanguageAndUnknownCodesToTheDevice()
		{
			Common();
			Label("Hello");
			LocaleRepository.ChangeLanguage("ja");
			// The ja entry for Option_BGM is empty, so the text comes from en. An unknown id
			// returns an error string, and an id like "#7" comes back unchanged.
			Assert.Equal("BGM", LocalizedTextRepository.Find(new LocalizedTextReference(MenuText, "Option_BGM")));
			Assert.StartsWith("[Error] Text not find", LocalizedTextRepository.Find(new LocalizedTextReference(MenuText, "Nothing")));
			Assert.Equal("#7", LocalizedTextRepository.Find(new LocalizedTextReference(MenuText, "#7")));

			// A code not in the locale list leaves the language at en.
			LocaleRepository.ChangeLanguage("xx");
			Assert.Equal("en", LocaleRepository.Language);
		}


		[Fact]
		public void AsiaBuildsStartInJapaneseOfferTheirListAndSwapTheFont()
		{
			Common(region: BuildInformation.PublishRegion.Asia);
			Assert.Equal("ja", LocaleRepository.Language);
			// The Asia list holds ja, ko and zh-tw.
			Assert.Equal(3, LocaleRepository.Instance.SelectableLanguageLength());
			var koFont = new Font("ko");
			// The ko font is registered under the bundle and file name that the font setting names
			// for Korean.
			AssetBundle.Register(AssetBundleEntity.GetPath("fonts/yasashisa"), Utility.GetAssetBundleAssetPath("fonts/yasashisa", "yasashisa-ko.ttf"), koFont);
			var settings = Asset<LocalizeFontSettingList>(l => l.settings = new[]
			{
				Asset<LocalizeFontSetting>(f => { f.fontAssetBundleName = "fonts/yasashisa"; f.fontFileName = "yasashisa-en.ttf"; f.fontFileNameKO = "yasashisa-ko.ttf"; }),
			});
			var jaFont = new Font("ja");
			var label = new GameObject("Label");
			label.SetActive(false);
			var text = label.AddComponent<Text>();
			text.font = jaFont;
			text.lineSpacing = 1.4f;
			Set(label.AddComponent<LocalizeFontSwitcher>(), "settingList", settings);
			label.SetActive(true);
			EngineHost.Step();

			// Stepping the language index by +1 from ja gives index 1, which is ko.
			Assert.Equal(1, LocaleRepository.ChangeLanguageIndexSign(+1));
			Assert.Equal("ko", LocaleRepository.Language);
			// For Korean the switcher loads the ko font and sets the line spacing to 1. Going back
			// to ja restores the label's own font and its 1.4 spacing.
			Assert.Same(koFont, text.font);
			Assert.Equal(1f, text.lineSpacing);
			LocaleRepository.ChangeLanguage("ja");
			Assert.Same(jaFont, text.font);
			Assert.Equal(1.4f, text.lineSpacing);
		}

		// ---------- 6. sound ----------

		/// <summary>Common plus what the field sound needs: clock, weather, loader, BGM bundles; the active scene is the field.</summary>
		static BGMManager FieldSound(int hour, WeatherType weather)
		{
			// FieldSound first builds Common. Then it registers the forest music bundle, which the
			// area test expects to hear.
			var common = Common();
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/bgm/bgmfieldforest"),
				Utility.GetAssetBundleAssetPath("audios/bgm/bgmfieldforest", "wav"), AudioClip.Create("bgmfieldforest", 44100, 1, 44100, false));
			var go = new GameObject("Sound");
			// The sound object is inactive while its weather is set, so the Weather component
			// starts with the given weather.
			go.SetActive(false);
			go.AddComponent<GameStartPrefabInstantiator>();
			go.AddComponent<GameTimer>();
			var sky = go.AddComponent<Weather>();
			Set(sky, "currentWeather", weather);
			var manager = go.AddComponent<BGMManager>();
			UnityEngine.Object.DontDestroyOnLoad(go);
			go.SetActive(true);
			// Loading "Field" makes the field the active scene, which the BGM manager takes as a
			// field. The time and the fixed weather are set after the load, before the first
			// frame.
			EngineHost.LoadScene("Field");
			GameTimer.Instance.ResetGameTimeHours(hour);
			Weather.Instance.IsFixedWeather = true;
			EngineHost.Step();
			return manager;
		}

		static SEPlayer.Key Playing(SEPlayer.LoopChannel channel)
		{
			// Reads which loop key is currently playing on the given loop channel; kNone means
			// nothing is playing there.
			return SEPlayer.Instance.GetPlayingKey(channel);
		}

		/// <summary>A forest music area with the player standing in it.</summary>
		static void PlayerInForestArea()
		{
			var area = new GameObject("Forest");
			// The area trigger is at the origin, and so is the player, so the player is inside it
			// from the first physics step.
			area.AddComponent<BoxCollider>().isTrigger = true;
			Set(area.AddComponent<AreaBGM>(), "area", BGMManager.Area.kFieldForest);
			var player = new GameObject("Player");
			player.tag = "Player";
			player.AddComponent<CapsuleCollider>();
			// A kinematic rigidbody lets the player's trigger contacts register without physics
			// moving it.
			player.AddComponent<Rigidbody>().isKinematic = true;
		}

		[Fact]
		public void PlayerEnteringAnAreaStartsItsMusicAfterASecond()
		{
			FieldSound(12, WeatherType.Sunny);
			PlayerInForestArea();
			// After 30 frames the music has not started; by 70 frames it has, with the forest
			// clip.
			EngineHost.Step(30);
			Assert.False(BGMPlayer.Instance.IsPlaying());
			EngineHost.Step(40);
			Assert.True(BGMPlayer.Instance.IsPlaying());
			Assert.Equal("bgmfieldforest", BGMPlayer.Instance.GetComponent<AudioSource>().clip.name);
		}

		[Fact]
		public void AreaMusicWaitsWhileTheMusicIsPausedAndStartsAfterTheResume()
		{
			var manager = FieldSound(12, WeatherType.Sunny);
			PlayerInForestArea();
			EngineHost.Step(30);
			// While the BGM is paused the area music waits. After ResumeBGM it starts within 40
			// frames.
			manager.PauseBGM();
			EngineHost.Step(60);
			Assert.False(BGMPlayer.Instance.IsPlaying());
			manager.ResumeBGM();
			EngineHost.Step(40);
			Assert.True(BGMPlayer.Instance.IsPlaying());
			Assert.Equal("bgmfieldforest", BGMPlayer.Instance.GetComponent<AudioSource>().clip.name);
		}

		/// <summary>
		/// Each row gives a hour, a weather, the expected night loop and the expected weather loop.
		/// Hours 21 and 5 give the night layer; 12 and 6 do not.
		/// </summary>
		[Theory]
		[InlineData(12, WeatherType.RainyStrongWind, SEPlayer.Key.kNone, SEPlayer.Key.kEnvWeatherRainAndWind)]
		[InlineData(12, WeatherType.SunnyStrongWind, SEPlayer.Key.kNone, SEPlayer.Key.kEnvWeatherWind)]
		[InlineData(21, WeatherType.Rainy, SEPlayer.Key.kEnvironmentNight, SEPlayer.Key.kEnvWeatherRain)]
		[InlineData(5, WeatherType.Cloudy, SEPlayer.Key.kEnvironmentNight, SEPlayer.Key.kNone)]
		[InlineData(6, WeatherType.Cloudy, SEPlayer.Key.kNone, SEPlayer.Key.kNone)]
		public void AmbienceLayersFollowTheHourAndTheWeather(int hour, WeatherType weather, SEPlayer.Key night, SEPlayer.Key sky)
		{
			FieldSound(hour, weather);
			EngineHost.Step(3);
			Assert.Equal(night, Playing(SEPlayer.LoopChannel.kEnvironmentNight));
			Assert.Equal(sky, Playing(SEPlayer.LoopChannel.kEnvironmentWeather));
		}

		[Fact]
		public void SyncedSourcesFollowTheOptionVolumesAndCriesFadeAtNight()
		{
			var manager = FieldSound(23, WeatherType.Sunny);
			// BGM volume is set to 0.4 before the synced sources appear.
			OptionInfo.Instance.SetBGMVolume(0.4f);
			var music = new GameObject("Music").AddComponent<AudioSource>();
			music.gameObject.AddComponent<SyncVolume>();
			var cry = new GameObject("Cry").AddComponent<AudioSource>();
			Set(cry.gameObject.AddComponent<SyncVolume>(), "syncType", SyncVolume.SyncVolumeType.EnvCrySE);
			EngineHost.Step(2);
			Assert.Equal(0.4f, music.volume, 3);
			// The default sync follows the BGM volume. The cry sync, at 23:00, starts between 0.35
			// and 0.4 and falls to 0 within 300 frames.
			Assert.InRange(cry.volume, 0.35f, 0.4f);
			EngineHost.Step(300);
			Assert.Equal(0f, cry.volume, 3);
			Assert.Equal(0f, manager.EnvCryAudioVolumeRate, 3);

			// an event scene that lasts until morning: the cries come back by day
			SceneSequencer.Instance.IsEventScene = true;
			EngineHost.Step(120);
			GameTimer.Instance.ResetGameTimeHours(7);
			EngineHost.Step(2);
			SceneSequencer.Instance.IsEventScene = false;
			EngineHost.Step(300);
			Assert.Equal(1f, manager.EnvCryAudioVolumeRate, 3);
		}

		[Fact]
		public void SoundEffectsPlayOnTheirSourceAtTheSeVolumeTimesTheScale()
		{
			Common();
			// The SE scale is 0.5 and the SE volume 0.5, so sources play at 0.5 × 0.5 = 0.25.
			SEPlayer.Instance.SEVolumeScale = 0.5f;
			var dragon = new GameObject("Dragon");
			var source = dragon.AddComponent<AudioSource>();
			var sound = dragon.AddComponent<MotionEffectPlaySound>();
			Set(sound, "soundsInfo", new[] { new MotionEffectPlaySound.SoundInfo { type = "Flap", fileName = "DragonFlap" } });
			EngineHost.Step();
			OptionInfo.Instance.SetSEVolume(0.5f);
			// "Land" has no entry in soundsInfo, so nothing plays. "Flap" plays its file on the
			// dragon's own source.
			sound.MotionEffectEvents("Land");
			Assert.False(source.isPlaying);
			sound.MotionEffectEvents("Flap");
			Assert.True(source.isPlaying);
			Assert.Equal(0.25f, source.volume, 3);

			// SEPlayer's child sources are indexed by the Channel enum, so the standard channel's
			// source is taken by its number.
			var standard = SEPlayer.Instance.GetComponentsInChildren<AudioSource>()[(int)SEPlayer.Channel.kStandard];
			Assert.False(standard.isPlaying);
			// A SimpleSEPlayer with only a file name plays on SEPlayer's standard channel, at the
			// same 0.25.
			Set(new GameObject("Door").AddComponent<SimpleSEPlayer>(), "fileName", "CafeDoorOpen");
			EngineHost.Step();
			Assert.True(standard.isPlaying);
			Assert.Equal(0.25f, standard.volume, 3);
		}

		[Fact]
		public void OnlyTheHighestPriorityAudioListenerIsOn()
		{
			Common().AddComponent<AudioListenerManager>();
			// Each listener carries a checker with a priority. The manager enables only the
			// listener with the highest priority.
			AudioListener Listener(string name, int priority)
			{
				var go = new GameObject(name);
				var listener = go.AddComponent<AudioListener>();
				Set(go.AddComponent<AudioListenerChecker>(), "priority", priority);
				return listener;
			}
			// The priorities are 1, 5 and 0. The menu camera at 5 wins; once it is destroyed, the
			// field camera at 1 takes over.
			var field = Listener("FieldCamera", 1);
			var menu = Listener("MenuCamera", 5);
			var other = Listener("Other", 0);
			EngineHost.Step();
			Assert.True(menu.enabled);
			Assert.False(field.enabled);
			Assert.False(other.enabled);
			UnityEngine.Object.Destroy(menu.gameObject);
			EngineHost.Step();
			Assert.True(field.enabled);
			Assert.False(other.enabled);
		}

		[Fact]
		public void SeaLoopPlaysWhileThePlayerIsInAnySeaZone()
		{
			FieldSound(12, WeatherType.Sunny);
			var sea = new GameObject("Sea").AddComponent<AreaEnvironmentAudio>();
			// two trigger zones side by side under the sea object: x -1..1 and 1..3
			foreach (float x in new[] { 0f, 2f })
			{
				var zone = new GameObject("Zone");
				zone.transform.SetParent(sea.transform, false);
				zone.transform.position = new Vector3(x, 0f, 0f);
				zone.AddComponent<BoxCollider>().isTrigger = true;
				zone.AddComponent<CollisionEventSender>();
			}
			var player = new GameObject("Player");
			player.tag = "Player";
			player.AddComponent<CapsuleCollider>();
			player.AddComponent<Rigidbody>().isKinematic = true;
			// The player starts far from both zones, so the sea loop is silent.
			player.transform.position = new Vector3(-10f, 0f, 0f);
			EngineHost.Step(2);
			Assert.Equal(SEPlayer.Key.kNone, Playing(SEPlayer.LoopChannel.kEnvironmentSea));
			// The player moves into the zones and then along them. The loop keeps playing while
			// the player touches either zone, without stopping between them.
			player.transform.position = new Vector3(1f, 0f, 0f);
			EngineHost.Step(2);
			Assert.Equal(SEPlayer.Key.kEnvSea, Playing(SEPlayer.LoopChannel.kEnvironmentSea));
			player.transform.position = new Vector3(2.8f, 0f, 0f);
			EngineHost.Step(2);
			Assert.Equal(SEPlayer.Key.kEnvSea, Playing(SEPlayer.LoopChannel.kEnvironmentSea));
			// Leaving both zones stops the loop within 120 frames.
			player.transform.position = new Vector3(10f, 0f, 0f);
			EngineHost.Step(120);
			Assert.Equal(SEPlayer.Key.kNone, Playing(SEPlayer.LoopChannel.kEnvironmentSea));
		}

		[Fact]
		public void WaveFileWithASamplerChunkCarriesLoopData()
		{
			// The temp file is written twice, with and without a sampler chunk. The finally block
			// deletes it even if an assertion fails.
			string path = Path.Combine(Path.GetTempPath(), "j9-loop.wav");
			try
			{
				File.WriteAllBytes(path, Wave(true));
				// Only the file with a sampler chunk counts as a loop file.
				Assert.True(WaveFileChunkReader.IsLoopWaveFile(path));
				File.WriteAllBytes(path, Wave(false));
				Assert.False(WaveFileChunkReader.IsLoopWaveFile(path));
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Builds a minimal RIFF/WAVE file. The "fmt " chunk is 16 bytes: PCM format 1, one
		/// channel, 44100 Hz, 88200 bytes per second, block align 2, 16 bits. It is followed by a
		/// 4-byte "data" chunk holding one zero int.
		/// </summary>
		static byte[] Wave(bool loop)
		{
			var body = new MemoryStream();
			var w = new BinaryWriter(body);
			w.Write(System.Text.Encoding.ASCII.GetBytes("WAVE"));
			w.Write(System.Text.Encoding.ASCII.GetBytes("fmt "));
			w.Write(16);
			w.Write((short)1); w.Write((short)1); w.Write(44100); w.Write(88200); w.Write((short)2); w.Write((short)16);
			w.Write(System.Text.Encoding.ASCII.GetBytes("data"));
			w.Write(4);
			w.Write(0);
			// Per the standard sampler chunk layout, the chunk size is 36 header bytes plus 24 per
			// loop. The header is seven zero ints, a loop count of 1 and zero sampler data. The
			// one loop runs from sample 100 to 44000.
			if (loop)
			{
				w.Write(System.Text.Encoding.ASCII.GetBytes("smpl"));
				w.Write(36 + 24);
				w.Write(new byte[28]);
				w.Write(1);
				w.Write(0);
				w.Write(0); w.Write(0); w.Write(100); w.Write(44000); w.Write(0); w.Write(0);
			}
			w.Flush();
			// The RIFF header is written last because its size field must hold the byte count of
			// everything after it, which is only known once the body is complete.
			var file = new MemoryStream();
			var f = new BinaryWriter(file);
			f.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
			f.Write((int)body.Length);
			f.Write(body.ToArray());
			f.Flush();
			return file.ToArray();
		}
	}
}
