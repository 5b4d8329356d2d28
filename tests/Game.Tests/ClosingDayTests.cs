using System;
using System.Collections.Generic;
using System.Reflection;
using BRIMELIN;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ClosingDayTests : EngineTest
	{
		const string DailyResultScene = "Assets/BRIMELIN/Scenes/Menu/MenuDailyResult.unity";

		// ---- data a scene / the asset files would hold ----

		static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new ArgumentException(field);
		}

		static T Asset<T>(string name) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			asset.name = name;
			ImportableObjectBase named = asset as ImportableObjectBase;
			if (named != null)
			{
				named.localizedName = new LocalizedTextReference(null, "#" + name);
			}
			return asset;
		}

		static L List<L, T>(params T[] items) where L : ImportableObjectList<T> where T : ImportableObjectBase
		{
			L list = Asset<L>(typeof(L).Name);
			list.list = new List<T>(items);
			return list;
		}

		/// <summary>Singleton components, built inactive so their fields are set before Awake.</summary>
		static T Single<T>(Action<T> setup = null) where T : Component
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			T c = go.AddComponent<T>();
			if (setup != null)
			{
				setup(c);
			}
			go.SetActive(true);
			return c;
		}

		static CafeWorksEvaluation Grade(int lower, int upper, int score)
		{
			CafeWorksEvaluation e = Asset<CafeWorksEvaluation>("Grade" + score);
			e.lower = lower;
			e.upper = upper;
			e.score = score;
			return e;
		}

		class Cafe
		{
			public Character regular, gourmet;
			public Dish stew, salad;
			public Quest main;
		}

		/// <summary>The cafe's standing services as the game's common scene holds them.</summary>
		static Cafe BuildCafe(float maxReputation, float maxSatisfaction)
		{
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			Single<LocalizedTextRepository>();
			Single<AssetBundleRepository>();
			Single<GameStartPrefabInstantiator>(g => Set(g, "finished", true));
			Single<SceneSequencer>();
			Single<PauseManager>();
			Single<OptionInfo>();
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), "assets/brimelin/audios/se/jingledailyresult.wav", AudioClip.Create("JingleDailyResult", 1000, 1, 1000, false));
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/nonplayablese"), "assets/brimelin/audios/nonplayablese/none.wav", AudioClip.Create("None", 1000, 1, 1000, false));
			Single<SEPlayer>();
			Single<DialogueManager>(d => d.gameObject.AddComponent<DialogueCreator>());
			Single<TransitionFadeScreen>();
			Single<PlayerSleeper>();
			Single<GameTimer>();

			Quest main = Asset<Quest>("Main");
			QuestTask task = Asset<QuestTask>("CafeOpen");
			task.progress = 90000;
			main.list = new List<QuestTask> { task };
			Single<QuestRepository>(r => Set(r, "quests", new List<Quest> { main }));
			Single<QuestConditionRepository>(r => Set(r, "questMain", main));

			Staff chef = Asset<Staff>("Chef");
			chef.level = Asset<StaffLevel>("ChefLevel");
			chef.level.list = new List<StaffStatusByLevel> { new StaffStatusByLevel { level = 1 } };
			Single<StaffConditionRepository>(r =>
			{
				r.staffs = List<StaffList, Staff>(chef);
				r.chef = chef;
			});
			Recipe stew = Asset<Recipe>("Stew");
			Recipe salad = Asset<Recipe>("Salad");
			Single<RecipeRepository>(r => Set(r, "recipeList", List<RecipeList, Recipe>(stew, salad)));
			Single<RecipeConditionRepository>();
			Single<DailyCollectionHolder>(h => Set(h, "categoryList", List<FoodstuffCategoryFirstList, FoodstuffCategoryFirst>()));

			Cafe cafe = new Cafe();
			cafe.main = main;
			cafe.regular = Customer("Regular", 1f);
			cafe.gourmet = Customer("Gourmet", 2f);
			Single<CharacterRepository>(r => Set(r, "characterList", List<CharacterList, Character>(cafe.regular, cafe.gourmet)));
			Single<CharacterConditionRepository>();

			Single<OrderRepository>();
			Single<OrderHistory>();
			Single<CafeWorksRepository>();
			MenuStaffConditionData calm = ScriptableObject.CreateInstance<MenuStaffConditionData>();
			calm.troubleCountUpper = 9;
			MenuStaffConditionDataList conditions = ScriptableObject.CreateInstance<MenuStaffConditionDataList>();
			Set(conditions, "staffConditionDataList", new[] { calm });
			Single<CafeWorksStatus>(s => Set(s, "conditionDataList", conditions));
			Single<CafeWorksEvaluator>(e =>
			{
				Set(e, "playerEvaluations", List<CafeWorksPlayerEvaluationList, CafeWorksEvaluation>(Grade(0, 100, 0)));
				Set(e, "staffEvaluations", List<CafeWorksStaffEvaluationList, CafeWorksEvaluation>(Grade(0, 100, 0)));
				Set(e, "staffTotalEvaluations", List<CafeWorksStaffTotalEvaluationList, CafeWorksEvaluation>(Grade(0, 1000, 0)));
				Set(e, "totalEvaluations", List<CafeWorksTotalEvaluationList, CafeWorksEvaluation>(Grade(0, 1000, 50)));
			});
			Single<CafeReputation>().Reputation = 10f;

			cafe.stew = MenuDish(stew);
			cafe.salad = MenuDish(salad);
			Single<CafeMenu>(m => Set(m, "dishs", new Dish[] { cafe.salad, cafe.stew, null, null, null, null, null, null, null, null }));

			StandardReputationList standards = ScriptableObject.CreateInstance<StandardReputationList>();
			standards.list.Add(new StandardReputation { mainQuestProgress = 0, minReputation = -1000, maxReputation = 1000, minSatisfaction = -1000, maxSatisfaction = 1000 });
			standards.list.Add(new StandardReputation { mainQuestProgress = 30000, minReputation = 0, maxReputation = maxReputation, minSatisfaction = 0, maxSatisfaction = maxSatisfaction });
			Single<CafeEvaluator>(e => Set(e, "standardReputationList", standards));
			return cafe;
		}

		/// <summary>A dish as cooking leaves it on the menu.</summary>
		static Dish MenuDish(Recipe recipe)
		{
			recipe.dishTemperature = Asset<DishTemperature>("Hot");
			Dish dish = new Dish();
			Set(dish, "recipe", recipe);
			Set(dish, "usedFoodstuffs", new ProducedFoodstuff[4]);
			DishAddedValue plain = Asset<DishAddedValue>("Plain");
			plain.localizedName = new LocalizedTextReference(null, "#{1}");
			Set(dish, "dishAddedValue", plain);
			Set(dish, "tasteCombination", Asset<TasteCombination>("Mild"));
			return dish;
		}

		static Character Customer(string name, float satisfactionBonusRate)
		{
			Character c = Asset<Character>(name);
			c.customerType = Asset<CustomerType>(name + "Type");
			c.customerType.satisfactionBonusRate = satisfactionBonusRate;
			return c;
		}

		static void Ate(Character customer, Dish dish, int evaluatedPoint)
		{
			Order order = new Order();
			order.customer = customer;
			order.ateDish = dish;
			order.result = Order.OrderResult.AteDish;
			order.evaluatedPoint = evaluatedPoint;
			OrderHistory.Instance.Add(order);
		}

		void NoExceptions()
		{
			Assert.Empty(this.Exceptions);
		}

		// ---- job 1: close the day ----

		[Fact]
		public void WhenTheDayChangesTheOrdersAreEvaluatedTheResultIsShownAndClosingItResumesTheGame()
		{
			bool resultShown = false;
			EngineHost.RegisterScene(DailyResultScene, scene => resultShown = true);
			Cafe cafe = BuildCafe(1000f, 1000f);
			Single<MenuDailyResultViewer>(v => Set(v, "menuDailyResult", DailyResultScene));
			CafeDailyEvaluationUpdater updater = Single<CafeDailyEvaluationUpdater>(u => Set(u, "questMain", cafe.main));
			EngineHost.Step();
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);
			Ate(cafe.gourmet, cafe.salad, 20);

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
			Assert.Equal(6f, reputation.AverageCustomerSatisfaction, 3);
			// 10 + average 6 + |6| * work bonus 50 / 100
			Assert.Equal(19f, reputation.Reputation, 3);
			Assert.Equal(10f, reputation.ReputationOld, 3);
			Assert.Equal(3, reputation.VisitorCount);
			Assert.Empty(OrderHistory.Instance.FindUnevaluateOrders());

			// the result screen closes (MenuDailyResultManager.Close removes its scene)
			SceneSequencer.RemoveScene(DailyResultScene);
			EngineHost.Step(60);

			NoExceptions();
			Assert.False(updater.Running);
			Assert.False(PauseManager.IsPaused);
		}

		// ---- job 2: the rankings page ----

		static MenuPointSetter Points(Transform parent, int count)
		{
			GameObject go = new GameObject("Points");
			go.transform.SetParent(parent);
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
			Set(rank, "pointSetter", Points(rank.transform, 10));
			Set(detail, "recipeRank", rank);
			Set(detail, "cookTempertureText", new GameObject("Temperature").AddComponent<Text>());
			Set(detail, "workmanship", Points(go.transform, 5));
			Set(detail, "totalEvaluation", Points(go.transform, 5));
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
			fair.lower = -100;
			fair.upper = 29;
			Evaluation good = Asset<Evaluation>("Good");
			good.lower = 30;
			good.upper = 100;
			EvaluationList evaluations = List<EvaluationList, Evaluation>(none, fair, good);
			Single<OrderEvaluator>(e =>
			{
				Set(e, "orderEvaluationList", evaluations);
				Set(e, "orderEvaluationNone", none);
			});
			Single<RecipeEvaluator>();
			Single<DishEvaluator>();
			EngineHost.Step();
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);
			Ate(cafe.gourmet, cafe.salad, 20);
			CafeEvaluator.Instance.UpdateCharacterSatisfactionAndCafeRepuration(OrderHistory.Instance.FindUnevaluateOrders(), 90000);

			GameObject page = new GameObject("OrderRanking");
			page.SetActive(false);
			EvaluationToPoint evaluationToPoint = page.AddComponent<EvaluationToPoint>();
			Set(evaluationToPoint, "evaluationList", evaluations);
			CafeMenuRecipeDetail[] panels = { RankingPanel(page.transform, evaluationToPoint), RankingPanel(page.transform, evaluationToPoint), RankingPanel(page.transform, evaluationToPoint) };
			Set(page.AddComponent<MenuRecipeRanking>(), "contents", panels);
			page.SetActive(true);
			EngineHost.Step();

			NoExceptions();
			Assert.Contains("Stew", GetText(panels[0], "nameText"));
			Assert.Contains("Salad", GetText(panels[1], "nameText"));
			Assert.False(panels[2].transform.parent.gameObject.activeSelf);
			// stew: average 40 points = "Good", the second evaluation: two stars
			MenuPointSetter stars = (MenuPointSetter)typeof(MenuRecipeDetail).GetField("totalEvaluation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panels[0]);
			Assert.Equal(2, Array.FindAll(stars.PointUIs, image => image.enabled).Length);
		}

		static string GetText(MenuRecipeDetail detail, string field)
		{
			return ((Text)typeof(MenuRecipeDetail).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(detail)).text;
		}

		// ---- job 3: the cafe's dressing ----

		static CafeExterior Exterior(string file, int start, int end)
		{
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
			CafeExterior current = Exterior("CafeWide", 50000, 100000);
			CafeExterior later = Exterior("CafeGrand", 100000, int.MaxValue);
			ObjectRelay relay = ScriptableObject.CreateInstance<ObjectRelay>();
			relay.relayObject = new GameObject("Exterior");
			new GameObject("Placeholder").transform.SetParent(relay.relayObject.transform);
			Single<CafeExteriorSpawner>(c =>
			{
				c.cafeExteriorRelay = relay;
				c.cafeExteriors = new List<CafeExterior> { early, current, later };
			});
			GameObject sign = new GameObject("Sign");
			Set(sign.AddComponent<CafeExtensionChecker>(), "cafeExterior", current);
			GameObject terrace = new GameObject("Terrace");
			Set(terrace.AddComponent<CafeExtensionChecker>(), "cafeExterior", later);
			GameObject chairs = new GameObject("Chairs");
			Set(Spawn<CafeObjSwitcher>(), "eventDeactives", new[] { chairs });
			SceneSequencer.Instance.IsEventScene = true;
			GameObject piano = new GameObject("Piano");
			piano.SetActive(false);
			Set(piano.AddComponent<CafeObjReplacement>(), "eventPosition", new Vector3(3f, 0f, 4f));
			piano.SetActive(true);

			EngineHost.Step(2);

			NoExceptions();
			Assert.Equal(1, relay.relayObject.transform.childCount);
			Assert.StartsWith("CafeWide", relay.relayObject.transform.GetChild(0).name);
			Assert.True(sign != null);
			Assert.Null(sign.GetComponent<CafeExtensionChecker>());
			Assert.True(terrace == null);
			Assert.False(chairs.activeSelf);
			Assert.Equal(new Vector3(3f, 0f, 4f), piano.transform.position);

			SceneSequencer.Instance.IsEventScene = false;
			EngineHost.Step();
			Assert.True(chairs.activeSelf);
		}

		// ---- rules the day's evaluation rests on ----

		[Fact]
		public void SatisfactionAndReputationStayWithinTheStandardOfTheQuestProgress()
		{
			Cafe cafe = BuildCafe(12f, 5f);
			EngineHost.Step();
			Ate(cafe.regular, cafe.stew, 50);
			Ate(cafe.regular, cafe.stew, 30);
			Ate(cafe.gourmet, cafe.salad, 20);

			CafeEvaluator.Instance.UpdateCharacterSatisfactionAndCafeRepuration(OrderHistory.Instance.FindUnevaluateOrders(), 90000);

			// 8 capped at 5, 4 kept; average 4.5
			Assert.Equal(5f, CharacterConditionRepository.Instance.Find(cafe.regular).Satisfaction, 3);
			Assert.Equal(4f, CharacterConditionRepository.Instance.Find(cafe.gourmet).Satisfaction, 3);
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
			Ate(cafe.gourmet, cafe.salad, 40);

			CafeEvaluator.Instance.UpdateCharacterSatisfactionAndCafeRepuration(OrderHistory.Instance.FindUnevaluateOrders(), 90000);

			// stew: 2 orders, 4 on average; salad: 1 order, 8
			Assert.Equal(new[] { cafe.stew, cafe.salad, null }, CafeReputation.Instance.OrderRanking);
			Assert.Equal(new[] { cafe.salad, cafe.stew, null }, CafeReputation.Instance.SatisfactionRanking);
			NoExceptions();
		}
	}
}
