/*
 * Tests the cafe's end-of-day flow in an engine test host. When the day changes or the player
 * sleeps, the recorded orders are evaluated into customer satisfaction and cafe reputation, the
 * daily result scene opens and the game pauses; closing that scene resumes the game. BuildCafe
 * creates the standing services as singletons with hand-built assets, and each test records eaten
 * orders with Ate before stepping frames. Scene and screen builders wire their view components
 * while the root object is inactive, then activate it, so the components start with their fields
 * already set. Other tests cover the status screen, the rankings page, the cafe exterior and
 * dressing switches, and the limits that the story's reputation standards place on the results.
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
	/// Each test calls BuildCafe first and checks, through NoExceptions, that the host recorded no
	/// exceptions while frames were stepped.
	/// </summary>
	public class ClosingDayTests : EngineTest
	{
		/// <summary>
		/// The viewer is pointed at this path, and each result test registers a handler for it, so
		/// opening the result screen runs that handler instead of loading a scene file.
		/// </summary>
		const string DailyResultScene = "Assets/BRIMELIN/Scenes/Menu/MenuDailyResult.unity";

		// ---- data a scene / the asset files would hold ----

		static CafeWorksEvaluation Grade(int lower, int upper, int score)
		{
			// One grade band mapping the lower..upper range to score. The asset name carries only
			// the score, so two bands with the same score get the same name.
			CafeWorksEvaluation e = Asset<CafeWorksEvaluation>("Grade" + score);
			e.lower = lower;
			e.upper = upper;
			e.score = score;
			return e;
		}

		/// <summary>
		/// Keeps the character, dish and quest instances that BuildCafe created, so tests can
		/// record orders and look up results for exactly those objects.
		/// </summary>
		class Cafe
		{
			public Character regular, gourmet, dragon;
			public Dish stew, salad;
			public Quest main;
		}

		/// <summary>The cafe's standing services as the game's common scene holds them.</summary>
		static Cafe BuildCafe(float maxReputation, float maxSatisfaction)
		{
			// Services are created one by one as singletons, each given the fields its scene would
			// hold. maxReputation and maxSatisfaction become the limits of the second reputation
			// standard below, which starts at main quest progress 30000.
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			Single<LocalizedTextRepository>();
			Single<AssetBundleRepository>();
			// The start-up instantiator is marked finished before anything runs.
			Single<GameStartPrefabInstantiator>(g => Set(g, "finished", true));
			Single<SceneSequencer>();
			Single<PauseManager>();
			Single<OptionInfo>();
			// A short silent clip for each named sound effect, registered in the sound effect
			// bundle under its lower-cased asset path so that SEPlayer can load it by name.
			foreach (string se in new[] { "JingleDailyResult", "UIResultCount", "UIResultStamp", "UIResultMeter", "UiPage", "EventMorning" })
			{
				AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), "assets/brimelin/audios/se/" + se.ToLowerInvariant() + ".wav", AudioClip.Create(se, 1000, 1, 1000, false));
			}
			// The "None" clip in the non-playable bundle is the one that StaffView's calm
			// condition names through fileNameSE.
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/nonplayablese"), "assets/brimelin/audios/nonplayablese/none.wav", AudioClip.Create("None", 1000, 1, 1000, false));
			Single<SEPlayer>();
			Single<DialogueManager>(d => d.gameObject.AddComponent<DialogueCreator>());
			Single<TransitionFadeScreen>();
			Single<PlayerSleeper>();
			Single<GameTimer>();

			Quest main = Asset<Quest>("Main");
			QuestTask task = Asset<QuestTask>("CafeOpen");
			// Main quest progress of 90000 is well past the 30000 threshold of the second
			// standard, so these tests run under the caller's limits.
			task.progress = 90000;
			main.list = new List<QuestTask> { task };
			Single<QuestRepository>(r => Set(r, "quests", new List<Quest> { main }));
			Single<QuestConditionRepository>(r => Set(r, "questMain", main));

			Staff chef = Asset<Staff>("Chef");
			chef.level = Asset<StaffLevel>("ChefLevel");
			// The chef has a single level entry, level 1.
			chef.level.list = new List<StaffStatusByLevel> { new StaffStatusByLevel { level = 1 } };
			Single<StaffConditionRepository>(r =>
			{
				r.staffs = List<StaffList, Staff>(chef);
				r.chef = chef;
			});
			Recipe stew = Asset<Recipe>("Stew");
			Recipe salad = Asset<Recipe>("Salad");
			stew.cookable = salad.cookable = true;
			// Both recipes are cookable and are the only entries in the recipe list.
			Single<RecipeRepository>(r => Set(r, "recipeList", List<RecipeList, Recipe>(stew, salad)));
			Single<RecipeConditionRepository>();
			// The category list is empty, so the collection views have no categories to count.
			Single<DailyCollectionHolder>(h => Set(h, "categoryList", List<FoodstuffCategoryFirstList, FoodstuffCategoryFirst>()));

			Cafe cafe = new Cafe();
			cafe.main = main;
			// Bonus rates of 1 and 2 mean the same points give the gourmet twice the regular's
			// satisfaction. The dragon has no customer type.
			cafe.regular = Customer("Regular", 1f);
			cafe.gourmet = Customer("Gourmet", 2f);
			cafe.dragon = Asset<Character>("Dragon");
			Single<CharacterRepository>(r => Set(r, "characterList", List<CharacterList, Character>(cafe.regular, cafe.gourmet, cafe.dragon)));
			Single<CharacterConditionRepository>();

			Single<OrderRepository>();
			Single<OrderHistory>();
			Single<CafeWorksRepository>();
			MenuStaffConditionData calm = ScriptableObject.CreateInstance<MenuStaffConditionData>();
			// The single staff condition allows up to 9 troubles, the same limit as StaffView's
			// calm condition.
			calm.troubleCountUpper = 9;
			MenuStaffConditionDataList conditions = ScriptableObject.CreateInstance<MenuStaffConditionDataList>();
			Set(conditions, "staffConditionDataList", new[] { calm });
			Single<CafeWorksStatus>(s => Set(s, "conditionDataList", conditions));
			Single<CafeWorksEvaluator>(e =>
			{
				// Each evaluator list holds a single band. Only the total band has a nonzero
				// score.
				Set(e, "playerEvaluations", List<CafeWorksPlayerEvaluationList, CafeWorksEvaluation>(Grade(0, 100, 0)));
				Set(e, "staffEvaluations", List<CafeWorksStaffEvaluationList, CafeWorksEvaluation>(Grade(0, 100, 0)));
				Set(e, "staffTotalEvaluations", List<CafeWorksStaffTotalEvaluationList, CafeWorksEvaluation>(Grade(0, 1000, 0)));
				// Its score of 50 is the work bonus in the first test's reputation: |6| * 50 / 100
				// = 3.
				Set(e, "totalEvaluations", List<CafeWorksTotalEvaluationList, CafeWorksEvaluation>(Grade(0, 1000, 50)));
			});
			// The starting reputation. It becomes ReputationOld once the day is evaluated, and it
			// is the base the day's gains are added to.
			Single<CafeReputation>().Reputation = 10f;

			cafe.stew = MenuDish(stew);
			cafe.salad = MenuDish(salad);
			// Ten menu slots, with salad placed before stew, so the ranking assertions show that
			// order comes from order counts and satisfaction, not from menu position.
			Single<CafeMenu>(m => Set(m, "dishs", new Dish[] { cafe.salad, cafe.stew, null, null, null, null, null, null, null, null }));

			StandardReputationList standards = ScriptableObject.CreateInstance<StandardReputationList>();
			// The first standard applies from progress 0 with limits of plus or minus 1000. The
			// second applies from progress 30000, with floors of 0 and the caller's maximums.
			standards.list.Add(new StandardReputation { mainQuestProgress = 0, minReputation = -1000, maxReputation = 1000, minSatisfaction = -1000, maxSatisfaction = 1000 });
			standards.list.Add(new StandardReputation { mainQuestProgress = 30000, minReputation = 0, maxReputation = maxReputation, minSatisfaction = 0, maxSatisfaction = maxSatisfaction });
			Single<CafeEvaluator>(e => Set(e, "standardReputationList", standards));
			return cafe;
		}

		/// <summary>A dish as cooking leaves it on the menu.</summary>
		static Dish MenuDish(Recipe recipe)
		{
			// The temperature is set on the recipe, so a dish and its recipe share it.
			recipe.dishTemperature = Asset<DishTemperature>("Hot");
			Dish dish = new Dish();
			Set(dish, "recipe", recipe);
			// Four empty ingredient slots, the size of a dish's used-foodstuff array.
			Set(dish, "usedFoodstuffs", new ProducedFoodstuff[4]);
			// Every dish gets the same added value and taste combination assets, so the dishes
			// differ only by recipe.
			DishAddedValue plain = Asset<DishAddedValue>("Plain");
			plain.localizedName = new LocalizedTextReference(null, "#{1}");
			Set(dish, "dishAddedValue", plain);
			Set(dish, "tasteCombination", Asset<TasteCombination>("Mild"));
			return dish;
		}

		static Character Customer(string name, float satisfactionBonusRate)
		{
			// Each customer gets its own customer type asset, named after the customer with "Type"
			// appended.
			Character c = Asset<Character>(name);
			c.customerType = Asset<CustomerType>(name + "Type");
			c.customerType.satisfactionBonusRate = satisfactionBonusRate;
			return c;
		}

		static void Ate(Character customer, Dish dish, int evaluatedPoint)
		{
			// Records an eaten order straight into the history with fixed points and no evaluation
			// yet. The evaluation later turns these points into satisfaction.
			Order order = new Order();
			order.customer = customer;
			order.ateDish = dish;
			order.result = Order.OrderResult.AteDish;
			order.evaluatedPoint = evaluatedPoint;
			OrderHistory.Instance.Add(order);
		}

		void NoExceptions()
		{
			// The failure message lists every collected exception, one per line.
			Assert.True(this.Exceptions.Count == 0, string.Join("\n", this.Exceptions));
		}

		// ---- close the day ----

		[Fact]
		public void WhenTheDayChangesTheOrdersAreEvaluatedTheResultIsShownAndClosingItResumesTheGame()
		{
			bool resultShown = false;
			// The handler only records that the scene was opened. No result view is built in this
			// test.
			EngineHost.RegisterScene(DailyResultScene, scene => resultShown = true);
			Cafe cafe = BuildCafe(1000f, 1000f);
			Single<MenuDailyResultViewer>(v => Set(v, "menuDailyResult", DailyResultScene));
			// The updater is given the same main quest that BuildCafe registered, at progress
			// 90000.
			CafeDailyEvaluationUpdater updater = Single<CafeDailyEvaluationUpdater>(u => Set(u, "questMain", cafe.main));
			// One frame first, so the services have started before any order is recorded.
			EngineHost.Step();
			// Regular: (50 + 30) * 0.1 * 1 = 8. Gourmet: 20 * 0.1 * 2 = 4. These are the
			// satisfactions asserted below.
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);
			Ate(cafe.gourmet, cafe.salad, 20);

			// Moving the clock to day 1 at 9:00 is the day change that starts the evaluation, the
			// result scene and the pause. The 60 frames give it time to run.
			GameTimer.Instance.ResetGameTime(1, 9, 0, 0);
			EngineHost.Step(60);

			NoExceptions();
			Assert.True(resultShown);
			Assert.True(updater.Running);
			Assert.True(PauseManager.IsPaused);
			// satisfaction = points * 0.1 * the customer type's bonus rate
			Assert.Equal(8f, CharacterConditionRepository.Instance.Find(cafe.regular).Satisfaction, 3);
			Assert.Equal(4f, CharacterConditionRepository.Instance.Find(cafe.gourmet).Satisfaction, 3);
			CafeReputation reputation = CafeReputation.Instance;
			// The average is taken per customer, (8 + 4) / 2 = 6, not per order, which would give
			// (5 + 3 + 4) / 3 = 4.
			Assert.Equal(6f, reputation.AverageCustomerSatisfaction, 3);
			// 10 + average 6 + |6| * work bonus 50 / 100
			Assert.Equal(19f, reputation.Reputation, 3);
			Assert.Equal(10f, reputation.ReputationOld, 3);
			// Each of the three eaten orders counts as one visitor.
			Assert.Equal(3, reputation.VisitorCount);
			Assert.Empty(OrderHistory.Instance.FindUnevaluateOrders());
			// a full history drops its oldest order for the next one, which still waits for the next evaluation
			Set(OrderHistory.Instance, "capacity", 3);
			Ate(cafe.gourmet, cafe.stew, 40);
			// The three evaluated orders stay evaluated; only the newly added order waits.
			Assert.Single(OrderHistory.Instance.FindUnevaluateOrders());

			// the result screen closes (MenuDailyResultManager.Close removes its scene)
			SceneSequencer.RemoveScene(DailyResultScene);
			// Once the scene is removed, the updater stops and the pause lifts within these
			// frames.
			EngineHost.Step(60);

			NoExceptions();
			Assert.False(updater.Running);
			Assert.False(PauseManager.IsPaused);
		}

		// ---- the daily result screen ----

		static MenuTextCountUp Counter(Transform parent, string name)
		{
			// The counter gets a Text on its own object, which is what Shown reads.
			MenuTextCountUp counter = Part<MenuTextCountUp>(parent, name);
			counter.gameObject.AddComponent<Text>();
			return counter;
		}

		static MenuSpriteSetter Trend(Transform parent)
		{
			MenuSpriteSetter trend = Part<MenuSpriteSetter>(parent, "Trend");
			trend.gameObject.AddComponent<Image>();
			// Three empty sprites for the trend setter to choose from.
			Set(trend, "sprites", new[] { Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero) });
			return trend;
		}

		static MenuCafeWorksCounter WorksCounter(Transform parent, string name)
		{
			MenuCafeWorksCounter counter = Part<MenuCafeWorksCounter>(parent, name);
			// The four counters are stored under the view's private field names.
			foreach (string part in new[] { "orderCounter", "serveCounter", "cleanCounter", "totalCounter" })
			{
				Set(counter, part, Counter(counter.transform, part));
			}
			return counter;
		}

		static string Shown(Component view, string field)
		{
			// Reads a non-public instance field by name. GetField returns null for a public or
			// misspelled field, so a wrong name fails with a NullReferenceException.
			object part = view.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
			return ((Component)part).GetComponent<Text>().text;
		}

		/// <summary>The staff's condition: their picture, the emotion and the condition text of the one calm condition.</summary>
		static MenuStaffWorksStatus StaffView(Transform parent)
		{
			MenuStaffWorksStatus staff = Part<MenuStaffWorksStatus>(parent, "Staff");
			// An empty localized text reference for the view's own text.
			Set(staff, "textReference", new LocalizedTextReference(null, string.Empty));
			GameObject frame = new GameObject("ConditionFrame");
			frame.transform.SetParent(staff.transform);
			Part<Text>(frame.transform, "ConditionText");
			// The frame holds the only Text under the staff view, which is what the staff
			// assertions read back.
			Set(staff, "staffConditionFlame", frame);
			Set(staff, "staffsImage", Part<Image>(staff.transform, "Staffs"));
			Image emotion = Part<Image>(staff.transform, "Emotion");
			emotion.gameObject.AddComponent<GUIAnimationController>();
			Set(staff, "emotionImage", emotion);
			MenuStaffConditionData calm = ScriptableObject.CreateInstance<MenuStaffConditionData>();
			calm.troubleCountUpper = 9;
			// The one calm condition covers up to 9 troubles and scores up to 100, with the text
			// id the assertions expect and the "None" sound effect registered in BuildCafe.
			calm.evaluationScoreUpper = 100;
			calm.textID = "#StaffCalm";
			calm.fileNameSE = "None";
			calm.loopTime = 10f;
			MenuStaffConditionDataList conditions = ScriptableObject.CreateInstance<MenuStaffConditionDataList>();
			Set(conditions, "staffConditionDataList", new[] { calm });
			Set(staff, "conditionDataList", conditions);
			return staff;
		}

		/// <summary>The key bindings of the running game (keyboard: Backspace cancels).</summary>
		static void BuildKeyBindings()
		{
			// Binds each menu action to a keyboard key. The result screen test presses Backspace
			// to trigger Cancel.
			KeyBindings(
				new KeyBind { action = "Decide", key = "Return" }, new KeyBind { action = "Cancel", key = "Backspace" },
				new KeyBind { action = "InfoAndRemove", key = "X" }, new KeyBind { action = "PageRight", key = "RightArrow" }, new KeyBind { action = "PageLeft", key = "LeftArrow" }
			);
		}

		/// <summary>The daily result scene: its manager, the page controller, and the views of visitors, works, staff, voices, reputation, shortage and collection.</summary>
		static MenuDailyResult BuildDailyResultScene(CustomerVoiceEvaluationList voices, MenuProgressInfoList progress)
		{
			GameObject root = new GameObject("DailyResult");
			// The root stays inactive while fields are set, so no component starts with a missing
			// reference.
			root.SetActive(false);
			MenuDailyResultManager manager = root.AddComponent<MenuDailyResultManager>();
			GameObject view = Part<RectTransform>(root.transform, "View").gameObject;
			Set(manager, "viewParent", view);
			MenuDailyResult result = view.AddComponent<MenuDailyResult>();
			Set(manager, "dailyResult", result);

			MenuPageViewController pages = Part<MenuPageViewController>(view.transform, "Pages");
			Set(pages, "viewObj", view);
			// Two overlay layers and two page positions, the second page shifted 1000 units to the
			// left.
			Set(pages, "overlayLayers", new[] { Part<RectTransform>(pages.transform, "Layer0").gameObject, Part<RectTransform>(pages.transform, "Layer1").gameObject });
			Set(pages, "pagePositions", new[] { Vector3.zero, new Vector3(-1000f, 0f, 0f) });
			foreach (string side in new[] { "rightArrow", "leftArrow" })
			{
				// Each arrow cursor gets its own arrow and button images and is stored under the
				// controller's field of the same name.
				MenuArrowCursor arrow = Part<MenuArrowCursor>(pages.transform, side);
				Set(arrow, "arrow", Part<Image>(arrow.transform, "Arrow"));
				Set(arrow, "button", Part<Image>(arrow.transform, "Button"));
				Set(pages, side, arrow);
			}
			Set(manager, "pageController", pages);
			NaviFlameUI navi = Part<NaviFlameUI>(root.transform, "Navi");
			// The navigation frame has no buttons, and the key list below has no keys, so neither
			// shows any prompts.
			Set(navi, "buttonImage", new Image[0]);
			Set(navi, "buttonText", new Text[0]);
			Set(manager, "naviFlame", navi);
			MenuControllerKey keys = ScriptableObject.CreateInstance<MenuControllerKey>();
			keys.keys = new ControllerUIData.Key[0];
			keys.textIds = new string[0];
			Set(manager, "uiKey", keys);

			MenuVisitorStatus visitors = Part<MenuVisitorStatus>(view.transform, "Visitors");
			Set(visitors, "counterToday", Counter(visitors.transform, "Today"));
			Set(visitors, "counterYesterday", Counter(visitors.transform, "Yesterday"));
			Set(visitors, "spriteSetter", Trend(visitors.transform));
			Set(result, "visitorView", visitors);

			MenuCafeWorksView works = Part<MenuCafeWorksView>(view.transform, "Works");
			Set(works, "todaysWorksCounter", WorksCounter(works.transform, "Today"));
			Set(works, "yesterdaysWorksCounter", WorksCounter(works.transform, "Yesterday"));
			Set(works, "bestWorksCounter", WorksCounter(works.transform, "Best"));
			Set(works, "newRecordIcon", new GameObject("NewRecord"));
			Set(works, "spriteSetter", Trend(works.transform));
			Set(result, "cafeWorksView", works);

			MenuStaffWorksStatus staff = StaffView(view.transform);
			Set(result, "staffWorksView", staff);

			MenuCustomerVoiceStatus voice = Part<MenuCustomerVoiceStatus>(view.transform, "Voice");
			Set(voice, "evaluationList", voices);
			Image stamp = Part<Image>(voice.transform, "Stamp");
			stamp.gameObject.AddComponent<GUIAnimationController>();
			// The stamp starts hidden.
			stamp.gameObject.SetActive(false);
			Set(voice, "emotionIcon", stamp);
			Set(voice, "voiceParent", Part<RectTransform>(voice.transform, "Voices"));
			Set(result, "customerVoiceView", voice);

			MenuCafeStatus cafe = Part<MenuCafeStatus>(view.transform, "Cafe");
			CafeReputationGaugeFilter filter = Part<CafeReputationGaugeFilter>(cafe.transform, "Filter");
			HealthGauge gauge = Part<HealthGauge>(filter.transform, "Gauge");
			Set(gauge, "gaugeUI", Part<Image>(gauge.transform, "Fill"));
			Set(gauge, "secondGugeUI", Part<Image>(gauge.transform, "SecondFill"));
			Set(filter, "gauge", gauge);
			Set(filter, "progressList", progress);
			Set(filter, "eventIcon", Part<Image>(filter.transform, "Event"));
			Set(cafe, "reputationFilter", filter);
			Set(cafe, "cafeExterior", Part<Image>(cafe.transform, "Exterior"));
			Set(cafe, "exteriorSprites", new[] { Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero) });
			Set(result, "cafeReputationView", cafe);

			MenuShortageFoodView shortage = Part<MenuShortageFoodView>(view.transform, "Shortage");
			Set(shortage, "parent", Part<RectTransform>(shortage.transform, "Icons"));
			Set(result, "shortageFoodsView", shortage);

			MenuCollectionStatus collection = Part<MenuCollectionStatus>(view.transform, "Collection");
			foreach (string counter in new[] { "foodCollectedCounter", "foodTotalCounter", "pieceCollectedCounter", "pieceTotalCounter", "fixedRecipeCounter", "recipeTotalCounter" })
			{
				Set(collection, counter, Part<Text>(collection.transform, counter));
			}
			Set(collection, "categoryCounter", new MenuCollectionStatus.CategoryCounter[0]);
			Set(result, "collectionView", collection);
			// Activating the root last lets every component start with all of its fields in place.
			root.SetActive(true);
			return result;
		}

		[Fact]
		public void TheDailyResultScreenShowsTheDaysVisitorsWorksVoiceAndReputationAndCancelClosesIt()
		{
			MenuDailyResult shown = null;
			Cafe cafe = BuildCafe(1000f, 1000f);
			BuildKeyBindings();
			Single<CharacterRollDefiner>();
			Single<MenuBlurController>();
			new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			Single<HelpTipsConditionRepository>(r => Set(r, "tipsList", ScriptableObject.CreateInstance<HelpTipsList>()));
			Single<HelpTipsManager>();
			// Order evaluations hold only the "None" evaluation; this test does not check
			// rankings.
			OrderEvaluations(Asset<Evaluation>("None"));
			Single<GallerySceneManager>();
			ObjectRelay relay = ScriptableObject.CreateInstance<ObjectRelay>();
			relay.relayObject = new GameObject("Exterior");
			// One exterior covering all progress, so the spawner always finds a match at progress
			// 90000.
			CafeExterior wide = Exterior("CafeWide", 0, int.MaxValue);
			wide.exteriorStage = 2;
			Single<CafeExteriorSpawner>(c =>
			{
				c.cafeExteriorRelay = relay;
				c.cafeExteriors = new List<CafeExterior> { wide };
			});
			// the voices from the best satisfaction rate down
			GameObject happyVoice = EngineHost.CreatePrefab("HappyVoice");
			happyVoice.AddComponent<GUIAnimationController>();
			GameObject plainVoice = EngineHost.CreatePrefab("PlainVoice");
			plainVoice.AddComponent<GUIAnimationController>();
			CustomerVoiceEvaluationList voices = ScriptableObject.CreateInstance<CustomerVoiceEvaluationList>();
			// The average of 6 on the -10..10 range is (6 + 10) / 20 = 80%. Checking from the
			// highest rate down, 80 reaches A's 60 first, so A is chosen.
			Set(voices, "evaluationsInfo", new[]
			{
				new CustomerVoiceEvaluation { id = CustomerVoiceID.A, satisfactionRate = 60f, voicePrefab = happyVoice },
				new CustomerVoiceEvaluation { id = CustomerVoiceID.B, satisfactionRate = 0f, voicePrefab = plainVoice },
			});
			MenuProgressInfoList progress = ScriptableObject.CreateInstance<MenuProgressInfoList>();
			MenuProgressInfo encounter = ScriptableObject.CreateInstance<MenuProgressInfo>();
			QuestTask met = Asset<QuestTask>("Met");
			// The progress entry's quest is given a reputation of 50.
			met.reputation = 50;
			Set(encounter, "encountQuest", met);
			Set(progress, "progressList", new List<MenuProgressInfo> { encounter });
			// Builds the scene when the viewer opens it and keeps its MenuDailyResult for the
			// assertions.
			EngineHost.RegisterScene(DailyResultScene, scene => shown = BuildDailyResultScene(voices, progress));
			Single<MenuDailyResultViewer>(v => Set(v, "menuDailyResult", DailyResultScene));
			CafeDailyEvaluationUpdater updater = Single<CafeDailyEvaluationUpdater>(u => Set(u, "questMain", cafe.main));
			EngineHost.Step();
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);
			Ate(cafe.gourmet, cafe.salad, 20);
			// 2 orders + 3 serves + 1 clean give the total of 6 shown below.
			CafeWorksStatus.Instance.PlayerOrderCount = 2;
			CafeWorksStatus.Instance.PlayerServeCount = 3;
			CafeWorksStatus.Instance.PlayerCleanCount = 1;

			GameTimer.Instance.ResetGameTime(1, 9, 0, 0);
			// 300 frames, enough for the count-up animations to finish, as IsAnimationFinished
			// confirms.
			EngineHost.Step(300);

			NoExceptions();
			Assert.NotNull(shown);
			Assert.True(shown.IsAnimationFinished);
			MenuVisitorStatus visitors = shown.GetComponentInChildren<MenuVisitorStatus>();
			Assert.Equal("3", Shown(visitors, "counterToday"));
			// Yesterday shows 0 because no earlier day was evaluated.
			Assert.Equal("0", Shown(visitors, "counterYesterday"));
			// The view's counter fields are private, so today's counter is read through
			// reflection.
			MenuCafeWorksCounter today = (MenuCafeWorksCounter)typeof(MenuCafeWorksView).GetField("todaysWorksCounter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shown.GetComponentInChildren<MenuCafeWorksView>());
			Assert.Equal("2", Shown(today, "orderCounter"));
			Assert.Equal("6", Shown(today, "totalCounter"));
			// average satisfaction 6 of the range -10..10: 80% -> the happy voice
			Assert.Equal(CustomerVoiceID.A, shown.GetCustomerVoiceEvaluation().id);
			Assert.Equal("#StaffCalm", shown.GetComponentInChildren<MenuStaffWorksStatus>().GetComponentInChildren<Text>().text);
			Assert.True(updater.Running);

			// A single press frame, then release, followed by 120 frames for the screen to close.
			EngineInput.Press(KeyCode.Backspace);
			EngineHost.Step();
			EngineInput.Release(KeyCode.Backspace);
			EngineHost.Step(120);

			NoExceptions();
			// Uses Unity's == operator, under which a destroyed object compares equal to null.
			Assert.True(shown == null);
			Assert.False(updater.Running);
			Assert.False(PauseManager.IsPaused);
		}

		static TimeSlot Slot(int startHour, int endHour)
		{
			// A time slot between two whole hours of the day, with the asset named by its start
			// hour.
			TimeSlot slot = Asset<TimeSlot>("Slot" + startHour);
			slot.startTime = new GameTime(new TimeSpan(startHour, 0, 0));
			slot.endTime = new GameTime(new TimeSpan(endHour, 0, 0));
			return slot;
		}

		[Fact]
		public void SleepingClosesTheDayWeighedByTheHoursWorkedSavesAndWakesThePlayerInTheMorning()
		{
			bool resultShown = false;
			EngineHost.RegisterScene(DailyResultScene, scene => resultShown = true);
			Cafe cafe = BuildCafe(1000f, 1000f);
			Single<MenuDailyResultViewer>(v => Set(v, "menuDailyResult", DailyResultScene));
			CafeDailyEvaluationUpdater updater = Single<CafeDailyEvaluationUpdater>(u => Set(u, "questMain", cafe.main));
			Single<QuestExecuter>();
			Single<BackgroundWorkThread>();
			Single<GameSaveThread>();
			Single<GameSavedata>();
			// the bed's data: sleep until 7, the cafe opens at 9; under 8 hours of work counts half
			PlayerSleeper sleeper = PlayerSleeper.Instance;
			Set(sleeper, "playerSleepTime", Slot(22, 7));
			Set(sleeper, "cafeBusinessHours", Slot(9, 21));
			Set(sleeper, "minSleepTime", new GameTime(new TimeSpan(6, 0, 0)));
			// The rate entry is a private nested type of PlayerSleeper, so the list and its one
			// entry are built by reflection. Passing true lets CreateInstance use a non-public
			// constructor.
			Type rateType = typeof(PlayerSleeper).GetNestedType("WorkTimeAddEvaluationRate", BindingFlags.NonPublic);
			System.Collections.IList rates = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(rateType));
			object half = Activator.CreateInstance(rateType, true);
			Set(half, "workHour", 8);
			Set(half, "rate", 0.5f);
			rates.Add(half);
			Set(sleeper, "workTimeEvaluationRates", rates);
			// Day 0 at 15:00. Since the cafe opens at 9, that is 6 hours worked, under the 8-hour
			// mark.
			GameTimer.Instance.ResetGameTime(0, 15, 0, 0);
			EngineHost.Step();
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);

			// the bed's event starts the sleep
			sleeper.SleepStart();
			// 60 frames for the sleep to close the day and open the result scene.
			EngineHost.Step(60);

			NoExceptions();
			Assert.True(resultShown);
			Assert.True(sleeper.Running);
			// 6 hours worked: 8 * 0.5
			Assert.Equal(4f, CharacterConditionRepository.Instance.Find(cafe.regular).Satisfaction, 3);

			SceneSequencer.RemoveScene(DailyResultScene);
			// Saving runs on background threads, so frames are stepped with a 1 ms wait until the
			// sleeper stops, giving up after 600 frames.
			for (int i = 0; i < 600 && sleeper.Running; i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			// The per-user save folder under persistentDataPath. It is deleted before the
			// assertions, so a failed assertion leaves no save file behind.
			string saveFolder = Application.persistentDataPath + "/" + Steamworks.SteamUser.GetSteamID() + "/";
			bool saved = System.IO.File.Exists(saveFolder + GameSavedata.Instance.GetCurrentSaveFileName());
			System.IO.Directory.Delete(saveFolder, true);

			NoExceptions();
			Assert.True(saved);
			Assert.False(sleeper.Running);
			Assert.False(updater.Running);
			Assert.False(PauseManager.IsPaused);
			// The player wakes on day 1 at 7:00, the end of the sleep slot.
			Assert.Equal(1, GameTimer.Instance.GameTime.Days);
			Assert.Equal(7, GameTimer.Instance.GameTime.Hours);
		}

		// ---- the status screen ----

		[Fact]
		public void TheStatusScreenShowsTodaysPlayerWorksCollectionTotalsStaffConditionAndReputation()
		{
			Cafe cafe = BuildCafe(1000f, 1000f);
			Single<CharacterRollDefiner>();
			Single<DragonStatus>();
			// Two foodstuffs, which is the "/ 2" food total asserted below.
			FoodstuffRepository foods = Single<FoodstuffRepository>(r => Set(r, "foodstuffList", List<FoodstuffList, Foodstuff>(Asset<Foodstuff>("Sugar"), Asset<Foodstuff>("Carrot"))));
			FoodstuffAddedValueList added = List<FoodstuffAddedValueList, FoodstuffAddedValue>(Asset<FoodstuffAddedValue>("Plain"));
			Single<FoodstuffAddedValueRepository>(r => Set(r, "addedValues", added));
			Single<FoodstuffConditionRepository>(r => Set(r, "foodstuffRepository", foods));
			Single<ItemInventory>(r => Set(r, "foodstuffAddedValueList", added));
			EngineHost.Step();
			CafeWorksStatus.Instance.PlayerOrderCount = 2;
			CafeWorksStatus.Instance.PlayerServeCount = 3;
			CafeWorksStatus.Instance.PlayerCleanCount = 1;

			// The screen is wired while inactive, then activated, as in the result scene builder.
			GameObject screen = new GameObject("Status");
			screen.SetActive(false);
			MenuStatusView status = screen.AddComponent<MenuStatusView>();
			MenuDragonStatus dragon = Part<MenuDragonStatus>(screen.transform, "Dragon");
			Set(dragon, "dragonHealthGauge", Part<DragonHealthGaugeFilter>(dragon.transform, "Health"));
			Set(dragon, "dragonName", Part<Text>(dragon.transform, "Name"));
			Set(dragon, "charaDragon", cafe.dragon);
			Set(dragon, "manureCount", Part<Text>(dragon.transform, "Manure"));
			Set(status, "dragonView", dragon);
			MenuCollectionStatus collection = Part<MenuCollectionStatus>(screen.transform, "Collection");
			foreach (string counter in new[] { "foodCollectedCounter", "foodTotalCounter", "pieceCollectedCounter", "pieceTotalCounter", "fixedRecipeCounter", "recipeTotalCounter" })
			{
				Set(collection, counter, Part<Text>(collection.transform, counter));
			}
			Set(status, "collectionView", collection);
			// The status screen uses a single works counter, built the same way as the result
			// screen's counters.
			Set(status, "cafeWorkView", WorksCounter(screen.transform, "Works"));
			Set(status, "staffsConditionView", StaffView(screen.transform));
			MenuCafeStatus cafeView = Part<MenuCafeStatus>(screen.transform, "Cafe");
			HealthGauge gauge = Part<HealthGauge>(cafeView.transform, "Gauge");
			Set(gauge, "gaugeUI", Part<Image>(gauge.transform, "Fill"));
			// The gauge fill is reputation divided by the standard's maximum: 10 / 1000.
			Set(cafeView, "reputationGauge", gauge);
			Set(status, "cafeView", cafeView);
			screen.SetActive(true);
			EngineHost.Step();

			NoExceptions();
			MenuCafeWorksCounter works = screen.GetComponentInChildren<MenuCafeWorksCounter>();
			Assert.Equal("2", Shown(works, "orderCounter"));
			Assert.Equal("6", Shown(works, "totalCounter"));
			Assert.Equal("/ 2", Shown(collection, "foodTotalCounter"));
			Assert.Equal("/ 8", Shown(collection, "pieceTotalCounter"));
			Assert.Equal("#StaffCalm", screen.GetComponentInChildren<MenuStaffWorksStatus>().GetComponentInChildren<Text>().text);
			// reputation 10 of the story's standard 1000
			Assert.Equal(0.01f, gauge.GaugeUI.fillAmount, 3);
			Assert.Equal("#Dragon", Shown(dragon, "dragonName"));
		}

		// ---- the rankings page ----

		static MenuPointSetter Points(Transform parent, int count)
		{
			GameObject go = new GameObject("Points");
			go.transform.SetParent(parent);
			// Creates count point images under a new object. The rankings page reads how many are
			// enabled.
			MenuPointSetter points = go.AddComponent<MenuPointSetter>();
			Image[] images = new Image[count];
			for (int i = 0; i < count; i++)
			{
				images[i] = new GameObject("Point" + i).AddComponent<Image>();
				images[i].transform.SetParent(go.transform);
			}
			Set(points, "pointUIs", images);
			Set(points, "parent", go.AddComponent<RectTransform>());
			return points;
		}

		static CafeMenuRecipeDetail RankingPanel(Transform page, EvaluationToPoint evaluationToPoint)
		{
			GameObject frame = new GameObject("Frame");
			frame.transform.SetParent(page);
			GameObject go = new GameObject("Detail");
			go.transform.SetParent(frame.transform);
			CafeMenuRecipeDetail detail = go.AddComponent<CafeMenuRecipeDetail>();
			Set(detail, "nameText", go.AddComponent<Text>());
			Set(detail, "image", go.AddComponent<Image>());
			MenuRecipeRankSetter rank = new GameObject("Rank").AddComponent<MenuRecipeRankSetter>();
			// The rank shows 10 points; workmanship and total evaluation show 5 each.
			Set(rank, "pointSetter", Points(rank.transform, 10));
			Set(detail, "recipeRank", rank);
			Set(detail, "cookTempertureText", new GameObject("Temperature").AddComponent<Text>());
			Set(detail, "workmanship", Points(go.transform, 5));
			Set(detail, "totalEvaluation", Points(go.transform, 5));
			// Every panel shares the page's EvaluationToPoint and its evaluation list.
			Set(detail, "evaluationToPoint", evaluationToPoint);
			Set(detail, "slightlyIcon", new GameObject("Slightly"));
			Set(detail, "shortageIcon", new GameObject("Shortage"));
			return detail;
		}

		[Fact]
		public void TheRankingsPageShowsTheDaysRankedDishesAndHidesEmptyPlaces()
		{
			Cafe cafe = BuildCafe(1000f, 1000f);
			Evaluation none = Asset<Evaluation>("None");
			Evaluation fair = Asset<Evaluation>("Fair");
			// Fair covers -100..29 and good covers 30..100, so stew's average of 40 falls in good.
			fair.lower = -100;
			fair.upper = 29;
			Evaluation good = Asset<Evaluation>("Good");
			good.lower = 30;
			good.upper = 100;
			EvaluationList evaluations = OrderEvaluations(none, fair, good);
			Single<RecipeEvaluator>();
			Single<DishEvaluator>();
			EngineHost.Step();
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);
			Ate(cafe.gourmet, cafe.salad, 20);
			// Evaluates the orders directly at progress 90000 instead of through a day change, so
			// no result scene is involved.
			CafeEvaluator.Instance.UpdateCharacterSatisfactionAndCafeRepuration(OrderHistory.Instance.FindUnevaluateOrders(), 90000);

			GameObject page = new GameObject("OrderRanking");
			page.SetActive(false);
			// The page stays inactive while its panels are wired, then is activated.
			EvaluationToPoint evaluationToPoint = page.AddComponent<EvaluationToPoint>();
			Set(evaluationToPoint, "evaluationList", evaluations);
			// Three ranking places but only two dishes on the menu, so one place stays empty.
			CafeMenuRecipeDetail[] panels = { RankingPanel(page.transform, evaluationToPoint), RankingPanel(page.transform, evaluationToPoint), RankingPanel(page.transform, evaluationToPoint) };
			Set(page.AddComponent<MenuRecipeRanking>(), "contents", panels);
			page.SetActive(true);
			EngineHost.Step();

			NoExceptions();
			Assert.Contains("Stew", GetText(panels[0], "nameText"));
			Assert.Contains("Salad", GetText(panels[1], "nameText"));
			// The empty third place is hidden by deactivating its Frame, the panel's parent.
			Assert.False(panels[2].transform.parent.gameObject.activeSelf);
			// stew: average 40 points = "Good", the second evaluation: two stars
			MenuPointSetter stars = (MenuPointSetter)typeof(MenuRecipeDetail).GetField("totalEvaluation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panels[0]);
			Assert.Equal(2, Array.FindAll(stars.PointUIs, image => image.enabled).Length);
		}

		static string GetText(MenuRecipeDetail detail, string field)
		{
			// The Text fields are declared on MenuRecipeDetail, the type the panels are read as.
			return ((Text)typeof(MenuRecipeDetail).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(detail)).text;
		}

		// ---- the cafe's dressing ----

		static CafeExterior Exterior(string file, int start, int end)
		{
			// An exterior for a progress range, whose prefab is registered in the exterior bundle
			// under its lower-cased path.
			CafeExterior e = ScriptableObject.CreateInstance<CafeExterior>();
			e.startProgress = start;
			e.endProgress = end;
			e.assetBundleName = "cafe/exterior";
			e.fileName = file;
			GameObject prefab = EngineHost.CreatePrefab(file);
			AssetBundle.Register(AssetBundleEntity.GetPath("cafe/exterior"), "assets/brimelin/cafe/exterior/" + file + ".prefab", prefab);
			return e;
		}

		[Fact]
		public void TheCafeWearsTheExteriorOfTheStoryProgressAndHidesEventDressing()
		{
			BuildCafe(1000f, 1000f);
			Single<GallerySceneManager>();
			CafeExterior early = Exterior("CafeSmall", 0, 50000);
			// Progress 90000 falls in 50000..100000, so this exterior is the one spawned.
			CafeExterior current = Exterior("CafeWide", 50000, 100000);
			CafeExterior later = Exterior("CafeGrand", 100000, int.MaxValue);
			ObjectRelay relay = ScriptableObject.CreateInstance<ObjectRelay>();
			relay.relayObject = new GameObject("Exterior");
			// A placeholder child, so a child count of 1 afterwards shows it was replaced, not
			// added to.
			new GameObject("Placeholder").transform.SetParent(relay.relayObject.transform);
			Single<CafeExteriorSpawner>(c =>
			{
				c.cafeExteriorRelay = relay;
				c.cafeExteriors = new List<CafeExterior> { early, current, later };
			});
			GameObject sign = new GameObject("Sign");
			// The sign is tied to the current exterior and the terrace to a later one. The sign
			// keeps its object but loses the checker, while the terrace is destroyed.
			Set(sign.AddComponent<CafeExtensionChecker>(), "cafeExterior", current);
			GameObject terrace = new GameObject("Terrace");
			Set(terrace.AddComponent<CafeExtensionChecker>(), "cafeExterior", later);
			GameObject chairs = new GameObject("Chairs");
			Set(Spawn<CafeObjSwitcher>(), "eventDeactives", new[] { chairs });
			// In an event scene, the switcher deactivates its event objects.
			SceneSequencer.Instance.IsEventScene = true;
			GameObject piano = new GameObject("Piano");
			// Unity runs Awake and OnEnable for components on an inactive object only at
			// activation, so the event position is set before the replacement component reads it.
			piano.SetActive(false);
			Set(piano.AddComponent<CafeObjReplacement>(), "eventPosition", new Vector3(3f, 0f, 4f));
			piano.SetActive(true);

			// Two frames, enough for the spawner and the switches to act.
			EngineHost.Step(2);

			NoExceptions();
			Assert.Equal(1, relay.relayObject.transform.childCount);
			Assert.StartsWith("CafeWide", relay.relayObject.transform.GetChild(0).name);
			Assert.True(sign != null);
			Assert.Null(sign.GetComponent<CafeExtensionChecker>());
			Assert.True(terrace == null);
			Assert.False(chairs.activeSelf);
			Assert.Equal(new Vector3(3f, 0f, 4f), piano.transform.position);

			// Leaving the event scene brings the chairs back.
			SceneSequencer.Instance.IsEventScene = false;
			EngineHost.Step();
			Assert.True(chairs.activeSelf);
		}

		[Fact]
		public void TheCafeShowsSunShaftsOnSunnyDaytimeAndHidesDragonDressingWhileTheGrownDragonIsAwake()
		{
			BuildCafe(1000f, 1000f);
			Single<Weather>();
			DragonStatus dragon = Single<DragonStatus>();
			EngineHost.Step();
			// as a loaded game holds it
			Set(dragon, "currentDragonPhase", DragonStatus.DragonPhase.Young);
			GameObject shafts = new GameObject("SunShafts");
			GameObject nest = new GameObject("EmptyNest");
			CafeObjSwitcher switcher = Spawn<CafeObjSwitcher>();
			Set(switcher, "eventDeactives", new GameObject[0]);
			Set(switcher, "dragonActives", new[] { nest });
			Set(switcher, "sunShaftsActives", new[] { shafts });
			// Day 0 at noon, with the dragon awake.
			GameTimer.Instance.ResetGameTime(0, 12, 0, 0);

			EngineHost.Step();
			Assert.True(shafts.activeSelf);
			Assert.False(nest.activeSelf);

			// Both conditions change at once, the evening hour and the sleeping dragon, so the
			// shafts go out and the nest reappears.
			dragon.IsSleep = true;
			GameTimer.Instance.ResetGameTime(0, 18, 0, 0);
			EngineHost.Step();
			Assert.False(shafts.activeSelf);
			Assert.True(nest.activeSelf);

			// The next noon, but with rain, so the shafts stay off.
			GameTimer.Instance.ResetGameTime(1, 12, 0, 0);
			Weather.Instance.SetWeather(WeatherType.Rainy);
			EngineHost.Step();
			Assert.False(shafts.activeSelf);
			NoExceptions();
		}

		// ---- rules the day's evaluation rests on ----

		[Fact]
		public void SatisfactionAndReputationStayWithinTheStandardOfTheQuestProgress()
		{
			// Limits of 12 for reputation and 5 for satisfaction under the standard from progress
			// 30000.
			Cafe cafe = BuildCafe(12f, 5f);
			EngineHost.Step();
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);
			Ate(cafe.gourmet, cafe.salad, 20);
			// an order whose customer is unknown counts without a customer type's bonus
			Ate(null, cafe.salad, 20);

			CafeEvaluator.Instance.UpdateCharacterSatisfactionAndCafeRepuration(OrderHistory.Instance.FindUnevaluateOrders(), 90000);

			// 5 + 3 + 4 + 2
			Assert.Equal(14f, CafeReputation.Instance.DailyTotalOrderSatisfaction, 3);
			// 8 capped at 5, 4 kept; average 4.5
			Assert.Equal(5f, CharacterConditionRepository.Instance.Find(cafe.regular).Satisfaction, 3);
			// Gourmet: 20 * 0.1 * 2 = 4, under the limit of 5, so it is kept.
			Assert.Equal(4f, CharacterConditionRepository.Instance.Find(cafe.gourmet).Satisfaction, 3);
			// The null-customer order adds 2 to the daily total, but only the two known customers
			// enter the average: (5 + 4) / 2.
			Assert.Equal(4.5f, CafeReputation.Instance.AverageCustomerSatisfaction, 3);
			// 10 + 4.5 + 2.25 capped at 12
			Assert.Equal(12f, CafeReputation.Instance.Reputation, 3);
			NoExceptions();
		}

		[Fact]
		public void RankingsPutTheMostOrderedAndTheMostSatisfyingMenuDishFirst()
		{
			Cafe cafe = BuildCafe(1000f, 1000f);
			EngineHost.Step();
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);
			// Salad: 40 * 0.1 * 2 = 8. Stew: (5 + 3) / 2 = 4.
			Ate(cafe.gourmet, cafe.salad, 40);

			CafeEvaluator.Instance.UpdateCharacterSatisfactionAndCafeRepuration(OrderHistory.Instance.FindUnevaluateOrders(), 90000);

			// stew: 2 orders, 4 on average; salad: 1 order, 8
			Assert.Equal(new[] { cafe.stew, cafe.salad, null }, CafeReputation.Instance.OrderRanking);
			// Salad's 8 ranks above stew's 4. The third place is null because the menu holds only
			// two dishes.
			Assert.Equal(new[] { cafe.salad, cafe.stew, null }, CafeReputation.Instance.SatisfactionRanking);
			NoExceptions();
		}
	}
}
