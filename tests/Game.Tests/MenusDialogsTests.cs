/*
 * Builds the shared Common scene in code, then builds the field, the menu scenes and the dialog
 * prefabs, and drives each test through keyboard taps and engine frame steps. Private serialized
 * fields are filled by name through Set, and menu scenes are registered with EngineHost so their
 * builders run only when a scene loads. Static state links the helpers: MenuText is assigned by
 * Common and read by every text reference built later, and ItemTabs and DishTabs must be set
 * before the menu scene loads because the tab builders read them during that load. Each test
 * therefore calls Common first, then Field, then its data helpers such as Pantry or Stories, and
 * only then opens a screen. Results are read back from the text and active flags of named scene
 * objects.
 */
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
	/// Menus, dialogs, help tips, achievements and the other screens, driven through the
	/// game's input bindings and the engine loop.
	/// </summary>
	public class MenusDialogsTests : EngineTest
	{
		// ---------- rig: what the Common scene holds ----------

		static T Asset<T>(Action<T> fill = null) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			// fill runs on the new instance before it is returned, so callers can set fields
			// inline. With no fill the asset keeps CreateInstance defaults.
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
			{ "Sort", "R" },
		};

		/// <summary>
		/// Makes one bind for each row of Bindings, all marked changeable, plus an empty input key
		/// list. Common installs one list as the only gamepad list and another as the Windows list,
		/// so every Tap in these tests goes through the action names here: Return is Decide,
		/// Backspace is Cancel, E and Q turn pages, and R sorts.
		/// </summary>
		static KeyBindList BindList()
		{
			var list = new List<KeyBind>();
			for (int i = 0; i < Bindings.GetLength(0); i++)
			{
				// Column 0 is the action name and column 1 the key name. With 12 rows the list
				// holds 12 binds in the table's order.
				list.Add(new KeyBind { action = Bindings[i, 0], key = Bindings[i, 1], changeable = true });
			}
			return Asset<KeyBindList>(l => { l.list = list.ToArray(); l.keyList = Asset<InputKeyList>(k => k.list = new InputKey[0]); });
		}

		/// <summary>
		/// Every LocalizedTextReference built in these tests points at this one path asset. Common
		/// assigns it before any builder runs, so a helper called before Common would build
		/// references to null.
		/// </summary>
		static LocalizedTextPath MenuText;

		/// <summary>
		/// Strings alternate key and text, so Table("Dish_Stew", "Stew") holds the single entry
		/// Dish_Stew → Stew.
		/// </summary>
		static BRIMELIN.TextAsset Table(params string[] pairs)
		{
			var table = Asset<BRIMELIN.TextAsset>();
			for (int i = 0; i < pairs.Length; i += 2) table.Add(pairs[i], pairs[i + 1]);
			return table;
		}

		static void Clip(string file)
		{
			// Each clip is 4410 samples at 44100 Hz, one channel, so it lasts 0.1 s. It is
			// registered under the audios/se bundle at the path SEPlayer would ask for by file
			// name.
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", file, "wav"), AudioClip.Create(file, 4410, 1, 44100, false));
		}

		/// <summary>The Common scene: input, texts, sound, pause, fade and dialogs (started by one frame).</summary>
		static GameObject Common()
		{
			// These repositories keep their state in static fields. Clearing initialized and the
			// text dictionary makes each test load the table registered below instead of keeping
			// one left from an earlier test.
			typeof(LocalizedTextRepository).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, false);
			typeof(LocalizedTextRepository).GetField("textDictionary", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
			typeof(LocaleRepository).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, false);
			// Static flags and the stored achievement stats are reset so that a dialog or unlock
			// from an earlier test cannot change what this one sees.
			MouseCursor.EnableGUI = false;
			MenuScrollBar.MousePushed = false;
			Steamworks.SteamUserStats.ResetAll();

			// MenuText must exist first, because the Table entries and every builder below create
			// references from it.
			MenuText = Asset<LocalizedTextPath>(p => p.Path = "ui/menu");
			// The cooking tabs start with one null tab, which the cooking test shows as "All
			// dishes". A test that wants more tabs replaces the array after Common and before the
			// menu opens.
			DishTabs = new DishType[] { null };
			// The build information asset is registered in Resources and the cached instance is
			// cleared, so the next reader loads this empty asset.
			Resources.Register(BuildInformation.resourcePath, Asset<BuildInformation>());
			BuildInformation.instance = null;
			// Every key a test reads is in this table. Tip texts use title and content markup, and
			// Tips_Pages holds two content blocks, one per help page, each naming an image.
			var texts = Table("Tips_Cafe", "<title>Cafe</title><content><text>Welcome to the cafe</text></content>",
				"Tips_Menu", "<title>Menu</title><content><text>Open the menu</text></content>",
				"Tips_Stock", "<title>Stock</title><content><text>Store your food</text></content>",
				"Tips_Pages", "<title>Pages</title><content><img>First</img><text>One</text></content><content><img>Second</img><text>Two</text></content>",
				"AllFragmentUnlocked_Message", "All the pieces!", "Dish_Stew", "Stew", "Dish_Salad", "Salad", "Dish_Cake", "Cake",
				"StoryTitle_Meet", "First meeting", "StoryTitle_Cook", "Cooking together", "Gallery_Title", "Locked",
				"StoryText_Meet", "They meet.", "StoryText_Cook", "They cook.", "Gallery_Text", "Not yet.",
				"HintTitle_Fly", "Hint: fly", "HintText_Fly", "Find the sky.",
				"Food_Carrot", "Carrot", "Food_Potato", "Potato", "Food_Apple", "Apple", "Added_Plain", "{0}",
				"FoodstuffCategoryFirst00", "All dishes", "Type_Main", "Main dishes", "Dish_Plain", "{1}{2}", "Comb_None", "",
				"Cat_Veg", "Vegetables", "Cat_Fruit", "Fruit", "Taste_Sweet", "Sweet", "MainMenuFood_DialogText", "Throw away");
			// The same table is registered for the en and ja bundles at ui/menu, the path held by
			// MenuText, so the text resolves whichever of the two languages is chosen.
			foreach (string language in new[] { "en", "ja" })
			{
				AssetBundle.Register(AssetBundleEntity.GetPath("localize/texts/" + language), "assets/brimelin/localize/texts/" + language + "/ui/menu.asset", texts);
			}

			// The object stays inactive while components are added, so their Awake methods run
			// only at activation, after all fields below are filled.
			var go = new GameObject("Common");
			go.SetActive(false);
			// Both the gamepad and the Windows key bindings are set from Bindings, so the keyboard
			// drives menus whichever list is in use.
			var keyBinds = go.AddComponent<KeyBindConditionRepository>();
			Set(keyBinds, "gamePadKeybinds", new[] { BindList() });
			Set(keyBinds, "windowsKeyBindList", BindList());
			Set(keyBinds, "actionNamePath", MenuText);
			Set(keyBinds, "keyNameText", new LocalizedTextReference(MenuText, string.Empty));
			// Empty mouse and gamepad key lists leave only the bound keyboard keys as input.
			var inputKeys = go.AddComponent<InputKeyRepository>();
			Set(inputKeys, "mouseKeyList", Asset<InputKeyList>(k => k.list = new InputKey[0]));
			Set(inputKeys, "gamePadKeyList", Asset<InputKeyList>(k => k.list = new InputKey[0]));
			go.AddComponent<ButtonClickToInputReplacer>();
			Set(go.AddComponent<OptionInfo>(), "overwriteQualitySettings", Asset<OverwriteQualitySettings>());
			var locales = go.AddComponent<LocaleRepository>();
			// English is the only locale offered, and its name text points at Lang_en.
			var en = Asset<Locale>(l => { l.code = "en"; l.language = SystemLanguage.English; l.text = new LocalizedTextReference(MenuText, "Lang_en"); });
			Set(locales, "localeListNone", Asset<LocaleList>(l => l.list = new List<Locale> { en }));
			go.AddComponent<LocalizedTextRepository>();
			Set(go.AddComponent<LocalizedText>(), "textPath", MenuText);
			go.AddComponent<AssetBundleRepository>();
			var se = go.AddComponent<SEPlayer>();
			// SEPlayer's private SoundFileName array is read from the live component, and a clip
			// is registered for each name in it, so every sound effect the player can request has
			// an asset. Empty names are skipped.
			foreach (string file in (string[])typeof(SEPlayer).GetField("SoundFileName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(se))
			{
				if (file.Length > 0) Clip(file);
			}
			// These two clips are registered on top of SEPlayer's list.
			Clip("UiWindow");
			Clip("UiPage");
			go.AddComponent<BGMPlayer>();
			go.AddComponent<PauseManager>();
			go.AddComponent<TransitionFadeScreen>();
			// An empty bundle list gives the start-of-game instantiator nothing to load.
			Set(go.AddComponent<GameStartPrefabInstantiator>(), "assetBundleNames", new List<string>());
			// DialogueManager and DialogueCreator need a parent for created dialogs, a navigation
			// bar and the yes/no prefab. Tests that use other dialog kinds add their prefabs after
			// Common returns.
			var dialogs = go.AddComponent<DialogueManager>();
			var creator = go.AddComponent<DialogueCreator>();
			Set(creator, "parent", Rect("Dialogs", go.transform));
			Set(dialogs, "naviFlame", Navi(Rect("DialogNavi", go.transform)));
			Set(dialogs, "horizontalDialogBox", YesNoDialogPrefab());
			go.AddComponent<MenuBlurController>();
			go.AddComponent<BackgroundWorkThread>();
			go.AddComponent<GameSaveThread>();
			go.AddComponent<SceneSequencer>();
			// Common is kept across loads, so ChangeSceneTo, the gallery and the menu scenes can
			// replace scenes while input, dialogs and pause stay alive.
			UnityEngine.Object.DontDestroyOnLoad(go);
			// Activation runs every Awake in the order the components were added. The step that
			// follows runs Start, so Common is ready when it returns.
			go.SetActive(true);
			EngineHost.Step();
			return go;
		}

		static void Tap(KeyCode key)
		{
			// A tap takes two frames, one with the key held and one after its release. Steps that
			// wait for a scene load or an animation are added by the caller.
			EngineInput.Press(key);
			EngineHost.Step();
			EngineInput.Release(key);
			EngineHost.Step();
		}

		static RectTransform Rect(string name, Transform parent)
		{
			var rect = new GameObject(name).AddComponent<RectTransform>();
			// With a null parent the rect stays a root object, which the scene builders use for
			// their roots. SetParent with false keeps the local position and size.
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
			// The navigation bar gets empty button arrays, so it lays out no buttons.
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

		static MenuScrollBar ScrollBar(Transform parent)
		{
			// Start sits at the origin and End at y = -500, both 20 × 20. The help list test
			// expects Bar to move down between them as the cursor goes down the list.
			var bar = Rect("ScrollBar", parent).gameObject.AddComponent<MenuScrollBar>();
			var start = Img("Start", bar.transform).rectTransform;
			start.sizeDelta = new Vector2(20f, 20f);
			var end = Img("End", bar.transform).rectTransform;
			end.sizeDelta = new Vector2(20f, 20f);
			end.localPosition = new Vector3(0f, -500f, 0f);
			Set(bar, "start", start);
			Set(bar, "end", end);
			Set(bar, "bar", Rect("Bar", bar.transform));
			return bar;
		}

		static SceneList Scenes(string path)
		{
			// One list with one scene path, the form StartChangeScene and the quest tasks take.
			return Asset<SceneList>(l => l.ScenePaths.Add(path));
		}

		static void ChangeSceneTo(string name)
		{
			// The registered builder makes a root object named after the scene, and the loop below
			// waits for that object to appear.
			EngineHost.RegisterScene("Assets/BRIMELIN/Scenes/Test/" + name + ".unity", s => new GameObject(name));
			SceneSequencer.Instance.StartChangeScene(Asset<SceneList>(l => l.ScenePaths.Add("Assets/BRIMELIN/Scenes/Test/" + name + ".unity")));
			// Steps up to 600 frames, sleeping 1 ms between them, until the scene's object exists
			// and the sequencer no longer reports loading. The 120 frames after it let the fade-in
			// finish before the caller checks dialogs.
			for (int i = 0; i < 600 && (GameObject.Find(name) == null || SceneSequencer.Instance.IsLoading); i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			// the fade-in runs to its end
			EngineHost.Step(120);
		}

		// ---------- 1. main menu: opened from the field, its list, status pages and help page ----------

		const string MenuScenePath = "Assets/BRIMELIN/Scenes/UI/MainMenu.unity";

		/// <summary>The field: the player, the services MainMenuAction asks, and the MainMenuAction itself.</summary>
		static PlayerController Field()
		{
			// The Game object stays inactive until every component is wired, so all their Awake
			// methods see filled fields.
			var game = new GameObject("Game");
			game.SetActive(false);
			// The main quest has one task at progress 90000, which lies inside the 0 to 100000
			// window every Tip uses.
			var task = Asset<QuestTask>(t => t.progress = 90000);
			var main = Asset<Quest>(q => q.list = new List<QuestTask> { task });
			Set(game.AddComponent<QuestRepository>(), "quests", new List<Quest> { main });
			Set(game.AddComponent<QuestConditionRepository>(), "questMain", main);
			game.AddComponent<GameTimer>();
			game.AddComponent<DragonStatus>();
			// PlayableCafeWorks keeps its tutorial object in a private field. It is read from the
			// live component, and its start and end tasks are both set to the quest's only task.
			object tutorial = typeof(PlayableCafeWorks).GetField("tutorial", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.AddComponent<PlayableCafeWorks>());
			Set(tutorial, "startTask", task);
			Set(tutorial, "endTask", task);
			// MainMenuAction loads MenuScenePath when the menu is opened, and that path is
			// registered below.
			Set(game.AddComponent<MainMenuAction>(), "menuScenePath", MenuScenePath);
			game.SetActive(true);
			// A main camera carries a disabled Blur. The menu test expects the blur turned on
			// while the menu is open and off again after it closes.
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;
			var player = new GameObject("Player");
			player.tag = "Player";
			// Rigidbody, Animator and CharacterMovement are added while the player is inactive, so
			// PlayerController wakes with all of them present.
			player.SetActive(false);
			player.AddComponent<Rigidbody>();
			player.AddComponent<Animator>();
			player.AddComponent<CharacterMovement>();
			// Control starts enabled, so the menu test can see it turned off while the menu is
			// open and on again afterwards.
			player.AddComponent<PlayerController>().IsEnableControll = true;
			player.SetActive(true);
			// BuildMainMenu runs each time the menu scene loads, so it reads MenuText, ItemTabs
			// and DishTabs as they stand at that moment.
			EngineHost.RegisterScene(MenuScenePath, s => BuildMainMenu());
			EngineHost.Step();
			return player.GetComponent<PlayerController>();
		}

		static LocalizedTextSetter TextSetter(string name, Transform parent)
		{
			// The LocalizedTextSetter is added after the Text on the same object, so the setter
			// finds the Text to write into.
			var rect = Rect(name, parent);
			rect.gameObject.AddComponent<Text>();
			return rect.gameObject.AddComponent<LocalizedTextSetter>();
		}

		static MenuArrowCursor Arrow(string name, Transform parent)
		{
			var arrow = Rect(name, parent).gameObject.AddComponent<MenuArrowCursor>();
			Set(arrow, "arrow", Img("Arrow", arrow.transform));
			Set(arrow, "button", Img("Button", arrow.transform));
			return arrow;
		}

		/// <summary>A menu scene's common frame: icon, titles and the controller navigation bar.</summary>
		static MenuCommonCanvasSetter CommonCanvas(Transform root)
		{
			// The frame holds an icon, a main title, a subtitle and a controller UI changer with
			// empty button and key arrays.
			var canvas = Rect("Common", root).gameObject.AddComponent<MenuCommonCanvasSetter>();
			Set(canvas, "menuIcon", Img("Icon", canvas.transform));
			Set(canvas, "mainTitle", TextSetter("Title", canvas.transform));
			Set(canvas, "subTitle", TextSetter("SubTitle", canvas.transform));
			var changer = Rect("Navi", canvas.transform).gameObject.AddComponent<ControllerUIChanger>();
			Set(changer, "buttonImage", new Image[0]);
			Set(changer, "buttonText", new Text[0]);
			Set(changer, "uiKeyInfo", new MenuControllerKey[0]);
			Set(canvas, "inputUIChanger", changer);
			return canvas;
		}

		/// <summary>The main menu scene: the common frame, the status pages, the list of items and a page for each.</summary>
		static void BuildMainMenu()
		{
			// The root is inactive while the scene is built and is activated last, so the list
			// manager and the page managers wake with their references filled.
			var root = Rect("MainMenu", null);
			root.gameObject.SetActive(false);
			var canvas = CommonCanvas(root);
			var status = Rect("Status", root).gameObject.AddComponent<MenuPageViewController>();
			Set(status, "viewObj", Rect("View", status.transform).gameObject);
			Set(status, "leftArrow", Arrow("Left", status.transform));
			Set(status, "rightArrow", Arrow("Right", status.transform));
			// The three status pages sit at x = 0, -1000 and -2000. The status test ends on page 1
			// and expects the controller at x = -1000.
			Set(status, "pagePositions", new[] { Vector3.zero, new Vector3(-1000f, 0f, 0f), new Vector3(-2000f, 0f, 0f) });
			// One 800 × 600 overlay layer is made for each status page. The status test expects
			// only the current page's layer to stay active.
			var layers = new GameObject[3];
			for (int i = 0; i < layers.Length; i++)
			{
				var layer = Rect("Layer" + i, status.transform);
				layer.sizeDelta = new Vector2(800f, 600f);
				layers[i] = layer.gameObject;
			}
			Set(status, "overlayLayers", layers);
			var list = Rect("List", root);
			var items = new List<MainMenuItemElement>();
			var manager = list.gameObject.AddComponent<MainMenuListManager>();
			// The order sets the cursor stops: one Down from Items reaches Cooking, two reach
			// Help, and the story test reaches Stories with one Up from Items.
			foreach (string name in new[] { "Items", "Cooking", "Help", "Stories" })
			{
				var page = Rect(name + "Page", root).gameObject;
				page.SetActive(false);
				// Each page is built inactive before its list item, so the item's correspondObj
				// points at a page that opens only when chosen.
				if (name == "Items") ItemsPage(page, canvas, manager);
				if (name == "Cooking") CookingPage(page, canvas, manager);
				if (name == "Help") HelpPage(page, canvas, manager);
				if (name == "Stories") StoryPage(page, canvas, manager);
				var item = Rect(name, list).gameObject.AddComponent<MainMenuItemElement>();
				// Item i sits at y = -100 × i, so Stories, the fourth item, sits at y = -300.
				item.transform.localPosition = new Vector3(0f, -100f * items.Count, 0f);
				Set(item, "iconImage", Img("Icon", item.transform));
				Set(item, "button", Button("Button", item.transform));
				Set(item, "buttonText", Label("Text", item.transform));
				Set(item, "correspondObj", page);
				// The item labels look up Menu_ keys, which the text table does not hold.
				Set(item, "textReference", new LocalizedTextReference(MenuText, "Menu_" + name));
				items.Add(item);
			}
			// The item array follows the loop order, so the cursor index matches the page order
			// above.
			Set(manager, "menuItemList", items.ToArray());
			Set(manager, "cursor", Rect("Cursor", list));
			Set(manager, "menuMainObj", Rect("Frame", root).gameObject);
			Set(manager, "commonCanvas", canvas);
			Set(manager, "statusManager", status);
			root.gameObject.SetActive(true);
		}

		/// <summary>An object of a loaded scene, by its path below the scene's root.</summary>
		static GameObject InScene(string scene, string path)
		{
			// Only the first root object of the scene is searched, and the path is relative to it.
			// Each scene built here has a single root, such as MainMenu or StockFood.
			foreach (var root in UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).GetRootGameObjects())
			{
				return root.transform.Find(path).gameObject;
			}
			return null;
		}

		static GameObject MenuPage(string name)
		{
			// Paths are relative to the MainMenu root, so "List" is the item list and "HelpPage"
			// is the help page.
			return InScene("MainMenu", name);
		}

		static MenuHelpFlame HelpFlame(Transform parent)
		{
			// The flame has one image slot, plus a title, a body, a page count and the left and
			// right page cursors.
			var flame = Rect("HelpFlame", parent).gameObject.AddComponent<MenuHelpFlame>();
			Set(flame, "titleText", Label("Title", flame.transform));
			Set(flame, "images", new[] { Img("Image", flame.transform) });
			Set(flame, "context", Label("Context", flame.transform));
			Set(flame, "countText", Label("Count", flame.transform));
			Set(flame, "cursorR", Rect("Right", flame.transform).gameObject);
			Set(flame, "cursorL", Rect("Left", flame.transform).gameObject);
			return flame;
		}

		/// <summary>The help page of the main menu: the list of seen tips, their text and the sort order.</summary>
		static void HelpPage(GameObject page, MenuCommonCanvasSetter canvas, MainMenuListManager menu)
		{
			// The item prefab is cloned once for each listed tip, and HelpListed reads each
			// clone's name text.
			var itemPrefab = EngineHost.CreatePrefab("HelpItem");
			itemPrefab.AddComponent<RectTransform>();
			var element = itemPrefab.AddComponent<MenuItemElement>();
			Set(element, "nameText", Label("Name", itemPrefab.transform));
			Set(element, "image", Img("Image", itemPrefab.transform));
			// The manager gets the common canvas and the main menu manager, so Cancel on the help
			// page hands control back to the item list.
			var help = page.AddComponent<MainMenuHelpListManager>();
			Set(help, "commonCanvas", canvas);
			Set(help, "mainMenuManager", menu);
			Set(help, "helpListObj", Rect("HelpList", page.transform).gameObject);
			Set(help, "helpFlame", HelpFlame(page.transform));
			var sort = Rect("Sort", page.transform).gameObject.AddComponent<MenuSortText>();
			Set(sort, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(sort, "sortText", Label("SortText", sort.transform));
			// The first sort order is Old and the next is New. The help test expects tips in the
			// order they were seen, then newest first after R.
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.Old, MenuSortText.SortType.New });
			Set(help, "sortText", sort);
			Set(help, "helpTextPath", MenuText);
			Set(help, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(help, "scrollBar", ScrollBar(page.transform));
			Set(help, "itemPrefab", itemPrefab);
			Set(help, "itemParent", Rect("Items", page.transform));
			Set(help, "cursor", Rect("Cursor", page.transform));
		}

		static string[] HelpListed()
		{
			var names = new List<string>();
			// Names are read in child order under Items, so the array shows the listed order.
			foreach (var item in MenuPage("HelpPage").transform.Find("Items").GetComponentsInChildren<MenuItemElement>())
			{
				names.Add(item.NameText.text);
			}
			return names.ToArray();
		}

		[Fact]
		public void MainMenuKeyOpensTheMenuOverThePausedGameAndCancelClosesItBackToTheGame()
		{
			// Common has to come before Field, because Field's components and the menu scene read
			// the input, text and pause services it creates.
			Common();
			var player = Field();

			// One tap of M, then two more frames, so the additive menu scene can load and its
			// managers start.
			Tap(KeyCode.M);
			EngineHost.Step(2);
			Assert.True(PauseManager.IsPaused);
			// While the menu is open the game is paused, the player cannot move, and the camera
			// blur is on.
			Assert.False(player.IsEnableControll);
			Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("MainMenu").isLoaded);
			Assert.True(MenuPage("List").activeSelf);
			Assert.True(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled);

			// Cancel on the item list unloads the menu scene and reverses every change the opening
			// made.
			Tap(KeyCode.Backspace);
			EngineHost.Step(2);
			Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("MainMenu").isLoaded);
			Assert.False(PauseManager.IsPaused);
			Assert.True(player.IsEnableControll);
			Assert.False(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled);
		}

		[Fact]
		public void MainMenuCursorMovesDownAndDecideOpensThatItemsPage()
		{
			Common();
			Field();
			// Pantry is added before the menu opens, so the Cooking page reaches its repositories
			// when it is chosen.
			Pantry();
			Tap(KeyCode.M);
			EngineHost.Step(2);

			// From Items, one Down moves the cursor to Cooking, and Decide then opens that page
			// and hides the list.
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);

			Assert.True(MenuPage("CookingPage").activeSelf);
			Assert.False(MenuPage("ItemsPage").activeSelf);
			Assert.False(MenuPage("List").activeSelf);
		}

		[Fact]
		public void DishMenuKeyOpensTheMenuStraightOnTheCookingPage()
		{
			Common();
			Field();
			Pantry();
			Tap(KeyCode.N);
			EngineHost.Step(2);

			Assert.True(MenuPage("CookingPage").activeSelf);
			Assert.False(MenuPage("List").activeSelf);
		}

		[Fact]
		public void StatusPagesShowFromTheirProgressAndTurnWithThePageKeysWithinTheirRange()
		{
			Common();
			Field();
			// At progress 10239 the test expects the status view to stay hidden and a page key to
			// leave PageIndex at 0. At 10240 it expects the view shown, so the limit the menu uses
			// lies between the two.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10239;
			Tap(KeyCode.M);
			EngineHost.Step(2);
			var status = MenuPage("Status").GetComponent<MenuPageViewController>();
			Assert.False(status.transform.Find("View").gameObject.activeSelf);
			// Each page turn is given 40 frames to move the view.
			Tap(KeyCode.E);
			EngineHost.Step(40);
			Assert.Equal(0, status.PageIndex);
			Tap(KeyCode.Backspace);
			EngineHost.Step(2);

			// The menu is reopened after the change, so the status controller reads the new
			// progress when it starts.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10240;
			Tap(KeyCode.M);
			EngineHost.Step(2);
			status = MenuPage("Status").GetComponent<MenuPageViewController>();
			Assert.True(status.transform.Find("View").gameObject.activeSelf);
			Assert.False(status.transform.Find("Left/Arrow").gameObject.activeSelf);
			Assert.True(status.transform.Find("Right/Arrow").gameObject.activeSelf);

			// From page 0, three E presses stop at page 2, the last of three, and Q goes back to
			// page 1. The test expects page 1, the left arrow shown, Layer0 still active and
			// Layer1 hidden.
			foreach (KeyCode key in new[] { KeyCode.E, KeyCode.E, KeyCode.E, KeyCode.Q })
			{
				Tap(key);
				EngineHost.Step(40);
			}
			Assert.Equal(1, status.PageIndex);
			Assert.Equal(new Vector3(-1000f, 0f, 0f), status.transform.localPosition);
			Assert.True(status.transform.Find("Left/Arrow").gameObject.activeSelf);
			Assert.False(status.transform.Find("Layer1").gameObject.activeSelf);
			Assert.True(status.transform.Find("Layer0").gameObject.activeSelf);
		}

		static void StoryPage(GameObject page, MenuCommonCanvasSetter canvas, MainMenuListManager menu)
		{
			// The list starts inactive and becomes visible only when the Stories page is chosen.
			var stories = page.AddComponent<MainMenuStoryListManager>();
			Set(stories, "commonCanvas", canvas);
			Set(stories, "mainMenuManager", menu);
			var list = StoryList(page.transform);
			list.gameObject.SetActive(false);
			Set(stories, "storyList", list);
		}

		/// <summary>Three stories of the main quest, at progress 100, 200 and 300, each with its screenshot.</summary>
		static List<QuestTask> Stories()
		{
			// Each fill runs at once inside Asset, so tasks.Count is 0, 1 and 2 when the ids Meet,
			// Cook and Fly get progress 100, 200 and 300.
			var tasks = new List<QuestTask>();
			foreach (string id in new[] { "Meet", "Cook", "Fly" })
			{
				string path = "Assets/BRIMELIN/Scenes/Story/Story" + id + ".unity";
				var scene = Scenes(path);
				tasks.Add(Asset<QuestTask>(t => { t.progress = 100 * (tasks.Count + 1); t.localizedName = new LocalizedTextReference(MenuText, id); t.scenes = new List<SceneList> { scene }; }));
				// Each story scene builds a root named Story plus the id; the gallery test waits
				// for StoryCook to show the story loaded.
				EngineHost.RegisterScene(path, s => new GameObject("Story" + id));
				// A screenshot bundle is registered under the lower-case id, plus the pictures for
				// the gallery entry and the hint entry.
				StoryShot(id.ToLower());
			}
			StoryShot("picturegallery");
			StoryShot("picturehint");
			// The main quest's task list is replaced, so this helper runs after Field has made
			// QuestConditionRepository.
			QuestConditionRepository.Instance.QuestMain.list = tasks;
			return tasks;
		}

		static string[] StoriesListed(string scene, string list)
		{
			var names = new List<string>();
			// Names are collected from the given path under every root of the scene, in child
			// order.
			foreach (var root in UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).GetRootGameObjects())
			{
				foreach (var item in root.transform.Find(list).GetComponentsInChildren<MenuItemElement>())
				{
					names.Add(item.NameText.text);
				}
			}
			return names.ToArray();
		}

		[Fact]
		public void StoryPageListsTheStoriesSeenAndAHintForTheNextAndSortsThemOldestFirst()
		{
			Common();
			Field();
			Stories();
			// At progress 250 the stories at 100 and 200 are reached and the one at 300 is not.
			// The list is expected to show a hint for that next story on top, then the reached
			// stories newest first.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 250;
			Tap(KeyCode.M);
			EngineHost.Step(2);
			// Up from the first item comes round to Stories, the last item.
			Tap(KeyCode.UpArrow);
			Tap(KeyCode.Return);
			EngineHost.Step();

			Assert.Equal(new[] { "Hint: fly", "Cooking together", "First meeting" }, StoriesListed("MainMenu", "StoriesPage/Stories/Items"));
			Assert.Equal("Find the sky.", MenuPage("StoriesPage").transform.Find("Stories/StoryText").GetComponent<Text>().text);
			// R turns the order to oldest first, and the hint stays on top.
			Tap(KeyCode.R);
			Assert.Equal(new[] { "Hint: fly", "First meeting", "Cooking together" }, StoriesListed("MainMenu", "StoriesPage/Stories/Items"));

			Tap(KeyCode.Backspace);
			Assert.False(MenuPage("StoriesPage").activeSelf);
			Assert.True(MenuPage("List").activeSelf);
		}

		[Fact]
		public void HelpPageListsTheSeenTipsInTheOrderSeenAndTheSortKeyTurnsItToNewestFirst()
		{
			Common();
			Field();
			// Tips stays inactive until the repository has its tipsList.
			var tips = new GameObject("Tips");
			tips.SetActive(false);
			var cafe = Tip("Tips_Cafe", HelpTips.TriggerType.IntoCafe);
			var menu = Tip("Tips_Menu", HelpTips.TriggerType.Generic);
			// This tip is in the list but never registered as displayed, so the page is expected
			// not to list it.
			var hidden = Tip("Tips_Hidden", HelpTips.TriggerType.Generic);
			Set(tips.AddComponent<HelpTipsConditionRepository>(), "tipsList", Asset<HelpTipsList>(l => l.list = new List<HelpTips> { menu, cafe, hidden }));
			tips.SetActive(true);
			var repository = HelpTipsConditionRepository.Instance;
			// Cafe is registered as seen before Menu, and the list order is Menu, Cafe, Hidden.
			// The page is expected to list the tips in the order seen, not in list order.
			repository.RegisterDisplayedTips(repository.Find(cafe));
			repository.RegisterDisplayedTips(repository.Find(menu));

			OpenHelpPage();
			Assert.True(MenuPage("HelpPage").activeSelf);
			// The flame shows the first listed tip when the page opens.
			Assert.Equal(new[] { "Cafe", "Menu" }, HelpListed());
			Assert.Equal("Cafe", MenuPage("HelpPage").transform.Find("HelpFlame/Title").GetComponent<Text>().text);

			// R turns the sort from Old to New, so the newest seen tip, Menu, comes first.
			Tap(KeyCode.R);
			Assert.Equal(new[] { "Menu", "Cafe" }, HelpListed());

			Tap(KeyCode.Backspace);
			Assert.False(MenuPage("HelpPage").activeSelf);
			Assert.True(MenuPage("List").activeSelf);
		}

		[Fact]
		public void HelpListScrollsPastItsPageWithTheCursorAndTheScrollBarFollows()
		{
			Common();
			Field();
			var tips = new GameObject("Tips");
			tips.SetActive(false);
			var list = new List<HelpTips>();
			// Nine tips alternate Cafe and Menu, so even indexes show "Cafe".
			for (int i = 0; i < 9; i++) list.Add(Tip(i % 2 == 0 ? "Tips_Cafe" : "Tips_Menu", HelpTips.TriggerType.Generic));
			Set(tips.AddComponent<HelpTipsConditionRepository>(), "tipsList", Asset<HelpTipsList>(l => l.list = list));
			tips.SetActive(true);
			// All nine are registered as seen in list order, so the page lists them in that order.
			foreach (var tip in list) HelpTipsConditionRepository.Instance.RegisterDisplayedTips(HelpTipsConditionRepository.Instance.Find(tip));
			OpenHelpPage();
			var page = MenuPage("HelpPage").transform;
			var bar = page.Find("ScrollBar/Bar");
			// The scroll bar and item container positions are read before any scrolling, to
			// compare with later.
			Vector3 top = bar.localPosition;
			Vector3 itemsTop = page.Find("Items").localPosition;

			// Eight Downs take the cursor from index 0 to index 8, whose text is "Cafe". Twenty
			// frames after each Down let the list and the bar scroll.
			for (int i = 0; i < 8; i++)
			{
				Tap(KeyCode.DownArrow);
				EngineHost.Step(20);
			}
			Assert.Equal("Cafe", page.Find("HelpFlame/Title").GetComponent<Text>().text);
			Assert.True(bar.localPosition.y < top.y);
			Assert.NotEqual(itemsTop, page.Find("Items").localPosition);

			// past the last one the list comes round to the first
			Tap(KeyCode.DownArrow);
			EngineHost.Step(20);
			// A ninth Down comes round to index 0, and the test expects the bar back exactly at
			// its first position.
			Assert.Equal(top, bar.localPosition);
		}

		/// <summary>Opens the main menu and its help page from the field, as the player does.</summary>
		static void OpenHelpPage()
		{
			Tap(KeyCode.M);
			EngineHost.Step(2);
			// From Items, two Downs reach Help, the third item, and Decide opens it.
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			EngineHost.Step();
		}

		[Fact]
		public void HelpTipOfSeveralPagesShowsTheImageOfEachPageOnItsPage()
		{
			Common();
			Field();
			var sprites = new List<Sprite>();
			foreach (string name in new[] { "first", "second" })
			{
				// The img entries of Tips_Pages name First and Second. The test registers the
				// sprites under lower-case names in the help/en bundle path and expects each page
				// to find its own.
				string bundle = "menusprites/help/en/" + name;
				sprites.Add(Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero));
				AssetBundle.Register(AssetBundleEntity.GetPath(bundle), Utility.GetAssetBundleAssetPath(bundle, "png"), sprites[sprites.Count - 1]);
			}
			var tips = new GameObject("Tips");
			tips.SetActive(false);
			// One tip with two content blocks is the only seen tip, so the page opens on its first
			// block.
			var pages = Tip("Tips_Pages", HelpTips.TriggerType.Generic);
			Set(tips.AddComponent<HelpTipsConditionRepository>(), "tipsList", Asset<HelpTipsList>(l => l.list = new List<HelpTips> { pages }));
			tips.SetActive(true);
			HelpTipsConditionRepository.Instance.RegisterDisplayedTips(HelpTipsConditionRepository.Instance.Find(pages));

			OpenHelpPage();
			var flame = MenuPage("HelpPage").transform.Find("HelpFlame");
			Assert.Equal("One", flame.Find("Context").GetComponent<Text>().text);
			// The first page shows the first block's text and the sprite registered for it.
			Assert.Same(sprites[0], flame.Find("Image").GetComponent<Image>().sprite);

			// E turns the flame to the second block, changing both the text and the image.
			Tap(KeyCode.E);
			EngineHost.Step();
			Assert.Equal("Two", flame.Find("Context").GetComponent<Text>().text);
			Assert.Same(sprites[1], flame.Find("Image").GetComponent<Image>().sprite);
		}

		// ---------- 1. main menu: the items page (carried food by category) ----------

		static Foodstuff Food(string id, FoodstuffCategoryFirst category, Taste taste, int rank)
		{
			// Each food gets its name key, first category, taste and rank; ItemGrid sorts and
			// displays by these.
			return Asset<Foodstuff>(f => { f.localizedName = new LocalizedTextReference(MenuText, id); f.categoryFirst = category; f.taste = taste; f.rank = rank; });
		}

		/// <summary>The food data and the inventory the field holds: carrot and potato (vegetables), apple (fruit).</summary>
		static Foodstuff[] Pantry()
		{
			// Carrot and Potato share the vegetables category and Apple has fruit, so two tabs
			// split the three foods 2 and 1.
			var veg = Asset<FoodstuffCategoryFirst>(c => c.localizedName = new LocalizedTextReference(MenuText, "Cat_Veg"));
			var fruit = Asset<FoodstuffCategoryFirst>(c => c.localizedName = new LocalizedTextReference(MenuText, "Cat_Fruit"));
			var sweet = Asset<Taste>(t => t.localizedName = new LocalizedTextReference(MenuText, "Taste_Sweet"));
			var foods = new[] { Food("Food_Carrot", veg, sweet, 1), Food("Food_Potato", veg, sweet, 2), Food("Food_Apple", fruit, sweet, 3) };
			// The only added value is named AddedValue01; later tests get it back with
			// FoodstuffAddedValueRepository.Instance.Find(0).
			var plain = Asset<FoodstuffAddedValue>(v => { v.name = "AddedValue01"; v.localizedName = new LocalizedTextReference(MenuText, "Added_Plain"); });
			var added = Asset<FoodstuffAddedValueList>(l => l.list = new List<FoodstuffAddedValue> { plain });
			// The repositories and the inventory are wired while inactive, then one step starts
			// them before any food is added.
			var go = new GameObject("Pantry");
			go.SetActive(false);
			Set(go.AddComponent<FoodstuffRepository>(), "foodstuffList", Asset<FoodstuffList>(l => l.list = new List<Foodstuff>(foods)));
			Set(go.AddComponent<FoodstuffAddedValueRepository>(), "addedValues", added);
			go.AddComponent<FoodstuffConditionRepository>();
			Set(go.AddComponent<ItemInventory>(), "foodstuffAddedValueList", added);
			go.SetActive(true);
			EngineHost.Step();
			// Three carrots, one potato and two apples are carried. The items test lists the
			// vegetable tab as 3 and 1 in name order.
			ItemInventory.Instance.AddFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(foods[0], plain), 3), true);
			ItemInventory.Instance.AddFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(foods[1], plain), 1), true);
			ItemInventory.Instance.AddFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(foods[2], plain), 2), true);
			return foods;
		}

		static MenuPointSetter Points(Transform parent)
		{
			var points = Rect("Points", parent).gameObject.AddComponent<MenuPointSetter>();
			// Each rank display gets ten star images under one parent rect.
			var stars = new Image[10];
			for (int i = 0; i < stars.Length; i++) stars[i] = Img("Star" + i, points.transform);
			Set(points, "pointUIs", stars);
			Set(points, "parent", points.GetComponent<RectTransform>());
			return points;
		}

		/// <summary>The items page: the grid of carried food, its info window, the category tabs and the sort text.</summary>
		static void ItemsPage(GameObject page, MenuCommonCanvasSetter canvas, MainMenuListManager menu)
		{
			// The grid and its info window are built before the manager, so the manager's fields
			// point at built objects.
			var list = FoodGrid(page.transform);
			// the tabs sit beside the page (awake with the scene)
			var changer = FoodTabs("ItemsTabs", page.transform.parent);

			// The manager links the grid, the tabs, the common canvas and the main menu manager,
			// so Cancel goes back to the list.
			var food = page.AddComponent<MainMenuFoodListManager>();
			Set(food, "mainMenuManager", menu);
			Set(food, "menuFoodObj", Rect("FoodObj", page.transform).gameObject);
			Set(food, "commonCanvas", canvas);
			Set(food, "itemFoodList", list);
			Set(food, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(food, "categoryChanger", changer);
			// throwing food away is allowed at every progress (no span holds it back)
			var holder = Rect("ThrowRange", page.transform).gameObject.AddComponent<ProgressRangeHolder>();
			// Tests change these ranges at run time to hold the throwing back or allow it.
			holder.ranges = new ProgressRange[0];
			Set(food, "progressHolder", holder);
		}

		static MenuItemFoodList FoodGrid(Transform parent)
		{
			var list = ItemGrid<MenuItemFoodList>("Food", parent);
			// The food rank setter is found even while inactive, and gets its ten-star display.
			var foodRank = list.GetComponentInChildren<MenuFoodRankSetter>(true);
			Set(foodRank, "pointSetter", Points(foodRank.transform));
			return list;
		}

		/// <summary>A grid of items (<paramref name="kind"/>List, of <paramref name="kind"/>Element) with its info window (ranks without points) and sort text.</summary>
		static T ItemGrid<T>(string kind, Transform parent) where T : Component
		{
			// The element prefab is cloned once for each listed stack; its Num label carries the
			// count that FoodListed and ListedIn read.
			var element = EngineHost.CreatePrefab(kind + "Element");
			element.AddComponent<RectTransform>();
			var itemElement = element.AddComponent<ItemListElement>();
			Set(itemElement, "numText", Label("Num", element.transform));
			Set(itemElement, "image", element.AddComponent<Image>());
			// T's fields are filled by name, so T has to declare each name used here, such as
			// parent, itemElementPrefab and windowSetter.
			var list = Rect(kind + "List", parent).gameObject.AddComponent<T>();
			Set(list, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(list, "parent", Rect("Grid", list.transform));
			Set(list, "itemElementPrefab", element);
			Set(list, "scrollbar", ScrollBar(list.transform));
			Set(list, "cursor", Rect("Cursor", list.transform));
			Set(list, "cursorBackGround", Rect("CursorBack", list.transform));
			var window = Rect("Window", list.transform).gameObject.AddComponent<SupportWindowSetter>();
			// Each image and text object is named after its field, so tests can find
			// Window/mainText and Window/subText.
			foreach (string image in new[] { "image", "flavorFlame", "backFlame" }) Set(window, image, Img(image, window.transform));
			foreach (string text in new[] { "flavorText", "mainText", "subText" }) Set(window, text, Label(text, window.transform));
			Set(window, "recipeRank", Rect("RecipeRank", window.transform).gameObject.AddComponent<MenuRecipeRankSetter>());
			Set(window, "foodRank", Rect("FoodRank", window.transform).gameObject.AddComponent<MenuFoodRankSetter>());
			Set(list, "windowSetter", window);
			var sort = Rect("Sort", list.transform).gameObject.AddComponent<MenuSortText>();
			Set(sort, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(sort, "sortText", Label("SortText", sort.transform));
			// The first sort order is Name and the next is Count, so one R switches a grid from
			// name order to count order.
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.Name, MenuSortText.SortType.Count });
			Set(list, "sortText", sort);
			return list;
		}

		static MenuCategoryChanger FoodTabs(string name, Transform parent)
		{
			// The categories are read from ItemTabs when this runs, during the menu or stock scene
			// load, not when the test builds its data.
			return Tabs(name, parent, "categoryFirst", ItemTabs, "Cat_Veg", "Cat_Fruit");
		}

		/// <summary>Category tabs: an icon a tab, named by <paramref name="iconIds"/>, over the categories set in <paramref name="categoryField"/>.</summary>
		static MenuCategoryChanger Tabs(string name, Transform parent, string categoryField, object categories, params string[] iconIds)
		{
			// The tab icons are cloned from the prefab under the tab object, one per icon id, and
			// the header label shows the current tab's name.
			var tabs = Rect(name, parent).gameObject;
			var tabIcon = tabs.AddComponent<MenuTabIconFilter>();
			var icon = EngineHost.CreatePrefab("TabIcon");
			icon.AddComponent<RectTransform>();
			icon.AddComponent<Image>();
			Set(tabIcon, "iconPrefab", icon);
			Set(tabIcon, "parent", tabs.transform);
			Set(tabIcon, "headerText", Label("Header", tabs.transform));
			Set(tabIcon, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			// Each id becomes one tab icon entry, so the vegetable and fruit tabs get ids Cat_Veg
			// and Cat_Fruit.
			Set(tabIcon, "iconsData", Asset<MenuTabIconInfoList>(l => Set(l, "iconsInfo", Array.ConvertAll(iconIds, id => new MenuTabIconInfo { id = id }))));
			var changer = tabs.AddComponent<MenuCategoryChanger>();
			Set(changer, "tabIcon", tabIcon);
			// The categories array is assigned to the field of MenuTabCategoryList named by
			// categoryField: categoryFirst for food, dishTypeList for dishes.
			Set(changer, "categoryList", Asset<MenuTabCategoryList>(l => Set(l, categoryField, categories)));
			return changer;
		}

		static FoodstuffCategoryFirst[] ItemTabs;

		static void OpenItemsPage(FoodstuffCategoryFirst[] categories)
		{
			// ItemTabs must be set before M loads the menu scene, because FoodTabs reads it during
			// that load.
			ItemTabs = categories;
			Tap(KeyCode.M);
			EngineHost.Step(2);
			// Items is the first item, so Decide right after the menu opens picks it.
			Tap(KeyCode.Return);
			EngineHost.Step();
		}

		static string[] FoodListed()
		{
			var counts = new List<string>();
			// Counts are read in grid order, so the array shows the listed order.
			foreach (var item in MenuPage("ItemsPage").transform.Find("FoodList/Grid").GetComponentsInChildren<ItemListElement>())
			{
				counts.Add(item.NumText.text);
			}
			return counts.ToArray();
		}

		static string FoodShown()
		{
			return MenuPage("ItemsPage").transform.Find("FoodList/Window/mainText").GetComponent<Text>().text;
		}

		[Fact]
		public void ItemsPageListsTheCarriedFoodOfATabTheCursorPicksOneAndThePageKeysTurnTheTab()
		{
			Common();
			Field();
			var foods = Pantry();
			// The two tabs are vegetables (Carrot, Potato) and fruit (Apple).
			OpenItemsPage(new[] { foods[0].categoryFirst, foods[2].categoryFirst });

			Assert.True(MenuPage("ItemsPage").activeSelf);
			// In name order Carrot (3) comes before Potato (1), and the cursor starts on Carrot.
			Assert.Equal(new[] { "3", "1" }, FoodListed());
			Assert.Equal("Carrot", FoodShown());
			Assert.Equal("Vegetables", MenuPage("ItemsTabs/Header").GetComponent<Text>().text);

			// Right moves the cursor to Potato, and the info window shows its name and its count
			// as ×1.
			Tap(KeyCode.RightArrow);
			Assert.Equal("Potato", FoodShown());
			Assert.Equal("×1", MenuPage("ItemsPage").transform.Find("FoodList/Window/subText").GetComponent<Text>().text);

			// the sort key turns the list from name order to count order
			Tap(KeyCode.R);
			// Count order puts Potato (1) before Carrot (3). The cursor keeps slot 1, which now
			// holds Carrot, so the window still shows Carrot.
			Assert.Equal(new[] { "1", "3" }, FoodListed());
			Assert.Equal("Carrot", FoodShown());

			// E turns to the fruit tab, where Apple (2) is the only stack.
			Tap(KeyCode.E);
			Assert.Equal(new[] { "2" }, FoodListed());
			Assert.Equal("Apple", FoodShown());
			Assert.Equal("Fruit", MenuPage("ItemsTabs/Header").GetComponent<Text>().text);

			// past the last tab the page comes round to the first
			Tap(KeyCode.E);
			// The vegetable tab comes back still in count order, so the chosen sort outlasts the
			// tab change.
			Assert.Equal(new[] { "1", "3" }, FoodListed());

			// Cancel closes the page and shows the item list again.
			Tap(KeyCode.Backspace);
			Assert.False(MenuPage("ItemsPage").activeSelf);
			Assert.True(MenuPage("List").activeSelf);
		}

		[Fact]
		public void DecideOnACarriedFoodAsksAndThrowsTheWholeStackAwayUnlessTheProgressHoldsItBack()
		{
			// The choice dialog prefab is set before Field, so it is in place before any Decide in
			// the menu.
			var common = Common();
			Set(common.GetComponent<DialogueCreator>(), "dialoguePrefab", ChoiceDialogPrefab());
			Field();
			var foods = Pantry();
			// One vegetable tab holds Carrot and Potato.
			ItemTabs = new[] { foods[0].categoryFirst };
			Tap(KeyCode.M);
			EngineHost.Step(2);
			var holder = MenuPage("ItemsPage/ThrowRange").GetComponent<ProgressRangeHolder>();
			// One range from 0 to int.MaxValue covers any progress, so throwing is held back.
			holder.ranges = new[] { new ProgressRange { overProgress = 0, underProgress = int.MaxValue } };
			// The first Decide opens the Items page and the second falls on Carrot. With throwing
			// held back, the test expects no dialog and both stacks kept.
			Tap(KeyCode.Return);
			Tap(KeyCode.Return);
			Assert.Null(UnityEngine.Object.FindObjectOfType<DialogueBox>());
			Assert.Equal(new[] { "3", "1" }, FoodListed());

			// outside the held-back span the page asks
			Tap(KeyCode.Backspace);
			// With no ranges nothing holds the throw back. Decide reopens the page and Right moves
			// the cursor to Potato.
			holder.ranges = new ProgressRange[0];
			Tap(KeyCode.Return);
			Tap(KeyCode.RightArrow);

			// Decide on Potato opens the choice dialog, whose first choice reads "Throw away", and
			// the next Decide picks it.
			Tap(KeyCode.Return);
			var contents = UnityEngine.Object.FindObjectOfType<DialogueBox>().transform.Find("ScrollView/Contents");
			Assert.Equal("Throw away", contents.GetChild(0).Find("Label").GetComponent<Text>().text);
			Tap(KeyCode.Return);

			Assert.Null(UnityEngine.Object.FindObjectOfType<DialogueBox>());
			Assert.Equal(new[] { "3" }, FoodListed());
			// The whole Potato stack is gone, while the 3 carrots stay as the first carried stack.
			Assert.Equal(0, ItemInventory.Instance.FindFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(foods[1], FoodstuffAddedValueRepository.Instance.Find(0)), 1), true).Count);
			Assert.Equal(3, ItemInventory.Instance.PlayerFoodstuffList[0].Count);
		}

		// ---------- 1. the pantry's stock food screen ----------

		const string StockScenePath = "Assets/BRIMELIN/Scenes/UI/StockFood.unity";

		static void BuildStockFood()
		{
			// The stock root is built inactive. The tabs sit on the root, beside the inactive
			// Stock object.
			var root = Rect("StockFood", null);
			root.gameObject.SetActive(false);
			var canvas = CommonCanvas(root);
			var stock = Rect("Stock", root).gameObject;
			// Stock stays inactive until MenuStockFood shows it.
			stock.SetActive(false);
			var list = stock.AddComponent<MenuStockFoodList>();
			Set(list, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			// The stock grid uses the same food grid and rank display as the items page.
			Set(list, "foodList", FoodGrid(stock.transform));
			// These tabs read ItemTabs when the stock scene loads.
			Set(list, "categoryChanger", FoodTabs("Tabs", root));
			var screen = root.gameObject.AddComponent<MenuStockFood>();
			Set(screen, "commonCanvas", canvas);
			Set(screen, "listObj", list);
			root.gameObject.SetActive(true);
		}

		static GameObject StockScreen(string path)
		{
			return InScene("StockFood", path);
		}

		[Fact]
		public void StockFoodScreenStoresTheCarriedFoodListsTheStockByTabAndCancelClosesIt()
		{
			var common = Common();
			Set(DialogueManager.Instance, "notificationDialog", NotificationPrefab());
			// StockFoodManager is added to Common, which outlives scene changes.
			common.AddComponent<StockFoodManager>();
			// This sound is registered before the stock screen opens.
			Clip("CafeStorage");
			Field();
			var foods = Pantry();
			ItemTabs = new[] { foods[0].categoryFirst, foods[2].categoryFirst };
			// Four more carrots with the only added value are added with false. The test expects
			// them to show up in the stock screen's carrot count, not in the carried list.
			var stocked = new ItemDataFoodstuff(new ProducedFoodstuff(foods[0], FoodstuffAddedValueRepository.Instance.Find(0)), 4);
			ItemInventory.Instance.AddFoodstuff(stocked, false);
			// The stock scene builds only when SceneSequencer.AddScene loads it, which happens
			// after ItemTabs is set.
			EngineHost.RegisterScene(StockScenePath, s => BuildStockFood());
			SceneSequencer.AddScene(StockScenePath);
			EngineHost.Step(3);

			// everything carried went into the stock, and a notification says so
			Assert.Empty(ItemInventory.Instance.PlayerFoodstuffList);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<DialogueNotification>());
			Assert.True(PauseManager.IsPaused);
			// Carrot shows 3 carried plus 4 stocked = 7, and Potato shows 1. The carried list is
			// expected to be empty once the screen opens.
			Assert.Equal(new[] { "7", "1" }, Array.ConvertAll(StockScreen("Stock/FoodList/Grid").GetComponentsInChildren<ItemListElement>(), e => e.NumText.text));
			Assert.Equal("Carrot", StockScreen("Stock/FoodList/Window/mainText").GetComponent<Text>().text);

			// Q from the first of two tabs comes round to fruit, so Apple is shown.
			Tap(KeyCode.Q);
			Assert.Equal("Apple", StockScreen("Stock/FoodList/Window/mainText").GetComponent<Text>().text);
			Assert.Equal("Fruit", StockScreen("Tabs/Header").GetComponent<Text>().text);

			Tap(KeyCode.Backspace);
			EngineHost.Step(2);
			Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("StockFood").isLoaded);
			Assert.False(PauseManager.IsPaused);
		}

		// ---------- 1. main menu: the cooking page (carried dishes by dish type) ----------

		static DishType[] DishTabs = { null };

		static void CookingPage(GameObject page, MenuCommonCanvasSetter canvas, MainMenuListManager menu)
		{
			// The dish grid's recipe rank setter gets the ten-star display.
			var list = ItemGrid<MenuPlayerDishList>("Dish", page.transform);
			var recipeRank = list.GetComponentInChildren<MenuRecipeRankSetter>(true);
			Set(recipeRank, "pointSetter", Points(recipeRank.transform));

			// the tabs sit beside the page (awake with the scene)
			var changer = Tabs("DishTabs", page.transform.parent, "dishTypeList", DishTabs, "FoodstuffCategoryFirst00", "Type_Main");

			// The cooking manager links the dish grid, its tabs and the main menu manager, and its
			// tabs read DishTabs when the menu scene loads.
			var cooking = page.AddComponent<MainMenuCookingListManager>();
			Set(cooking, "mainMenuManager", menu);
			Set(cooking, "menuCookingObj", Rect("CookingObj", page.transform).gameObject);
			Set(cooking, "commonCanvas", canvas);
			Set(cooking, "playerDishList", list);
			Set(cooking, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(cooking, "categoryChanger", changer);
		}

		static ItemDataDish Carried(string id, DishType type, int count)
		{
			// Every carried dish has rank 2 and a blank colour, and its name comes from the table.
			var recipe = Asset<Recipe>(r => { r.localizedName = new LocalizedTextReference(MenuText, id); r.dishType = type; r.rank = 2; r.dishColor = Asset<DishColor>(); });
			var dish = new Dish();
			Set(dish, "recipe", recipe);
			Set(dish, "dishAddedValue", Asset<DishAddedValue>(v => v.localizedName = new LocalizedTextReference(MenuText, "Dish_Plain")));
			Set(dish, "tasteCombination", Asset<TasteCombination>(c => c.localizedName = new LocalizedTextReference(MenuText, "Comb_None")));
			var item = new ItemDataDish(dish, count);
			// The dish goes straight into the inventory, so the cooking page lists it when opened.
			ItemInventory.Instance.AddDish(item);
			return item;
		}

		static string[] ListedIn(string list)
		{
			var counts = new List<string>();
			// Counts are read in grid order under the given path.
			foreach (var item in MenuPage(list).GetComponentsInChildren<ItemListElement>())
			{
				counts.Add(item.NumText.text);
			}
			return counts.ToArray();
		}

		[Fact]
		public void CookingPageListsTheCarriedDishesByNameAndThePageKeyFiltersThemByDishType()
		{
			Common();
			Field();
			Pantry();
			var main = Asset<DishType>(t => t.localizedName = new LocalizedTextReference(MenuText, "Type_Main"));
			// Tab 0 is null, which lists every dish; tab 1 holds the main dish type.
			DishTabs = new[] { null, main };
			Carried("Dish_Stew", main, 1);
			// Salad gets a type of its own, so only the first tab lists it.
			Carried("Dish_Salad", Asset<DishType>(), 2);
			Carried("Dish_Cake", main, 3);
			Tap(KeyCode.M);
			EngineHost.Step(2);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);

			// Name order is Cake (3), Salad (2), Stew (1), and the cursor starts on Cake.
			Assert.Equal(new[] { "3", "2", "1" }, ListedIn("CookingPage/DishList/Grid"));
			Assert.Equal("Cake", MenuPage("CookingPage/DishList/Window/mainText").GetComponent<Text>().text);
			Assert.Equal("All dishes", MenuPage("DishTabs/Header").GetComponent<Text>().text);

			// E turns to the main dish tab, leaving Cake (3) and Stew (1).
			Tap(KeyCode.E);
			Assert.Equal(new[] { "3", "1" }, ListedIn("CookingPage/DishList/Grid"));
			Assert.Equal("Main dishes", MenuPage("DishTabs/Header").GetComponent<Text>().text);
			// Right moves the cursor to Stew, shown with its count as ×1.
			Tap(KeyCode.RightArrow);
			Assert.Equal("Stew", MenuPage("CookingPage/DishList/Window/mainText").GetComponent<Text>().text);
			Assert.Equal("×1", MenuPage("CookingPage/DishList/Window/subText").GetComponent<Text>().text);
		}

		// ---------- 2. dialogs: answered with the keys, queued by their Timing ----------

		static GameObject YesNoDialogPrefab()
		{
			// The dialog has a message label, a cursor and two buttons, Yes at index 0 and No at
			// index 1.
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

		[Fact]
		public void YesNoDialogIsAnsweredWithTheKeysAndCallsBackWithTheChosenButton()
		{
			Common();
			var answers = new List<int>();
			// The callback adds the chosen button's index to answers, and the dialog appears on
			// the next step.
			DialogueManager.Instance.CreateHorizontalDialog("Quit the game?", "Yes", "No", 0, answers.Add, Vector3.zero);
			EngineHost.Step();
			var dialog = Assert.Single(OpenDialogs());
			Assert.Equal("Quit the game?", Message(dialog));
			// The mouse cursor GUI is expected on while a dialog is open and off again after it
			// closes.
			Assert.True(MouseCursor.EnableGUI);

			// Right moves the cursor from Yes to No, so Decide answers 1.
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
			// Both dialogs use the default timing; the second is expected to wait behind the
			// first, which is on screen.
			manager.CreateHorizontalDialog("first", "Yes", "No", 0, i => answers.Add("first " + i), Vector3.zero);
			manager.CreateHorizontalDialog("second", "Yes", "No", 0, i => answers.Add("second " + i), Vector3.zero);
			EngineHost.Step();
			// NoWait waits behind the dialog on screen
			Assert.Equal("first", Message(Assert.Single(OpenDialogs())));

			// Cancel answers -1. Closing the first dialog brings up the second, which Decide then
			// answers with 0.
			Tap(KeyCode.Backspace);
			Assert.Equal(new[] { "first -1" }, answers);
			Assert.Equal("second", Message(Assert.Single(OpenDialogs())));
			Tap(KeyCode.Return);
			Assert.Equal(new[] { "first -1", "second 0" }, answers);
			Assert.Empty(OpenDialogs());

			// OnFadeInFinished waits for the fade even with no dialog on screen
			manager.CreateHorizontalDialog("after fade", "Yes", "No", 0, i => answers.Add("after fade " + i), Vector3.zero, DialogueManager.Timing.OnFadeInFinished);
			// Two frames with no dialog on screen still show nothing, because this dialog waits
			// for a fade-in.
			EngineHost.Step(2);
			Assert.Empty(OpenDialogs());

			// the next scene fades in: the reserved dialog comes up
			EngineHost.RegisterScene("Cafe01", s => new GameObject("Counter"));
			var sequencer = SceneSequencer.Instance;
			// The scene change runs the fade, and the loop steps up to 600 frames until the
			// reserved dialog appears.
			sequencer.StartChangeScene(Asset<SceneList>(l => l.ScenePaths.Add("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity")));
			for (int i = 0; i < 600 && OpenDialogs().Length == 0; i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			// Loading has finished by the time the dialog shows up, and one more step settles it
			// before it is read.
			Assert.False(sequencer.IsLoading);
			EngineHost.Step();
			Assert.Equal("after fade", Message(Assert.Single(OpenDialogs())));
			Tap(KeyCode.Return);
			Assert.Equal("first -1|second 0|after fade 0", string.Join("|", answers));
		}

		[Fact]
		public void DialogForTheEndOfTheStoryWaitsUntilTheStoryHasEndedAndTheNextSceneFadedIn()
		{
			Common();
			var answers = new List<int>();
			// A dialog with OnEventSceneFinished timing is reserved before any scene change.
			DialogueManager.Instance.CreateHorizontalDialog("after story", "Yes", "No", 0, answers.Add, Vector3.zero, DialogueManager.Timing.OnEventSceneFinished);
			// An ordinary scene change does not release the reserved dialog.
			ChangeSceneTo("Story01");
			Assert.Empty(OpenDialogs());

			// the quest's last story scene has ended (QuestExecuter.OnEixtScene)
			DialogReserver.EventSceneFinished();
			// After EventSceneFinished, the next scene's fade-in brings up the reserved dialog.
			ChangeSceneTo("Cafe01");
			Assert.Equal("after story", Message(Assert.Single(OpenDialogs())));
			Tap(KeyCode.Return);
			Assert.Equal(new[] { 0 }, answers);
		}

		static GameObject NotificationPrefab()
		{
			// The notification has a canvas group, a message label and an icon; Message reads it
			// through the shared "Message" child name.
			var prefab = EngineHost.CreatePrefab("NotificationDialog");
			prefab.AddComponent<RectTransform>();
			var dialog = prefab.AddComponent<DialogueNotification>();
			Set(dialog, "canvasGroup", prefab.AddComponent<CanvasGroup>());
			Set(dialog, "messageText", Label("Message", prefab.transform));
			Set(dialog, "iconImage", Img("Icon", prefab.transform));
			return prefab;
		}

		[Fact]
		public void NotificationsShowOverAnOpenDialogOneAtATimeAndGoAwayByThemselves()
		{
			var common = Common();
			// Notifications need their prefab on DialogueManager, and MenuCommonDialog needs its
			// text reference before it wakes.
			Set(DialogueManager.Instance, "notificationDialog", NotificationPrefab());
			Set(common.AddComponent<MenuCommonDialog>(), "textRefFieldAction", new LocalizedTextReference(MenuText, string.Empty));
			// A yes/no dialog stays open the whole time, and notifications are expected to show
			// over it without closing it.
			DialogueManager.Instance.CreateHorizontalDialog("Sleep?", "Yes", "No", 0, null, Vector3.zero);
			EngineHost.Step();

			// Two identical notifications are queued; the test expects only one on screen at a
			// time.
			MenuCommonDialog.Instance.NotificationRecipeFragmentFilled();
			MenuCommonDialog.Instance.NotificationRecipeFragmentFilled();
			EngineHost.Step();
			var shown = Assert.Single(UnityEngine.Object.FindObjectsOfType<DialogueNotification>());
			Assert.Equal("All the pieces!", Message(shown));
			Assert.Single(OpenDialogs());

			// After 480 frames the first notification has been replaced by the second, and after
			// another 480 both are gone while the dialog stays.
			EngineHost.Step(60 * 8);
			var next = Assert.Single(UnityEngine.Object.FindObjectsOfType<DialogueNotification>());
			Assert.NotSame(shown, next);
			EngineHost.Step(60 * 8);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<DialogueNotification>());
			Assert.Single(OpenDialogs());
		}

		static GameObject ChoiceDialogPrefab()
		{
			// A button prefab with an image, a label and a ColorButton is cloned for each choice.
			var buttonPrefab = EngineHost.CreatePrefab("ChoiceButton");
			buttonPrefab.AddComponent<RectTransform>();
			buttonPrefab.AddComponent<Image>();
			Label("Label", buttonPrefab.transform);
			buttonPrefab.AddComponent<ColorButton>();
			var prefab = EngineHost.CreatePrefab("ChoiceDialog");
			prefab.AddComponent<RectTransform>();
			var dialog = prefab.AddComponent<DialogueBox>();
			Set(dialog, "cursor", Rect("Cursor", prefab.transform));
			var back = Img("Back", prefab.transform);
			back.rectTransform.sizeDelta = new Vector2(400f, 300f);
			Set(dialog, "backGround", back);
			var view = Rect("ScrollView", prefab.transform);
			Set(dialog, "scrollView", view);
			var contents = Rect("Contents", view);
			Set(dialog, "contentsParent", contents);
			var layout = contents.gameObject.AddComponent<VerticalLayoutGroup>();
			// The spacing of 8 is one of the terms in the scroll offset the choice test checks.
			layout.spacing = 8f;
			Set(dialog, "layoutGroup", layout);
			var up = Rect("Up", prefab.transform);
			Img("Arrow", up);
			var down = Rect("Down", prefab.transform);
			Img("Arrow", down);
			Set(dialog, "upScroll", up);
			Set(dialog, "downScroll", down);
			// One button prefab and one window sprite are enough for a standard choice dialog.
			Set(dialog, "buttonPrefabs", new[] { buttonPrefab });
			Set(dialog, "windowSprites", new[] { Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero) });
			return prefab;
		}

		[Fact]
		public void ChoiceListWrapsFromTheFirstToTheLastChoiceScrollingItIntoViewAndDecideAnswersIt()
		{
			var common = Common();
			Set(common.GetComponent<DialogueCreator>(), "dialoguePrefab", ChoiceDialogPrefab());
			var answers = new List<int>();
			var element = new DialogueElement();
			// Five choices give five buttons under Contents, and the callback gets the chosen
			// index.
			foreach (string seed in new[] { "Carrot", "Potato", "Onion", "Tomato", "Pumpkin" }) element.AddDialogueButton(seed);
			element.SetOnEnterCallback(answers.Add);
			DialogueManager.Instance.SetDialogue(element, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
			EngineHost.Step();
			var contents = UnityEngine.Object.FindObjectOfType<DialogueBox>().transform.Find("ScrollView/Contents");
			Assert.Equal(5, contents.childCount);
			// The list starts at the top with the first choice selected.
			Assert.Equal(0f, contents.localPosition.y);

			Tap(KeyCode.UpArrow);
			// Up from the first choice comes round to the last, and the contents are expected to
			// scroll up by 2 × (82 + 8) = 180 to bring it into view.
			Assert.Equal(2 * (82f + 8f), contents.localPosition.y, 3);
			Tap(KeyCode.Return);

			// Decide on the last of five choices answers index 4 and closes the dialog.
			Assert.Equal(new[] { 4 }, answers);
			Assert.Null(UnityEngine.Object.FindObjectOfType<DialogueBox>());
		}

		/// <summary>Stands for the prefab's inspector wiring: the hide animation's end closes the pop-up.</summary>
		sealed class PopupHideWiring : MonoBehaviour
		{
			void Awake()
			{
				// The end of the hide animation calls the pop-up's HideComplete, so the pop-up
				// closes only after the animation finishes.
				this.GetComponent<GUIAnimationController>().HideComplete.AddListener(this.GetComponent<DialoguePopup>().HideComplete);
			}
		}

		[Fact]
		public void PopupQueuedBehindADialogShowsAfterItsAnswerIgnoresDecideUntilItsWaitIsOverThenHidesAndCallsBack()
		{
			Common();
			// The pop-up prefab has one 0.2-second hide animation that shrinks it to zero.
			var prefab = EngineHost.CreatePrefab("ErrorPopup");
			prefab.AddComponent<RectTransform>();
			prefab.AddComponent<GUIAnimationController>();
			Set(prefab.AddComponent<GUIAnimationScale>(), "animationData", new[]
			{
				new GUIAnimationScale.GUIAnimationScaleData { animationType = GUIAnimation.AnimationType.AnimationTypeHide, scaleTo = Vector2.zero, duration = 0.2f },
			});
			var popup = prefab.AddComponent<DialoguePopup>();
			Set(popup, "messageText", Label("Message", prefab.transform));
			Set(popup, "image", Img("Image", prefab.transform));
			Set(popup, "imageSprites", new Sprite[0]);
			Set(popup, "uiKeyInfo", Asset<MenuControllerKey>(k => { k.keys = new ControllerUIData.Key[0]; k.textIds = new string[0]; }));
			prefab.AddComponent<PopupHideWiring>();
			var answers = new List<int>();
			DialogueManager.Instance.CreateHorizontalDialog("Load this save?", "Yes", "No", 0, answers.Add, Vector3.zero);
			// The pop-up waits 1 second before it accepts Decide, and it goes into the queue
			// behind the yes/no dialog created just before.
			var element = new DialogueElement { MessageText = "The save file is broken.", Prefab = prefab, WatiTime = 1f };
			element.SetOnEnterCallback(answers.Add);
			DialogueManager.Instance.SetDialogue(element);
			EngineHost.Step();
			// While the dialog is open, the pop-up is not shown.
			Assert.Null(UnityEngine.Object.FindObjectOfType<DialoguePopup>());
			// Decide answers the dialog with 0, and the pop-up comes up on the next step with its
			// message and the navigation bar.
			Tap(KeyCode.Return);
			Assert.Equal(new[] { 0 }, answers);
			Assert.Empty(OpenDialogs());
			EngineHost.Step();
			Assert.Equal("The save file is broken.", UnityEngine.Object.FindObjectOfType<DialoguePopup>().transform.Find("Message").GetComponent<Text>().text);
			Assert.True(DialogueManager.Instance.NaviFlame.gameObject.activeSelf);

			// Decide 30 frames into the wait is expected to be ignored, leaving answers unchanged.
			Tap(KeyCode.Return);
			EngineHost.Step(30);
			Assert.Equal(new[] { 0 }, answers);

			// After 60 more frames the wait is over. Decide starts the hide animation, and its end
			// calls back with -1 and hides the navigation bar.
			EngineHost.Step(60);
			Tap(KeyCode.Return);
			EngineHost.Step(30);
			Assert.Equal(new[] { 0, -1 }, answers);
			Assert.Null(UnityEngine.Object.FindObjectOfType<DialoguePopup>());
			Assert.False(DialogueManager.Instance.NaviFlame.gameObject.activeSelf);
		}

		static GameObject NameEntryPrefab()
		{
			// The text input pop-up has a message, an input field with a placeholder, one OK
			// button and a label for the character count.
			var prefab = EngineHost.CreatePrefab("TextInputPopup");
			prefab.AddComponent<RectTransform>();
			prefab.AddComponent<GUIAnimationController>();
			var dialog = prefab.AddComponent<DialogueTextInput>();
			Set(dialog, "messageText", Label("Message", prefab.transform));
			var field = Rect("Field", prefab.transform).gameObject.AddComponent<InputField>();
			field.placeholder = Label("Placeholder", field.transform);
			Set(dialog, "inputField", field);
			Set(dialog, "image", Img("Frame", prefab.transform));
			Set(dialog, "cursor", Rect("Cursor", prefab.transform));
			// Only one button, so Decide always answers 0.
			Set(dialog, "buttons", new[] { Button("OK", prefab.transform) });
			Set(dialog, "characterLimitText", Label("Limit", prefab.transform));
			return prefab;
		}

		[Fact]
		public void NameEntryKeepsTheTypedNameWithinTheLimitAndDecideHandsItBack()
		{
			Common();
			Set(DialogueManager.Instance, "textInputPopup", NameEntryPrefab());
			var result = new TextInputResult();
			var answers = new List<int>();
			// The limit is 6 characters, the field starts empty, its placeholder reads "Name", and
			// the typed text goes into result.
			DialogueManager.Instance.CreateTextInputPopup("Your name?", "OK", answers.Add, string.Empty, 6, "Name", result);
			EngineHost.Step();
			var dialog = UnityEngine.Object.FindObjectOfType<DialogueTextInput>();
			var field = dialog.GetComponentInChildren<InputField>();
			Assert.Equal("Name", ((Text)field.placeholder).text);

			// the player leaves the field empty: Decide does nothing
			field.DeactivateInputField();
			// With an empty field, Decide is expected to give no answer.
			Tap(KeyCode.Return);
			Assert.Empty(answers);

			field.ActivateInputField();
			// An 11-letter name is set while the field is active; the dialog is expected to cut it
			// to its first 6 letters.
			field.text = "Christopher";
			field.DeactivateInputField();
			EngineHost.Step();
			// The counter shows the kept length over the limit.
			Assert.Equal("6/6", dialog.transform.Find("Limit").GetComponent<Text>().text);
			Tap(KeyCode.Return);

			Assert.Equal(new[] { 0 }, answers);
			// Decide answers 0 and passes back the cut name through result.
			Assert.Equal("Christ", result.text);
			Assert.Null(UnityEngine.Object.FindObjectOfType<DialogueTextInput>());
		}

		// ---------- 3. action log ----------

		[Fact]
		public void ActionLogStacksNewestOnTopDropsTheOldestAndClearsAfterTheVisibleTime()
		{
			// Each log line clones this panel, which has a canvas group for fading, a text, a
			// panel image and an icon.
			var panel = EngineHost.CreatePrefab("ActionLogPanel");
			panel.AddComponent<RectTransform>();
			panel.AddComponent<CanvasGroup>();
			var logPanel = panel.AddComponent<ActionLogPanel>();
			Set(logPanel, "logText", Label("Text", panel.transform));
			Set(logPanel, "panelImage", panel.AddComponent<Image>());
			Set(logPanel, "itemIcon", Img("Icon", panel.transform));
			var go = new GameObject("ActionLog");
			go.SetActive(false);
			// The window is wired while inactive and wakes with the panel prefab set.
			Set(go.AddComponent<ActionLogWindow>(), "ActionLogPanel", panel);
			go.SetActive(true);
			var window = ActionLogWindow.Instance;

			// Five logs are added 10 frames apart, so each new one pushes the older ones up.
			foreach (string log in new[] { "one", "two", "three", "four", "five" })
			{
				window.AddLog(log);
				EngineHost.Step(10);
			}
			EngineHost.Step(60);
			var panels = window.GetComponentsInChildren<ActionLogPanel>();
			// three resting slots and one on its way out; the oldest is gone
			Assert.Equal(new[] { "two", "three", "four", "five" }, Array.ConvertAll(panels, p => p.transform.Find("Text").GetComponent<Text>().text));
			// The newest panel, last in child order, sits highest.
			Assert.True(panels[3].transform.localPosition.y > panels[2].transform.localPosition.y);
			// The oldest panel still present has faded to alpha 0.
			Assert.Equal(0f, panels[0].GetComponent<CanvasGroup>().alpha, 3);

			// After 360 more frames every panel has cleared.
			EngineHost.Step(60 * 6);
			Assert.Empty(window.GetComponentsInChildren<ActionLogPanel>());
		}

		// ---------- 4. help tips ----------

		/// <summary>Stands for the prefab's inspector wiring: the hide animation's end closes the tips dialog.</summary>
		sealed class TipsHideWiring : MonoBehaviour
		{
			void Awake()
			{
				// The end of the hide animation calls the tips dialog's HideComplete, so the next
				// tip can show only after the current one has shrunk away.
				this.GetComponent<GUIAnimationController>().HideComplete.AddListener(this.GetComponent<MenuTipsDialog>().HideComplete);
			}
		}

		static GameObject TipsDialogPrefab()
		{
			// The help flame prefab is cloned inside each tips dialog, and TipsTitle reads its
			// Title label.
			var flame = EngineHost.CreatePrefab("HelpFlame");
			flame.AddComponent<RectTransform>();
			var help = flame.AddComponent<MenuHelpFlame>();
			Set(help, "titleText", Label("Title", flame.transform));
			Set(help, "images", new[] { Img("Image", flame.transform) });
			Set(help, "context", Label("Context", flame.transform));
			Set(help, "countText", Label("Count", flame.transform));
			Set(help, "cursorR", Rect("Right", flame.transform).gameObject);
			Set(help, "cursorL", Rect("Left", flame.transform).gameObject);

			// The tips dialog grows from zero on start and shrinks to zero on hide, each over 0.2
			// seconds.
			var prefab = EngineHost.CreatePrefab("TipsDialog");
			prefab.AddComponent<RectTransform>();
			var group = prefab.AddComponent<CanvasGroup>();
			prefab.AddComponent<GUIAnimationController>();
			Set(prefab.AddComponent<GUIAnimationScale>(), "animationData", new[]
			{
				new GUIAnimationScale.GUIAnimationScaleData { animationType = GUIAnimation.AnimationType.AnimationTypeOnStart, scaleFrom = Vector2.zero, duration = 0.2f },
				new GUIAnimationScale.GUIAnimationScaleData { animationType = GUIAnimation.AnimationType.AnimationTypeHide, scaleTo = Vector2.zero, duration = 0.2f },
			});
			var dialog = prefab.AddComponent<MenuTipsDialog>();
			// The dialog fills the cloned flame from the tip's text under MenuText.
			Set(dialog, "dialogPrefab", flame);
			Set(dialog, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(dialog, "uiKeyInfo", Asset<MenuControllerKey>(k => { k.keys = new ControllerUIData.Key[0]; k.textIds = new string[0]; }));
			Set(dialog, "canvasGroup", group);
			prefab.AddComponent<TipsHideWiring>();
			return prefab;
		}

		static HelpTips Tip(string id, HelpTips.TriggerType trigger, string closedTarget = null)
		{
			// Every tip is live from progress 0 to 100000, which covers the 90000 that Field sets.
			// closedTargetID names the tip whose closing triggers a TipsClosed tip.
			return Asset<HelpTips>(t =>
			{
				t.localizedName = new LocalizedTextReference(MenuText, id);
				t.trigger = trigger;
				t.startProgress = 0;
				t.endProgress = 100000;
				t.closedTargetID = closedTarget;
			});
		}

		static string TipsTitle()
		{
			// Only a MenuTipsDialog at the end of the manager's list counts; with anything else,
			// or none, the title is null.
			var dialog = DialogueManager.Instance.GetLastItemInList() as MenuTipsDialog;
			// The title is read from the cloned flame inside the dialog.
			return dialog == null ? null : dialog.GetComponentInChildren<MenuHelpFlame>().transform.Find("Title").GetComponent<Text>().text;
		}

		[Fact]
		public void HelpTipsShowOneAtATimeWhenThePlayerComesNearThenTheFollowUpAndAllAreListedForTheHelpPage()
		{
			Common();
			Set(DialogueManager.Instance, "tipsDialog", TipsDialogPrefab());
			var player = Field();
			// Cafe and Stock show when the player comes near their triggers, while Menu follows
			// the closing of Tips_Cafe.
			var cafe = Tip("Tips_Cafe", HelpTips.TriggerType.Generic);
			var stock = Tip("Tips_Stock", HelpTips.TriggerType.Generic);
			var menu = Tip("Tips_Menu", HelpTips.TriggerType.TipsClosed, "Tips_Cafe");
			var tips = new GameObject("Tips");
			tips.SetActive(false);
			Set(tips.AddComponent<HelpTipsConditionRepository>(), "tipsList", Asset<HelpTipsList>(l => l.list = new List<HelpTips> { cafe, stock, menu }));
			// HelpTipsManager is added before activation, so it wakes with the repository in
			// place.
			tips.AddComponent<HelpTipsManager>();
			tips.SetActive(true);
			// Both triggers stand at x = 10, so approaching them raises both tips at once.
			foreach (HelpTips tip in new[] { cafe, stock })
			{
				var trigger = new GameObject("TipsArea");
				trigger.transform.position = new Vector3(10f, 0f, 0f);
				trigger.SetActive(false);
				Set(trigger.AddComponent<HelpTipsTriggerGeneral>(), "tipsData", tip);
				trigger.SetActive(true);
			}
			// With the player still at its start, no tip shows.
			EngineHost.Step(3);
			Assert.Null(TipsTitle());

			// At x = 6 the player is close enough to set off both triggers; Cafe shows first and
			// pauses the game.
			player.transform.position = new Vector3(6f, 0f, 0f);
			EngineHost.Step(2);
			Assert.Equal("Cafe", TipsTitle());
			Assert.True(PauseManager.IsPaused);
			EngineHost.Step(30);

			// Closing Cafe brings up its follow-up, Menu, before Stock, which had waited since the
			// first trigger.
			Tap(KeyCode.Return);
			EngineHost.Step(30);
			// the follow-up comes up over the tip that waited behind the first
			Assert.Equal("Menu", TipsTitle());
			Tap(KeyCode.Return);
			EngineHost.Step(30);
			// Stock shows last; closing it leaves no tip and ends the pause.
			Assert.Equal("Stock", TipsTitle());
			Tap(KeyCode.Return);
			EngineHost.Step(30);

			Assert.Null(TipsTitle());
			Assert.False(PauseManager.IsPaused);
			// All three tips have been seen, in list order.
			Assert.Equal(new[] { cafe, stock, menu }, HelpTipsConditionRepository.Instance.GetVisibleTips());
		}

		// ---------- 5. achievements ----------

		[Fact]
		public void FullCafeMenuUnlocksTheAchievementOnceAndStoresItOnSteam()
		{
			Common();
			var unlocks = new List<string>();
			// Each unlock is counted from its log message, so a second unlock of the same
			// achievement would show up as a second entry.
			Application.logMessageReceived += (text, stack, type) => { if (text.StartsWith("Achievement Unlock")) unlocks.Add(text); };
			var game = new GameObject("Game");
			game.AddComponent<AchievementService>();
			// With no quest tasks, only the cafe menu can set off an unlock.
			game.AddComponent<AchievementUnlocker>().quests = new AchievementUnlocker.AchievementQuestTask[0];
			var menu = game.AddComponent<CafeMenu>();
			EngineHost.Step(2);

			var dish = new Dish();
			Set(dish, "recipe", Asset<Recipe>());
			// Every slot but the last holds a dish, and the achievement is expected to stay
			// locked.
			for (int i = 0; i < menu.Length - 1; i++) menu[i] = dish;
			EngineHost.Step();
			Assert.False(AchievementService.Instance.IsUnlocked(AchievementID.ColorfulMenu));

			// Filling the last slot unlocks ColorfulMenu and stores it in SteamUserStats.
			menu[menu.Length - 1] = dish;
			EngineHost.Step();
			Assert.True(AchievementService.Instance.IsUnlocked(AchievementID.ColorfulMenu));
			Assert.True(Steamworks.SteamUserStats.IsStored("ColorfulMenu"));

			// Changing a slot of the full menu again is expected to produce no second unlock
			// message.
			menu[0] = dish;
			EngineHost.Step();
			Assert.Single(unlocks);
		}

		// ---------- 6. gallery and staff roll ----------

		const string GalleryScenePath = "Assets/BRIMELIN/Scenes/UI/Gallery.unity";

		static void StoryShot(string name)
		{
			// The one-pixel sprite stands in each story bundle's png path for the screenshot of
			// the given name.
			string bundle = "menusprites/story/" + name;
			AssetBundle.Register(AssetBundleEntity.GetPath(bundle), Utility.GetAssetBundleAssetPath(bundle, "png"), Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero));
		}

		/// <summary>The list of the main quest's stories (the gallery and the main menu's story page hold one).</summary>
		static MenuStoryListController StoryList(Transform parent)
		{
			var itemPrefab = EngineHost.CreatePrefab("StoryItem");
			itemPrefab.AddComponent<RectTransform>();
			var element = itemPrefab.AddComponent<MenuItemElement>();
			Set(element, "nameText", Label("Name", itemPrefab.transform));
			Set(element, "image", Img("Image", itemPrefab.transform));
			// The list controller gets a name label, a text label, a screenshot image and a sort
			// text, plus the same scroll bar, items parent and cursor that the help page uses.
			var stories = Rect("Stories", parent).gameObject.AddComponent<MenuStoryListController>();
			Set(stories, "storyName", Label("StoryName", stories.transform));
			Set(stories, "storyText", Label("StoryText", stories.transform));
			var sort = Rect("Sort", stories.transform).gameObject.AddComponent<MenuSortText>();
			Set(sort, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(sort, "sortText", Label("SortText", sort.transform));
			// The first sort order is New and the next is Old, so stories start newest first.
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.New, MenuSortText.SortType.Old });
			Set(stories, "sortText", sort);
			Set(stories, "screenShot", Img("Shot", stories.transform));
			Set(stories, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(stories, "scrollBar", ScrollBar(stories.transform));
			Set(stories, "itemPrefab", itemPrefab);
			Set(stories, "itemParent", Rect("Items", stories.transform));
			Set(stories, "cursor", Rect("Cursor", stories.transform));
			return stories;
		}

		static void BuildGallery()
		{
			// The gallery root is built inactive, with the common frame and one story list.
			var root = Rect("Gallery", null);
			root.gameObject.SetActive(false);
			var canvas = CommonCanvas(root);
			var stories = StoryList(root);
			// MenuGalleryView drives the story list through storyController.
			var view = root.gameObject.AddComponent<MenuGalleryView>();
			Set(view, "storyController", stories);
			Set(view, "canvasSetter", canvas);
			root.gameObject.SetActive(true);
		}

		[Fact]
		public void GalleryReplaysAFinishedStoryAndReturnsToTheCafeAtTheAlbum()
		{
			// The gallery needs Field's quest repositories, so it has to run after Field.
			Common();
			Field();
			var game = GameObject.Find("Game");
			// Weather and GallerySceneManager go onto Field's Game object, which stays loaded
			// while the gallery and the story scene come and go.
			game.AddComponent<Weather>();
			game.AddComponent<GallerySceneManager>();
			Stories();
			// At progress 250, Meet and Cook are reached and Fly is not.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 250;
			// The cafe daily scene is where the gallery's story sends the player afterwards; its
			// root is named Counter.
			SceneSequencer.Instance.cafeDailyScene = Scenes("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity");
			EngineHost.RegisterScene("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity", s => new GameObject("Counter"));
			EngineHost.RegisterScene(GalleryScenePath, s => BuildGallery());
			// The gallery scene is added through the sequencer, and three frames let it load and
			// start.
			SceneSequencer.AddScene(GalleryScenePath);
			EngineHost.Step(3);

			// newest first, the story not yet reached on top as a locked picture
			Assert.Equal(new[] { "Locked", "Cooking together", "First meeting" }, StoriesListed("Gallery", "Stories/Items"));
			// The top entry is the locked picture for Fly, and Decide on it is expected to change
			// nothing.
			Assert.True(PauseManager.IsPaused);
			// Decide on the locked top entry leaves gallery mode off.
			Tap(KeyCode.Return);
			Assert.False(GallerySceneManager.Instance.IsGalleryMode);

			// Down moves to Cook, and Decide starts that story in gallery mode and ends the pause.
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.Return);
			Assert.True(GallerySceneManager.Instance.IsGalleryMode);
			Assert.False(PauseManager.IsPaused);
			// Steps up to 600 frames until the StoryCook scene is present and loading has ended;
			// the gallery scene is expected to be unloaded by then.
			for (int i = 0; i < 600 && (GameObject.Find("StoryCook") == null || SceneSequencer.Instance.IsLoading); i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			Assert.NotNull(GameObject.Find("StoryCook"));
			Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Gallery").isLoaded);

			// the story's conversation ends (ConversationStarter hands it on): back to the cafe, at the album
			GallerySceneManager.Instance.ConversationOnFinished();
			// Ending the conversation puts the player start at Album, leaves gallery mode and
			// loads the cafe daily scene, which the loop waits for.
			Assert.Equal("Album", SceneSequencer.Instance.PlayerStartPointName);
			Assert.False(GallerySceneManager.Instance.IsGalleryMode);
			// Up to 600 frames are stepped until the cafe's Counter object appears.
			for (int i = 0; i < 600 && GameObject.Find("Counter") == null; i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			Assert.NotNull(GameObject.Find("Counter"));
		}

		[Fact]
		public void StaffRollShowsTheChosenCharacterBuildsTextBlocksFromTheRegionsTextAndScrollsThemUp()
		{
			// The staff roll reads build information and the credits text from Resources, both
			// registered here.
			Resources.Register(BuildInformation.resourcePath, Asset<BuildInformation>());
			BuildInformation.instance = null;
			// The credits text holds blank lines and one run of three line breaks; the test
			// expects four blocks from it.
			Resources.Register("BRIMELIN/StaffRollUS", new UnityEngine.TextAsset("Director\nA\n\nMusic\nB\n\n\nThanks"));
			var textPrefab = EngineHost.CreatePrefab("StaffText");
			textPrefab.AddComponent<RectTransform>();
			textPrefab.AddComponent<Text>();
			var root = Rect("StaffRoll", null);
			root.gameObject.SetActive(false);
			// The scaler's 1920 × 1080 reference resolution is passed to the scroller.
			var scaler = root.gameObject.AddComponent<CanvasScaler>();
			scaler.referenceResolution = new Vector2(1920f, 1080f);
			var view = Rect("View", root).gameObject.AddComponent<TextScrollView>();
			var content = Rect("Content", view.transform);
			content.gameObject.AddComponent<VerticalLayoutGroup>();
			// The content moves on a single 10-second show animation, and the scroll test waits
			// for it past its end.
			Set(content.gameObject.AddComponent<GUIAnimationMove>(), "animationData", new[]
			{
				new GUIAnimationMove.GUIAnimationMoveData { animationType = GUIAnimation.AnimationType.AnimationTypeShow, duration = 10f },
			});
			Set(view, "content", content);
			Set(view, "textPrefab", textPrefab);
			var scroller = root.gameObject.AddComponent<StaffRollTextScroller>();
			Set(scroller, "canvasScaler", scaler);
			Set(scroller, "textScrollView", view);
			// Five empty paddings are given, one for each entry the scroller reads.
			Set(scroller, "regionPaddings", new[] { new RectOffset(), new RectOffset(), new RectOffset(), new RectOffset(), new RectOffset() });
			// the player chose the girl: the scene shows her, not him
			var roles = new GameObject("Roles").AddComponent<CharacterRollDefiner>();
			// Both characters exist, and the girl is chosen, so the scene is expected to show Girl
			// and hide Boy.
			roles.boyCharacter = Asset<Character>();
			roles.girlCharacter = Asset<Character>();
			// SetPlayerGirl runs before the staff roll scene wakes, so the scene reads the choice
			// when it starts.
			roles.SetPlayerGirl();
			var scene = root.gameObject.AddComponent<StaffrollScene>();
			Set(scene, "charaMan", Rect("Boy", root).gameObject);
			Set(scene, "charaWoman", Rect("Girl", root).gameObject);
			root.gameObject.SetActive(true);
			// Three frames let the scroller build the text blocks and the scene pick the
			// character.
			EngineHost.Step(3);
			Assert.False(root.Find("Boy").gameObject.activeSelf);
			Assert.True(root.Find("Girl").gameObject.activeSelf);

			// Blocks are "Director\nA" and "Music\nB", then a block holding one line break for the
			// extra blank line, then "Thanks".
			var blocks = content.GetComponentsInChildren<Text>();
			Assert.Equal(new[] { "Director\nA", "Music\nB", "\n", "Thanks" }, Array.ConvertAll(blocks, t => t.text));
			// The content starts below the view and, after the 10-second move has run out, is
			// expected above y = 64.
			float start = content.localPosition.y;
			Assert.True(start < 0f);
			EngineHost.Step(60 * 11);
			Assert.True(content.localPosition.y > 64f);

			// Ending the staff roll fades the text; after 90 frames the last block's alpha is 0.
			scroller.OnStaffrollEnd();
			EngineHost.Step(90);
			Assert.Equal(0f, blocks[3].color.a, 3);
		}

		// ---------- 7. GUI animations ----------

		[Fact]
		public void AnimationManagerReportsShowAndHideCompleteOnceTheSlowestPanelHasFinished()
		{
			// The screen stays inactive while the panels, the manager and the controllers are
			// wired.
			var root = Rect("Screen", null);
			root.gameObject.SetActive(false);
			var fadePanel = Img("Fade", root);
			// The fade panel runs 0.5 seconds each way and the move panel 1 second, so the move
			// panel finishes last.
			Set(fadePanel.gameObject.AddComponent<GUIAnimationFade>(), "animationData", new[]
			{
				new GUIAnimationFade.GUIAnimationFadeData { animationType = GUIAnimation.AnimationType.AnimationTypeShow, duration = 0.5f, imageAlphaForm = 0f, imageAlphaTo = 1f },
				new GUIAnimationFade.GUIAnimationFadeData { animationType = GUIAnimation.AnimationType.AnimationTypeHide, duration = 0.5f, imageAlphaForm = 1f, imageAlphaTo = 0f },
			});
			var movePanel = Img("Move", root);
			Set(movePanel.gameObject.AddComponent<GUIAnimationMove>(), "animationData", new[]
			{
				new GUIAnimationMove.GUIAnimationMoveData { animationType = GUIAnimation.AnimationType.AnimationTypeShow, duration = 1f, moveFrom = new Vector3(0f, -100f, 0f), moveTo = Vector3.zero },
				new GUIAnimationMove.GUIAnimationMoveData { animationType = GUIAnimation.AnimationType.AnimationTypeHide, duration = 1f, moveFrom = Vector3.zero, moveTo = new Vector3(0f, -100f, 0f) },
			});
			// The manager receives each controller's show and hide completions and is expected to
			// report its own only after both.
			var manager = root.gameObject.AddComponent<GUIAnimationManager>();
			var controllers = new[] { fadePanel.gameObject.AddComponent<GUIAnimationController>(), movePanel.gameObject.AddComponent<GUIAnimationController>() };
			Set(manager, "animControllers", controllers);
			// These counters record how often the manager's complete events fire.
			int shown = 0, hidden = 0;
			var showComplete = new UnityEngine.Events.UnityEvent();
			showComplete.AddListener(() => shown++);
			var hideComplete = new UnityEngine.Events.UnityEvent();
			hideComplete.AddListener(() => hidden++);
			Set(manager, "allShowAnimAwake", new UnityEngine.Events.UnityEvent());
			Set(manager, "allHideAnimAwake", new UnityEngine.Events.UnityEvent());
			Set(manager, "allShowAnimComplete", showComplete);
			Set(manager, "allHideAnimComplete", hideComplete);
			// Each controller forwards its completion to the manager, the link that a prefab would
			// otherwise make.
			foreach (var controller in controllers)
			{
				controller.ShowComplete.AddListener(manager.ShowComplete);
				controller.HideComplete.AddListener(manager.HideComplete);
			}
			root.gameObject.SetActive(true);
			EngineHost.Step();

			// After 45 frames the fade panel is done but the move panel is not, so nothing is
			// reported and the manager is busy.
			manager.ShowAll();
			EngineHost.Step(45);
			Assert.Equal(1f, fadePanel.color.a, 3);
			Assert.Equal(0, shown);
			Assert.False(manager.IsIdle());
			// Thirty more frames finish the move panel; show completion fires once and the manager
			// is idle.
			EngineHost.Step(30);
			Assert.Equal(1, shown);
			Assert.True(manager.IsIdle());
			Assert.Equal(Vector3.zero, movePanel.transform.localPosition);

			// Hiding with true deactivates both panels when done, and 75 frames are enough for the
			// slower one.
			manager.HideAll(true);
			EngineHost.Step(75);
			Assert.Equal(1, hidden);
			Assert.False(fadePanel.gameObject.activeSelf);
			Assert.False(movePanel.gameObject.activeSelf);
			Assert.Equal(1, shown);
		}

		// ---------- 8. quit ----------

		[Fact]
		public void EscapeQuitsTheGame()
		{
			// QuitScript alone is enough; one step starts it before Escape.
			Spawn<QuitScript>();
			EngineHost.Step();
			Assert.False(EngineHost.IsQuitRequested);
			// A single Escape tap asks the engine host to quit.
			Tap(KeyCode.Escape);
			Assert.True(EngineHost.IsQuitRequested);
		}

		// ---------- 7. the cafe review scene shows the customer through the menu model render ----------

		[Fact]
		public void ReviewSceneShowsTheCustomerOfTheOrderAsAModelOnTheMenuModelLayerFacingTheCamera()
		{
			Common();
			// One evaluation from -100 to 100 is the only one, and the single order uses it.
			var none = Asset<Evaluation>(e => { e.lower = -100; e.upper = 100; });
			var evaluations = Asset<EvaluationList>(l => l.list = new List<Evaluation> { none });
			// The cafe services are wired while inactive, then activated together.
			var cafe = new GameObject("Cafe");
			cafe.SetActive(false);
			Set(cafe.AddComponent<OrderEvaluator>(), "orderEvaluationList", evaluations);
			cafe.AddComponent<RecipeEvaluator>();
			cafe.AddComponent<DishEvaluator>();
			cafe.AddComponent<OrderHistory>();
			cafe.AddComponent<GameTimer>();
			cafe.AddComponent<ConversationParameter>();
			// The guest is both the only character and the default one, and has a customer type.
			var guest = Asset<Character>(c => c.customerType = Asset<CustomerType>());
			var characters = cafe.AddComponent<CharacterRepository>();
			Set(characters, "characterList", Asset<CharacterList>(l => l.list = new List<Character> { guest }));
			Set(characters, "defaultCharacter", guest);
			cafe.SetActive(true);
			// the customer's holder: a body with its animator and renderer
			var holder = EngineHost.CreatePrefab("Guest");
			// The guest holder has a Body child with an Animator and a MeshRenderer, so the review
			// scene has something to move onto the model layer.
			var body = new GameObject("Body");
			body.transform.SetParent(holder.transform);
			body.AddComponent<Animator>();
			body.AddComponent<MeshRenderer>();
			var dish = new Dish();
			Set(dish, "recipe", Asset<Recipe>(r => { r.localizedName = new LocalizedTextReference(MenuText, "Dish_Stew"); r.dishTemperature = Asset<DishTemperature>(); }));
			Set(dish, "dishAddedValue", Asset<DishAddedValue>(v => v.localizedName = new LocalizedTextReference(MenuText, "Dish_Plain")));
			Set(dish, "tasteCombination", Asset<TasteCombination>(c => c.localizedName = new LocalizedTextReference(MenuText, "Comb_None")));
			Set(dish, "usedFoodstuffs", new ProducedFoodstuff[0]);
			// The holder is attached to the guest before the order is recorded, so the review
			// scene can clone it.
			guest.characterHolder = holder;
			// One order records that the guest ate the dish, with the only evaluation.
			OrderHistory.Instance.Add(new Order { customer = guest, ateDish = dish, result = Order.OrderResult.AteDish, evaluation = none });

			// The review scene is built inactive, with its list, detail, rank displays and model
			// renderer wired first.
			var scene = Rect("Review", null).gameObject;
			scene.SetActive(false);
			var manager = scene.AddComponent<MenuReviewListManager>();
			Set(manager, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			var canvas = CommonCanvas(scene.transform);
			Set(manager, "commonCanvas", canvas);
			// The same EvaluationToPoint is shared by the review list and the recipe detail.
			var toPoint = scene.AddComponent<EvaluationToPoint>();
			Set(toPoint, "evaluationList", evaluations);
			var reviews = Rect("Reviews", scene.transform).gameObject.AddComponent<MenuReviewList>();
			var sort = Rect("Sort", reviews.transform).gameObject.AddComponent<MenuSortText>();
			Set(sort, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(sort, "sortText", Label("SortText", sort.transform));
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.Old, MenuSortText.SortType.New });
			Set(reviews, "sortText", sort);
			Set(reviews, "evalToPoint", toPoint);
			var element = EngineHost.CreatePrefab("ReviewElement");
			element.AddComponent<RectTransform>();
			var row = element.AddComponent<ReviewListElement>();
			Set(row, "scaleParent", Rect("Scale", element.transform).gameObject);
			Set(row, "charaImage", Img("Chara", element.transform));
			Set(row, "charaName", Label("Name", element.transform));
			Set(row, "comment", Label("Comment", element.transform));
			Set(row, "pointSetter", Points(element.transform));
			Set(reviews, "scrollBar", ScrollBar(reviews.transform));
			Set(reviews, "itemParent", Rect("Items", reviews.transform));
			Set(reviews, "cursor", Rect("Cursor", reviews.transform));
			Set(reviews, "cursorBack", Rect("CursorBack", reviews.transform));
			Set(reviews, "itemPrefab", element);
			Set(manager, "reviewList", reviews);
			var detail = Rect("Detail", scene.transform).gameObject.AddComponent<CafeMenuRecipeDetail>();
			Set(detail, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(detail, "nameText", Label("Name", detail.transform));
			Set(detail, "image", Img("Image", detail.transform));
			var rank = Rect("Rank", detail.transform).gameObject.AddComponent<MenuRecipeRankSetter>();
			Set(rank, "pointSetter", Points(rank.transform));
			Set(detail, "recipeRank", rank);
			Set(detail, "cookTempertureText", Label("Temperature", detail.transform));
			Set(detail, "workmanship", Points(detail.transform));
			Set(detail, "totalEvaluation", Points(detail.transform));
			Set(detail, "evaluationToPoint", toPoint);
			Set(detail, "slightlyIcon", new GameObject("Slightly"));
			Set(detail, "shortageIcon", new GameObject("Shortage"));
			Set(manager, "recipeDetail", detail);
			Set(manager, "orderDishHeader", new GameObject("Header"));
			Set(manager, "commentCount", Label("Count", scene.transform));
			// The model renderer is a child of the review scene, and the model camera starts
			// inactive.
			var render = new GameObject("ModelRender").AddComponent<MenuModelRender>();
			render.transform.SetParent(scene.transform);
			// the renderer stands away from the screen, and the model goes to its place under it
			render.transform.localPosition = new Vector3(0f, -100f, 0f);
			// The camera is wired inactive; the test expects it on one frame after the model is
			// placed.
			var camera = new GameObject("ModelCamera");
			camera.AddComponent<Camera>();
			camera.SetActive(false);
			Set(render, "modelCamera", camera.GetComponent<Camera>());
			Set(manager, "modelRenderer", render);
			scene.SetActive(true);
			// One step starts the scene, which clones the guest holder under the renderer.
			EngineHost.Step();

			// placed before the camera, turned to face it, on the menu model layer
			Assert.Equal(1, render.transform.childCount);
			// The renderer holds exactly one child, the clone of the guest holder.
			var model = render.transform.GetChild(0);
			Assert.Equal("Guest(Clone)", model.name);
			// The model sits at (0, -0.5, 2) under the renderer with no rotation, and its Body is
			// on the MenuModel layer.
			Assert.Equal(new Vector3(0f, -0.5f, 2f), model.localPosition);
			Assert.Equal(Quaternion.identity, model.localRotation);
			Assert.Equal(LayerMask.NameToLayer("MenuModel"), model.Find("Body").gameObject.layer);
			Assert.False(camera.activeSelf);
			// The model camera turns on one frame after the model is placed, and the model's
			// Animator culls based on its renderers.
			EngineHost.Step();
			Assert.True(camera.activeSelf);
			Assert.Equal(AnimatorCullingMode.BasedOnRenderers, model.GetComponentInChildren<Animator>().cullingMode);
		}

		// ---------- 7. the character select screen emphasises the chosen character's image ----------

		static MenuCharacterImage CharaImage(string name, Transform parent)
		{
			// The character image and its outline, outline effect and overlay images all sit on
			// the same object and its children.
			var image = Img(name, parent).gameObject.AddComponent<MenuCharacterImage>();
			Set(image, "character", image.GetComponent<Image>());
			// Each part object is named after its field, so the select test can find the outline
			// images by name.
			foreach (string part in new[] { "outline", "outlineEffect", "overlay" }) Set(image, part, Img(part, image.transform));
			return image;
		}

		static MenuCharaSelectView CharaView(string name, Transform parent)
		{
			// Each view gets a cursor controller with a cursor prefab, left and right buttons, and
			// two name labels.
			var view = Rect(name, parent).gameObject.AddComponent<MenuCharaSelectView>();
			var cursor = Rect("Cursor", view.transform).gameObject.AddComponent<MenuCursorController>();
			var prefab = EngineHost.CreatePrefab("MenuCursor");
			prefab.AddComponent<RectTransform>();
			var look = prefab.AddComponent<MenuCursor>();
			Set(look, "cursor", Img("Cursor", prefab.transform));
			// The cursor's overlay and effect images get fade animations with no entries.
			foreach (string layer in new[] { "cursorOverlay", "cursorEffect" })
			{
				var image = Img(layer, prefab.transform);
				Set(image.gameObject.AddComponent<GUIAnimationFade>(), "animationData", new GUIAnimationFade.GUIAnimationFadeData[0]);
				Set(look, layer, image);
			}
			Set(cursor, "cursorPrefab", prefab);
			Set(view, "cursor", cursor);
			Set(view, "buttonLeft", Button("Left", view.transform));
			Set(view, "buttonRight", Button("Right", view.transform));
			Set(view, "nameTextLeft", Label("NameLeft", view.transform));
			Set(view, "nameTextRight", Label("NameRight", view.transform));
			return view;
		}

		[Fact]
		public void CharacterSelectOutlinesAndEnlargesTheChosenCharacterAndShadesTheOther()
		{
			Common();
			// GameSavedata is present before the select screen wakes.
			var save = new GameObject("Save");
			save.AddComponent<GameSavedata>();
			var root = Rect("CharacterSelect", null).gameObject;
			root.SetActive(false);
			var select = root.AddComponent<MenuCharaSelect>();
			Set(select, "headerText", Label("Header", root.transform));
			Set(select, "charaSelectView", CharaView("SelectView", root.transform));
			var check = CharaView("CheckView", root.transform);
			// The check view starts inactive, and only the select view is shown.
			check.gameObject.SetActive(false);
			Set(select, "checkPlayerView", check);
			Set(select, "textReference", new LocalizedTextReference(MenuText, string.Empty));
			Set(select, "naviFlame", Navi(Rect("Navi", root.transform)));
			Set(select, "uiKeyInfo", Asset<MenuControllerKey>());
			var brother = CharaImage("Brother", root.transform);
			var sister = CharaImage("Sister", root.transform);
			Set(select, "brother", brother);
			Set(select, "sister", sister);
			// The two select positions sit at x = -200 and x = 200.
			Set(select, "selectViewPositions", new[] { new Vector3(-200f, 0f, 0f), new Vector3(200f, 0f, 0f) });
			root.SetActive(true);
			EngineHost.Step();

			// Each image is summed up as x position, x scale, outline and outline-effect flags,
			// then the overlay flag; for example "-200 1 OO-" means at -200, full size, both
			// outlines on, no shade.
			Func<MenuCharacterImage, string> look = image => string.Format("{0} {1} {2}{3}{4}", image.transform.localPosition.x, image.transform.localScale.x,
				image.transform.Find("outline").GetComponent<Image>().enabled ? "O" : "-", image.transform.Find("outlineEffect").GetComponent<Image>().enabled ? "O" : "-", image.Overlay.enabled ? "S" : "-");
			// The brother starts chosen: full size with both outlines on. The sister is at 0.95
			// scale with only the shading overlay on.
			Assert.Equal("-200 1 OO-", look(brother));
			Assert.Equal("200 0.95 --S", look(sister));
			// Right chooses the sister, and the two images swap looks while keeping their
			// positions.
			Tap(KeyCode.RightArrow);
			Assert.Equal("-200 0.95 --S", look(brother));
			Assert.Equal("200 1 OO-", look(sister));
		}

		// ---------- rules: filter and sort of the menu lists ----------

		static ItemDataDish Dish(string id, DishType type, int rank)
		{
			// Each dish gets a recipe with a name key and a dish type, and its own rank.
			var recipe = Asset<Recipe>(r => { r.localizedName = new LocalizedTextReference(MenuText, id); r.dishType = type; });
			var dish = new Dish();
			Set(dish, "recipe", recipe);
			// The rank sits on the dish, so two dishes of one recipe can differ by rank, as the
			// two stews do.
			Set(dish, "rank", rank);
			return new ItemDataDish(dish);
		}

		[Fact]
		public void DishListFiltersByTypeAndSortsByNameOrRankThenByTheOtherKey()
		{
			Common();
			var main = Asset<DishType>();
			var side = Asset<DishType>();
			var stew = Dish("Dish_Stew", main, 3);
			var salad = Dish("Dish_Salad", side, 1);
			var cake = Dish("Dish_Cake", main, 2);
			var stew2 = Dish("Dish_Stew", main, 1);
			var all = new[] { stew, salad, cake, stew2 };

			// A null type returns the same array instance, not a copy.
			Assert.Same(all, MenuFilterService.CategoryRecipeFilter(all, null));
			// The main type keeps Stew, Cake and the second Stew in their original order.
			var mains = MenuFilterService.CategoryRecipeFilter(all, main);
			Assert.Equal(new[] { stew, cake, stew2 }, mains);

			// Sorting is in place. By name, Cake comes first, and the two Stews tie and fall back
			// to rank: the rank 1 one before the rank 3 one.
			MenuSortService.ItemDataDishSort(mains, MenuSortText.SortType.Name);
			Assert.Equal(new[] { cake, stew2, stew }, mains);
			// By rank, Salad and the second Stew tie at 1 and fall back to name, so Salad comes
			// first; then Cake at 2 and Stew at 3.
			MenuSortService.ItemDataDishSort(all, MenuSortText.SortType.Rank);
			Assert.Equal(new[] { salad, stew2, cake, stew }, all);
		}
	}
}
