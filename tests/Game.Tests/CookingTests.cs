/*
 * Tests the cafe game's cooking features end to end inside a stepped engine host: producing and
 * grading dishes, the timing minigame, recipe unlocking, picking up fragments, and the cafe menu,
 * recipe book, review and dish pages. Most tests first call BuildKitchen, which creates the shared
 * assets and registers the DishEvaluator and DishProducer singletons. BuildPantry or BuildField
 * then adds the repositories and stock that read those assets, so they must run after it. Scene
 * builders create GameObjects, fill their components' fields by name through Set, and activate
 * them. The tests then press keys, advance frames with EngineHost.Step, and assert on shared
 * singletons such as ItemInventory, CafeMenu and RecipeConditionRepository.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BRIMELIN;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.CafeData;

namespace Game.Tests
{
	/// <summary>
	/// Derives from EngineTest, whose Exceptions collection NoExceptions reads after frames have
	/// run; each test builds the singletons and scene objects it needs before stepping.
	/// </summary>
	public class CookingTests : EngineTest
	{
		// ---- data a scene / the asset files would hold ----

		class Kitchen
		{
			public Taste sweet, salty, blurred, tasteless;
			public Mouthfeel soft, crisp, none;
			public FoodstuffCategoryFirst seasoning, vegetable;
			public Foodstuff sugar, salt, carrot;
			/// <summary>
			/// Foodstuff added values with addedValue equal to their index. Every produced
			/// foodstuff in these tests uses entry 0, and the inventory lookups rely on that same
			/// pairing to find stock again.
			/// </summary>
			public FoodstuffAddedValue[] addedValues;
			/// <summary>
			/// Dish added values 0 to 5, again with addedValue equal to index. The asserted dishes
			/// take the entry whose index equals their bonus, for example rate 1 giving entry 5, so
			/// the array needs six entries for the highest bonus.
			/// </summary>
			public DishAddedValue[] dishAddedValues;
			/// <summary>
			/// sweetCombination pairs with a sweet main taste; noCombination is what the evaluator
			/// gives a failed dish, as the success-rate test asserts.
			/// </summary>
			public TasteCombination sweetCombination, noCombination;
			/// <summary>
			/// recipe is the stew that Produce always cooks; salad shares its slot array; failed is
			/// the recipe the evaluator switches to when the timing rate is too low.
			/// </summary>
			public Recipe recipe, salad, failed;
			public CookingMethod boil;
			public Staff chef;
		}

		/// <summary>
		/// Creates every asset the cooking code reads, then registers the evaluator and producer
		/// singletons that refer to them. It must run before BuildPantry or BuildField, because
		/// those look up these same asset instances by identity.
		/// </summary>
		static Kitchen BuildKitchen()
		{
			Kitchen k = new Kitchen();
			k.sweet = Asset<Taste>("Sweet");
			k.salty = Asset<Taste>("Salty");
			k.blurred = Asset<Taste>("Blurred");
			k.tasteless = Asset<Taste>("Tasteless");
			k.soft = Asset<Mouthfeel>("Soft");
			k.crisp = Asset<Mouthfeel>("Crisp");
			k.none = Asset<Mouthfeel>("MouthfeelNone");
			k.seasoning = Asset<FoodstuffCategoryFirst>("Seasoning");
			k.vegetable = Asset<FoodstuffCategoryFirst>("Vegetable");
			// Sugar and salt are rank-10 seasonings, and carrot is a rank-6 vegetable that shares
			// salt's taste and mouthfeel. These ranks feed the foodstuff bonus worked out in the
			// produce test.
			k.sugar = Food("Sugar", 10, k.seasoning, k.sweet, k.soft);
			k.salt = Food("Salt", 10, k.seasoning, k.salty, k.crisp);
			k.carrot = Food("Carrot", 6, k.vegetable, k.salty, k.crisp);
			k.addedValues = new FoodstuffAddedValue[3];
			for (int i = 0; i < k.addedValues.Length; i++)
			{
				k.addedValues[i] = Asset<FoodstuffAddedValue>("Added" + i);
				k.addedValues[i].addedValue = i;
			}
			k.dishAddedValues = new DishAddedValue[6];
			for (int i = 0; i < k.dishAddedValues.Length; i++)
			{
				k.dishAddedValues[i] = Asset<DishAddedValue>("DishAdded" + i);
				k.dishAddedValues[i].addedValue = i;
			}
			k.sweetCombination = Asset<TasteCombination>("SweetCombination");
			k.sweetCombination.mainTaste = k.sweet;
			k.noCombination = Asset<TasteCombination>("NoCombination");
			k.boil = Asset<CookingMethod>("Boil");
			k.chef = Asset<Staff>("Chef");
			StaffLevel level = Asset<StaffLevel>("ChefLevel");
			// The chef's level table holds level 1 only, so every slot that needs level 1 is open.
			// The unlock test appends a level 2 entry to this table.
			level.list = new List<StaffStatusByLevel> { new StaffStatusByLevel { level = 1 } };
			k.chef.level = level;

			k.recipe = Asset<Recipe>("Stew");
			k.recipe.rank = 2;
			k.recipe.cookable = true;
			k.recipe.cookingMethod = k.boil;
			k.recipe.slots = new FoodstuffSlot[4];
			for (int i = 0; i < 4; i++)
			{
				k.recipe.slots[i] = new FoodstuffSlot();
				// Slots 0 to 2 need chef level 1; slot 3 gets -1. The unlock test expects slot 3
				// to stay locked even after the chef reaches level 2.
				k.recipe.slots[i].requirementChefLevel = i < 3 ? 1 : -1;
			}
			k.salad = Asset<Recipe>("Salad");
			k.salad.cookable = true;
			// The salad holds the same array object as the stew, so changes to the stew's slots,
			// such as the unlock test raising slot 2's level, apply to both recipes.
			k.salad.slots = k.recipe.slots;
			k.failed = Asset<Recipe>("Failed");

			// Registers the build information asset under its resource path before any of the
			// singletons below are created.
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			Single<LocalizedTextRepository>();
			Single<DishEvaluator>(e =>
			{
				// Gives the evaluator its single taste combination plus the fallbacks it picks
				// from: no combination, blurred taste, tasteless, no mouthfeel, and the failed
				// recipe.
				Set(e, "tasteCombinationList", List<TasteCombinationList, TasteCombination>(k.sweetCombination));
				Set(e, "tasteNoCombination", k.noCombination);
				Set(e, "seasoningCategory", k.seasoning);
				Set(e, "blurredTaste", k.blurred);
				Set(e, "tasteless", k.tasteless);
				Set(e, "mouthfeelNone", k.none);
				Set(e, "recipeFailed", k.failed);
			});
			// The producer picks a dish's added value from this list; the asserts show index 3 for
			// rate 0.75 and index 5 for rate 1.
			Single<DishProducer>(p => Set(p, "dishAddedValueList", List<DishAddedValueList, DishAddedValue>(k.dishAddedValues)));
			return k;
		}

		/// <summary>
		/// Makes one foodstuff asset with the given rank, first category, taste and mouthfeel.
		/// </summary>
		static Foodstuff Food(string name, int rank, FoodstuffCategoryFirst category, Taste taste, Mouthfeel mouthfeel)
		{
			Foodstuff f = Asset<Foodstuff>(name);
			f.rank = rank;
			f.categoryFirst = category;
			f.taste = taste;
			f.mouthfeel = mouthfeel;
			return f;
		}

		/// <summary>
		/// Pairs a foodstuff with added value 0, the same value the pantry stock and the recipe's
		/// chosen foods use.
		/// </summary>
		ProducedFoodstuff Plain(Kitchen k, Foodstuff f)
		{
			return new ProducedFoodstuff(f, k.addedValues[0]);
		}

		/// <summary>
		/// Cooks k.recipe, whatever dish the caller wants to name it later; tests that need another
		/// recipe swap it in afterwards with Set. Foods fill usedFoodstuffs from index 0, and
		/// Array.Copy throws if more foods are passed than that array holds.
		/// </summary>
		static Dish Produce(Kitchen k, float rate, params ProducedFoodstuff[] foods)
		{
			DishProducer.ProduceParam param = new DishProducer.ProduceParam();
			param.recipe = k.recipe;
			param.musicActionSuccessRate = rate;
			Array.Copy(foods, param.usedFoodstuffs, foods.Length);
			return DishProducer.Instance.Produce(param);
		}

		/// <summary>
		/// Joins every gathered exception into the failure message, so a failing run lists all of
		/// them and not only the first.
		/// </summary>
		void NoExceptions()
		{
			Assert.True(this.Exceptions.Count == 0, string.Join("\n", this.Exceptions));
		}

		/// <summary>The recipe's own stock, cook, chef and inventory services as the cafe scene holds them.</summary>
		static void BuildPantry(Kitchen k, int stockCount)
		{
			// The staff list holds the kitchen's chef, and the same chef is set as the current
			// chef. Chef level checks on slots read this entry.
			Single<StaffConditionRepository>(r =>
			{
				r.staffs = Asset<StaffList>("Staffs");
				r.staffs.list = new List<Staff> { k.chef };
				r.chef = k.chef;
			});
			// Recipe order in the repository: stew, salad, failed. The recipe book test expects a
			// different display order, because that list is sorted by ID.
			Single<RecipeRepository>(r => Set(r, "recipeList", List<RecipeList, Recipe>(k.recipe, k.salad, k.failed)));
			// Only the stew and the salad start unlocked; the failed recipe becomes available only
			// through fragments.
			Single<RecipeConditionRepository>(r => Set(r, "startUnlockedRecipes", new List<Recipe> { k.recipe, k.salad }));
			Single<FoodstuffRepository>(r => Set(r, "foodstuffList", List<FoodstuffList, Foodstuff>(k.sugar, k.salt, k.carrot)));
			// One list object is shared by the added-value repository and the inventory, so both
			// resolve added values to the same instances.
			FoodstuffAddedValueList added = List<FoodstuffAddedValueList, FoodstuffAddedValue>(k.addedValues);
			Single<FoodstuffAddedValueRepository>(r => Set(r, "addedValues", added));
			Single<ItemInventory>(r => Set(r, "foodstuffAddedValueList", added));
			// One frame lets the new singletons initialise before the recipe conditions and
			// inventory are used below.
			EngineHost.Step();

			RecipeCondition condition = RecipeConditionRepository.Instance.Find(k.recipe);
			// The stew's chosen foods are sugar, sugar, carrot, and an empty fourth slot. Cooking
			// pays these from the stock: with 5 of each, the cooking test expects 3 sugar and 4
			// carrots left.
			condition.UsedFoodstuffs = new ProducedFoodstuff[] { new ProducedFoodstuff(k.sugar, k.addedValues[0]), new ProducedFoodstuff(k.sugar, k.addedValues[0]), new ProducedFoodstuff(k.carrot, k.addedValues[0]), null };
			// Both stocks start at stockCount. With 2, sugar exactly covers the two sugar slots,
			// so removing one sugar makes the stew uncookable.
			ItemInventory.Instance.AddFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(k.sugar, k.addedValues[0]), stockCount), false);
			ItemInventory.Instance.AddFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(k.carrot, k.addedValues[0]), stockCount), false);
		}

		// ---- cook through the timing minigame ----

		const float JustX = 600f;

		/// <summary>The kitchen counter "Cook" of the cafe scene, with the player it moves.</summary>
		static FieldActionCook BuildCookCounter(Kitchen k)
		{
			// The counter looks for a player-tagged object with an animator and an animation
			// changer, so one is made here.
			GameObject player = new GameObject("Player");
			player.tag = "Player";
			player.AddComponent<Animator>();
			// Components added while the object is inactive do not wake until SetActive(true), so
			// their fields can be filled first; the same pattern is used throughout the builders
			// below.
			player.SetActive(false);
			EventSceneAnimationChanger changer = player.AddComponent<EventSceneAnimationChanger>();
			Set(changer, "animationList", ScriptableObject.CreateInstance<AnimationList>());
			player.SetActive(true);

			GameObject cook = new GameObject("Cook");
			cook.SetActive(false);
			FieldActionCook counter = cook.AddComponent<FieldActionCook>();
			FieldActionCookAnimHolder anims = cook.AddComponent<FieldActionCookAnimHolder>();
			// The boil method's animation set: one stir animation aimed at a pot transform, stored
			// under the seven-seconds list.
			FieldActionCookAnimHolder.CookAnimations boilAnims = new FieldActionCookAnimHolder.CookAnimations();
			FieldActionCookAnimHolder.CookAnimInfo stir = new FieldActionCookAnimHolder.CookAnimInfo();
			stir.cookAnim = "@Stir";
			stir.cookPos = new GameObject("Pot").transform;
			Set(boilAnims, "method", k.boil);
			Set(boilAnims, "animInfo", new[] { stir });
			Set(anims, "sevenSecondsAnims", new[] { boilAnims });
			Set(counter, "animHolder", anims);
			Set(counter, "cookSEHolder", cook.AddComponent<FieldActionCookSEHolder>());
			cook.SetActive(true);
			return counter;
		}

		/// <summary>The cook-action scene: manager, note prefabs, effects, and the chart and music in their bundles.</summary>
		static CookActionManager BuildCookScene(Kitchen k, string chart, float musicLength)
		{
			// notes chart and music as the bundles "game/notesdata" and "audios/cook/<bgm>" hold them (3 foodstuffs: "Long", chart 01)
			AssetBundle.Register(AssetBundleEntity.GetPath("game/notesdata"), "assets/brimelin/game/notesdata/boillong01.csv", new UnityEngine.TextAsset(chart));
			// The clip has musicLength × 1000 samples on one channel at 1000 Hz, so it lasts
			// musicLength seconds: 5.5 gives 5500 samples, or 5.5 s. These bundle asset names must
			// be the ones the loader builds from csvPath "Boil" and bgmPath "BoilBgm"; a mismatch
			// on either side stops the chart or music from loading.
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/cook/boilbgmlong"), "assets/brimelin/audios/cook/boilbgmlong.wav", AudioClip.Create("BoilBgmLong", (int)(musicLength * 1000), 1, 1000, false));

			GameObject scene = new GameObject("CookAction");
			scene.SetActive(false);
			CookActionManager manager = scene.AddComponent<CookActionManager>();
			scene.AddComponent<CookActionTimingEvaluator>();
			CookActionResourcesLoader loader = scene.AddComponent<CookActionResourcesLoader>();
			CookActionResourcesLoader.CookFileInfo info = new CookActionResourcesLoader.CookFileInfo();
			Set(info, "method", k.boil);
			Set(info, "csvPath", "Boil");
			Set(info, "bgmPath", "BoilBgm");
			Set(loader, "fileInfo", new[] { info });
			Set(manager, "resourcesLoader", loader);
			Set(manager, "resultEvaluator", scene.AddComponent<CookActionResultEvaluator>());
			Set(manager, "audioSource", scene.AddComponent<AudioSource>());
			Set(manager, "notesRoot", new GameObject("Notes"));
			// One note prefab per arrow, each with its arrow and food icon images, stored in the
			// manager fields notesUpPrefab, notesDownPrefab, notesLeftPrefab and notesRightPrefab.
			foreach (string arrow in new[] { "Up", "Down", "Left", "Right" })
			{
				GameObject note = EngineHost.CreatePrefab("Note" + arrow);
				NotesController controller = note.AddComponent<NotesController>();
				Set(controller, "noteArrow", note.AddComponent<Image>());
				Set(controller, "foodIcon", new GameObject("Icon").AddComponent<Image>());
				Set(manager, "notes" + arrow + "Prefab", note);
			}
			// Notes start at x 0, reach the just-time x at JustX (600), and vanish at 900.
			// PlayChart's press points are measured against these x positions, so changing them
			// shifts which presses count as on time.
			Set(manager, "startPosition", Vector3.zero);
			Set(manager, "justTimePosition", new Vector3(JustX, 0f, 0f));
			Set(manager, "disappearPosition", new Vector3(900f, 0f, 0f));
			Set(manager, "duration", 1f);

			GameObject tap = new GameObject("TapEffect");
			tap.SetActive(false);
			AnimatorEffectController tapEffect = tap.AddComponent<AnimatorEffectController>();
			Set(tapEffect, "animator", tap.AddComponent<Animator>());
			// The tap effect's four animator state names, in this order.
			Set(tapEffect, "animatorHashName", new[] { "EffectCookTapMiss", "EffectCookTapNormal", "EffectCookTapExcellent", "EffectCookTapNice" });
			tap.transform.SetParent(scene.transform);
			tap.SetActive(true);
			Set(manager, "animatorEffectManager", scene.AddComponent<AnimatorEffectManager>());
			CookActionEffectManager effects = scene.AddComponent<CookActionEffectManager>();
			Set(effects, "dishEffect", scene.AddComponent<EffectDishController>());
			Set(effects, "waveEffect", scene.AddComponent<EffectWaveController>());
			Set(effects, "flowerEffect", scene.AddComponent<EffectFlowerController>());
			Set(manager, "cookActionEffectManager", effects);
			Set(manager, "dishNameText", scene.AddComponent<Text>());
			Set(manager, "debugText", new GameObject("Debug").AddComponent<Text>());
			GameObject jingle = new GameObject("StartJingle");
			GUIAnimationTimer timer = jingle.AddComponent<GUIAnimationTimer>();
			GUIAnimationController jingleAnimation = jingle.AddComponent<GUIAnimationController>();
			Set(timer, "controller", jingleAnimation);
			// the scene wires the end of the start jingle to the game's start
			jingleAnimation.HideComplete.AddListener(manager.StartGame);
			Set(manager, "startAnimation", timer);
			// The manager shows this prefab as the result dialog once the music ends.
			Set(manager, "dialoguePrefab", EngineHost.CreatePrefab("CookResultDialog"));
			scene.SetActive(true);
			return manager;
		}

		/// <summary>Presses the arrow of every note that reaches pressX (the key shows as down on the next frame), until the music has played and ended.</summary>
		static void PlayChart(CookActionManager manager, Dictionary<int, float> pressXByNote)
		{
			// notesRoot is a non-public field, so it is read by reflection; spawned notes are
			// children of its transform.
			Transform notes = ((GameObject)typeof(CookActionManager).GetField("notesRoot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager)).transform;
			AudioSource music = manager.GetComponent<AudioSource>();
			HashSet<int> pressed = new HashSet<int>();
			bool started = false;
			// The 1200-frame cap ends the loop even if the music never starts or never stops.
			for (int frame = 0; frame < 60 * 20; frame++)
			{
				// Frames before the music starts, such as during the start jingle, keep looping;
				// the first frame after it has played and stopped ends the loop.
				if (music.isPlaying)
				{
					started = true;
				}
				else if (started)
				{
					break;
				}
				// Clearing input every frame means each press lasts one frame and becomes a
				// release on the next.
				EngineInput.Clear();
				for (int i = 0; i < notes.childCount; i++)
				{
					NotesController note = notes.GetChild(i).GetComponent<NotesController>();
					float pressX;
					// A note is pressed at most once, and only if its index is in the map, when it
					// comes within 10 of pressX. For pressX = JustX that is x ≥ 590, and for JustX
					// + 80 it is x ≥ 670. Notes not in the map are never pressed and end as
					// misses.
					if (note != null && pressXByNote.TryGetValue(note.Index, out pressX) && !pressed.Contains(note.Index) && note.transform.localPosition.x >= pressX - 10f)
					{
						pressed.Add(note.Index);
						EngineInput.Press(ArrowOf(note.Key));
					}
				}
				EngineHost.Step();
			}
			// Releases any last press and runs one more frame, so no key is still held when the
			// caller resumes.
			EngineInput.Clear();
			EngineHost.Step();
		}

		/// <summary>
		/// Maps the cInput action names bound in BuildGameServices to their arrow keys; any other
		/// name, including the left action, falls through to LeftArrow.
		/// </summary>
		static KeyCode ArrowOf(string key)
		{
			if (key == "CookActionUp") return KeyCode.UpArrow;
			if (key == "CookActionDown") return KeyCode.DownArrow;
			if (key == "CookActionRight") return KeyCode.RightArrow;
			return KeyCode.LeftArrow;
		}

		/// <summary>Sound, dialogs, quest progress and the key bindings of the running game.</summary>
		static void BuildGameServices()
		{
			Single<AssetBundleRepository>();
			// Marks start-up instantiation as finished, so the services below run as in a game
			// already under way.
			Single<GameStartPrefabInstantiator>(g => Set(g, "finished", true));
			Single<SceneSequencer>();
			Single<OptionInfo>();
			// the sound effects' bundles, with the cook jingle
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), "assets/brimelin/audios/se/jinglecookstart.wav", AudioClip.Create("JingleCookStart", 1000, 1, 1000, false));
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/nonplayablese"), "assets/brimelin/audios/nonplayablese/none.wav", AudioClip.Create("None", 1000, 1, 1000, false));
			Single<SEPlayer>();
			// The dialogue manager gets a creator with a dialog prefab; tests that answer dialogs
			// swap in a prefab carrying AnsweredDialogue.
			Single<DialogueManager>(d => Set(d.gameObject.AddComponent<DialogueCreator>(), "dialoguePrefab", EngineHost.CreatePrefab("Dialog")));
			Quest main = Asset<Quest>("Main");
			QuestTask task = Asset<QuestTask>("CafeOpen");
			task.progress = 90000;
			main.list = new List<QuestTask> { task };
			// The main quest holds one task, set to progress 90000; the quest repositories read
			// this single quest.
			Single<QuestRepository>(r => Set(r, "quests", new List<Quest> { main }));
			Single<QuestConditionRepository>(r => Set(r, "questMain", main));
			Single<KeyBindConditionRepository>(r => Set(r, "initialized", true));
			// Arrow bindings for the four cook actions; ArrowOf must map the same names back to
			// these keys.
			cInput.SetKey("CookActionUp", "UpArrow");
			cInput.SetKey("CookActionRight", "RightArrow");
			cInput.SetKey("CookActionDown", "DownArrow");
			cInput.SetKey("CookActionLeft", "LeftArrow");
		}

		/// <summary>A recipe's food slots (the four slots, then the secret one when there are five).</summary>
		static MenuRecipeContentsFood ContentsFood(Transform parent, int count)
		{
			// Each slot i gets FoodReplacement value i, an image, and a frame; count is 4 for the
			// recipe book and 5 for the recipe list.
			MenuRecipeContentsFood contents = Part<MenuRecipeContentsFood>(parent, "Contents");
			FoodStruct[] slots = new FoodStruct[count];
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i] = Part<FoodStruct>(contents.transform, "Food" + i);
				Set(slots[i], "replacement", (RecipeItemInfo.FoodReplacement)i);
				Set(slots[i], "foodImage", slots[i].gameObject.AddComponent<Image>());
				Set(slots[i], "foodFlame", Part<Image>(slots[i].transform, "Frame"));
			}
			Set(contents, "foods", slots);
			return contents;
		}

		[Fact]
		public void CookingPlaysTheChartGradesThePressesAndPutsTheDishInTheInventory()
		{
			Kitchen k = BuildKitchen();
			BuildPantry(k, 5);
			BuildGameServices();
			BuildCookCounter(k);
			// The cook scene reads the recipe to cook from this parameter singleton, so it is set
			// before the scene is built.
			Single<CookActionParam>().CookRecipe = k.recipe;
			// the kitchen paused the game before the recipe list opened the cook scene
			Single<PauseManager>().Pause();
			EngineHost.Step();
			// chart lines: Unity key code, time in the music
			CookActionManager manager = BuildCookScene(k, "273,1.5\n275,2.5\n276,3.5\n274,4.5\n", 5.5f);
			// One frame lets the scene start its loading and the start jingle; the game itself
			// starts when the jingle hides.
			EngineHost.Step();

			// the start jingle plays, then the game starts; up on time (Excellent), right and left late (Nice), down never (Miss)
			PlayChart(manager, new Dictionary<int, float> { { 0, JustX }, { 1, JustX + 80f }, { 2, JustX + 80f } });
			NoExceptions();

			// 100 / 4 notes * (1 + 0.5 + 0.5) = 50% -> bonus 2
			Assert.Equal(2, CookActionParam.Instance.CookResult);
			// Exactly one dish reaches the inventory, and it is the recipe's last made dish.
			ItemDataDish cooked = Assert.Single(ItemInventory.Instance.DishList);
			Assert.Same(k.recipe, cooked.Dish.Recipe);
			// Dish rank is the recipe's rank 2 plus the timing bonus 2.
			Assert.Equal(2 + 2, cooked.Dish.Rank);
			Assert.Same(cooked.Dish, RecipeConditionRepository.Instance.Find(k.recipe).LastMadeDish);
			// the stock paid two sugar and a carrot
			Assert.Equal(3, ItemInventory.Instance.FindFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(k.sugar, k.addedValues[0]), 1), false).Count);
			Assert.Equal(4, ItemInventory.Instance.FindFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(k.carrot, k.addedValues[0]), 1), false).Count);
		}

		const string CookScene = "Assets/BRIMELIN/Scenes/Menu/CookAction.unity";
		const string CookEndScene = "Assets/BRIMELIN/Scenes/Menu/MenuCookEnd.unity";

		[Fact]
		public void ClosingTheCookResultResumesTheCafeMusicAndOpensTheCookEndMenuWhichCloses()
		{
			Kitchen k = BuildKitchen();
			BuildPantry(k, 5);
			BuildGameServices();
			// Dialogs made from this prefab can be answered directly by the test through
			// OnEnterButton.
			GameObject dialog = EngineHost.CreatePrefab("Dialog");
			dialog.AddComponent<AnsweredDialogue>();
			Set(DialogueManager.Instance.GetComponent<DialogueCreator>(), "dialoguePrefab", dialog);
			BuildCookCounter(k);
			Single<CookActionParam>().CookRecipe = k.recipe;
			Single<PauseManager>().Pause();
			Single<QuestExecuter>();
			// the cafe's music, and the weather and clock it follows each frame
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/bgm/bgmcafe"), "assets/brimelin/audios/bgm/bgmcafe.wav", AudioClip.Create("BgmCafe", 60000, 1, 1000, false));
			// The cafe music follows the game clock and weather each frame, so both exist before
			// the BGM starts.
			Single<GameTimer>().ResetGameTime(0, 12, 0, 0);
			Single<Weather>();
			Single<BGMPlayer>();
			Single<BGMManager>().StartAreaBGM(BGMManager.Area.kCafe);
			// Ninety frames give the cafe music time to load and start before the cook scene takes
			// over.
			EngineHost.Step(90);
			Assert.True(BGMPlayer.Instance.IsPlaying());
			CookEndMenuManager cookEnd = null;
			CookActionManager manager = null;
			// The scene callbacks build the scene's objects when the sequencer loads each path, so
			// manager and cookEnd stay null until then.
			EngineHost.RegisterScene(CookScene, scene =>
			{
				// A one-note chart with 2.5 s of music keeps the minigame short; the scene returns
				// to CookEndScene when done.
				CookActionManager cook = manager = BuildCookScene(k, "273,1.5\n", 2.5f);
				Set(cook, "CookEndScenePath", CookEndScene);
				Set(cook, "dialoguePrefab", dialog);
			});
			EngineHost.RegisterScene(CookEndScene, scene =>
			{
				cookEnd = Spawn<CookEndMenuManager>("CookEnd");
				Set(cookEnd, "cafeScenePath", "Assets/BRIMELIN/Scenes/Menu/CafeMenu.unity");
				Set(cookEnd, "menuScenePath", "Assets/BRIMELIN/Scenes/Menu/MainMenu.unity");
				Set(cookEnd, "textReference", new LocalizedTextReference(null, "#"));
			});
			// the recipe list's "cook" pauses the music and opens the cook scene
			BGMManager.Instance.PauseBGM();
			SceneSequencer.AddScene(CookScene);
			// Five frames let the sequencer load the cook scene, so manager is set before
			// PlayChart reads it.
			EngineHost.Step(5);
			PlayChart(manager, new Dictionary<int, float> { { 0, JustX } });
			EngineHost.Step(30);
			// The cafe music stays paused while the result dialog is shown.
			Assert.False(BGMPlayer.Instance.IsPlaying());

			// the result dialog's button
			DialogueBase result = DialogueManager.Instance.GetLastItemInList();
			Assert.NotNull(result);
			// Button 0 of the result dialog closes it; AnsweredDialogue removes it from the
			// manager before forwarding the press.
			result.OnEnterButton(0);
			EngineHost.Step(5);

			NoExceptions();
			Assert.True(BGMPlayer.Instance.IsPlaying());
			// Unity's == reports a destroyed object as null, so this checks that the cook scene
			// and its manager were unloaded.
			Assert.True(manager == null);
			Assert.NotNull(cookEnd);
			// to the cafe menu, to the main menu (room for a dish), close: the last one closes
			DialogueBase ask = DialogueManager.Instance.GetLastItemInList();
			Assert.NotNull(ask);
			ask.OnEnterButton(2);
			EngineHost.Step(5);

			NoExceptions();
			// The cook end menu was destroyed by closing, and the sequencer no longer reports an
			// overlay UI scene.
			Assert.True(cookEnd == null);
			Assert.False(SceneSequencer.Instance.IsOverlayUIScene);
		}

		[Fact]
		public void PressGapsWithinSixtyAreExcellentWithinHundredNiceBeyondMissAndScoreWeighsNiceHalf()
		{
			// Both evaluators are created alone, without the cook scene, so their thresholds are
			// checked directly.
			CookActionTimingEvaluator timing = Spawn<CookActionTimingEvaluator>();
			CookActionResultEvaluator result = Spawn<CookActionResultEvaluator>();

			// The boundaries are inclusive: a gap of 60 is still Excellent and 100 still Nice,
			// while 60.5 falls to Nice and 100.5 to Miss. IsSuccess draws its line at the same
			// 100.
			Assert.Equal(CookActionTimingEvaluator.Type.Excellent, timing.GetEvaluation(60f));
			Assert.Equal(CookActionTimingEvaluator.Type.Nice, timing.GetEvaluation(60.5f));
			Assert.Equal(CookActionTimingEvaluator.Type.Nice, timing.GetEvaluation(100f));
			Assert.Equal(CookActionTimingEvaluator.Type.Miss, timing.GetEvaluation(100.5f));
			Assert.True(timing.IsSuccess(100f));
			Assert.False(timing.IsSuccess(100.5f));
			// With 4 notes, 1 Excellent and 2 Nice: 100 / 4 × (1 + 2 × 0.5) = 50.
			Assert.Equal(50f, result.Evaluate(4, 1, 2));
		}

		[Fact]
		public void ARecipeCannotBeCookedWhenTheStockLacksAFoodstuffItUsesTwice()
		{
			Kitchen k = BuildKitchen();
			// A stock of 2 sugar exactly covers the stew's two sugar slots, so it starts out
			// cookable.
			BuildPantry(k, 2);
			Assert.True(CookingService.IsCookingForPlayer(k.recipe));

			// one sugar gone: the recipe uses sugar in two slots
			ItemInventory.Instance.RemoveFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(k.sugar, k.addedValues[0]), 1), false);

			// With 1 sugar left against 2 needed, the check fails even though sugar is in stock.
			Assert.False(CookingService.IsCookingForPlayer(k.recipe));
			NoExceptions();
		}

		[Fact]
		public void RecipesUnlockByStartListAndFragmentsSlotsByChefLevelAndHiddenFlavourByCookedCount()
		{
			Kitchen k = BuildKitchen();
			// Adds a level 2 entry needing 100 experience, so SetLevel(2) below has a level to
			// move to.
			k.chef.level.list.Add(new StaffStatusByLevel { level = 2, requirementExperiences = 100 });
			// This also changes the salad, which shares the slot array.
			k.recipe.slots[2].requirementChefLevel = 2;
			k.recipe.hiddenFlavorRequirementChefCookedCount = 3;
			BuildPantry(k, 5);
			RecipeConditionRepository recipes = RecipeConditionRepository.Instance;
			RecipeCondition stew = recipes.Find(k.recipe);
			RecipeCondition other = recipes.Find(k.failed);

			// Only the start list is available; the failed recipe, locked at first, is left out.
			Assert.Equal(new List<Recipe> { k.recipe, k.salad }, recipes.FindAvailableResipes());
			Assert.True(stew.AllFragmentUnlocked);
			// The failed recipe has no fragments at first; setting all RecipeCondition.BitNum of
			// them makes it fully unlocked.
			for (int i = 0; i < RecipeCondition.BitNum; i++)
			{
				Assert.False(other.FragmentUnlocked(i));
				other.SetFragment(i, true);
			}
			Assert.True(other.AllFragmentUnlocked);

			// At chef level 1, slot 1 (level 1) is open, slot 2 (level 2) is locked, and slot 3
			// (-1) is locked.
			Assert.True(stew.SlotUnlocked(1));
			Assert.False(stew.SlotUnlocked(2));
			Assert.False(stew.SlotUnlocked(3));
			StaffConditionRepository.Instance.GetChefCondition().SetLevel(2);
			Assert.True(stew.SlotUnlocked(2));

			// The hidden flavour opens at the third cooked count: 2 is not enough, and 2 + 1
			// reaches it.
			stew.AddChefCookedCount(2);
			Assert.False(stew.AvailableHiddenFlavor);
			stew.AddChefCookedCount(1);
			Assert.True(stew.AvailableHiddenFlavor);
			NoExceptions();
		}

		// ---- a recipe fragment picked up in the field ----

		/// <summary>The resident singletons of the common scene that a field action reads, with the player's key bindings.</summary>
		static void BuildField(Kitchen k)
		{
			// Stock of 0 each: field tests add any stock they need themselves.
			BuildPantry(k, 0);
			GameObject common = new GameObject("Common");
			common.AddComponent<OptionInfo>();
			// The field's key bindings: E for Action, Return for Decide, Backspace for Cancel, Z
			// for Sort, and the arrows for the cursor moves. Press(KeyCode.E) triggers field
			// actions, and Z cycles the menus' sort order.
			KeyBindings(
				new KeyBind { action = "Action", key = "E" }, new KeyBind { action = "Decide", key = "Return" }, new KeyBind { action = "Cancel", key = "Backspace" },
				new KeyBind { action = "Sort", key = "Z" }, new KeyBind { action = "MoveCursorUp", key = "UpArrow" }, new KeyBind { action = "MoveCursorDown", key = "DownArrow" },
				new KeyBind { action = "MoveCursorRight", key = "RightArrow" }, new KeyBind { action = "MoveCursorLeft", key = "LeftArrow" }
			);
			Single<GameStartPrefabInstantiator>(g => Set(g, "finished", true));
			Single<SceneSequencer>();
			GameObject dialog = EngineHost.CreatePrefab("Dialog");
			Single<DialogueManager>(d => Set(d.gameObject.AddComponent<DialogueCreator>(), "dialoguePrefab", dialog));
			QuestTask task = Asset<QuestTask>("Explore");
			task.progress = 90000;
			Quest main = Asset<Quest>("Main");
			main.list = new List<QuestTask> { task };
			Single<QuestRepository>(r => Set(r, "quests", new List<Quest> { main }));
			Single<QuestConditionRepository>(r => Set(r, "questMain", main));
			Single<HelpTipsConditionRepository>(r => Set(r, "tipsList", ScriptableObject.CreateInstance<HelpTipsList>()));
			Single<HelpTipsManager>();
			Single<PauseManager>();
			Single<GameTimer>();
			Single<DragonStatus>();
			PlayableCafeWorks cafeWorks = Single<PlayableCafeWorks>(w =>
			{
				// The tutorial is a non-public member read by reflection; its start and end task
				// are both set to the one quest task.
				object tutorial = typeof(PlayableCafeWorks).GetField("tutorial", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w);
				Set(tutorial, "startTask", task);
				Set(tutorial, "endTask", task);
			});
			GameObject conversation = new GameObject("ConversationSequencer");
			conversation.SetActive(false);
			// The conversation sequencer's FSM is set while the object is inactive, so it is
			// present when the sequencer wakes.
			Set(conversation.AddComponent<ConversationSequencer>(), "conversationSequencerFSM", conversation.AddComponent<PlayMakerFSM>());
			conversation.SetActive(true);
			GameObject panel = EngineHost.CreatePrefab("ActionLogPanel");
			panel.AddComponent<CanvasGroup>();
			ActionLogPanel logPanel = panel.AddComponent<ActionLogPanel>();
			Set(logPanel, "logText", new GameObject("Text").AddComponent<Text>());
			Set(logPanel, "panelImage", panel.AddComponent<Image>());
			Set(logPanel, "itemIcon", new GameObject("Icon").AddComponent<Image>());
			ActionLogSprite pieces = ScriptableObject.CreateInstance<ActionLogSprite>();
			// Four piece icons for the action log, one per recipe fragment; the recipe book test
			// shows four fragments.
			Set(pieces, "recipePieceIcons", new Sprite[4]);
			Single<ActionLogWindow>(w =>
			{
				Set(w, "ActionLogPanel", panel);
				Set(w, "actionLogSprite", pieces);
			});
			Single<SEPlayer>();
		}

		/// <summary>The player on the ground, with an event slot that plays the pick-up clip.</summary>
		static void BuildPlayer()
		{
			GameObject ground = new GameObject("Ground");
			// The box spans y from -1 to 0, so the ground's top is at y 0, where the player
			// stands.
			ground.layer = LayerMask.NameToLayer("Ground");
			BoxCollider box = ground.AddComponent<BoxCollider>();
			box.size = new Vector3(100f, 1f, 100f);
			box.center = new Vector3(0f, -0.5f, 0f);
			GameObject player = new GameObject("Player");
			player.tag = "Player";
			player.AddComponent<Rigidbody>();
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			// The capsule's centre is at y 1 with radius 0.3, close enough to the fragment trigger
			// at x 0.5 to overlap it.
			CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
			capsule.center = new Vector3(0f, 1f, 0f);
			capsule.radius = 0.3f;
			Animator animator = player.AddComponent<Animator>();
			// Three states: Grounded loops as the default; EventBaseClip0 and EventBaseClip1 are
			// the event slots that EventSlot switches to.
			RuntimeAnimatorController controller = new RuntimeAnimatorController("Player", new AnimationClip("Grounded", 1f, true), new AnimationClip("EventBaseClip0", 1f), new AnimationClip("EventBaseClip1", 1f));
			controller.SetDefaultState("Grounded");
			controller.AddStateBehaviour(null, new EventSlot());
			animator.runtimeAnimatorController = controller;
			AnimationList clips = ScriptableObject.CreateInstance<AnimationList>();
			// The changer plays these clips in the event slots; the pick-up clip lasts 0.5 s.
			clips.baseAnimations = new[] { new AnimationClip("Boy@Idle", 1f, true), new AnimationClip("Boy@PickUp", 0.5f) };
			Set(player.AddComponent<EventSceneAnimationChanger>(), "animationList", clips);
			new GameObject("LookAt").AddComponent<RootMotion.FinalIK.LookAtIK>().transform.SetParent(player.transform);
			player.AddComponent<RootMotion.FinalIK.FullBodyBipedIK>();
			player.AddComponent<RootMotion.FinalIK.GrounderFBBIK>();
			player.AddComponent<PlayerCharacterMovement>();
			player.AddComponent<PlayerController>();
		}

		/// <summary>Stands for the player's controller asset: while IsEvent the event slot ClipIndex plays, else locomotion.</summary>
		sealed class EventSlot : StateMachineBehaviour
		{
			public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				// Picks the event slot named by ClipIndex while IsEvent is set, and Grounded
				// otherwise. For example, IsEvent with ClipIndex 1 targets "EventBaseClip1"; the
				// controller has states only for indexes 0 and 1.
				string target = animator.GetBool("IsEvent") ? "EventBaseClip" + animator.GetInteger("ClipIndex") : "Grounded";
				// Only layer 0 switches, and only when it is not already in the target, so a
				// playing clip is not restarted every frame.
				if (layerIndex == 0 && !stateInfo.IsName(target))
				{
					animator.Play(target, 0, 0f);
				}
			}
		}

		[Fact]
		public void PickingUpARecipeFragmentInTheFieldUnlocksItsPieceOfTheRecipe()
		{
			Kitchen k = BuildKitchen();
			BuildField(k);
			BuildPlayer();
			GameObject guide = EngineHost.CreatePrefab("FieldActionGuide");
			guide.AddComponent<UIFollowTarget>();
			FieldActionGuideController guideController = guide.AddComponent<FieldActionGuideController>();
			Set(guideController, "horizontalLayoutGroup", guide.AddComponent<HorizontalLayoutGroup>());
			// The guide controller's image and two text parts, the texts each with a localized
			// setter.
			foreach (string part in new[] { "image", "keyNameText", "fieldActinNameText" })
			{
				GameObject child = new GameObject(part);
				child.transform.SetParent(guide.transform);
				if (part == "image")
				{
					Set(guideController, part, child.AddComponent<Image>());
					continue;
				}
				Set(guideController, part, child.AddComponent<Text>());
				child.AddComponent<LocalizedTextSetter>();
			}
			new GameObject("FieldActionGuideCanvas").AddComponent<CanvasScaler>();
			// The field action manager spawns this guide prefab for the point the player stands
			// at.
			Set(new GameObject("FieldActionPoints").AddComponent<FieldActionManager>(), "guidePrefab", guide);
			EngineHost.Step(10);
			RecipeCondition failed = RecipeConditionRepository.Instance.Find(k.failed);

			GameObject point = new GameObject("RecipeFragment");
			// The point's trigger sphere (Unity's default radius 0.5) at x 0.5 overlaps the player
			// at the origin.
			point.transform.position = new Vector3(0.5f, 0f, 0f);
			point.AddComponent<SphereCollider>().isTrigger = true;
			point.SetActive(false);
			RecipeFragmentSpawner fragment = point.AddComponent<RecipeFragmentSpawner>();
			Set(fragment, "recipe", k.failed);
			// Fragment 2 of the failed recipe; only that piece is expected to unlock.
			Set(fragment, "fragmentNo", 2);
			FieldActionPickUp pickUp = point.AddComponent<FieldActionPickUp>();
			point.AddComponent<FieldActionGuide>();
			point.SetActive(true);
			EngineHost.Step(10);

			// E is the Action binding from BuildField; it starts the pick-up.
			Press(KeyCode.E);
			// Forty frames cover the 0.5 s pick-up clip and the removal of the point.
			EngineHost.Step(40);

			NoExceptions();
			Assert.True(failed.FragmentUnlocked(2));
			Assert.False(failed.FragmentUnlocked(1));
			// The point object is destroyed after the pick-up; Unity's == reports it as null.
			Assert.True(point == null);
		}

		// ---- the cafe menu ----

		static RectTransform Cursor(Transform parent)
		{
			// The cursor prefab carries the look and its two faded layers, each with empty fade
			// data. The controller is added while the cursor is inactive, so the prefab is set
			// before it wakes.
			GameObject cursorPrefab = EngineHost.CreatePrefab("MenuCursor");
			MenuCursor look = cursorPrefab.AddComponent<MenuCursor>();
			Set(look, "cursor", cursorPrefab.AddComponent<Image>());
			foreach (string layer in new[] { "cursorOverlay", "cursorEffect" })
			{
				Image image = Part<Image>(cursorPrefab.transform, layer);
				Set(image.gameObject.AddComponent<GUIAnimationFade>(), "animationData", new GUIAnimationFade.GUIAnimationFadeData[0]);
				Set(look, layer, image);
			}
			RectTransform cursor = Part<RectTransform>(parent, "Cursor");
			cursor.gameObject.SetActive(false);
			Set(cursor.gameObject.AddComponent<MenuCursorController>(), "cursorPrefab", cursorPrefab);
			cursor.gameObject.SetActive(true);
			return cursor;
		}

		static MenuScrollBar ScrollBar(Transform parent)
		{
			MenuScrollBar scroll = Part<MenuScrollBar>(parent, "ScrollBar");
			// The scroll bar's start and end arrows and its bar, each with an image.
			foreach (string end in new[] { "start", "end", "bar" })
			{
				RectTransform arrow = Part<RectTransform>(scroll.transform, end);
				arrow.gameObject.AddComponent<Image>();
				Set(scroll, end, arrow);
			}
			return scroll;
		}

		/// <summary>A vertical list's frame: scroll bar, item parent and cursor, with its item prefab.</summary>
		static void ListFrame(Component list, GameObject itemPrefab)
		{
			// Sets the fields shared by the vertical lists under these names; every list passed
			// here must declare them.
			Set(list, "scrollBar", ScrollBar(list.transform));
			Set(list, "itemParent", Part<RectTransform>(list.transform, "Items"));
			Set(list, "cursor", Cursor(list.transform));
			Set(list, "cursorBack", Part<RectTransform>(list.transform, "CursorBack"));
			Set(list, "itemPrefab", itemPrefab);
		}

		static GameObject MenuDishPrefab(EvaluationToPoint evaluationToPoint)
		{
			GameObject go = EngineHost.CreatePrefab("CafeMenuItem");
			CafeMenuRecipeDetail detail = go.AddComponent<CafeMenuRecipeDetail>();
			Set(detail, "nameText", go.AddComponent<Text>());
			Set(detail, "image", go.AddComponent<Image>());
			Set(detail, "recipeRank", RankStars(go.transform));
			Set(detail, "cookTempertureText", Part<Text>(go.transform, "Temperature"));
			// RankStars is called once per field, so the workmanship and total evaluation each get
			// their own Rank child and points.
			Set(detail, "workmanship", RankStars(go.transform).GetComponentInChildren<MenuPointSetter>());
			Set(detail, "totalEvaluation", RankStars(go.transform).GetComponentInChildren<MenuPointSetter>());
			Set(detail, "evaluationToPoint", evaluationToPoint);
			Set(detail, "slightlyIcon", new GameObject("Slightly"));
			Set(detail, "shortageIcon", new GameObject("Shortage"));
			return go;
		}

		/// <summary>A review list's row: the customer's image, name, comment and stars, and the cursor's place.</summary>
		static GameObject ReviewPrefab()
		{
			GameObject review = EngineHost.CreatePrefab("Review");
			ReviewListElement reviewElement = review.AddComponent<ReviewListElement>();
			Set(reviewElement, "charaImage", review.AddComponent<Image>());
			Set(reviewElement, "dishImage", Part<Image>(review.transform, "Dish"));
			foreach (string text in new[] { "charaName", "comment", "orderDay" })
			{
				Set(reviewElement, text, Part<Text>(review.transform, text));
			}
			Set(reviewElement, "cursorParent", Part<RectTransform>(review.transform, "CursorParent"));
			Set(reviewElement, "pointSetter", RankStars(review.transform).GetComponentInChildren<MenuPointSetter>());
			Set(reviewElement, "scaleParent", Part<RectTransform>(review.transform, "Scale").gameObject);
			return review;
		}

		/// <summary>The main menu's cafe-menu page: the ten-slot list, its reviews, counter, chef comment and dialogs.</summary>
		static MainMenuCafeMenuManager BuildCafeMenuPage(GameObject dialog)
		{
			// The cafe menu page reads evaluations, recipe evaluations and the order history, so
			// those singletons exist before the page wakes.
			EvaluationList evaluations = OrderEvaluations(Asset<Evaluation>("None"));
			Single<RecipeEvaluator>();
			Single<OrderHistory>();

			GameObject page = new GameObject("CafeMenuPage");
			page.SetActive(false);
			MainMenuCafeMenuManager manager = page.AddComponent<MainMenuCafeMenuManager>();
			CafeMenuController controller = Part<CafeMenuController>(page.transform, "CafeMenu");
			EvaluationToPoint evaluationToPoint = controller.gameObject.AddComponent<EvaluationToPoint>();
			Set(evaluationToPoint, "evaluationList", evaluations);

			// The list and its slot prefab are set up while the list is inactive, then it is
			// activated.
			GameObject listObject = new GameObject("MenuList");
			listObject.SetActive(false);
			listObject.transform.SetParent(controller.transform);
			CafeMenuList list = listObject.AddComponent<CafeMenuList>();
			GameObject slot = EngineHost.CreatePrefab("CafeMenuSlot");
			CafeMenuElement element = slot.AddComponent<CafeMenuElement>();
			Set(element, "listItemPrefab", MenuDishPrefab(evaluationToPoint));
			// Each menu slot shows the dish prefab for a filled slot, or the add prefab for the
			// top add slot.
			Set(element, "emptyPrefab", EngineHost.CreatePrefab("CafeMenuAdd"));
			ListFrame(list, slot);
			listObject.SetActive(true);

			GameObject reviewObject = new GameObject("Reviews");
			reviewObject.SetActive(false);
			reviewObject.transform.SetParent(controller.transform);
			MenuReviewList reviews = reviewObject.AddComponent<MenuReviewList>();
			MenuSortText sort = Part<MenuSortText>(reviewObject.transform, "Sort");
			Set(sort, "sortText", sort.gameObject.AddComponent<Text>());
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.New });
			Set(reviews, "sortText", sort);
			Set(reviews, "evalToPoint", evaluationToPoint);
			ListFrame(reviews, ReviewPrefab());
			reviewObject.SetActive(true);

			MenuCommonCanvasSetter canvas = CommonCanvas(page.transform);
			Set(controller, "commonCanvas", canvas);
			Set(controller, "cafeMenuList", list);
			Set(controller, "reviewList", reviews);
			Set(controller, "cafeMenuCounter", Part<Text>(controller.transform, "Counter"));
			Set(controller, "dialogPrefab", dialog);
			MenuUseFoodsDetail useFoods = Part<MenuUseFoodsDetail>(controller.transform, "UseFoods");
			// The use-foods detail starts hidden.
			useFoods.gameObject.SetActive(false);
			Set(controller, "useFoodDetail", useFoods);
			// the chef's comment is shown only in some story ranges; none here
			Set(controller, "chefComment", Part<ProgressRangeHolder>(controller.transform, "ChefComment").gameObject);
			GameObject changerObject = new GameObject("Changer");
			changerObject.SetActive(false);
			changerObject.transform.SetParent(controller.transform);
			CafeMenuChanger changer = changerObject.AddComponent<CafeMenuChanger>();
			GameObject latestObject = new GameObject("LatestRecipes");
			latestObject.SetActive(false);
			latestObject.transform.SetParent(changerObject.transform);
			CafeMenuLatestRecipe latest = latestObject.AddComponent<CafeMenuLatestRecipe>();
			MenuSortText latestSort = Part<MenuSortText>(latestObject.transform, "Sort");
			Set(latestSort, "sortText", latestSort.gameObject.AddComponent<Text>());
			Set(latestSort, "sortOrder", new[] { MenuSortText.SortType.ID });
			Set(latest, "sortText", latestSort);
			Set(latest, "categoryChanger", DishTabs(latestObject.transform));
			// The latest-recipe list reuses the menu slot prefab, sorted by ID with one all-dishes
			// tab.
			ListFrame(latest, slot);
			Set(changer, "latestRecipe", latest);
			Set(changer, "headerUi", new GameObject("Header"));
			Set(changer, "cafeMenuList", list);
			Set(changer, "dialogPrefab", dialog);
			Set(controller, "cafeMenuChanger", changer);
			Set(manager, "cafeMenu", controller);
			return manager;
		}

		/// <summary>
		/// One frame with the key down, then one frame after release: each call advances two
		/// frames.
		/// </summary>
		static void Press(KeyCode key)
		{
			EngineInput.Press(key);
			EngineHost.Step();
			EngineInput.Release(key);
			EngineHost.Step();
		}

		/// <summary>The cafe menu page opened over a menu holding the salad, with the stew cooked last (each is its recipe's last dish).</summary>
		MainMenuCafeMenuManager OpenCafeMenuPage(out Kitchen k, out Dish salad, out Dish stew)
		{
			k = BuildKitchen();
			// One temperature asset is shared by the stew and the salad; the recipe book asserts
			// it shows as "#Hot".
			k.recipe.dishTemperature = k.salad.dishTemperature = Asset<DishTemperature>("Hot");
			BuildField(k);
			// Produced as the stew at rate 0.5, then renamed the salad by swapping its recipe, so
			// each recipe gets a distinct dish.
			Dish menuDish = salad = Produce(k, 0.5f, new ProducedFoodstuff(k.carrot, k.addedValues[0]));
			Set(salad, "recipe", k.salad);
			// The ten-slot menu holds only the salad, in slot 0.
			Single<CafeMenu>(m => Set(m, "dishs", new Dish[] { menuDish, null, null, null, null, null, null, null, null, null }));
			stew = Produce(k, 1f, new ProducedFoodstuff(k.sugar, k.addedValues[0]));
			// Each recipe's last made dish is the one the changer offers for the menu; the stew is
			// not on the menu yet.
			RecipeConditionRepository.Instance.Find(k.recipe).LastMadeDish = stew;
			RecipeConditionRepository.Instance.Find(k.salad).LastMadeDish = salad;
			GameObject dialog = EngineHost.CreatePrefab("Dialog");
			dialog.AddComponent<AnsweredDialogue>();
			MainMenuCafeMenuManager page = BuildCafeMenuPage(dialog);
			// One frame with the page inactive, then activation and one more frame, so the page
			// opens after its builders' fields are in place.
			EngineHost.Step();
			page.gameObject.SetActive(true);
			EngineHost.Step();
			return page;
		}

		[Fact]
		public void TheLastCookedDishIsAddedOnTopOfTheCafeMenuAndARemovalAfterConfirmingClosesUpTheMenu()
		{
			Kitchen k;
			Dish salad, stew;
			MainMenuCafeMenuManager page = OpenCafeMenuPage(out k, out salad, out stew);

			// the top slot adds: the latest dishes not on the menu yet are offered, and one is taken
			Press(KeyCode.Return);
			CafeMenuChanger changer = page.GetComponentInChildren<CafeMenuChanger>(true);
			if (changer.gameObject.activeSelf)
			{
				// (the engine stand-in lets the just-opened changer read the same press; Unity may leave it for the next one)
				Press(KeyCode.Return);
			}
			Assert.False(changer.gameObject.activeSelf);
			// The taken stew goes on top, and the salad moves down to slot 1.
			Assert.Same(stew, CafeMenu.Instance[0]);
			Assert.Same(salad, CafeMenu.Instance[1]);

			// one down is the stew; Sort asks to remove it, and "yes" does
			Press(KeyCode.DownArrow);
			Press(KeyCode.Z);
			DialogueBase asked = DialogueManager.Instance.GetLastItemInList();
			Assert.NotNull(asked);
			// Button 0 is yes; removing the stew closes up the menu, so the salad returns to slot
			// 0.
			asked.OnEnterButton(0);
			EngineHost.Step();

			NoExceptions();
			Assert.Same(salad, CafeMenu.Instance[0]);
			Assert.Null(CafeMenu.Instance[1]);
		}

		// ---- the recipe book ----

		static MenuPointSetter Unvalued(Transform parent)
		{
			// A rank's points with an unvalued text, shown when a recipe has no evaluation yet.
			MenuPointSetter points = RankStars(parent).GetComponentInChildren<MenuPointSetter>(true);
			Set(points, "unvalueText", Part<Text>(points.transform, "Unvalued"));
			return points;
		}

		/// <summary>The main menu's recipe page: the recipe list, the repaired recipe's detail, the pieces of an unrepaired one.</summary>
		static MainMenuRecipeManager BuildRecipeBook()
		{
			GameObject page = new GameObject("RecipeBook");
			page.SetActive(false);
			MainMenuRecipeManager manager = page.AddComponent<MainMenuRecipeManager>();
			// The page reads its names from the "game/recipe" text path; with the "#" reference
			// the asserted names come out as "#" plus the asset name.
			LocalizedTextPath names = ScriptableObject.CreateInstance<LocalizedTextPath>();
			names.Path = "game/recipe";
			page.AddComponent<LocalizedText>().TextPath = names;
			Set(manager, "textReference", new LocalizedTextReference(null, "#"));
			MenuCommonCanvasSetter canvas = CommonCanvas(page.transform);
			Set(manager, "commonCanvas", canvas);
			Set(manager, "recipeListObj", new GameObject("RecipeList"));
			MenuSortText sort = Part<MenuSortText>(page.transform, "Sort");
			Set(sort, "sortText", sort.gameObject.AddComponent<Text>());
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.ID });
			Set(manager, "sortText", sort);

			GameObject item = RecipeItem();
			MenuRecipePieceViewer viewer = item.AddComponent<MenuRecipePieceViewer>();
			GameObject pieceParent = new GameObject("Pieces");
			pieceParent.transform.SetParent(item.transform);
			Set(viewer, "parent", pieceParent);
			// One piece image per fragment bit; the viewer enables those found.
			Image[] pieceImages = new Image[RecipeCondition.BitNum];
			for (int i = 0; i < pieceImages.Length; i++)
			{
				pieceImages[i] = Part<Image>(pieceParent.transform, "Piece" + i);
			}
			Set(viewer, "pieces", pieceImages);
			ListFrame(manager, item);

			MenuRecipeDetail detail = RecipeDetail(page.transform, "Detail");
			Set(detail, "workmanship", Unvalued(detail.transform));
			Set(detail, "totalEvaluation", Unvalued(detail.transform));
			Set(manager, "recipeInfoFlame", detail);
			MenuSingleWordMemo memo = Part<MenuSingleWordMemo>(page.transform, "Memo");
			Set(memo, "textReference", new LocalizedTextReference(null, "#"));
			Set(memo, "singleWordText", memo.gameObject.AddComponent<Text>());
			Set(manager, "recipeMemo", memo);

			// The unrepaired recipe's pane: its name, found-piece count, one view per fragment
			// bit, and the shared memo.
			MenuRecipePieceFlame pieces = Part<MenuRecipePieceFlame>(page.transform, "PieceFrame");
			Set(pieces, "recipeNameText", Part<Text>(pieces.transform, "Name"));
			Set(pieces, "pieceCountText", Part<Text>(pieces.transform, "Count"));
			MenuRecipePiece[] pieceViews = new MenuRecipePiece[RecipeCondition.BitNum];
			for (int i = 0; i < pieceViews.Length; i++)
			{
				pieceViews[i] = Part<MenuRecipePiece>(pieces.transform, "Piece" + i);
				Set(pieceViews[i], "icon", pieceViews[i].gameObject.AddComponent<Image>());
				Set(pieceViews[i], "flame", Part<Image>(pieceViews[i].transform, "Frame"));
				Set(pieceViews[i], "nameText", Part<Text>(pieceViews[i].transform, "Name"));
				Set(pieceViews[i], "getIconObj", new GameObject("Got"));
			}
			Set(pieces, "pieces", pieceViews);
			Set(pieces, "pieceIcons", new Sprite[RecipeCondition.BitNum]);
			Set(pieces, "recipeMemo", memo);
			Set(pieces, "textReference", new LocalizedTextReference(null, "#"));
			Set(manager, "pieceFlame", pieces);
			MenuUseFoodsDetail useFoods = Part<MenuUseFoodsDetail>(page.transform, "UseFoods");
			useFoods.gameObject.SetActive(false);
			Set(manager, "useFoodDetail", useFoods);
			// Four food slots here, without the fifth slot the recipe list uses.
			MenuRecipeContentsFood contents = ContentsFood(page.transform, 4);
			Set(manager, "contentsFood", contents);
			return manager;
		}

		[Fact]
		public void TheRecipeBookShowsTheFoundPiecesOfAnUnrepairedRecipeAndARepairedRecipesDetail()
		{
			Kitchen k = BuildKitchen();
			k.recipe.dishTemperature = k.salad.dishTemperature = Asset<DishTemperature>("Hot");
			// a recipe not in the start list, two of its pieces found
			k.failed.cookable = true;
			k.failed.slots = k.recipe.slots;
			BuildField(k);
			RecipeCondition torn = RecipeConditionRepository.Instance.Find(k.failed);
			// Fragments 0 and 2 are found, which the piece viewer is expected to show as on, off,
			// on, off.
			torn.SetFragment(0, true);
			torn.SetFragment(2, true);
			MainMenuRecipeManager book = BuildRecipeBook();
			EngineHost.Step();

			book.gameObject.SetActive(true);
			EngineHost.Step();

			NoExceptions();
			MenuRecipeDetail detail = book.GetComponentInChildren<MenuRecipeDetail>(true);
			MenuRecipePieceFlame pieces = book.GetComponentInChildren<MenuRecipePieceFlame>(true);
			// itemParent belongs to the generic list base, so it is read by reflection from that
			// type.
			Transform items = ((Transform)typeof(ItemListVertical<MenuItemElement>).GetField("itemParent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(book));
			MenuItemElement[] elements = items.GetComponentsInChildren<MenuItemElement>();
			// Sorted by ID, the book lists Failed, Salad, Stew, not the repository's order of
			// stew, salad, failed.
			Assert.Equal(new[] { "#Failed", "#Salad", "#Stew" }, Array.ConvertAll(elements, element => element.NameText.text));
			Image[] found = (Image[])typeof(MenuRecipePieceViewer).GetField("pieces", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(elements[0].GetComponent<MenuRecipePieceViewer>());
			Assert.Equal(new[] { true, false, true, false }, Array.ConvertAll(found, image => image.enabled));
			// The first row is unrepaired, so the pieces pane shows in place of the detail.
			Assert.False(detail.gameObject.activeSelf);
			Assert.True(pieces.gameObject.activeSelf);
			Assert.Equal("#Failed", ((Text)typeof(MenuRecipePieceFlame).GetField("recipeNameText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pieces)).text);

			// one down: the repaired salad, its detail instead of the pieces
			Press(KeyCode.DownArrow);

			NoExceptions();
			// The salad is repaired, so its detail replaces the pieces pane.
			Assert.True(detail.gameObject.activeSelf);
			Assert.False(pieces.gameObject.activeSelf);
			Assert.Equal("#Salad", ((Text)typeof(MenuRecipeDetail).GetField("nameText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(detail)).text);
			Assert.Equal("#Hot", ((Text)typeof(MenuRecipeDetail).GetField("cookTempertureText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(detail)).text);
		}

		[Fact]
		public void ReplacingAMenuDishAsksFirstAndOnlyYesPutsTheNewDishInItsSlot()
		{
			Kitchen k;
			Dish salad, stew;
			MainMenuCafeMenuManager page = OpenCafeMenuPage(out k, out salad, out stew);
			CafeMenuChanger changer = page.GetComponentInChildren<CafeMenuChanger>(true);

			// one down is the salad's slot: the changer offers the stew; taking it asks first, "no" keeps the salad
			Press(KeyCode.DownArrow);
			Press(KeyCode.Return);
			Assert.True(changer.gameObject.activeSelf);
			if (DialogueManager.Instance.GetLastItemInList() == null)
			{
				// (the engine stand-in lets the just-opened changer read the same press; Unity may leave it for the next one)
				Press(KeyCode.Return);
			}
			DialogueBase asked = DialogueManager.Instance.GetLastItemInList();
			Assert.NotNull(asked);
			// Button 1 is no: the salad stays, and the changer stays open for another pick.
			asked.OnEnterButton(1);
			EngineHost.Step();
			Assert.Same(salad, CafeMenu.Instance[0]);
			Assert.True(changer.gameObject.activeSelf);

			// Return asks again; answering yes puts the stew into the salad's slot and closes the
			// changer.
			Press(KeyCode.Return);
			DialogueManager.Instance.GetLastItemInList().OnEnterButton(0);
			EngineHost.Step();

			NoExceptions();
			Assert.False(changer.gameObject.activeSelf);
			Assert.Same(stew, CafeMenu.Instance[0]);
			Assert.Null(CafeMenu.Instance[1]);
		}

		// ---- the reviews of a menu dish ----

		[Fact]
		public void TheReviewsOfTheSelectedMenuDishShowEachPastOrdersEvaluationInTurn()
		{
			Kitchen k = BuildKitchen();
			k.recipe.dishTemperature = k.salad.dishTemperature = Asset<DishTemperature>("Hot");
			BuildField(k);
			// The salad is produced as the stew and then given the salad recipe, as in
			// OpenCafeMenuPage.
			Dish salad = Produce(k, 0.5f, new ProducedFoodstuff(k.carrot, k.addedValues[0]));
			Set(salad, "recipe", k.salad);
			Dish stew = Produce(k, 1f, new ProducedFoodstuff(k.sugar, k.addedValues[0]));
			Single<CafeMenu>(m => Set(m, "dishs", new Dish[] { salad, stew, null, null, null, null, null, null, null, null }));
			GameObject dialog = EngineHost.CreatePrefab("Dialog");
			dialog.AddComponent<AnsweredDialogue>();
			MainMenuCafeMenuManager page = BuildCafeMenuPage(dialog);
			Evaluation none = Asset<Evaluation>("None");
			Evaluation fair = Asset<Evaluation>("Fair");
			Evaluation good = Asset<Evaluation>("Good");
			EvaluationToPoint evaluationToPoint = page.GetComponentInChildren<EvaluationToPoint>(true);
			// Evaluations in order none, fair, good; the asserts below show that index as the
			// number of stars lit.
			Set(evaluationToPoint, "evaluationList", List<EvaluationList, Evaluation>(none, fair, good));
			Character guest = Asset<Character>("Guest");
			guest.customerType = Asset<CustomerType>("Regular");
			Single<CharacterRepository>(r =>
			{
				Set(r, "characterList", List<CharacterList, Character>(guest));
				Set(r, "defaultCharacter", guest);
			});
			Single<ConversationParameter>();
			// Three orders: stew good, salad fair, stew fair. Only the stew's two orders belong to
			// its reviews.
			foreach (var eaten in new[] { Tuple.Create(stew, good), Tuple.Create(salad, fair), Tuple.Create(stew, fair) })
			{
				Order order = new Order();
				order.customer = guest;
				order.ateDish = eaten.Item1;
				order.result = Order.OrderResult.AteDish;
				order.evaluation = eaten.Item2;
				OrderHistory.Instance.Add(order);
			}

			// the page's review panel: an icon per order, and the stars of the one under the cursor
			GameObject panel = new GameObject("Reviews");
			panel.SetActive(false);
			CafeMenuReviewManager reviews = panel.AddComponent<CafeMenuReviewManager>();
			CafeMenuController controller = page.GetComponentInChildren<CafeMenuController>(true);
			// The review panel shares the page's canvas and menu list, so it reads the dish the
			// list has selected.
			Set(reviews, "commonCanvas", page.GetComponentInChildren<MenuCommonCanvasSetter>(true));
			Set(reviews, "cafeMenuList", controller.GetComponentInChildren<CafeMenuList>(true));
			CafeMenuReviewIcons icons = Part<CafeMenuReviewIcons>(panel.transform, "Icons");
			Set(icons, "cursor", Part<RectTransform>(icons.transform, "Cursor"));
			Set(icons, "parent", Part<RectTransform>(icons.transform, "Parent"));
			Set(icons, "iconMask", Part<RectTransform>(icons.transform, "Mask"));
			GameObject icon = EngineHost.CreatePrefab("ReviewIcon");
			icon.AddComponent<Image>();
			Set(icons, "iconPrefab", icon);
			Set(reviews, "reviweIcons", icons);
			CafeMenuPersonalEvaluation stars = Part<CafeMenuPersonalEvaluation>(panel.transform, "Stars");
			MenuPointSetter points = RankStars(stars.transform).GetComponentInChildren<MenuPointSetter>(true);
			Set(stars, "pointSetter", points);
			Set(stars, "textEvaluation", Part<Text>(stars.transform, "Text"));
			Set(stars, "evaluationToPoint", evaluationToPoint);
			Set(reviews, "personalEvaluation", stars);
			EngineHost.Step();
			page.gameObject.SetActive(true);
			EngineHost.Step();
			// the stew's slot (under the add slot and the salad)
			Press(KeyCode.DownArrow);
			Press(KeyCode.DownArrow);
			Assert.Same(stew, controller.GetComponentInChildren<CafeMenuList>(true).GetSelectedDish());
			// the page's review list: the stew's two orders, by customer
			ReviewListElement[] listed = controller.GetComponentInChildren<MenuReviewList>(true).GetComponentsInChildren<ReviewListElement>();
			Assert.Equal(new[] { "#Guest", "#Guest" }, Array.ConvertAll(listed, element => element.CharaName.text));

			// the review button
			reviews.Initialize();
			EngineHost.Step();

			NoExceptions();
			Transform iconParent = (Transform)typeof(CafeMenuReviewIcons).GetField("parent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(icons);
			Assert.Equal(2, iconParent.childCount);
			// The first order was good, so 2 stars are lit; right moves to the fair order (1
			// star), and right again wraps back to the first (2 stars).
			Assert.Equal(2, Array.FindAll(points.PointUIs, image => image.enabled).Length);
			Press(KeyCode.RightArrow);
			Assert.Single(Array.FindAll(points.PointUIs, image => image.enabled));
			Press(KeyCode.RightArrow);
			Assert.Equal(2, Array.FindAll(points.PointUIs, image => image.enabled).Length);
			NoExceptions();
		}

		[Fact]
		public void TheReviewSceneListsTheOrderHistoryAndTheCursorAndSortMoveThroughItsRows()
		{
			Kitchen k = BuildKitchen();
			k.recipe.dishTemperature = k.salad.dishTemperature = Asset<DishTemperature>("Hot");
			BuildField(k);
			// The order evaluations list; both orders below use its first entry.
			EvaluationList evaluations = OrderEvaluations(Asset<Evaluation>("None"));
			Single<RecipeEvaluator>();
			Single<OrderHistory>();
			Single<ConversationParameter>();
			Character guest = Asset<Character>("Guest");
			guest.customerType = Asset<CustomerType>("Regular");
			Character mia = Asset<Character>("Mia");
			mia.customerType = guest.customerType;
			Single<CharacterRepository>(r =>
			{
				Set(r, "characterList", List<CharacterList, Character>(guest, mia));
				Set(r, "defaultCharacter", guest);
			});
			Dish stew = Produce(k, 1f, new ProducedFoodstuff(k.sugar, k.addedValues[0]));
			Dish salad = Produce(k, 0.5f, new ProducedFoodstuff(k.carrot, k.addedValues[0]));
			Set(salad, "recipe", k.salad);
			Single<CafeMenu>(m => Set(m, "dishs", new Dish[] { stew, salad, null, null, null, null, null, null, null, null }));
			// Guest ate the stew, then Mia ate the salad; the scene lists the rows in that order
			// under the Old sort.
			foreach (var eaten in new[] { Tuple.Create(guest, stew), Tuple.Create(mia, salad) })
			{
				Order order = new Order();
				order.customer = eaten.Item1;
				order.ateDish = eaten.Item2;
				order.result = Order.OrderResult.AteDish;
				order.evaluation = evaluations.list[0];
				OrderHistory.Instance.Add(order);
			}

			// the review scene: the review list, the reviewed dish's detail, the header
			GameObject scene = new GameObject("Review");
			scene.SetActive(false);
			MenuReviewListManager manager = scene.AddComponent<MenuReviewListManager>();
			Set(manager, "textReference", new LocalizedTextReference(null, "#"));
			MenuCommonCanvasSetter canvas = CommonCanvas(scene.transform);
			Set(manager, "commonCanvas", canvas);
			EvaluationToPoint evaluationToPoint = scene.AddComponent<EvaluationToPoint>();
			Set(evaluationToPoint, "evaluationList", evaluations);
			MenuReviewList reviews = Part<MenuReviewList>(scene.transform, "Reviews");
			MenuSortText sort = Part<MenuSortText>(reviews.transform, "Sort");
			Set(sort, "sortText", sort.gameObject.AddComponent<Text>());
			// Z cycles through these sort orders: Old first, then New.
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.Old, MenuSortText.SortType.New });
			Set(reviews, "sortText", sort);
			Set(reviews, "evalToPoint", evaluationToPoint);
			ListFrame(reviews, ReviewPrefab());
			Set(manager, "reviewList", reviews);
			// A copy of the dish prefab under the scene is the reviewed dish's detail.
			GameObject detail = UnityEngine.Object.Instantiate(MenuDishPrefab(evaluationToPoint), scene.transform);
			Set(manager, "recipeDetail", detail.GetComponent<CafeMenuRecipeDetail>());
			Set(manager, "orderDishHeader", new GameObject("Header"));
			Set(manager, "commentCount", Part<Text>(scene.transform, "Count"));
			// nameText is declared on the MenuRecipeDetail base, so it is read through that type.
			Text dishName = (Text)typeof(MenuRecipeDetail).GetField("nameText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(detail.GetComponent<CafeMenuRecipeDetail>());
			scene.SetActive(true);
			EngineHost.Step();

			// a row per order of the history, oldest first; the cursor on the first row shows its dish
			// (a dish is named by its added value here: the stew's 5, the salad's 2)
			NoExceptions();
			Func<string[]> rows = () => Array.ConvertAll(reviews.GetComponentsInChildren<ReviewListElement>(), element => element.CharaName.text);
			Assert.Equal(new[] { "#Guest", "#Mia" }, rows());
			Assert.Equal("#DishAdded5", dishName.text);

			Press(KeyCode.DownArrow);

			// The cursor moved to Mia's row, and the detail now shows the salad's added value.
			Assert.Equal("#Mia", reviews.GetCurrentElement().CharaName.text);
			Assert.Equal("#DishAdded2", dishName.text);

			// newest first: the rows turn over and the cursor's second row is the stew's order
			Press(KeyCode.Z);

			NoExceptions();
			Assert.Equal(new[] { "#Mia", "#Guest" }, rows());
			// After the sort the cursor stays on the second row, which now holds the guest's stew
			// order.
			Assert.Equal("#Guest", reviews.GetCurrentElement().CharaName.text);
			Assert.Equal("#DishAdded5", dishName.text);
		}

		// ---- throw away a carried dish ----

		/// <summary>Stands for the dialog prefab: the test answers it as the player picks a button.</summary>
		sealed class AnsweredDialogue : DialogueBase
		{
			public override void OnEnterButton(int index)
			{
				// Removing the dialog before forwarding the press means any dialog the press opens
				// becomes the manager's last item, which the tests read next.
				SingletonMonoBehaviour<DialogueManager>.Instance.RemoveDialogue(this);
				this.dialogueElement.OnEnterButton(index);
			}
		}

		/// <summary>A menu's support window: the selected item's icon, texts and rank stars.</summary>
		static SupportWindowSetter SupportWindow(Transform parent)
		{
			// The support window's three images and three texts, its recipe rank stars, and a food
			// rank with its own points.
			SupportWindowSetter window = Part<SupportWindowSetter>(parent, "Window");
			foreach (string image in new[] { "image", "flavorFlame", "backFlame" })
			{
				Set(window, image, Part<Image>(window.transform, image));
			}
			foreach (string text in new[] { "flavorText", "mainText", "subText" })
			{
				Set(window, text, Part<Text>(window.transform, text));
			}
			Set(window, "recipeRank", RankStars(window.transform));
			MenuFoodRankSetter foodRank = Part<MenuFoodRankSetter>(window.transform, "FoodRank");
			Set(foodRank, "pointSetter", RankStars(foodRank.transform).GetComponentInChildren<MenuPointSetter>(true));
			Set(window, "foodRank", foodRank);
			return window;
		}

		/// <summary>
		/// A rank with ten star images under its Points; each call adds a new Rank child to parent.
		/// </summary>
		static MenuRecipeRankSetter RankStars(Transform parent)
		{
			MenuRecipeRankSetter rank = Part<MenuRecipeRankSetter>(parent, "Rank");
			MenuPointSetter points = Part<MenuPointSetter>(rank.transform, "Points");
			Image[] stars = new Image[10];
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i] = Part<Image>(points.transform, "Star" + i);
			}
			Set(points, "pointUIs", stars);
			Set(points, "parent", points.gameObject.AddComponent<RectTransform>());
			Set(rank, "pointSetter", points);
			return rank;
		}

		/// <summary>The dish-type tabs of a menu page, with the one "all dishes" tab.</summary>
		static MenuCategoryChanger DishTabs(Transform parent)
		{
			GameObject tabs = new GameObject("Tabs");
			tabs.SetActive(false);
			MenuTabIconFilter tabIcon = tabs.AddComponent<MenuTabIconFilter>();
			GameObject icon = EngineHost.CreatePrefab("TabIcon");
			icon.AddComponent<Image>();
			Set(tabIcon, "iconPrefab", icon);
			Set(tabIcon, "headerText", Part<Text>(tabs.transform, "Header"));
			MenuTabIconInfoList icons = ScriptableObject.CreateInstance<MenuTabIconInfoList>();
			// One tab icon, the all-dishes one; the null dish type stands for that tab.
			Set(icons, "iconsInfo", new[] { new MenuTabIconInfo { id = "MenuTabIcon_All" } });
			Set(tabIcon, "iconsData", icons);
			tabs.SetActive(true);
			MenuCategoryChanger changer = Part<MenuCategoryChanger>(parent, "Category");
			MenuTabCategoryList categories = ScriptableObject.CreateInstance<MenuTabCategoryList>();
			Set(categories, "dishTypeList", new DishType[] { null });
			Set(changer, "tabIcon", tabIcon);
			Set(changer, "categoryList", categories);
			return changer;
		}

		/// <summary>A menu scene's common frame: icon, titles and the controller navigation bar.</summary>
		static MenuCommonCanvasSetter CommonCanvas(Transform parent)
		{
			// Menu icon, two localized titles and the controller navigation changer.
			MenuCommonCanvasSetter canvas = Part<MenuCommonCanvasSetter>(parent, "CommonCanvas");
			Set(canvas, "menuIcon", Part<Image>(canvas.transform, "MenuIcon"));
			Set(canvas, "mainTitle", Part<LocalizedTextSetter>(canvas.transform, "MainTitle"));
			Set(canvas, "subTitle", Part<LocalizedTextSetter>(canvas.transform, "SubTitle"));
			Set(canvas, "inputUIChanger", Part<ControllerUIChanger>(canvas.transform, "Navi"));
			return canvas;
		}

		/// <summary>A recipe list's row: the name, picture and tag.</summary>
		static GameObject RecipeItem()
		{
			GameObject item = EngineHost.CreatePrefab("RecipeItem");
			MenuItemElement element = item.AddComponent<MenuItemElement>();
			Set(element, "textReference", new LocalizedTextReference(null, "#"));
			Set(element, "nameText", Part<Text>(item.transform, "Name"));
			Set(element, "image", item.AddComponent<Image>());
			Set(element, "tagText", Part<Text>(item.transform, "Tag"));
			Set(element, "tagImage", Part<Image>(item.transform, "TagImage"));
			// Four tag sprites for the row's tag image.
			Set(element, "tagSprites", new Sprite[4]);
			return item;
		}

		/// <summary>A recipe's detail pane: name, picture, rank, temperature and the fixed foods.</summary>
		static MenuRecipeDetail RecipeDetail(Transform parent, string name)
		{
			MenuRecipeDetail detail = Part<MenuRecipeDetail>(parent, name);
			Set(detail, "textReference", new LocalizedTextReference(null, "#"));
			Set(detail, "nameText", Part<Text>(detail.transform, "Name"));
			Set(detail, "image", Part<Image>(detail.transform, "Image"));
			Set(detail, "recipeRank", RankStars(detail.transform));
			Set(detail, "cookTempertureText", Part<Text>(detail.transform, "Temperature"));
			Set(detail, "fixedFoodText", Part<Text>(detail.transform, "FixedFood"));
			// Four fixed-food icons, one per recipe slot.
			Set(detail, "fixedFoodIcons", new[] { Part<Image>(detail.transform, "Food0"), Part<Image>(detail.transform, "Food1"), Part<Image>(detail.transform, "Food2"), Part<Image>(detail.transform, "Food3") });
			return detail;
		}

		/// <summary>The main menu's dish page: the carried-dish grid, its detail window, the category tabs and the common canvas.</summary>
		static MainMenuCookingListManager BuildDishMenu()
		{
			GameObject page = new GameObject("CookingList");
			page.SetActive(false);
			MainMenuCookingListManager manager = page.AddComponent<MainMenuCookingListManager>();

			MenuCommonCanvasSetter canvas = CommonCanvas(page.transform);
			Set(manager, "commonCanvas", canvas);
			Set(manager, "menuCookingObj", new GameObject("CookingObj"));

			MenuPlayerDishList list = Part<MenuPlayerDishList>(page.transform, "DishList");
			Set(list, "parent", Part<RectTransform>(list.transform, "Grid"));
			GameObject element = EngineHost.CreatePrefab("DishElement");
			ItemListElement itemElement = element.AddComponent<ItemListElement>();
			Set(itemElement, "numText", Part<Text>(element.transform, "Num"));
			Set(itemElement, "image", element.AddComponent<Image>());
			Set(list, "itemElementPrefab", element);
			MenuScrollBar scroll = Part<MenuScrollBar>(list.transform, "ScrollBar");
			foreach (string end in new[] { "start", "end", "bar" })
			{
				RectTransform arrow = Part<RectTransform>(scroll.transform, end);
				arrow.gameObject.AddComponent<Image>();
				Set(scroll, end, arrow);
			}
			Set(list, "scrollbar", scroll);
			Set(list, "cursor", Part<RectTransform>(list.transform, "Cursor"));
			Set(list, "cursorBackGround", Part<RectTransform>(list.transform, "CursorBack"));
			Set(list, "windowSetter", SupportWindow(list.transform));
			MenuSortText sort = Part<MenuSortText>(list.transform, "Sort");
			Set(sort, "sortText", sort.gameObject.AddComponent<Text>());
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.ID });
			Set(list, "sortText", sort);
			Set(manager, "playerDishList", list);

			Set(manager, "categoryChanger", DishTabs(page.transform));
			// Each action's progress ranges; the throw test sets the give range so that giving is
			// held back.
			Set(manager, "throwDisableRange", Part<ProgressRangeHolder>(page.transform, "ThrowRange"));
			Set(manager, "giveDishDisableRange", Part<ProgressRangeHolder>(page.transform, "GiveRange"));
			return manager;
		}

		[Fact]
		public void ThrowingAwayACarriedDishFromTheMainMenuRemovesItFromTheInventory()
		{
			Kitchen k = BuildKitchen();
			BuildField(k);
			GameObject dialog = EngineHost.CreatePrefab("Dialog");
			dialog.AddComponent<AnsweredDialogue>();
			Set(DialogueManager.Instance.GetComponent<DialogueCreator>(), "dialoguePrefab", dialog);
			Dish stew = Produce(k, 1f, new ProducedFoodstuff(k.sugar, k.addedValues[0]));
			Dish salad = Produce(k, 0.5f, new ProducedFoodstuff(k.carrot, k.addedValues[0]));
			// One stew and one salad, each a count of 1.
			ItemInventory.Instance.AddDish(new ItemDataDish(stew, 1));
			ItemInventory.Instance.AddDish(new ItemDataDish(salad, 1));
			MainMenuCookingListManager menu = BuildDishMenu();
			EngineHost.Step();

			menu.gameObject.SetActive(true);
			EngineHost.Step();
			// Return on the first dish opens its action dialog; button 1 is throw away.
			Press(KeyCode.Return);
			// the dialog offers "give to the dragon" and "throw away"
			DialogueBase asked = DialogueManager.Instance.GetLastItemInList();
			Assert.NotNull(asked);
			asked.OnEnterButton(1);
			EngineHost.Step();

			NoExceptions();
			// The dish is gone both from the inventory and from the page's list.
			Assert.Single(ItemInventory.Instance.DishList);
			Assert.Single(menu.GetComponentInChildren<MenuPlayerDishList>().ItemInfoList);

			// with giving held back by the progress, "throw away" is the only (first) button
			menu.transform.Find("GiveRange").GetComponent<ProgressRangeHolder>().ranges = new[] { new ProgressRange { overProgress = 0, underProgress = int.MaxValue } };
			Press(KeyCode.Return);
			DialogueBase throwOnly = DialogueManager.Instance.GetLastItemInList();
			// A new dialog opens with throw away as button 0.
			Assert.NotSame(asked, throwOnly);
			throwOnly.OnEnterButton(0);
			EngineHost.Step();

			NoExceptions();
			Assert.Empty(ItemInventory.Instance.DishList);
		}

		// ---- produce and grade a dish ----

		[Fact]
		public void ProducingADishGradesRankTasteMouthfeelAndBonusFromRateAndFoodstuffs()
		{
			Kitchen k = BuildKitchen();
			NoExceptions();

			// Rate 0.75 gives bonus 3; the asserted values fit one bonus step per 0.2 of rate,
			// with 0.75 / 0.2 = 3.75 rounding down to 3.
			Dish dish = Produce(k, 0.75f, Plain(k, k.sugar), Plain(k, k.sugar), Plain(k, k.carrot));

			Assert.Same(k.recipe, dish.Recipe);
			Assert.Equal(3, dish.MusicActionBonusPoint);
			// Rank is the recipe's 2 plus the bonus 3, and the dish's added value is entry 3.
			Assert.Equal(2 + 3, dish.Rank);
			Assert.Same(k.dishAddedValues[3], dish.AddedValue);
			// Two of the three foods are sugar: the main taste and mouthfeel are sugar's, and the
			// sub taste is the carrot's.
			Assert.Same(k.sweet, dish.MainTaste);
			Assert.Same(k.salty, dish.SubTaste);
			Assert.Same(k.sweetCombination, dish.TasteCombination);
			Assert.Same(k.soft, dish.Mouthfeel);
			// (10 + 10 + 6) / 52 / 0.2 = 2.5
			Assert.Equal(2, dish.FoodStuffBonus);
		}

		[Fact]
		public void SuccessRateStepsGiveTheRankBonusAndZeroGivesTheFailedDish()
		{
			Kitchen k = BuildKitchen();
			NoExceptions();

			// 0.19 falls below the first step and gives the failed dish; 0.2 gives one step (rank
			// 3), and 1 gives five (rank 7, added value 5).
			Dish poor = Produce(k, 0.19f, Plain(k, k.sugar));
			Dish low = Produce(k, 0.2f, Plain(k, k.sugar));
			Dish best = Produce(k, 1f, Plain(k, k.sugar));

			Assert.Same(k.failed, poor.Recipe);
			Assert.True(DishEvaluator.Instance.DishFailed(poor));
			Assert.Same(k.noCombination, poor.TasteCombination);
			Assert.Same(k.recipe, low.Recipe);
			Assert.Equal(2 + 1, low.Rank);
			Assert.Equal(2 + 5, best.Rank);
			Assert.Same(k.dishAddedValues[5], best.AddedValue);
		}

		const string RecipeListScene = "Assets/BRIMELIN/Scenes/Menu/RecipeList.unity";

		/// <summary>The recipe list scene: the list, its detail panes and the food detail with its cook button.</summary>
		static RecipeListManager BuildRecipeListScene(GameObject dialog)
		{
			GameObject root = new GameObject("RecipeList");
			root.SetActive(false);
			RecipeListManager list = root.AddComponent<RecipeListManager>();
			GameObject item = RecipeItem();
			ListFrame(list, item);
			Set(list, "moveObjParent", new GameObject("Move"));
			// Cooking from this list opens the cook scene path that the last test registers.
			Set(list, "cookScenePath", CookScene);
			Set(list, "dialogPrefab", dialog);
			Set(list, "textReference", new LocalizedTextReference(null, "#"));
			MenuSortText sort = Part<MenuSortText>(root.transform, "Sort");
			Set(sort, "sortText", sort.gameObject.AddComponent<Text>());
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.ID });
			Set(list, "sortText", sort);
			MenuCommonCanvasSetter canvas = CommonCanvas(root.transform);
			Set(list, "menuCommonCanvas", canvas);
			GUIAnimationManager guiAnim = Part<GUIAnimationManager>(root.transform, "GuiAnim");
			Set(guiAnim, "animControllers", new GUIAnimationController[0]);
			// The animation manager's four events start out as empty events.
			foreach (string e in new[] { "allShowAnimAwake", "allHideAnimAwake", "allShowAnimComplete", "allHideAnimComplete" })
			{
				Set(guiAnim, e, new UnityEngine.Events.UnityEvent());
			}
			Set(list, "guiAnimManager", guiAnim);
			MenuSingleWordMemo memo = Part<MenuSingleWordMemo>(root.transform, "Memo");
			Set(memo, "textReference", new LocalizedTextReference(null, "#"));
			Set(memo, "singleWordText", memo.gameObject.AddComponent<Text>());
			Set(list, "singleWordMemo", memo);
			MenuUseFoodsDetail useFoods = Part<MenuUseFoodsDetail>(root.transform, "UseFoods");
			useFoods.gameObject.SetActive(false);
			Set(list, "useFoodDetail", useFoods);
			MenuTabIconSetter tabs = Part<MenuTabIconSetter>(root.transform, "Tabs");
			GameObject icon = EngineHost.CreatePrefab("TabIcon");
			icon.AddComponent<Image>();
			Set(tabs, "iconPrefab", icon);
			Set(tabs, "headerText", Part<Text>(tabs.transform, "Header"));
			MenuTabIconInfoList icons = ScriptableObject.CreateInstance<MenuTabIconInfoList>();
			Set(icons, "iconsInfo", new[] { new MenuTabIconInfo { id = "BaseRecipe" }, new MenuTabIconInfo { id = "LatestRecipe" }, new MenuTabIconInfo { id = "CafeRecipe" } });
			Set(tabs, "iconsData", icons);
			Set(list, "recipeTabIcon", tabs);
			MenuRecipeDetail detail = RecipeDetail(root.transform, "RecipeDetail");
			Set(detail, "recipeListManager", list);
			Set(list, "recipeDetail", detail);
			MenuFoodDetail food = Part<MenuFoodDetail>(root.transform, "FoodDetail");
			// The food detail starts disabled; the list enables it when a recipe is decided.
			food.enabled = false;
			Set(food, "recipeListManager", list);
			Set(food, "recipeDetail", detail);
			// Five slots: the stew's four plus the extra one.
			MenuRecipeContentsFood contents = ContentsFood(food.transform, 5);
			Set(food, "contentsFood", contents);
			Set(food, "itemWindow", SupportWindow(food.transform));
			ColorButton cookButton = Part<RectTransform>(food.transform, "CookButton").gameObject.AddComponent<ColorButton>();
			cookButton.gameObject.AddComponent<MouseOverlapMenu>();
			Set(food, "cookButton", cookButton);
			Set(food, "moveObjParent", new GameObject("FoodMove"));
			Set(food, "cursorController", Cursor(food.transform).GetComponent<MenuCursorController>());
			ControllerUIChanger navi = Part<ControllerUIChanger>(food.transform, "Navi");
			Set(food, "uiChanger", navi);
			// the stock's foods to set in the slots
			GameObject foodsObject = new GameObject("FoodList");
			foodsObject.SetActive(false);
			foodsObject.transform.SetParent(root.transform);
			FoodListManager foods = foodsObject.AddComponent<FoodListManager>();
			Set(foods, "recipeListManager", list);
			Set(foods, "menuFoodDetail", food);
			Set(foods, "uiChanger", navi);
			MenuCategoryChanger foodTabs = DishTabs(foodsObject.transform);
			MenuTabCategoryList foodCategories = ScriptableObject.CreateInstance<MenuTabCategoryList>();
			// One null first category, the all-foods tab.
			Set(foodCategories, "categoryFirst", new FoodstuffCategoryFirst[] { null });
			Set(foodTabs, "categoryList", foodCategories);
			Set(foods, "categoryChanger", foodTabs);
			// The food grid sits under PlayerFoodList, inside the list square named here.
			MenuItemFoodList grid = Part<MenuItemFoodList>(Part<RectTransform>(foodsObject.transform, "PlayerFoodList"), "ListMenuSquareForCafe");
			Part<RectTransform>(grid.transform, "ItemFlame");
			Set(grid, "parent", Part<RectTransform>(grid.transform, "Grid"));
			GameObject cell = EngineHost.CreatePrefab("FoodElement");
			ItemListElement cellElement = cell.AddComponent<ItemListElement>();
			Set(cellElement, "numText", Part<Text>(cell.transform, "Num"));
			Set(cellElement, "image", cell.AddComponent<Image>());
			Set(grid, "itemElementPrefab", cell);
			Set(grid, "scrollbar", ScrollBar(grid.transform));
			Set(grid, "cursor", Part<RectTransform>(grid.transform, "Cursor"));
			Set(grid, "cursorBackGround", Part<RectTransform>(grid.transform, "CursorBack"));
			Set(grid, "checkMark", Part<Image>(grid.transform, "CheckMark"));
			Set(grid, "windowSetter", SupportWindow(grid.transform));
			MenuSortText foodSort = Part<MenuSortText>(grid.transform, "Sort");
			Set(foodSort, "sortText", foodSort.gameObject.AddComponent<Text>());
			Set(foodSort, "sortOrder", new[] { MenuSortText.SortType.ID });
			Set(grid, "sortText", foodSort);
			Set(foods, "itemFoodList", grid);
			Set(food, "foodListManager", foods);
			Set(list, "foodDetail", food);
			root.SetActive(true);
			return list;
		}

		[Fact]
		public void ActionAtTheKitchenOpensTheRecipeListWhereDecideAndYesStartTheCookSceneWithThePickedRecipe()
		{
			Kitchen k = BuildKitchen();
			k.recipe.dishTemperature = k.salad.dishTemperature = Asset<DishTemperature>("Hot");
			BuildField(k);
			// Five sugar and five carrots keep the stew cookable through the whole flow.
			ItemInventory.Instance.AddFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(k.sugar, k.addedValues[0]), 5), false);
			ItemInventory.Instance.AddFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(k.carrot, k.addedValues[0]), 5), false);
			GameObject dialog = EngineHost.CreatePrefab("Dialog");
			dialog.AddComponent<AnsweredDialogue>();
			Set(DialogueManager.Instance.GetComponent<DialogueCreator>(), "dialoguePrefab", dialog);
			Single<StockFoodManager>();
			Single<CookActionParam>();
			Single<MenuBlurController>();
			// An empty ten-slot cafe menu.
			Single<CafeMenu>(m => Set(m, "dishs", new Dish[10]));
			Single<Weather>();
			Single<BGMPlayer>();
			Single<BGMManager>();
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			FieldActionCook counter = BuildCookCounter(k);
			// The counter opens the recipe list scene at this path, and the camera moves to this
			// point.
			Set(counter, "recipeListScenePath", RecipeListScene);
			Set(counter, "cameraPoint", new GameObject("CameraPoint").transform);
			GameObject room = new GameObject("RoomController");
			room.SetActive(false);
			Set(room.AddComponent<RoomCameraController>(), "floorClipRects", new[] { room.AddComponent<RoomClipRect>() });
			room.SetActive(true);
			RecipeListManager list = null;
			// Loading the recipe list scene builds it with the answerable dialog; loading the cook
			// scene only sets a flag.
			EngineHost.RegisterScene(RecipeListScene, scene => list = BuildRecipeListScene(dialog));
			bool cookLoaded = false;
			EngineHost.RegisterScene(CookScene, scene => cookLoaded = true);
			EngineHost.Step();
			// the player stands at the counter: the field action manager connects it
			counter.IsActive = true;
			EngineHost.Step(10);

			// E is the Action binding; sixty frames let the recipe list scene load.
			Press(KeyCode.E);
			EngineHost.Step(60);
			Assert.True(counter.IsRunning);
			Assert.NotNull(list);
			// the salad is first: down to the stew, Decide opens its foods with the cursor on the cook button, Decide asks, Yes cooks
			Assert.Same(k.salad, list.GetCurrentRecipe().Recipe);
			Press(KeyCode.DownArrow);
			Assert.Same(k.recipe, list.GetCurrentRecipe().Recipe);
			// Return on the stew opens its foods with the cursor on the cook button; Return again
			// asks, and button 0 (yes) starts cooking.
			Press(KeyCode.Return);
			EngineHost.Step(60);
			Press(KeyCode.Return);
			EngineHost.Step(5);
			DialogueManager.Instance.GetLastItemInList().OnEnterButton(0);
			EngineHost.Step(5);

			NoExceptions();
			Assert.True(cookLoaded);
			// The picked recipe is handed to the cook scene through the parameter singleton.
			Assert.Same(k.recipe, CookActionParam.Instance.CookRecipe);
		}
	}
}
