/*
 * Runs the cafe's service end to end inside the engine host. It covers customers who arrive, sit,
 * order, are served or time out, and leave, and it also checks staff NPCs, the player's counter
 * work, seats, off-scene navigation, mob looks and notices. BuildCafe creates the navigation
 * points, the singleton components and the four order lists that every scenario shares.
 * BuildKitchen, Progress and PlayerInCafe add the staff, story and player sides on top of that
 * world, so they run after it. Behavior trees are built from When sequences keyed by NpcState
 * assets and are assigned before the NPCs are spawned or stepped. Each test then advances frames
 * with EngineHost.Step or StepUntil and asserts on the repositories, order lists and NPC states
 * that the trees changed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The cafe service: customers, orders, staff, seats and NPC movement, run by Npc and the
	/// BehaviorDesigner stand-in over trees built here from the project's tasks, as the tree assets hold them.
	/// </summary>
	public class CafeServiceTests : EngineTest
	{
		// ---------------------------------------------------------------- world (what the cafe scene and its assets hold)

		static T Make<T>(string name, Action<T> init = null) where T : Component
		{
			// The object starts inactive so that the component's Awake and OnEnable wait until
			// init has filled its fields. If the object were created active, those callbacks would
			// run on the default values, and singletons would register before their lists and
			// assets were set.
			var go = new GameObject(name);
			go.SetActive(false);
			var c = go.AddComponent<T>();
			// init is optional. With null, the component wakes on its defaults, as most
			// repositories made by BuildCafe do.
			if (init != null)
			{
				init(c);
			}
			// Activation happens only after init, so Awake sees the configured fields. The
			// component is returned active, and tests read the singletons' Instance right after.
			go.SetActive(true);
			return c;
		}

		/// <summary>
		/// Only the asset name is set. Tests compare it later, for example to check that an order's
		/// evaluation is the one named Great.
		/// </summary>
		static T Asset<T>(string name) where T : ScriptableObject
		{
			var a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			return a;
		}

		/// <summary>
		/// Wraps a state in a SharedNpcState so that a task's nextState or timeOutState can point
		/// at a state asset built in the test.
		/// </summary>
		static SharedNpcState S(NpcState s) { return new SharedNpcState { Value = s }; }

		/// <summary>
		/// Keeps every object BuildCafe creates that later helpers and assertions need to reach
		/// again, such as the seat group, the entrance and exit points, the four order lists, the
		/// menu dishes and the customer.
		/// </summary>
		sealed class Cafe
		{
			/// <summary>
			/// Every point made through Point is added to this area's navigatioPoints, including
			/// each seat's conversation and dish points.
			/// </summary>
			public NpcNavigationArea area;
			/// <summary>
			/// The group that marks a point as a customer seat. TryOccupyObject, the spawner's seat
			/// check and the sojourn schedule all search it.
			/// </summary>
			public NpcNavigationGroup seatGroup;
			public NpcNavigationPoint entrance;
			public NpcNavigationPoint exit;
			/// <summary>
			/// Seats are kept in creation order: seats[i] sits at (2 + i, 0, 3), so Seat0 is at (2,
			/// 0, 3).
			/// </summary>
			public List<NpcNavigationPoint> seats = new List<NpcNavigationPoint>();
			/// <summary>
			/// An order moves through these four lists in turn: waiting to be taken, then cooking,
			/// then serving, then clean-up. Each list is also held by a scene OrderListEntity of
			/// the same name.
			/// </summary>
			public OrderList waitOrderList;
			public OrderList waitCookingList;
			public OrderList waitServingList;
			public OrderList waitCleanUpList;
			public Taste sweet;
			public Taste sour;
			public Recipe cake;
			public Recipe soup;
			public Dish cakeDish;
			public Dish soupDish;
			public Character customer;
			public EvaluationList evaluations;
			/// <summary>
			/// The waiter's NpcSentNotify sends this notify, and the customer's NpcWaitOrderNotify
			/// waits for it before the customer moves to eating.
			/// </summary>
			public NpcNotify served;
			/// <summary>
			/// BuildCafe resets the clock to 10:00. Tests that set 11:01 therefore pass the
			/// customer's one-hour order time-out.
			/// </summary>
			public GameTimer timer;
			public PlayableCafeWorks works;
		}

		/// <summary>
		/// Creates a navigation point in the cafe area, together with its scene entity. When a
		/// group is given, the point also becomes a seat. Its conversation point is one unit
		/// towards -z and its dish point one unit up. For Seat0 at (2, 0, 3), these are (2, 0, 2)
		/// and (2, 1, 3). The dish model is expected at (2, 1, 3).
		/// </summary>
		static NpcNavigationPoint Point(Cafe cafe, string name, Vector3 position, NpcNavigationGroup group = null)
		{
			var p = Asset<NpcNavigationPoint>(name);
			p.area = cafe.area;
			p.position = position;
			p.rotation = Quaternion.identity;
			// Starts with no links. The movement test adds links afterwards.
			p.links = new List<NpcNavigationPointLink>();
			p.groups = new List<NpcNavigationGroup>();
			// The recursive calls for the talk and dish points pass no group, so the recursion
			// stops after one level and those two points are not occupiable.
			if (group != null)
			{
				// Group membership is what makes a point occupiable. The entrance belongs to no
				// group, and occupying it fails.
				p.groups.Add(group);
				var seat = Asset<Seat>(name + "Seat");
				seat.offset = Asset<SeatOffset>("offset");
				// A seated NPC stands this high above the seat point. A customer in a sitting
				// state at Seat0 ends up at (2, 0.5, 3).
				seat.offset.height = 0.5f;
				seat.offset.chairOffset = Asset<ChairOffset>("chair");
				seat.conversationPoint = Point(cafe, name + "Talk", position + new Vector3(0, 0, -1));
				seat.dishPoint = Point(cafe, name + "Dish", position + new Vector3(0, 1, 0));
				p.option = seat;
			}
			// The point joins the area list before its entity is built, so the area already holds
			// it when the entity wakes.
			cafe.area.navigatioPoints.Add(p);
			// the point's object in the loaded cafe scene
			Make<NpcNavigationPointEntity>(name, e => e.navigationPoint = p).transform.position = position;
			return p;
		}

		/// <summary>
		/// Produces a menu dish for the recipe with a music success rate of 1. The same taste is
		/// passed in both taste positions, and rank is passed through as the dish rank. The staff
		/// test relies on rank 3.
		/// </summary>
		static Dish MenuDish(Recipe recipe, Taste main, int rank)
		{
			var dish = new Dish();
			dish.OnProduced(new DishProducer.ProduceParam { recipe = recipe, musicActionSuccessRate = 1f }, rank, 3, null, main, main, null, null, 0);
			return dish;
		}

		/// <summary>
		/// Builds the shared world in dependency order: the navigation scene and points, the clock
		/// and the occupancy, NPC and spawner singletons, then the menu, the customer, the order
		/// system, the four lists and the works object. seatCount defaults to two seats.
		/// </summary>
		static Cafe BuildCafe(int seatCount = 2)
		{
			var cafe = new Cafe();
			// Named after the cafe scene that the story test loads as Cafe01.
			var scene = Asset<NpcNavigationScene>("Cafe01");
			cafe.area = Asset<NpcNavigationArea>("CafeHall");
			cafe.area.navigatioPoints = new List<NpcNavigationPoint>();
			scene.AddArea(cafe.area);
			cafe.seatGroup = Asset<NpcNavigationGroup>("CustomerSeat");
			// The entrance (0, 0, 0) and the exit (0, 0, -2) are given no group, so they are never
			// seats.
			cafe.entrance = Point(cafe, "Entrance", new Vector3(0, 0, 0));
			cafe.exit = Point(cafe, "Exit", new Vector3(0, 0, -2));
			// With seatCount 2 this adds Seat0 at (2, 0, 3) and Seat1 at (3, 0, 3).
			for (int i = 0; i < seatCount; i++)
			{
				cafe.seats.Add(Point(cafe, "Seat" + i, new Vector3(2 + i, 0, 3), cafe.seatGroup));
			}

			Make<SceneSequencer>("SceneSequencer");
			cafe.timer = Make<GameTimer>("GameTimer");
			// 10:00 lies inside the 9:00 to 18:00 orderable window that Progress sets.
			cafe.timer.ResetGameTime(0, 10, 0, 0);
			// Only this scene is registered with the repository. Points of any other scene, such
			// as the movement test's field, are reached only through area entrances.
			Make<NpcNavigationPointRepository>("NpcNavigationPointRepository", r => r.scenes.Add(scene));
			Make<OccupiablePointConditionRepository>("OccupiablePointConditionRepository");
			Make<NpcSystem>("NpcSystem");
			// The spawner learns which group counts as customer seats.
			Make<CustomerSpawner>("CustomerSpawner", c => c.customerSeatGroup = cafe.seatGroup);

			cafe.sweet = Asset<Taste>("Sweet");
			cafe.sour = Asset<Taste>("Sour");
			cafe.cake = Asset<Recipe>("Cake");
			cafe.soup = Asset<Recipe>("Soup");
			// Both menu dishes have rank 3. The cake is sweet and the soup is sour, which lets the
			// customer's taste decide between them.
			cafe.cakeDish = MenuDish(cafe.cake, cafe.sweet, 3);
			cafe.soupDish = MenuDish(cafe.soup, cafe.sour, 3);
			Make<DishEvaluator>("DishEvaluator", d =>
			{
				Set(d, "unconfirmedDish", new Dish());
				Set(d, "failedDish", new Dish());
				Set(d, "tasteCombinationList", Asset<TasteCombinationList>("TasteCombinations"));
			});
			// The menu has ten slots, and only the first two hold dishes.
			Make<CafeMenu>("CafeMenu", m => Set(m, "dishs", new Dish[] { cafe.cakeDish, cafe.soupDish, null, null, null, null, null, null, null, null }));

			cafe.customer = Asset<Character>("Mia");
			// Mia likes sweet and dislikes sour. In the visit test, DecisionOrderDish therefore
			// picks the cake, and the eaten cake scores above 60.
			cafe.customer.favoritedTaste = cafe.sweet;
			cafe.customer.unfavoritedTaste = cafe.sour;
			cafe.customer.characterHolder = EngineHost.CreatePrefab("MiaModel");
			cafe.customer.dailyConversationPrefab = EngineHost.CreatePrefab("MiaTalk");
			var characters = Asset<CharacterList>("Characters");
			characters.list.Add(cafe.customer);
			Make<CharacterRepository>("CharacterRepository", r => Set(r, "characterList", characters));
			Make<CharacterConditionRepository>("CharacterConditionRepository");

			Make<OrderRepository>("OrderRepository");
			Make<OrderHistory>("OrderHistory");
			cafe.evaluations = Asset<EvaluationList>("Evaluations");
			// Score ranges: Bad covers -100 to 0, Good 1 to 60, and Great 61 to 100. A timed-out
			// order scored -100 falls in Bad, and an eaten cake that must be named Great needs at
			// least 61.
			foreach (var (name, lower, upper) in new[] { ("Bad", -100, 0), ("Good", 1, 60), ("Great", 61, 100) })
			{
				var e = Asset<Evaluation>(name);
				e.lower = lower;
				e.upper = upper;
				cafe.evaluations.list.Add(e);
			}
			// The evaluator gets the list whose first entry is Bad.
			Make<OrderEvaluator>("OrderEvaluator", o => Set(o, "orderEvaluationList", cafe.evaluations));

			cafe.waitOrderList = OrderListOf("WaitOrder");
			cafe.waitCookingList = OrderListOf("WaitCooking");
			cafe.waitServingList = OrderListOf("WaitServing");
			cafe.waitCleanUpList = OrderListOf("WaitCleanUp");
			cafe.served = Asset<NpcNotify>("Served");
			// Built by hand because two components go on one object. Both are added while it is
			// inactive, so neither wakes until the four lists and the tutorial data are set.
			var works = new GameObject("PlayableCafeWorks");
			works.SetActive(false);
			works.AddComponent<OrderContractor>();
			cafe.works = works.AddComponent<PlayableCafeWorks>();
			Set(cafe.works, "waitOrderList", cafe.waitOrderList);
			Set(cafe.works, "waitCookingList", cafe.waitCookingList);
			Set(cafe.works, "waitServingList", cafe.waitServingList);
			Set(cafe.works, "waitCleanUpList", cafe.waitCleanUpList);
			// Start progress is 100 and end progress is 200. The tutorial test replaces these
			// tasks with its own quest tasks.
			var tutorial = new PlayableCafeWorks.TutorialData();
			tutorial.startTask = Asset<QuestTask>("TutorialStart");
			tutorial.startTask.progress = 100;
			tutorial.endTask = Asset<QuestTask>("TutorialEnd");
			tutorial.endTask.progress = 200;
			tutorial.eatingTask = Asset<QuestTask>("TutorialEating");
			Set(cafe.works, "tutorial", tutorial);
			works.SetActive(true);
			// One plate asset is shared by both recipes. The plate and dish models are what the
			// spawned dish shows.
			var plate = Asset<Plate>("Plate");
			plate.platePrefab = EngineHost.CreatePrefab("PlateModel");
			cafe.cake.plate = plate;
			cafe.cake.dishPrefab = EngineHost.CreatePrefab("CakeModel");
			cafe.soup.plate = plate;
			cafe.soup.dishPrefab = EngineHost.CreatePrefab("SoupModel");
			return cafe;
		}

		/// <summary>
		/// Creates an order list and a scene OrderListEntity of the same name that holds it.
		/// </summary>
		static OrderList OrderListOf(string name)
		{
			var list = Asset<OrderList>(name);
			Make<OrderListEntity>(name, e => e.orderList = list);
			return list;
		}

		/// <summary>An NPC pool whose prefab is the customer object (Npc, NavMeshAgent, Occupier, OrderContractor, ConversationActor, trees).</summary>
		static NpcPool CustomerPool(int size, params string[] trees)
		{
			var prefab = EngineHost.CreatePrefab("Customer");
			prefab.AddComponent<NavMeshAgent>().enabled = false;
			prefab.AddComponent<Occupier>();
			prefab.AddComponent<OrderContractor>();
			prefab.AddComponent<ConversationActor>();
			prefab.AddComponent<NpcStateSubject>();
			foreach (var name in trees)
			{
				prefab.AddComponent<BehaviorTree>().BehaviorName = name;
			}
			prefab.AddComponent<Npc>();
			// The pool creates size NPCs from the prefab. Pooled then lists them.
			var pool = Asset<NpcPool>("CustomerPool");
			pool.npcPrefab = prefab;
			pool.poolSize = size;
			return pool;
		}

		/// <summary>
		/// Passes true to include inactive children, so unspawned and despawned NPCs are listed
		/// too. Tests filter with IsDespawned to count the active ones.
		/// </summary>
		static List<Npc> Pooled(NpcPool pool)
		{
			return new List<Npc>(pool.GetPoolEntity().GetComponentsInChildren<Npc>(true));
		}

		/// <summary>
		/// Returns the first tree with that BehaviorName, or null. Callers assign RootTask on the
		/// result straight away, so the name must be one given to the pool or the scene NPC.
		/// </summary>
		static BehaviorTree Tree(Npc npc, string name)
		{
			foreach (var bt in npc.GetComponents<BehaviorTree>())
			{
				if (bt.BehaviorName == name)
				{
					return bt;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds each sequence in the order given. Every sequence is keyed by its own NpcState, so
		/// states reached by no sequence have no tasks to run.
		/// </summary>
		static NpcStateSelector Selector(params NpcStateSequence[] sequences)
		{
			var root = new NpcStateSelector();
			foreach (var s in sequences)
			{
				root.AddChild(s);
			}
			return root;
		}

		/// <summary>
		/// Builds the sequence for one state. A call with no tasks gives an empty sequence, which
		/// the player tests use for states that wait for the player or the works object to move the
		/// NPC on.
		/// </summary>
		static NpcStateSequence When(NpcState state, params Task[] tasks)
		{
			var seq = new NpcStateSequence { state = state };
			foreach (var t in tasks)
			{
				seq.AddChild(t);
			}
			return seq;
		}

		/// <summary>The customer's states and tree ("Customer"), as the tree asset would hold it.</summary>
		sealed class CustomerStates
		{
			/// <summary>
			/// Each state is a separate asset, so the tests can check npc.state by identity against
			/// these fields.
			/// </summary>
			public NpcState enter = Asset<NpcState>("CustomerEnter");
			public NpcState order = Asset<NpcState>("CustomerOrder");
			public NpcState eat = Asset<NpcState>("CustomerEat");
			public NpcState timeOut = Asset<NpcState>("CustomerTimeOut");
			public NpcState leave = Asset<NpcState>("CustomerLeave");
			public NpcState leftUnfed = Asset<NpcState>("CustomerLeftUnfed");
		}

		/// <summary>
		/// The customer tree has two paths. A fed customer goes enter, order, eat, leave. A
		/// customer who is never served goes enter, order, timeOut, leftUnfed. Only the fed path
		/// pushes the order to the clean-up list, because only an eaten dish leaves a plate. The
		/// root is assigned to npc's Customer tree, so this must run before the NPC is spawned.
		/// </summary>
		static CustomerStates CustomerTree(Cafe cafe, NpcPool pool, Npc npc)
		{
			var st = new CustomerStates();
			// Marking order and eat as sitting is what places the NPC at the seat height: seat
			// point plus 0.5.
			st.order.sitting = true;
			st.eat.sitting = true;
			// TryOccupyObject writes the chosen seat into this shared variable, and NpcMove reads
			// it as its target. With continueOccupy, the seat stays held while the customer walks
			// there.
			var seat = new SharedNpcNavigationPoint();
			// On time-out, the order is taken off whichever of these three lists holds it. The
			// time-out test puts it on the cooking list and then expects that list to be empty.
			var cancel = new List<OrderList> { cafe.waitOrderList, cafe.waitCookingList, cafe.waitServingList };
			Tree(npc, "Customer").RootTask = Selector(
				When(st.enter,
					new SetCharacterCafeArrivalTime(),
					new ClearCharacterOrderedRecipe(),
					new TryOccupyObject { group = new SharedNpcNavigationGroup { Value = cafe.seatGroup }, resultPoint = seat },
					new NpcMove { target = seat, nextState = S(st.order), continueOccupy = true }),
				When(st.order,
					new CreateOrder(),
					new DecisionOrderDish(),
					new PushOrder { orderList = new SharedOrderList { Value = cafe.waitOrderList } },
					new NpcWaitOrderNotify
					{
						waitNotify = new SharedNpcNotify { Value = cafe.served },
						nextState = S(st.eat),
						timeOut = new SharedGameTime { Value = new GameTime(TimeSpan.FromHours(1)) },
						timeOutState = S(st.timeOut),
						timeOutCancelOrders = cancel,
					}),
				When(st.eat,
					new ServedDishToCustomer(),
					new SetOrderResult { orderResult = Order.OrderResult.AteDish },
					new EvaluateOrder(),
					new AddOrderHistory(),
					new SetCharacterLastAteTime(),
					new NpcMove { target = new SharedNpcNavigationPoint { Value = cafe.exit }, nextState = S(st.leave) }),
				When(st.timeOut,
					new SetOrderResult { orderResult = Order.OrderResult.NotAteTimeOut },
					new EvaluateOrder(),
					new AddOrderHistory(),
					new NpcMove { target = new SharedNpcNavigationPoint { Value = cafe.exit }, nextState = S(st.leftUnfed) }),
				When(st.leave,
					new SetCustomerLeaveTime(),
					new PushOrder { orderList = new SharedOrderList { Value = cafe.waitCleanUpList } },
					new ClearOrder(),
					new DespawnCustomer { pool = pool }),
				When(st.leftUnfed,
					new SetCustomerLeaveTime(),
					new ClearOrder(),
					new DespawnCustomer { pool = pool }));
			return st;
		}

		/// <summary>Story progress, reputation, weather and lodger table the spawn rules read (as the Common scene holds them).</summary>
		static void Progress(Cafe cafe, int mainProgress, float reputation, params QuestTask[] tasks)
		{
			// Prepares the story and spawn context that the customer rules read. The main quest
			// holds the given tasks, or a single placeholder task if none are given. The main
			// progress is set directly, and reputation, standard reputation, weather, an empty
			// lodger table and the spawn timings are filled in. It reads CustomerSpawner.Instance,
			// so BuildCafe must run first.
			var main = Asset<Quest>("Main");
			main.list.AddRange(tasks);
			// With no tasks, one placeholder task keeps the quest list from being empty.
			if (tasks.Length == 0)
			{
				main.list.Add(Asset<QuestTask>("Task"));
			}
			Make<QuestRepository>("QuestRepository", r => Set(r, "quests", new List<Quest> { main }));
			Make<QuestConditionRepository>("QuestConditionRepository", r =>
			{
				Set(r, "questMain", main);
			});
			// The progress is written after the repository has woken with the main quest, and it
			// overrides the repository's starting value.
			QuestConditionRepository.Instance.QuestMainCondition.progress = mainProgress;
			Make<Weather>("Weather");
			Make<CafeReputation>("CafeReputation").Reputation = reputation;
			var standard = Asset<StandardReputationList>("StandardReputation");
			// A single standard entry of reputation 10 from progress 0. Tests pass reputation 10,
			// which matches it.
			standard.list.Add(new StandardReputation { mainQuestProgress = 0, reputation = 10 });
			Make<CafeEvaluator>("CafeEvaluator", e => Set(e, "standardReputationList", standard));
			var spans = Asset<SojournSpanList>("Sojourn");
			// The lodger table starts empty. The lodger test adds its spans afterwards.
			spans.list = new List<SojournSpan>();
			Make<SojournCustomerSpawner>("SojournCustomerSpawner", s => s.spanList = spans);
			var spawner = CustomerSpawner.Instance;
			// Customers can be ordered for from 9:00 to 18:00. The 10:00 start time lies inside
			// this window.
			spawner.cafeOrderableTime = Asset<TimeSlot>("Orderable");
			spawner.cafeOrderableTime.startTime = new GameTime(TimeSpan.FromHours(9));
			spawner.cafeOrderableTime.endTime = new GameTime(TimeSpan.FromHours(18));
			spawner.spawnInterval = Asset<CustomerSpawnInterval>("Interval");
			spawner.spawnInterval.sunny = Asset<TimeSlot>("SunnyInterval");
			// The spawn interval in sunny weather is 20 to 30 minutes. The spawner test checks
			// that the chosen interval falls in this range.
			spawner.spawnInterval.sunny.startTime = new GameTime(TimeSpan.FromMinutes(20));
			spawner.spawnInterval.sunny.endTime = new GameTime(TimeSpan.FromMinutes(30));
		}

		/// <summary>
		/// A spawnable regular customer who is eligible from the given main progress. For example,
		/// "Later" with 5 stays away while the main progress is 1. The list of arrival times starts
		/// empty.
		/// </summary>
		static Character Customer(Cafe cafe, string name, int questMainProgress)
		{
			var c = Asset<Character>(name);
			c.customerType = Asset<CustomerType>("Regular");
			c.customerType.spawnable = true;
			c.spawnRequirement.questMainProgress = questMainProgress;
			c.spawnRequirement.cafeArrivalTimes = new List<GameTime>();
			c.characterHolder = EngineHost.CreatePrefab(name + "Model");
			c.dailyConversationPrefab = EngineHost.CreatePrefab(name + "Talk");
			return c;
		}

		/// <summary>A scene NPC standing at a point with one tree (the spawner, staff).</summary>
		static Npc SceneNpc(string name, NpcNavigationPoint at, NpcState state, string tree, Task root, Action<GameObject> parts = null)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			// The agent starts disabled, like the pooled customers' agents.
			go.AddComponent<NavMeshAgent>().enabled = false;
			if (parts != null)
			{
				parts(go);
			}
			var bt = go.AddComponent<BehaviorTree>();
			bt.BehaviorName = tree;
			bt.RootTask = root;
			var npc = go.AddComponent<Npc>();
			npc.startPoint = at;
			npc.currentPoint = at;
			npc.startState = state;
			npc.state = state;
			npc.startBehaviorTreeName = tree;
			npc.currentBehaviorTreeName = tree;
			go.SetActive(true);
			return npc;
		}

		/// <summary>The kitchen and staff side of the cafe scene: staff conditions, operations, chef service, stock, producer.</summary>
		sealed class Kitchen
		{
			/// <summary>
			/// The waiter takes orders and serves and clears dishes. The chef cooks.
			/// </summary>
			public Staff waiter;
			public Staff chef;
			public StaffLevel levels;
			/// <summary>
			/// The success and the slip operation for each category, kept so that tests can compare
			/// LastOperation and Evaluate results by identity.
			/// </summary>
			public Dictionary<StaffOperation.Category, StaffOperation> success = new Dictionary<StaffOperation.Category, StaffOperation>();
			public Dictionary<StaffOperation.Category, StaffOperation> failure = new Dictionary<StaffOperation.Category, StaffOperation>();
			public NpcPool dishPool;
		}

		/// <summary>
		/// Adds the staff side to a built cafe. It creates the level table, the two staff, one
		/// success and one slip operation per category, the condition data, the chef service, stock
		/// and added-value repositories, the dish producer, the recipes, and a pool of two dish
		/// NPCs. The foodstuffs given become the stock repository's list. None are given unless the
		/// stock test passes flour.
		/// </summary>
		static Kitchen BuildKitchen(Cafe cafe, params Foodstuff[] foodstuffs)
		{
			var k = new Kitchen();
			k.levels = Asset<StaffLevel>("Levels");
			k.levels.list = new List<StaffStatusByLevel>();
			for (int level = 1; level <= 5; level++)
			{
				// The experience needed grows by 100 per level: level 1 needs 0, level 3 needs 200
				// and level 5 needs 400.
				k.levels.list.Add(new StaffStatusByLevel { level = level, requirementExperiences = (level - 1) * 100 });
			}
			// The waiter accepts the order, serving and clean-up lists, and the chef accepts only
			// the cooking list.
			k.waiter = StaffOf("Waiter", k.levels, cafe.waitOrderList, cafe.waitServingList, cafe.waitCleanUpList);
			k.chef = StaffOf("Chef", k.levels, cafe.waitCookingList);
			var staffs = Asset<StaffList>("Staffs");
			staffs.list.Add(k.waiter);
			staffs.list.Add(k.chef);
			Make<StaffConditionRepository>("StaffConditionRepository", r =>
			{
				r.staffs = staffs;
				r.chef = k.chef;
			});
			var operations = Asset<StaffOperationList>("Operations");
			// Only Order, Cook and Serve get operations. Clearing plates is never evaluated, so
			// the waiter's last operation after a full visit is the Serve one.
			foreach (StaffOperation.Category category in new[] { StaffOperation.Category.Order, StaffOperation.Category.Cook, StaffOperation.Category.Serve })
			{
				var ok = Asset<StaffOperation>(category + "Done");
				ok.success = true;
				ok.category = category;
				// A successful operation takes 5 game minutes.
				ok.time = new GameTime(TimeSpan.FromMinutes(5));
				var bad = Asset<StaffOperation>(category + "Slip");
				bad.category = category;
				bad.occurrenceRate = 1f;
				// A slip costs the order 20 service points and takes 10 minutes. The staff level
				// test expects exactly -20 and 10 minutes.
				bad.addEvaluationPoints = -20;
				bad.time = new GameTime(TimeSpan.FromMinutes(10));
				operations.list.Add(ok);
				operations.list.Add(bad);
				k.success[category] = ok;
				k.failure[category] = bad;
			}
			Make<StaffOperationEvaluator>("StaffOperationEvaluator", e => e.staffOperations = operations);
			Make<CafeWorksStatus>("CafeWorksStatus", c =>
			{
				var data = Asset<MenuStaffConditionDataList>("StaffConditionData");
				var calm = Asset<MenuStaffConditionData>("Calm");
				// One condition entry covers trouble counts up to 99.
				calm.troubleCountUpper = 99;
				Set(data, "staffConditionDataList", new[] { calm });
				Set(c, "conditionDataList", data);
			});
			Make<CookingServiceChef>("CookingServiceChef");
			var foodstuffList = Asset<FoodstuffList>("Foodstuffs");
			foodstuffList.list = new List<Foodstuff>(foodstuffs);
			var addedValues = Asset<FoodstuffAddedValueList>("AddedValues");
			// The one added value Plain, at index 0. The stock test fetches it with Find(0).
			addedValues.list = new List<FoodstuffAddedValue> { Asset<FoodstuffAddedValue>("Plain") };
			Make<FoodstuffRepository>("FoodstuffRepository", r => Set(r, "foodstuffList", foodstuffList));
			Make<FoodstuffAddedValueRepository>("FoodstuffAddedValueRepository", r => Set(r, "addedValues", addedValues));
			Make<ItemInventory>("ItemInventory", i => Set(i, "foodstuffAddedValueList", addedValues));
			var dishValues = Asset<DishAddedValueList>("DishAddedValues");
			dishValues.list.Add(Asset<DishAddedValue>("Plain"));
			Make<DishProducer>("DishProducer", d => Set(d, "dishAddedValueList", dishValues));
			var recipes = Asset<RecipeList>("Recipes");
			recipes.list.Add(cafe.cake);
			recipes.list.Add(cafe.soup);
			Make<RecipeRepository>("RecipeRepository", r => Set(r, "recipeList", recipes));
			// No recipes are unlocked at the start.
			Make<RecipeConditionRepository>("RecipeConditionRepository", r => Set(r, "startUnlockedRecipes", new List<Recipe>()));

			// The served-dish NPC: SpawnOrderDish takes it from this pool of two and
			// DespawnOrderDish returns it.
			var dishPrefab = EngineHost.CreatePrefab("DishNpc");
			dishPrefab.AddComponent<NavMeshAgent>().enabled = false;
			dishPrefab.AddComponent<OrderContractor>();
			dishPrefab.AddComponent<BehaviorTree>().BehaviorName = "Dish";
			dishPrefab.AddComponent<Npc>();
			k.dishPool = Asset<NpcPool>("DishPool");
			k.dishPool.npcPrefab = dishPrefab;
			k.dishPool.poolSize = 2;
			return k;
		}

		/// <summary>The model of a served dish: a DishPlate that puts the recipe's dish and plate models on it.</summary>
		static GameObject DishPlatePrefab()
		{
			var prefab = EngineHost.CreatePrefab("DishPlate");
			prefab.AddComponent<DishPlate>();
			return prefab;
		}

		/// <summary>
		/// Each staff member gets the shared level table and the lists they accept orders from.
		/// </summary>
		static Staff StaffOf(string name, StaffLevel levels, params OrderList[] accepts)
		{
			var staff = Asset<Staff>(name);
			staff.level = levels;
			staff.acceptOrders = new List<OrderList>(accepts);
			return staff;
		}

		/// <summary>
		/// Staff start at the entrance with a tree named Staff. StaffEntity ties the NPC to its
		/// staff asset, and Occupier and OrderContractor let the staff member hold points and
		/// orders.
		/// </summary>
		static Npc StaffNpc(Cafe cafe, Staff staff, NpcState idle, Task root)
		{
			return SceneNpc(staff.name + "Npc", cafe.entrance, idle, "Staff", root, go =>
			{
				go.AddComponent<Occupier>();
				go.AddComponent<OrderContractor>();
				go.AddComponent<StaffEntity>().staff = staff;
				go.AddComponent<NpcStateSubject>();
			});
		}

		/// <summary>StaffGetOperationTime is internal to the game assembly; the tree asset creates it by type as the runtime does.</summary>
		static Task OperationTime(SharedGameTime target)
		{
			// The type is looked up in the assembly that holds StaffWaitOrder. The true argument
			// lets Activator use a non-public constructor. If the name is not found, GetType
			// returns null and the call throws. The shared time it writes is read afterwards by
			// NpcWaitGameTime.
			var task = (Task)Activator.CreateInstance(typeof(StaffWaitOrder).Assembly.GetType("BRIMELIN.BehaviorDesigner.StaffGetOperationTime"), true);
			Set(task, "targetVariable", target);
			return task;
		}

		/// <summary>
		/// The idle wait has an eight-hour time-out that leads back to the same idle state.
		/// </summary>
		static StaffWaitOrder WaitOrder(NpcState idle)
		{
			return new StaffWaitOrder { timeOut = new SharedGameTime { Value = new GameTime(TimeSpan.FromHours(8)) }, timeOutState = S(idle) };
		}

		/// <summary>The waiter's tree: take orders at the customer's table, serve dishes, clear plates.</summary>
		static Task WaiterTree(Cafe cafe, Kitchen k, NpcState idle)
		{
			// Setting nextStaffState on each list ties that list to the state in which the staff
			// member handles it. The same state assets key the tree's sequences, so the tree runs
			// the matching sequence.
			var goTake = cafe.waitOrderList.nextStaffState = Asset<NpcState>("WaiterGoTake");
			var serve = cafe.waitServingList.nextStaffState = Asset<NpcState>("WaiterServe");
			var clean = cafe.waitCleanUpList.nextStaffState = Asset<NpcState>("WaiterClean");
			var take = Asset<NpcState>("WaiterTake");
			var talk = new SharedNpcNavigationPoint();
			// Shared between OperationTime, which writes the operation's duration, and
			// NpcWaitGameTime, which waits that long.
			var time = new SharedGameTime { IsShared = true };
			// GetOrderObject writes the customer here, and NpcSentNotify uses it as the target of
			// the served notify.
			var customer = new SharedGameObject();
			// The waiter's tree. Taking an order evaluates the Order operation, pushes the order
			// to cooking and waits the operation time. Serving evaluates Serve, spawns the dish,
			// notifies the customer and clears the order. Cleaning despawns the dish and releases
			// the order. If the reserved order is lost on the way to the table, the waiter goes
			// back to idle.
			return Selector(
				When(idle, WaitOrder(idle)),
				When(goTake,
					new GetOrderNavigatonPoint { type = GetOrderNavigatonPoint.ObjectType.ConversationPoint, result = talk },
					new StaffMoveToReserveOrderPoint { target = talk, nextState = S(take), lostReserveOrderState = S(idle) }),
				When(take,
					new TryStaffTakeOrderFromReserve(),
					new EvaluateStaffOperation { category = StaffOperation.Category.Order },
					OperationTime(time),
					new PushOrder { orderList = new SharedOrderList { Value = cafe.waitCookingList } },
					new ClearOrder(),
					new NpcWaitGameTime { waitGameTime = time, nextState = S(idle) }),
				When(serve,
					new TryStaffTakeOrderFromReserve(),
					new EvaluateStaffOperation { category = StaffOperation.Category.Serve },
					new SpawnOrderDish { dishPool = k.dishPool, dishPlateObj = DishPlatePrefab() },
					new GetOrderObject { type = GetOrderObject.ObjectType.Customer, result = customer },
					new NpcSentNotify { sentNotify = new SharedNpcNotify { Value = cafe.served }, targetNpc = customer },
					new ClearOrder(),
					WaitOrder(idle)),
				When(clean,
					new TryStaffTakeOrderFromReserve(),
					new DespawnOrderDish { dishPool = k.dishPool },
					new ReleaseOrder(),
					WaitOrder(idle)));
		}

		/// <summary>The chef's tree: cook the orders of the kitchen list from stock.</summary>
		static Task ChefTree(Cafe cafe, NpcState idle)
		{
			// Assigning a new state to the cooking list's nextStaffState ties it to this tree's
			// cook sequence.
			var cook = cafe.waitCookingList.nextStaffState = Asset<NpcState>("ChefCook");
			var time = new SharedGameTime { IsShared = true };
			// The chef's cook sequence evaluates Cook, then DecisionServeDish sets the order's
			// serveDish. The chef gains 10 experience, waits the operation time and leaves the
			// order on the serving list. The full staff test expects that 10 experience.
			return Selector(
				When(idle, WaitOrder(idle)),
				When(cook,
					new TryStaffTakeOrderFromReserve(),
					new EvaluateStaffOperation { category = StaffOperation.Category.Cook },
					new DecisionServeDish(),
					new StaffAddExperience { experience = new SharedInt { Value = 10 } },
					OperationTime(time),
					new PushOrder { orderList = new SharedOrderList { Value = cafe.waitServingList } },
					new ClearOrder(),
					new NpcWaitGameTime { waitGameTime = time, nextState = S(idle) }));
		}

		/// <summary>
		/// Copies the order history into a list so that tests can use Assert.Contains on it.
		/// </summary>
		static List<Order> HistoryOf()
		{
			var list = new List<Order>();
			for (int i = 0; i < OrderHistory.Instance.Count; i++)
			{
				list.Add(OrderHistory.Instance[i]);
			}
			return list;
		}

		/// <summary>
		/// Checks done before every step and stops as soon as it holds. If it holds at once, no
		/// frame is stepped. After maxFrames steps, 2000 by default, the assertion fails. Its
		/// message then carries the first exception recorded, because a throwing task usually
		/// explains why the condition was never reached.
		/// </summary>
		void StepUntil(Func<bool> done, int maxFrames = 2000)
		{
			for (int i = 0; i < maxFrames && !done(); i++)
			{
				EngineHost.Step();
			}
			Assert.True(done(), "condition not reached in " + maxFrames + " frames" + (this.Exceptions.Count > 0 ? "; first exception: " + this.Exceptions[0] : ""));
		}

		// ---------------------------------------------------------------- J1 customers arrive

		[Fact]
		public void SpawnerTreeSpawnsOnlyCustomersWhoseProgressAndReputationAllowIt()
		{
			// BuildCafe and its spawner come first so that Progress and the character repositories
			// can be filled. The characters list is replaced with Mia and Later, and Initialize
			// then rebuilds the conditions from it.
			var cafe = BuildCafe(2);
			var mia = Customer(cafe, "Mia", 0);
			var later = Customer(cafe, "Later", 5);   // comes only from story progress 5 on
			var characters = Asset<CharacterList>("Characters");
			characters.list.Add(mia);
			characters.list.Add(later);
			Set(CharacterRepository.Instance, "characterList", characters);
			CharacterConditionRepository.Instance.Initialize();
			// Main progress 1 is at least Mia's 0 and below Later's 5.
			Progress(cafe, 1, 10f);
			// The pool has room for two, so only the spawn rule keeps Later out, not a lack of
			// pooled NPCs.
			var pool = CustomerPool(2, "Customer");
			var customerEnter = Asset<NpcState>("CustomerEnter");

			var spawnState = Asset<NpcState>("Spawn");
			var who = new SharedCharacter();
			var interval = new SharedGameTime { IsShared = true };
			// The spawner's loop: check for a free seat and a free pool NPC, pick a spawnable
			// customer, spawn them at the entrance in customerEnter, pick an interval, and wait
			// that long before starting the spawn state again. This test gives the pooled Customer
			// tree no root, so the spawned customer stays where it appeared.
			SceneNpc("CustomerSpawnerNpc", cafe.entrance, spawnState, "Spawner", Selector(When(spawnState,
				new ExistCustomerOccupiableCafeSeat(),
				new NpcSpawnable { pool = pool },
				new TryGetSpawnableCustomer { result = who },
				new SpawnCustomer
				{
					customerCharacter = who,
					spawnPoint = new SharedNpcNavigationPoint { Value = cafe.entrance },
					behaviorTreeName = new SharedString { Value = "Customer" },
					state = S(customerEnter),
					pool = pool,
					result = new SharedGameObject(),
				},
				new GetCustomerSpawnInterval { spawnInterval = CustomerSpawner.Instance.spawnInterval, result = interval },
				new NpcWaitGameTime { waitGameTime = interval, nextState = S(spawnState) })));

			StepUntil(() => mia.GetGameObject() != null);
			var npc = mia.GetGameObject().GetComponent<Npc>();
			Assert.Same(mia, npc.character);
			Assert.Same(customerEnter, npc.state);
			Assert.Equal(cafe.entrance.position, npc.transform.position);
			// GameTime ticks are compared with the 20 to 30 minute range of the sunny interval.
			Assert.InRange(interval.Value.Ticks, TimeSpan.FromMinutes(20).Ticks, TimeSpan.FromMinutes(30).Ticks);
			// Thirty more frames let the loop run again. Only Mia is active, and Later has no
			// object.
			EngineHost.Step(30);
			Assert.Null(later.GetGameObject());
			Assert.Equal(1, Pooled(pool).FindAll(n => !n.IsDespawned).Count);
		}

		[Fact]
		public void AfterAStoryTheCustomersOfTheLastHourAreAlreadySeated()
		{
			// The story task at progress 10 moved the clock by two hours, the main progress is 11,
			// and the clock reads 12:00. Returning to the cafe is expected to place Mia at a seat
			// directly in the spawner's order start state.
			var cafe = BuildCafe(2);
			var mia = Customer(cafe, "Mia", 0);
			var characters = Asset<CharacterList>("Characters");
			characters.list.Add(mia);
			Set(CharacterRepository.Instance, "characterList", characters);
			CharacterConditionRepository.Instance.Initialize();
			var story = Task(10, QuestTask.TriggrType.None);
			story.elapsedTime = new GameTime(TimeSpan.FromHours(2));   // the story moved the clock on
			Progress(cafe, 11, 10f, Task(0, QuestTask.TriggrType.None), story, Task(100, QuestTask.TriggrType.None));
			var spawner = CustomerSpawner.Instance;
			spawner.pool = CustomerPool(2, "Customer");
			// The state a customer seated on the return from a story starts in, compared by
			// identity with the NPC's state afterwards.
			spawner.customerOrderStartState = Asset<NpcState>("CustomerWaitOrder");
			cafe.timer.ResetGameTime(0, 12, 0, 0);
			const string cafePath = "Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity";
			// Loading this path builds a scene holding only a CafeHall object, and the test
			// expects that scene to become active.
			EngineHost.RegisterScene(cafePath, s => new GameObject("CafeHall"));
			var sequencer = SceneSequencer.Instance;
			sequencer.AddDontDestroyScene("Test");   // the test scene stands for the Common scene
			// The daily cafe scene list holds only the Cafe01 path.
			sequencer.cafeDailyScene = Asset<SceneList>("CafeDaily");
			sequencer.cafeDailyScene.ScenePaths.Add(cafePath);
			Make<TransitionFadeScreen>("TransitionFadeScreen");
			Make<GameSaveThread>("GameSaveThread");
			Make<QuestExecuter>("QuestExecuter");
			// One frame lets the new singletons run Start before the scene change begins.
			EngineHost.Step();

			// the story's conversation has finished: back to the cafe
			sequencer.StartChangeSceneStoryConversationAfter(sequencer.cafeDailyScene);
			// Loading spans several frames, so the test steps until the sequencer reports it has
			// finished.
			StepUntil(() => !sequencer.IsLoading);
			Assert.Equal("Cafe01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			var npc = mia.GetGameObject().GetComponent<Npc>();
			var seat = npc.GetComponent<Occupier>().occupiablePoint;
			// Mia holds one of the cafe's seats and stands at it as her current point.
			Assert.Contains(seat, cafe.seats);
			Assert.Same(seat, npc.currentPoint);
			Assert.Same(spawner.customerOrderStartState, npc.state);
			Assert.Equal(1, Pooled(spawner.pool).FindAll(n => !n.IsDespawned).Count);
			// Two more frames before checking the transform. The expected position is the seat
			// point itself, because this state is never marked sitting here.
			EngineHost.Step(2);
			Assert.Equal(seat.position, npc.transform.position);
		}

		// ---------------------------------------------------------------- J2 customer visit

		[Fact]
		public void CustomerSitsOrdersByTasteIsServedEatsAndLeavesWithEvaluatedOrder()
		{
			// One seat and one pooled customer. The tree is set on that NPC before it is spawned.
			var cafe = BuildCafe(1);
			var pool = CustomerPool(1, "Customer");
			var npc = Pooled(pool)[0];
			var st = CustomerTree(cafe, pool, npc);

			// Spawning with a pool of one returns the only pooled NPC's object.
			var go = CharacterNpcSpawnService.Spawn(pool, cafe.customer, cafe.entrance, "Customer", st.enter);
			Assert.Same(npc.gameObject, go);

			// The customer has walked to the seat, entered the order state and pushed an order.
			StepUntil(() => npc.state == st.order && !cafe.waitOrderList.Empty);
			Assert.True(OccupiablePointConditionRepository.Instance.Occupied(cafe.seats[0]));
			// Seat0 is at (2, 0, 3), so the seated customer stands at (2, 0.5, 3).
			Assert.Equal(cafe.seats[0].position + new Vector3(0, 0.5f, 0), npc.transform.position);   // seated: seat height offset
			var order = OrderRepository.Instance.Find(npc.GetComponent<OrderContractor>().orderReference);
			Assert.Same(cafe.customer, order.customer);
			Assert.Same(cafe.cake, order.orderDish.Recipe);          // the sweet dish: the customer likes sweet

			// the server brings the dish and notifies the customer (SpawnOrderDish / NpcSentNotify)
			cafe.waitOrderList.Remove(order);
			order.serveDish = (Dish)cafe.cakeDish.Clone();
			Assert.True(npc.ReceiveNotify(cafe.served));

			// The eat and leave paths run to the despawn: the dish is eaten, the order is
			// evaluated and recorded, and the customer walks to the exit, pushes the plate to
			// clean-up, clears the order and goes back to the pool.
			StepUntil(() => npc.IsDespawned);
			Assert.Equal(Order.OrderResult.AteDish, order.result);
			// Great covers 61 to 100, so the second check implies a score above 60.
			Assert.True(order.evaluatedPoint > 30);
			Assert.Equal("Great", order.evaluation.name);
			Assert.Contains(order, HistoryOf());
			// The seat is released when the customer despawns.
			Assert.False(OccupiablePointConditionRepository.Instance.Occupied(cafe.seats[0]));
			Assert.True(order.leaveTime.Ticks > 0);
			Assert.False(npc.gameObject.activeSelf);
		}

		[Fact]
		public void CustomerWhoWaitsPastTheTimeOutLeavesUnfedWithTheWorstEvaluationAndTheOrderDropped()
		{
			// Same setup as the visit test, but nobody ever serves the order.
			var cafe = BuildCafe(1);
			var pool = CustomerPool(1, "Customer");
			var npc = Pooled(pool)[0];
			var st = CustomerTree(cafe, pool, npc);
			CharacterNpcSpawnService.Spawn(pool, cafe.customer, cafe.entrance, "Customer", st.enter);
			StepUntil(() => npc.state == st.order && !cafe.waitOrderList.Empty);
			var order = OrderRepository.Instance.Find(npc.GetComponent<OrderContractor>().orderReference);
			// the order reached the kitchen, nobody served it
			npc.GetComponent<OrderContractor>().CopyToList(cafe.waitCookingList);

			// 11:01 is 61 minutes after the 10:00 start, just past the one-hour time-out of
			// NpcWaitOrderNotify.
			cafe.timer.ResetGameTime(0, 11, 1, 0);
			StepUntil(() => npc.IsDespawned);
			Assert.Equal(Order.OrderResult.NotAteTimeOut, order.result);
			// -100 is the lower bound of Bad, the first evaluation in the list.
			Assert.Equal(-100, order.evaluatedPoint);
			Assert.Equal("Bad", order.evaluation.name);
			Assert.True(cafe.waitCookingList.Empty);
			// After the cancel, the order belongs to no list, and it is still recorded in the
			// history.
			Assert.Null(order.orderList);
			Assert.Contains(order, HistoryOf());
			Assert.False(OccupiablePointConditionRepository.Instance.Occupied(cafe.seats[0]));
		}
		// ---------------------------------------------------------------- J3 staff work

		[Fact]
		public void StaffTakeTheOrderTheChefCooksItTheWaiterServesAndClearsThePlate()
		{
			// Both staff NPCs run their full trees next to the customer tree. Nothing is served by
			// hand: the waiter takes the order, the chef cooks it and the waiter serves it and
			// clears the plate.
			var cafe = BuildCafe(1);
			var k = BuildKitchen(cafe);
			cafe.timer.LocalTimeScale = 10f;   // ten game seconds a frame
			var pool = CustomerPool(1, "Customer");
			var customer = Pooled(pool)[0];
			var st = CustomerTree(cafe, pool, customer);
			var waiterIdle = Asset<NpcState>("WaiterIdle");
			var chefIdle = Asset<NpcState>("ChefIdle");
			var waiter = StaffNpc(cafe, k.waiter, waiterIdle, WaiterTree(cafe, k, waiterIdle));
			StaffNpc(cafe, k.chef, chefIdle, ChefTree(cafe, chefIdle));

			CharacterNpcSpawnService.Spawn(pool, cafe.customer, cafe.entrance, "Customer", st.enter);
			// The customer has pushed its order, so the waiter can reserve it.
			StepUntil(() => !cafe.waitOrderList.Empty);
			var order = OrderRepository.Instance.Find(customer.GetComponent<OrderContractor>().orderReference);

			// The dish model exists once the waiter has spawned it from the dish pool at the
			// seat's dish point, (2, 1, 3) for Seat0.
			StepUntil(() => order.GetDishModel() != null);
			Assert.Same(cafe.cake, order.serveDish.Recipe);
			Assert.Equal(((Seat)cafe.seats[0].option).dishPoint.position, order.GetDishModel().transform.position);
			var dishNpc = order.GetDishModel().GetComponent<Npc>();

			// The order disappears from the repository only after the waiter's clean sequence has
			// released it, which comes after the customer leaves.
			StepUntil(() => customer.IsDespawned && OrderRepository.Instance.Find(order.ID) == null);
			Assert.Equal(Order.OrderResult.AteDish, order.result);
			Assert.True(dishNpc.IsDespawned);
			Assert.Null(order.GetDishModel());
			var status = CafeWorksStatus.Instance;
			// Each of order, cook and serve was done once by staff.
			Assert.Equal(new[] { 1, 1, 1 }, new[] { status.StaffOrderCount, status.StaffCookCount, status.StaffServeCount });
			// The chef's single cook gave exactly the 10 experience set in ChefTree.
			Assert.Equal(10, StaffConditionRepository.Instance.Find(k.chef).ExperiencePoint);
			Assert.Equal(1, RecipeConditionRepository.Instance.Find(cafe.cake).ChefCookedCount);
			// The clean sequence evaluates nothing, so the waiter's last operation is the Serve
			// success.
			Assert.Same(k.success[StaffOperation.Category.Serve], StaffConditionRepository.Instance.Find(k.waiter).LastOperation);
		}

		[Fact]
		public void StaffFailsAnOperationOnADishAboveTheirLevelAndSucceedsOnceLevelledUp()
		{
			var cafe = BuildCafe(1);
			var k = BuildKitchen(cafe);
			// The waiter's fail rate now grows by 0.5 for each rank of dish above the staff level.
			k.waiter.operationSuccessRateForDishRank = 0.5f;
			var condition = StaffConditionRepository.Instance.Find(k.waiter);
			var evaluator = StaffOperationEvaluator.Instance;
			// The evaluator is called directly on a bare order. No NPCs are involved.
			var order = OrderRepository.Instance.CreateOrder();
			order.orderDish = MenuDish(cafe.cake, cafe.sweet, 3);

			// level 1 on a rank-3 dish: fail rate 0 + (3 - 1) * 0.5 = 1
			Assert.Same(k.failure[StaffOperation.Category.Order], evaluator.Evaluate(k.waiter, StaffOperation.Category.Order, order));
			Assert.Equal(-20, order.evaluatedStaffService);
			Assert.Same(k.failure[StaffOperation.Category.Order], condition.LastOperation);
			// The operation time is the slip's 10 minutes, not the success's 5.
			Assert.Equal(TimeSpan.FromMinutes(10).Ticks, condition.GetOperationTime().Ticks);

			// level 5 on the same dish: 0 - (5 - 3) * 0.5 < 0
			condition.SetLevel(5);
			// At level 5, the rank-3 dish is evaluated as a success.
			Assert.Same(k.success[StaffOperation.Category.Order], evaluator.Evaluate(k.waiter, StaffOperation.Category.Order, order));
			Assert.Equal(-20, order.evaluatedStaffService);   // the worst service of the order is kept
		}

		// ---------------------------------------------------------------- J4 / J5 the player's cafe work: the Action button at the customer, the dish and the counters (FieldActionNpc, FieldActionCafeWorks); each step ends with its animation

		/// <summary>The customer states PlayableCafeWorks knows, set on it as the cafe scene holds them.</summary>
		static Dictionary<string, NpcState> PlayerStates(Cafe cafe, Kitchen k)
		{
			// The works object reads seven customer states by field name. Each gets its own asset
			// of that name, and tests use the returned map to build trees keyed by the same
			// states. The dish pool and plate model are set too, and the dish prefab gains an
			// NpcStateSubject so the works object can read a dish's state.
			var st = new Dictionary<string, NpcState>();
			foreach (var name in new[] { "stateWaitSit", "stateWaitOrder", "stateInOrder", "stateWaitDish", "stateServedDish", "stateWaitEating", "stateDishAte" })
			{
				st[name] = Asset<NpcState>(name);
				Set(cafe.works, name, st[name]);
			}
			Set(cafe.works, "dishPool", k.dishPool);
			Set(cafe.works, "dishPlateObj", DishPlatePrefab());
			// Added to the prefab before any dish is spawned from the pool.
			k.dishPool.npcPrefab.AddComponent<NpcStateSubject>();
			return st;
		}

		/// <summary>Stands for the player's controller asset: while IsEvent the event slot ClipIndex plays, else the idle.</summary>
		sealed class PlayerTransitions : StateMachineBehaviour
		{
			/// <summary>
			/// Picks the clip the player's base layer should be in. For example, IsEvent set with
			/// ClipIndex 1 gives EventBaseClip1, and IsEvent unset gives Grounded. The controller
			/// built in PlayerInCafe has only clips 0 and 1.
			/// </summary>
			public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				string target = animator.GetBool("IsEvent") ? "EventBaseClip" + animator.GetInteger("ClipIndex") : "Grounded";
				// Only layer 0 is switched, and only when it is not already in the target clip.
				// This keeps an event clip from restarting from 0 on every update.
				if (layerIndex == 0 && !stateInfo.IsName(target))
				{
					animator.Play(target, 0, 0f);
				}
			}
		}

		/// <summary>A counter of the cafe hall the player acts at (order board, pickup counter, return counter).</summary>
		static FieldActionCafeWorks Counter(string type, Vector3 position, GameObject stateUI)
		{
			// Built inactive, at its position with a trigger sphere, so the type and state UI are
			// set before the counter wakes. The type string must be a member name of the
			// non-public nested enum Type, such as EndOrdering or StartServing. Enum.Parse throws
			// on any other string.
			var go = new GameObject(type);
			go.SetActive(false);
			go.transform.position = position;
			go.AddComponent<SphereCollider>().isTrigger = true;
			var counter = go.AddComponent<FieldActionCafeWorks>();
			Set(counter, "type", Enum.Parse(typeof(FieldActionCafeWorks).GetNestedType("Type", BindingFlags.NonPublic), type));
			Set(counter, "stateUIPrefab", stateUI);
			go.SetActive(true);
			return counter;
		}

		/// <summary>The action point under a customer or dish NPC prefab: the player acts on the NPC in reach.</summary>
		static void ActionPoint(GameObject npcPrefab)
		{
			// Parenting with worldPositionStays false keeps the point's local position at zero, so
			// its trigger sits at the NPC's own position. ActAt relies on this when it stands the
			// player half a unit beside the NPC.
			var point = new GameObject("FieldActionNpc");
			point.transform.SetParent(npcPrefab.transform, false);
			point.AddComponent<SphereCollider>().isTrigger = true;
			point.AddComponent<FieldActionNpc>();
			// The guide gets an empty text reference.
			Set(point.AddComponent<FieldActionGuide>(), "textReference", new LocalizedTextReference());
		}

		/// <summary>The player's side of the cafe scene (added to BuildCafe's world): input bindings, the player with its
		/// animator and event clips, the field action manager, and the order board and the two counters.</summary>
		sealed class Hall
		{
			/// <summary>
			/// The player whose IsEnableControll the order test checks after posting.
			/// </summary>
			public PlayerController player;
			public FieldActionManager manager;
			public FieldActionCafeWorks board;
			public FieldActionCafeWorks pickup;
			public FieldActionCafeWorks returns;
			public FieldActionCafeWorks failed;
			/// <summary>
			/// The tray that shows the covered dish waiting on the serving list.
			/// </summary>
			public ServeDishTrayModel tray;
		}

		static Hall PlayerInCafe(Cafe cafe)
		{
			// Builds the player's side over a built cafe. This covers input with Action bound to
			// E, the dialogue, pause and sound singletons, the conversation sequencer, the cafe
			// state icon prefab, the ground, camera and player with animator, IK and movement, the
			// action guide and manager, and four counters plus the tray. It writes stateUIPrefab
			// and receiveOrderEmotion into cafe.works, so BuildCafe must come first.
			var hall = new Hall();
			Resources.Register(BuildInformation.resourcePath, Asset<BuildInformation>("BuildInformation"));
			Make<LocalizedTextRepository>("LocalizedTextRepository");
			Make<OptionInfo>("OptionInfo");
			var keyboard = Asset<KeyBindList>("Keyboard");
			// ActAt presses E, so the keyboard Action binding must be E. The game pad has no key
			// for it.
			keyboard.list = new[] { new KeyBind { action = "Action", key = "E" } };
			var gamePad = Asset<KeyBindList>("GamePad");
			gamePad.keyList = Asset<InputKeyList>("GamePadKeys");
			gamePad.list = new[] { new KeyBind { action = "Action", key = "None" } };
			Make<KeyBindConditionRepository>("KeyBindConditionRepository", r =>
			{
				Set(r, "gamePadKeybinds", new[] { gamePad });
				Set(r, "windowsKeyBindList", keyboard);
			});
			Make<InputKeyRepository>("InputKeyRepository", r =>
			{
				Set(r, "mouseKeyList", Asset<InputKeyList>("MouseKeys"));
				Set(r, "gamePadKeyList", Asset<InputKeyList>("PadKeys"));
			});
			Make<GameStartPrefabInstantiator>("GameStartPrefabInstantiator", g => Set(g, "assetBundleNames", new List<string>()));
			Make<DialogueCreator>("DialogueCreator", d => Set(d, "parent", d.transform));
			Make<DialogueManager>("DialogueManager");
			Make<PauseManager>("PauseManager");
			Make<DragonStatus>("DragonStatus");
			Make<SEPlayer>("SEPlayer");
			var conversation = new GameObject("ConversationSequencer");
			conversation.SetActive(false);
			// The FSM is attached before activation, so the sequencer wakes with it set.
			Set(conversation.AddComponent<ConversationSequencer>(), "conversationSequencerFSM", conversation.AddComponent<PlayMakerFSM>());
			conversation.SetActive(true);
			var stateUI = EngineHost.CreatePrefab("CafeStateUI");
			// The state UI prefab has a frame sprite and an icon sprite, with one frame and nine
			// icon slots.
			foreach (var part in new[] { "StateFlame", "StateIcon" })
			{
				var sprite = new GameObject(part);
				sprite.AddComponent<SpriteRenderer>();
				sprite.transform.SetParent(stateUI.transform, false);
			}
			var icons = stateUI.AddComponent<CafeStateUI>();
			Set(icons, "frames", new Sprite[1]);
			Set(icons, "icons", new Sprite[9]);
			Set(cafe.works, "stateUIPrefab", stateUI);
			var emotion = Asset<EmotionEffect>("ReceiveOrder");
			emotion.prefab = EngineHost.CreatePrefab("ReceiveOrderEffect");
			Set(cafe.works, "receiveOrderEmotion", emotion);

			// A 100 by 1 by 100 box centred at y -0.5 has its top face at y 0, the height of every
			// point in the cafe.
			var ground = new GameObject("Ground");
			ground.layer = LayerMask.NameToLayer("Ground");
			var box = ground.AddComponent<BoxCollider>();
			box.size = new Vector3(100f, 1f, 100f);
			box.center = new Vector3(0f, -0.5f, 0f);
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			var player = new GameObject("Player");
			player.tag = "Player";
			// The player starts at (-10, 0, -10), out of reach of every counter and NPC, so
			// nothing can be acted on before ActAt moves the player.
			player.transform.position = new Vector3(-10f, 0f, -10f);
			player.AddComponent<Rigidbody>();
			var capsule = player.AddComponent<CapsuleCollider>();
			capsule.center = new Vector3(0f, 1f, 0f);
			capsule.radius = 0.3f;
			// Grounded loops over one second. The two event clips last one second each and are
			// what PlayerTransitions switches to during the memo and stick animations.
			var controller = new RuntimeAnimatorController("Player", new AnimationClip("Grounded", 1f, true), new AnimationClip("EventBaseClip0", 1f), new AnimationClip("EventBaseClip1", 1f));
			controller.SetDefaultState("Grounded");
			controller.AddStateBehaviour(null, new PlayerTransitions());
			controller.AddStateBehaviour(null, ScriptableObject.CreateInstance<AnimatorStateMachineBehaviour>());
			player.AddComponent<Animator>().runtimeAnimatorController = controller;
			var animations = Asset<AnimationList>("PlayerAnimations");
			// Idle loops. Memo and Stick last half a second each and are the base animations of
			// taking and posting an order.
			animations.baseAnimations = new[] { new AnimationClip("Boy@Idle", 1f, true), new AnimationClip("Boy@Memo", 0.5f), new AnimationClip("Boy@Stick", 0.5f) };
			animations.faceAnimations = new AnimationClip[0];
			animations.eyeAnimations = new AnimationClip[0];
			Set(player.AddComponent<EventSceneAnimationChanger>(), "animationList", animations);
			player.AddComponent<AttachmentChanger>();
			var head = new GameObject("LookAt");
			head.transform.SetParent(player.transform);
			head.AddComponent<RootMotion.FinalIK.LookAtIK>();
			player.AddComponent<RootMotion.FinalIK.FullBodyBipedIK>();
			player.AddComponent<RootMotion.FinalIK.GrounderFBBIK>();
			player.AddComponent<PlayerCharacterMovement>();
			hall.player = player.AddComponent<PlayerController>();

			var canvas = new GameObject("FieldActionGuideCanvas");
			canvas.AddComponent<UnityEngine.UI.CanvasScaler>();
			var guide = EngineHost.CreatePrefab("FieldActionGuide");
			guide.AddComponent<UIFollowTarget>();
			var guideController = guide.AddComponent<FieldActionGuideController>();
			Set(guideController, "horizontalLayoutGroup", guide.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>());
			var image = new GameObject("Image");
			image.transform.SetParent(guide.transform);
			Set(guideController, "image", image.AddComponent<UnityEngine.UI.Image>());
			foreach (var textName in new[] { "keyNameText", "fieldActinNameText" })
			{
				var text = new GameObject(textName);
				text.transform.SetParent(guide.transform);
				Set(guideController, textName, text.AddComponent<UnityEngine.UI.Text>());
				text.AddComponent<LocalizedTextSetter>();
			}
			// The manager shows the guide prefab over whatever action point the player is in reach
			// of.
			hall.manager = Make<FieldActionManager>("FieldActionPoints", m => Set(m, "guidePrefab", guide));

			// The counters are 4 units apart along z at x -6: the board at z 0, pickup at 4,
			// returns at 8 and the failed-serving counter at 12. A player half a unit beside one
			// counter is far from the others.
			hall.board = Counter("EndOrdering", new Vector3(-6f, 0f, 0f), stateUI);
			hall.pickup = Counter("StartServing", new Vector3(-6f, 0f, 4f), stateUI);
			hall.returns = Counter("EndCleaning", new Vector3(-6f, 0f, 8f), stateUI);
			hall.failed = Counter("EndServingFailed", new Vector3(-6f, 0f, 12f), stateUI);
			// The tray shows the serving list's dish under a cover. The order test expects the
			// cover to be visible while the dish waits and hidden once it is picked up.
			hall.tray = Make<ServeDishTrayModel>("ServeDishTray", t =>
			{
				Set(t, "serveList", cafe.waitServingList);
				Set(t, "coverPrefab", EngineHost.CreatePrefab("Cover"));
				Set(t, "platePrefab", EngineHost.CreatePrefab("CoveredPlate"));
			});
			return hall;
		}

		/// <summary>The player walks up to an object (stands beside it) and presses the Action key.</summary>
		static void ActAt(Hall hall, Component target)
		{
			// Half a unit along x from the target puts the player inside its trigger.
			hall.player.transform.position = target.transform.position + new Vector3(0.5f, 0f, 0f);
			// Five frames let the trigger contact register with the manager before the key is
			// pressed.
			EngineHost.Step(5);
			// The key is pressed for one frame and released on the next. Step assertions after
			// ActAt therefore see the frame after release.
			EngineInput.Press(KeyCode.E);
			EngineHost.Step();
			EngineInput.Release(KeyCode.E);
			EngineHost.Step();
		}

		[Fact]
		public void PlayerTakesTheOrderPostsItServesTheCookedDishAndClearsThePlate()
		{
			// The player does the waiter's whole job and the chef cooks. The customer tree here
			// differs from CustomerTree: waiting states are empty sequences that the works object
			// moves on as the player acts, and eating pushes the plate straight to clean-up.
			var cafe = BuildCafe(1);
			var k = BuildKitchen(cafe);
			var st = PlayerStates(cafe, k);
			var hall = PlayerInCafe(cafe);
			var works = cafe.works;
			var chefIdle = Asset<NpcState>("ChefIdle");
			StaffNpc(cafe, k.chef, chefIdle, ChefTree(cafe, chefIdle));
			var pool = CustomerPool(1, "Customer");
			// The customer and dish prefabs get action points before any pooled instance is
			// spawned, so both can be acted on.
			ActionPoint(pool.npcPrefab);
			ActionPoint(k.dishPool.npcPrefab);
			var customer = Pooled(pool)[0];
			var enter = Asset<NpcState>("Enter");
			var arrive = Asset<NpcState>("Arrive");
			var leave = Asset<NpcState>("Leave");
			// The chained assignment marks five states as sitting, every state from arrival to
			// being served.
			arrive.sitting = st["stateWaitOrder"].sitting = st["stateInOrder"].sitting = st["stateWaitDish"].sitting = st["stateServedDish"].sitting = true;
			var seat = new SharedNpcNavigationPoint();
			var dishObject = new SharedGameObject();
			// When served, the customer records the result, forces the dish NPC into stateDishAte,
			// and pushes the order to clean-up before walking out. That forced state is what makes
			// the plate ready to clear.
			Tree(customer, "Customer").RootTask = Selector(
				When(enter,
					new TryOccupyObject { group = new SharedNpcNavigationGroup { Value = cafe.seatGroup }, resultPoint = seat },
					new NpcMove { target = seat, nextState = S(arrive), continueOccupy = true }),
				When(arrive,
					new CreateOrder(),
					new PushOrder { orderList = new SharedOrderList { Value = cafe.waitOrderList } },
					new NpcWait { waitTime = new SharedFloat { Value = 0.05f }, nextState = S(st["stateWaitOrder"]) }),
				When(st["stateWaitOrder"]),
				When(st["stateInOrder"],
					new DecisionOrderDish(),
					new NpcWait { waitTime = new SharedFloat { Value = 0.05f }, nextState = S(st["stateWaitDish"]) }),
				When(st["stateWaitDish"]),
				When(st["stateServedDish"],
					new ServedDishToCustomer(),
					new SetOrderResult { orderResult = Order.OrderResult.AteDish },
					new EvaluateOrder(),
					new AddOrderHistory(),
					new GetOrderObject { type = GetOrderObject.ObjectType.DishMode, result = dishObject },
					new NpcForceOverwriteState { target = dishObject, state = S(st["stateDishAte"]) },
					new PushOrder { orderList = new SharedOrderList { Value = cafe.waitCleanUpList } },
					new NpcMove { target = new SharedNpcNavigationPoint { Value = cafe.exit }, nextState = S(leave) }),
				When(leave,
					new SetCustomerLeaveTime(),
					new ClearOrder(),
					new DespawnCustomer { pool = pool }));
			var status = CafeWorksStatus.Instance;
			var customerAction = customer.GetComponentInChildren<FieldActionNpc>(true);

			CharacterNpcSpawnService.Spawn(pool, cafe.customer, cafe.entrance, "Customer", enter);
			var subject = customer.GetComponent<NpcStateSubject>();
			// The subject reports the state set by the arrive sequence's short wait.
			StepUntil(() => subject.State == st["stateWaitOrder"]);
			var order = OrderRepository.Instance.Find(customer.GetComponent<OrderContractor>().orderReference);
			Assert.NotNull(customer.GetComponentInChildren<CafeStateUI>());   // the order icon over the customer

			// at the customer: take the order (the memo animation), then post it at the order board (the stick animation)
			ActAt(hall, customer);
			Assert.True(customerAction.IsRunning);
			// Ordering can end only after the take animation has finished. By then the order holds
			// the cake and the customer's action has stopped running.
			StepUntil(() => works.IsEnableEndOrdering());
			Assert.True(order.isLastTakenPlayer);
			Assert.Same(cafe.cake, order.orderDish.Recipe);
			Assert.False(customerAction.IsRunning);
			ActAt(hall, hall.board);
			// Posting at the board counts one player order and leaves the order on the cooking
			// list for the chef.
			StepUntil(() => status.PlayerOrderCount == 1);
			Assert.Same(cafe.waitCookingList, order.orderList);
			Assert.True(hall.player.IsEnableControll);

			// the chef cooks it; pick it up at the counter and serve it at the table
			StepUntil(() => works.IsEnableStartServing());
			// One more frame lets the pickup counter show its state icon.
			EngineHost.Step();
			Assert.True(hall.pickup.GetComponentInChildren<CafeStateUI>(true).gameObject.activeSelf);
			Assert.True(hall.tray.transform.Find("Cover(Clone)").gameObject.activeSelf);   // the covered dish waits on the counter
			ActAt(hall, hall.pickup);
			Assert.Equal(PlayableCafeWorks.State.Serving, works.Status);
			Assert.False(hall.tray.transform.Find("Cover(Clone)").gameObject.activeSelf);
			ActAt(hall, customer);
			// Serving at the table counts one player serve and puts the dish at Seat0's dish
			// point, (2, 1, 3).
			StepUntil(() => status.PlayerServeCount == 1);
			var dish = order.GetDishModel();
			Assert.Equal(((Seat)cafe.seats[0].option).dishPoint.position, dish.transform.position);

			// the customer eats and leaves; clear the plate and return it at the counter
			StepUntil(() => customer.IsDespawned && works.IsEnableStartCleaning(dish.GetComponent<NpcStateSubject>()));
			Assert.Equal(Order.OrderResult.AteDish, order.result);
			ActAt(hall, dish.transform);
			Assert.Equal(PlayableCafeWorks.State.Cleaning, works.Status);
			Assert.True(dish.GetComponent<Npc>().IsDespawned);
			// Fifteen frames let the clearing animation finish before the plate is returned.
			EngineHost.Step(15);
			ActAt(hall, hall.returns);
			StepUntil(() => status.PlayerCleanCount == 1);
			Assert.Null(OrderRepository.Instance.Find(order.ID));
			// After the plate is returned, the order is gone and the player is no longer working.
			Assert.False(works.IsWorking);
		}

		[Fact]
		public void DishPickedUpForACustomerWhoLeftUnfedIsReturnedAtTheCounter()
		{
			// The staff part is done by hand: the order gets a cake dish and is copied onto the
			// serving list. The player picks it up, but the customer times out before it is
			// served.
			var cafe = BuildCafe(1);
			var k = BuildKitchen(cafe);
			PlayerStates(cafe, k);
			var hall = PlayerInCafe(cafe);
			var works = cafe.works;
			var pool = CustomerPool(1, "Customer");
			var customer = Pooled(pool)[0];
			var st = CustomerTree(cafe, pool, customer);
			CharacterNpcSpawnService.Spawn(pool, cafe.customer, cafe.entrance, "Customer", st.enter);
			StepUntil(() => !cafe.waitOrderList.Empty);
			var order = OrderRepository.Instance.Find(customer.GetComponent<OrderContractor>().orderReference);
			order.serveDish = (Dish)cafe.cakeDish.Clone();
			customer.GetComponent<OrderContractor>().CopyToList(cafe.waitServingList);   // taken and cooked by the staff

			ActAt(hall, hall.pickup);
			Assert.Equal(PlayableCafeWorks.State.Serving, works.Status);
			// 11:01 passes the one-hour time-out. The cancel list includes the serving list, so
			// the customer leaves unfed.
			cafe.timer.ResetGameTime(0, 11, 1, 0);
			StepUntil(() => customer.IsDespawned);
			Assert.Equal(Order.OrderResult.NotAteTimeOut, order.result);
			// With the customer gone, only the failed-serving counter accepts the carried dish.
			Assert.True(works.IsEnableEndServingFailed());
			ActAt(hall, hall.failed);
			StepUntil(() => !works.IsWorking);
			Assert.Null(OrderRepository.Instance.Find(order.ID));
			Assert.False(works.IsWorking);
		}

		static QuestTask Task(int progress, QuestTask.TriggrType trigger)
		{
			// Tasks are named after their progress, so progress 100 gives an asset named Task100.
			var task = Asset<QuestTask>("Task" + progress);
			task.progress = progress;
			task.triggerType = trigger;
			// scalesFragmentsNo is -1, and the scene list holds a single null entry.
			task.scalesFragmentsNo = -1;
			task.scenes = new List<SceneList> { null };   // no story scene at this task
			return task;
		}

		[Fact]
		public void TutorialCustomerFollowsTheQuestThroughThePlayersOrderingServingAndCleaning()
		{
			// The quest's tasks at 100, 110, 120, 130 and 200 are triggered by ordering end,
			// serving end, automatically, cleaning end and nothing. The main progress starts at
			// 100, the tutorial's start task. There is no chef or customer pool: the scripted
			// customer and the works object move the order between lists.
			var cafe = BuildCafe(1);
			var k = BuildKitchen(cafe);
			var ordering = Task(100, QuestTask.TriggrType.OrderingEnd);
			var serving = Task(110, QuestTask.TriggrType.ServingEnd);
			var eating = Task(120, QuestTask.TriggrType.Auto);
			var cleaning = Task(130, QuestTask.TriggrType.CleaningEnd);
			var after = Task(200, QuestTask.TriggrType.None);
			Progress(cafe, 100, 10f, ordering, serving, eating, cleaning, after);
			Make<QuestExecuter>("QuestExecuter");
			var works = cafe.works;
			var tutorial = works.Tutorial;
			tutorial.startTask = ordering;
			tutorial.endTask = after;
			tutorial.eatingTask = eating;
			var st = PlayerStates(cafe, k);
			var hall = PlayerInCafe(cafe);
			ActionPoint(k.dishPool.npcPrefab);
			var gone = Asset<NpcState>("TutorialGone");
			var quest = QuestConditionRepository.Instance.QuestMainCondition;

			// the scripted customer sits at the seat of the cafe scene
			OccupiablePointConditionRepository.Instance.Find(cafe.seats[0]);
			// The scripted customer starts seated at Seat0 in stateWaitSit. Its only working
			// sequence turns stateInOrder into stateWaitDish after 0.1 seconds. The other states,
			// including the disappear state, are empty sequences that the tutorial script and the
			// works object drive.
			var customer = SceneNpc("TutorialCustomer", cafe.seats[0], st["stateWaitSit"], "Tutorial", Selector(
				When(st["stateWaitSit"]), When(st["stateWaitOrder"]), When(st["stateWaitDish"]), When(st["stateWaitEating"]), When(gone),
				When(st["stateInOrder"], new NpcWait { waitTime = new SharedFloat { Value = 0.1f }, nextState = S(st["stateWaitDish"]) })), go =>
			{
				go.AddComponent<OrderContractor>();
				go.AddComponent<Occupier>();
				go.AddComponent<ConversationActor>();
				go.AddComponent<NpcStateSubject>();
				var script = go.AddComponent<NpcTutorialCustomer>();
				Set(script, "customerSeat", cafe.seatGroup);
				Set(script, "stateDisappear", gone);
				Set(script, "orderRecipe", cafe.cake);
				ActionPoint(go);
			});
			// Set after the NPC has woken, before its first Update.
			customer.character = cafe.customer;
			var status = CafeWorksStatus.Instance;

			// ordering task: the customer waits with its order on the order list; the player takes it and posts it
			EngineHost.Step(3);
			Assert.Same(st["stateWaitOrder"], customer.state);
			ActAt(hall, customer);
			StepUntil(() => works.IsEnableEndOrdering());
			var order = OrderRepository.Instance.Find(works.GetOrderID());
			Assert.Same(cafe.cake, order.orderDish.Recipe);
			Assert.Same(cafe.seats[0], order.GetSeatNavigationPoint());
			ActAt(hall, hall.board);
			// Posting the order raises the main progress from 100 to 101.
			StepUntil(() => quest.progress == 101);
			Assert.Equal(1, status.PlayerOrderCount);

			// serving task: the customer's order waits at the counter; the player serves it
			EngineHost.Step(2);
			// Two frames later the order is on the serving list without any cooking, ready for
			// pickup.
			Assert.Same(cafe.waitServingList, order.orderList);
			ActAt(hall, hall.pickup);
			ActAt(hall, customer);
			// Serving raises the progress from 110 to 111.
			StepUntil(() => quest.progress == 111);
			Assert.Equal(1, status.PlayerServeCount);
			var dish = order.GetDishModel();
			Assert.Equal(((Seat)cafe.seats[0].option).dishPoint.position, dish.transform.position);
			EngineHost.Step(2);
			Assert.Same(st["stateWaitEating"], customer.state);

			// the story moves on to cleaning: the customer leaves the plate and goes; the player clears it
			quest.progress = 121;
			EngineHost.Step(2);
			Assert.Same(gone, customer.state);
			Assert.Same(cafe.waitCleanUpList, order.orderList);
			ActAt(hall, dish.transform);
			// Clearing the plate removes the dish model and frees Seat0.
			Assert.Null(order.GetDishModel());
			Assert.False(OccupiablePointConditionRepository.Instance.Occupied(cafe.seats[0]));
			EngineHost.Step(15);
			ActAt(hall, hall.returns);
			// Returning the plate completes the cleaning task and brings the progress to 200.
			StepUntil(() => quest.progress == 200);   // past the cleaning task: the last task of the quest
			Assert.Equal(1, status.PlayerCleanCount);
			Assert.False(works.IsWorking);
		}

		// ---------------------------------------------------------------- J13 calm a troubled staff member

		[Fact]
		public void TalkingToATroubledChefResetsTheTroubleAndTheChefCooksAgain()
		{
			// The chef's normal tree gets one more sequence for the troubled state. StaffInTrouble
			// runs there, then an eight-hour wait loops back to the same state. The chef starts
			// troubled with a failed cook as its last operation.
			var cafe = BuildCafe(1);
			var k = BuildKitchen(cafe);
			var idle = Asset<NpcState>("ChefIdle");
			var troubled = Asset<NpcState>("ChefTroubled");
			// When the trouble is stopped, the chef goes back to the idle state and the cook tree
			// can take orders again.
			k.chef.trobuleResetState = idle;
			var root = (NpcStateSelector)ChefTree(cafe, idle);
			root.AddChild(When(troubled,
				new StaffInTrouble(),
				new NpcWaitGameTime { waitGameTime = new SharedGameTime { Value = new GameTime(TimeSpan.FromHours(8)) }, nextState = S(troubled) }));
			var condition = StaffConditionRepository.Instance.Find(k.chef);
			condition.StartTrouble(cafe.timer.GameTime);
			condition.DecisionOperation(k.failure[StaffOperation.Category.Cook]);
			var chef = StaffNpc(cafe, k.chef, troubled, root);
			var order = OrderRepository.Instance.CreateOrder();
			order.orderDish = (Dish)cafe.cakeDish.Clone();
			// The order is placed straight on the cooking list. No customer is involved.
			cafe.waitCookingList.Enqueue(order);
			// Thirty frames show that a troubled chef leaves the order where it is.
			EngineHost.Step(30);
			Assert.Same(troubled, chef.state);
			Assert.Same(cafe.waitCookingList, order.orderList);

			// the conversation's PlayMaker state calls StaffTroubleStop on the talked-to staff
			var talk = Spawn<PlayMakerFSM>("StaffTroubleTalk");
			// One FSM state runs StaffTroubleStop with the chef's object as its target. A single
			// step is enough to clear the trouble and its added fail rate.
			talk.Fsm.AddState("Calm", new BRIMELIN.PlaymakerIntegration.StaffTroubleStop { target = new HutongGames.PlayMaker.FsmGameObject { Value = chef.gameObject } });
			EngineHost.Step();
			Assert.False(condition.InTrouble);
			Assert.Equal(0f, condition.AddFailRate);
			// Once calm and idle, the chef cooks the waiting order onto the serving list.
			StepUntil(() => order.orderList == cafe.waitServingList);
			Assert.Same(cafe.cake, order.serveDish.Recipe);
		}

		// ---------------------------------------------------------------- J14 the lodger

		[Fact]
		public void LodgerSpawnedByTheNpcResetFollowsItsDailySchedule()
		{
			// Main progress 10 lies between the two spans at 5 and 50, so the lodger's span is the
			// current one.
			var cafe = BuildCafe(1);
			Progress(cafe, 10, 10f);
			var counterGroup = Asset<NpcNavigationGroup>("Counter");
			// The counter is a group point at (-3, 0, 1). Being in its own group makes it
			// occupiable for the relax slot.
			var counter = Point(cafe, "Counter", new Vector3(-3, 0, 1), counterGroup);
			var lodger = Customer(cafe, "Lodger", 0);
			var characters = Asset<CharacterList>("Characters");
			characters.list.Add(lodger);
			Set(CharacterRepository.Instance, "characterList", characters);
			CharacterConditionRepository.Instance.Initialize();

			var plan = Asset<NpcState>("LodgerPlan");
			var relax = Asset<NpcState>("LodgerRelax");
			var sit = Asset<NpcState>("LodgerSit");
			var schedule = Asset<NpcNavigationSchedule>("LodgerDay");
			// From 9:00 to 12:00 the lodger relaxes at the counter group, and from 12:00 to 18:00
			// sits in the customer seat group. The clock starts at 10:00, inside the first slot.
			schedule.slots = new List<NpcNavigationScheduleSlot> { Slot(9, 12, relax, counterGroup), Slot(12, 18, sit, cafe.seatGroup) };
			var sojourn = SojournCustomerSpawner.Instance;
			sojourn.spanList.list.Add(new SojournSpan { questMainProgress = 5, character = lodger, navigationSchedule = schedule });
			// The span at 50 has no character. Reaching it ends the lodger's stay, as the last
			// assertion shows.
			sojourn.spanList.list.Add(new SojournSpan { questMainProgress = 50 });
			sojourn.pool = CustomerPool(1, "Sojourn");
			sojourn.behaviorTreeName = "Sojourn";
			sojourn.startPoint = cafe.entrance;
			sojourn.startState = plan;
			var npc = Pooled(sojourn.pool)[0];
			var point = new SharedNpcNavigationPoint();
			var next = new SharedNpcState();
			var slot = new SharedTimeSlot();
			// The planning sequence reads the NPC's schedule to choose a point and a next state,
			// occupies that point and walks there, holding it on the way.
			var planning = When(plan,
				new NpcEvaluateNavigationSchedule { schedule = new SharedNpcNavigationSchedule(), resultPoint = point, resultState = next },
				new TryOccpuyNavigationPoint { navigationPoint = point },
				new NpcMove { target = point, nextState = next, continueOccupy = true });
			// Each stay looks up the slot of its own state and waits on it with within false. It
			// then returns to plan, which chooses the next slot's point.
			Task Stay(NpcState state) => When(state,
				new NpcGetTimeSlotFromSchedule { state = state, result = slot },
				new NpcWaitTimeSlot { timeSlot = slot, within = false, nextState = S(plan) });
			// Stay returns Task, so each result is cast back to NpcStateSequence to join the
			// selector.
			Tree(npc, "Sojourn").RootTask = Selector(planning, (NpcStateSequence)Stay(relax), (NpcStateSequence)Stay(sit));

			// The reset spawns the lodger from the current span. One frame later the sojourn
			// spawner holds the NPC with the lodger's character and schedule.
			NpcSystem.Instance.StartNpcReset();
			EngineHost.Step();
			Assert.Same(npc, sojourn.SojournNpc);
			Assert.Same(lodger, npc.character);
			Assert.Same(schedule, npc.navigationSchedule);
			StepUntil(() => npc.state == relax);
			Assert.Same(counter, npc.currentPoint);
			Assert.False(CustomerSpawner.Instance.ExistCustomerOccupiableCafeSeat());   // the lodger keeps a seat from the customers

			// 12:30 falls in the sitting slot. The lodger moves from the counter to Seat0, giving
			// the counter back.
			cafe.timer.ResetGameTime(0, 12, 30, 0);
			StepUntil(() => npc.state == sit);
			Assert.Same(cafe.seats[0], npc.currentPoint);
			Assert.False(OccupiablePointConditionRepository.Instance.Occupied(counter));
			Assert.True(OccupiablePointConditionRepository.Instance.Occupied(cafe.seats[0]));

			// a story that brings the main progress to the next span's start ends the stay
			QuestConditionRepository.Instance.QuestMainCondition.progress = 50;
			// The progress now reaches the span at 50. The NPC system's after-conversation hook
			// ends the stay and clears the sojourn NPC.
			NpcSystem.Instance.OnQuestConversationAfter();
			Assert.Null(sojourn.SojournNpc);
		}

		static NpcNavigationScheduleSlot Slot(int fromHour, int toHour, NpcState state, NpcNavigationGroup group)
		{
			// One slot covers whole hours and uses a single group with weight 1. Asset names
			// derive from the state, so LodgerRelax gives LodgerRelaxSlot.
			var slot = Asset<NpcNavigationScheduleSlot>(state.name + "Slot");
			slot.timeSlot = Asset<TimeSlot>(state.name + "Time");
			slot.timeSlot.startTime = new GameTime(TimeSpan.FromHours(fromHour));
			slot.timeSlot.endTime = new GameTime(TimeSpan.FromHours(toHour));
			slot.state = state;
			slot.groups = new List<OccupiableObjectGroupWeight> { new OccupiableObjectGroupWeight { group = group, weight = 1f } };
			return slot;
		}

		// ---------------------------------------------------------------- J15 movement

		[Fact]
		public void NpcWalksToTheDoorWarpsIntoTheUnloadedFieldAndFollowsTheLinkToItsTarget()
		{
			// The field scene is never added to the point repository. The walker can reach the
			// bench only by leaving the cafe area through the door entrance and appearing at the
			// gate.
			var cafe = BuildCafe(1);
			var fieldScene = Asset<NpcNavigationScene>("Field");
			var field = Asset<NpcNavigationArea>("FieldPath");
			field.navigatioPoints = new List<NpcNavigationPoint>();
			fieldScene.AddArea(field);
			// The door point at (0, 0, 5) is in the cafe area and in no group.
			var door = Point(cafe, "Door", new Vector3(0, 0, 5));
			var gate = Asset<NpcNavigationPoint>("Gate");
			var bench = Asset<NpcNavigationPoint>("Bench");
			gate.area = bench.area = field;
			gate.position = new Vector3(0, 0, 20);
			bench.position = new Vector3(3, 0, 20);
			// The chained assignment sets both rotations to identity, and the next line then turns
			// the gate 90 degrees about y. The test expects the warped NPC to face that way.
			bench.rotation = gate.rotation = Quaternion.identity;
			gate.rotation = Quaternion.Euler(0, 90, 0);
			// Entrance to door is one straight link of length 5.
			cafe.entrance.links.Add(Link(cafe.entrance, door));
			// The door's self-link has zero length and one corner.
			door.links.Add(Link(door, door));
			// The gate to bench link in the field is 3 units long, along x.
			gate.links = new List<NpcNavigationPointLink> { Link(gate, bench) };
			// Reaching the door point leads into the field area and makes the NPC appear at the
			// gate.
			cafe.area.entrances.Add(new NpcNavigationArea.NpcNavigationAreaEntrance
			{
				area = field,
				entrancePoint = door,
				appearancePoint = gate,
				distanceToAreas = new List<NpcNavigationArea.DistanceToArea>(),
			});

			var walk = Asset<NpcState>("Walk");
			var arrived = Asset<NpcState>("Arrived");
			var npc = SceneNpc("Walker", cafe.entrance, walk, "Walker", Selector(
				When(walk, new NpcMove { target = new SharedNpcNavigationPoint { Value = bench }, nextState = S(arrived) }),
				When(arrived)));

			// The walker reaches the door, and its current point becomes the gate.
			StepUntil(() => npc.currentPoint == gate);
			Assert.Equal(gate.position, npc.transform.position);
			Assert.InRange(Quaternion.Angle(gate.rotation, npc.transform.rotation), 0f, 0.1f);   // facing as the appearance point
			// The field is not a playing scene, so the NPC moves without its NavMeshAgent.
			Assert.False(npc.ExistPlayingScene);
			Assert.False(npc.GetComponent<NavMeshAgent>().enabled);
			StepUntil(() => npc.state == arrived);
			Assert.Same(bench, npc.currentPoint);
			// The existing comment allows 0.1 units of error.
			Assert.InRange(Vector3.Distance(bench.position, npc.transform.position), 0f, 0.1f);   // off-scene walking stops within one step of the point
		}

		static NpcNavigationPointLink Link(NpcNavigationPoint from, NpcNavigationPoint to)
		{
			// The corners run from one point to the other, and each corner distance is the length
			// to the next corner, 0 at the end. For the entrance (0, 0, 0) to the door (0, 0, 5),
			// this gives distance 5, corners [(0, 0, 0), (0, 0, 5)] and corner distances [5, 0]. A
			// self-link has one corner and distance 0.
			return new NpcNavigationPointLink
			{
				fromPoint = from,
				toPoint = to,
				distance = Vector3.Distance(from.position, to.position),
				corners = from == to ? new[] { from.position } : new[] { from.position, to.position },
				cornerDistances = from == to ? new[] { 0f } : new[] { Vector3.Distance(from.position, to.position), 0f },
			};
		}

		// ---------------------------------------------------------------- J16 seats

		[Fact]
		public void CustomerWaitsWhileTheOnlySeatIsTakenAndSitsOnceItIsFreed()
		{
			var cafe = BuildCafe(1);
			var pool = CustomerPool(1, "Customer");
			var npc = Pooled(pool)[0];
			var st = CustomerTree(cafe, pool, npc);
			// Two bare occupiers, not NPCs, used only to hold and contest the single seat.
			var lodger = Spawn<Occupier>("Lodger");
			var guest = Spawn<Occupier>("Guest");
			// The first occupier takes the seat. The second is refused while it is held.
			Assert.True(OccupyService.TryOccupy(lodger, cafe.seats[0]));
			Assert.False(OccupyService.TryOccupy(guest, cafe.seats[0]));

			CharacterNpcSpawnService.Spawn(pool, cafe.customer, cafe.entrance, "Customer", st.enter);
			// After sixty frames the customer is still in enter, without a point. TryOccupyObject
			// keeps failing while the lodger holds Seat0.
			EngineHost.Step(60);
			Assert.Same(st.enter, npc.state);
			Assert.False(npc.GetComponent<Occupier>().Occupied);
			Assert.Same(lodger, OccupiablePointConditionRepository.Instance.Find(cafe.seats[0]).occupier);

			// Freeing the seat lets the waiting customer occupy it, walk there and reach the order
			// state.
			OccupyService.Unoccupy(lodger);
			StepUntil(() => npc.state == st.order);
			Assert.Same(cafe.seats[0], npc.GetComponent<Occupier>().occupiablePoint);
			Assert.Same(npc.GetComponent<Occupier>(), OccupiablePointConditionRepository.Instance.Find(cafe.seats[0]).occupier);
		}

		[Fact]
		public void OccupyingAnotherPointGivesBackTheOldOneAndTransferHandsTheSeatOver()
		{
			// With two seats, one occupier can move from Seat0 to Seat1.
			var cafe = BuildCafe(2);
			var guest = Spawn<Occupier>("Guest");
			var staff = Spawn<Occupier>("Staff");
			var repository = OccupiablePointConditionRepository.Instance;
			Assert.True(OccupyService.TryOccupy(guest, cafe.seats[0]));
			// Occupying a second point releases the first, so Seat0 is free again.
			Assert.True(OccupyService.TryOccupy(guest, cafe.seats[1]));
			Assert.False(repository.Occupied(cafe.seats[0]));
			Assert.False(OccupyService.TryOccupy(guest, cafe.entrance));   // a point in no group is not occupiable

			// The task runs on the guest's own tree. from is left empty and to is the staff
			// object. After one step, Seat1 has passed from the guest to the staff.
			var transfer = new TransfarOccupiedObject { from = new SharedGameObject(), to = new SharedGameObject { Value = staff.gameObject } };
			var bt = guest.gameObject.AddComponent<BehaviorTree>();
			bt.RootTask = transfer;
			bt.EnableBehavior();
			EngineHost.Step();
			Assert.False(guest.Occupied);
			Assert.Same(cafe.seats[1], staff.occupiablePoint);
			Assert.Same(staff, repository.Find(cafe.seats[1]).occupier);
		}

		// ---------------------------------------------------------------- J17 mob look

		static readonly string[] MobPartRoots = { "Outerwear", "Pants", "Shoes", "Ear", "Hair", "Nose", "Beard", "HeadOption" };
		static readonly string[] MobSingleParts = { "Skin", "Face", "Eye", "Face_Other", "Mouth", "Belt", "WristBand", "Eri" };

		/// <summary>
		/// Seven texture lists of two textures each, named by kind, list index and a or b. For
		/// example, body gives body0a and body0b in the first list.
		/// </summary>
		static List<MobPartsParam.TextureList> Textures(string name)
		{
			var lists = new List<MobPartsParam.TextureList>();
			for (int i = 0; i < 7; i++)
			{
				lists.Add(new MobPartsParam.TextureList(new List<Texture> { new Texture2D(1, 1) { name = name + i + "a" }, new Texture2D(1, 1) { name = name + i + "b" } }));
			}
			return lists;
		}

		/// <summary>The generic customer's model: a holder with MobSpawner and a fixed part of the recipe, and the body with every part.</summary>
		static GameObject MobHolder()
		{
			// The mob body has eight part roots with seven variants each, such as Hair0 to Hair6,
			// eight single parts, texture lists for every kind, and its own recipe and setter. The
			// holder keeps only a recipe with hair 3, nose 4 and skin colour 1, and a MobSpawner
			// pointing at the body.
			var body = EngineHost.CreatePrefab("MobBody");
			foreach (var root in MobPartRoots)
			{
				var r = new GameObject(root);
				r.transform.SetParent(body.transform, false);
				for (int i = 0; i < 7; i++)
				{
					var part = new GameObject(root + i);
					part.AddComponent<MeshRenderer>();
					part.transform.SetParent(r.transform, false);
				}
			}
			foreach (var name in MobSingleParts)
			{
				var part = new GameObject(name);
				part.AddComponent<MeshRenderer>();
				part.transform.SetParent(body.transform, false);
			}
			var param = body.AddComponent<MobPartsParam>();
			param.hairTextures = Textures("hair");
			param.beardTextures = Textures("beard");
			param.headOptionTextures = Textures("headOption");
			param.bodyTextures = Textures("body");
			param.faceTextures = Textures("face");
			param.earTextures = Textures("ear");
			param.noseTextures = Textures("nose");
			param.beltTextures = Textures("belt");
			param.eriTextures = Textures("eri");
			param.eyeTextures = Textures("eye");
			param.mouthTextures = Textures("mouth");
			param.faceOtherTextures = Textures("faceOther");
			param.outerTextures = Textures("outer");
			param.pantsTextures = Textures("pants");
			param.shoesTextures = Textures("shoes");
			param.wristBandTextures = Textures("wristBand");
			body.AddComponent<MobPartsRecipe>();
			body.AddComponent<MobPartsSetter>();

			var holder = EngineHost.CreatePrefab("MobHolder");
			var recipe = holder.AddComponent<MobPartsRecipe>();
			recipe.hairIndex = 3;
			recipe.noseIndex = 4;
			recipe.skinColor = 1;
			// The holder's MobSpawner makes the body. AssertMobBody then expects no MobSpawner
			// under the NPC.
			holder.AddComponent<MobSpawner>().mobHolderPrefab = body;
			return holder;
		}

		[Fact]
		public void GenericNpcGetsAMobBodyWithOnePartOfEachKindAndTheHoldersFixedChoices()
		{
			// The same holder is used on a scene NPC here and on a pooled customer in the next
			// test, and both must end with the same mob body.
			var cafe = BuildCafe(1);
			var idle = Asset<NpcState>("Idle");
			var mob = Asset<Character>("Passerby");
			mob.characterHolder = MobHolder();
			var npc = SceneNpc("Passerby", cafe.entrance, idle, "Mob", Selector(When(idle)));
			npc.character = mob;   // the scene NPC's character (set in the scene before it starts)

			// Two frames let the character's holder be instantiated and its body built.
			EngineHost.Step(2);
			AssertMobBody(npc);
		}

		[Fact]
		public void PooledMobCustomerKeepsTheHoldersFixedChoices()
		{
			var cafe = BuildCafe(1);
			cafe.customer.characterHolder = MobHolder();
			var pool = CustomerPool(1, "Customer");
			var npc = Pooled(pool)[0];
			var st = CustomerTree(cafe, pool, npc);

			// the pooled NPC is still inactive while its body is made
			CharacterNpcSpawnService.Spawn(pool, cafe.customer, cafe.entrance, "Customer", st.enter);
			EngineHost.Step(2);
			AssertMobBody(npc);
		}

		/// <summary>The NPC's mob body: one part of each kind, the holder's hair, nose and skin colour, a mob's scale.</summary>
		static void AssertMobBody(Npc npc)
		{
			// Exactly one body is built. Each part root keeps at most one variant, the holder's
			// hair and nose variants survive, and the skin uses texture b of the first body list.
			// The body's x scale is one of three sizes.
			var bodies = npc.GetComponentsInChildren<MobPartsSetter>(true);
			Assert.Single(bodies);
			var body = bodies[0];
			Assert.Null(npc.GetComponentInChildren<MobSpawner>(true));
			foreach (var root in MobPartRoots)
			{
				Assert.InRange(body.transform.Find(root).childCount, 0, 1);
			}
			Assert.Equal("Hair3", body.transform.Find("Hair").GetChild(0).name);
			Assert.Equal("Nose4", body.transform.Find("Nose").GetChild(0).name);
			var block = new MaterialPropertyBlock();
			body.transform.Find("Skin").GetComponent<Renderer>().GetPropertyBlock(block);
			Assert.Equal("body0b", block.GetTexture("_MainTex").name);   // skin colour 1 of the holder's recipe
			Assert.Contains(body.transform.localScale.x, new List<float> { 1.15f, 1.3f, 1.45f });
		}

		// ---------------------------------------------------------------- J19 notices (and J3: the chef cooking from stock)

		[Fact]
		public void StaffFallingIntoTroubleWhileThePlayerIsAwayRaisesAPinchNotification()
		{
			// Two condition entries: calm with no condition, and pinch as Impatient for trouble
			// counts from 1 to 99. Five frames with no troubled staff raise no notice.
			var cafe = BuildCafe(1);
			var k = BuildKitchen(cafe);
			var calm = Asset<MenuStaffConditionData>("Calm");
			calm.condition = MenuStaffWorksStatus.StaffWorkCondition.None;
			var pinch = Asset<MenuStaffConditionData>("Pinch");
			pinch.condition = MenuStaffWorksStatus.StaffWorkCondition.Impatient;
			pinch.troubleCountLower = 1;
			pinch.troubleCountUpper = 99;
			var data = Asset<MenuStaffConditionDataList>("StaffConditionData");
			Set(data, "staffConditionDataList", new[] { calm, pinch });
			Set(CafeWorksStatus.Instance, "conditionDataList", data);
			var dialogs = Notices();
			EngineHost.Step(5);
			Assert.Equal(0, dialogs.transform.childCount);

			// In Alway mode, StaffTryTransitionTrouble puts the chef into trouble on its first
			// run. The trouble count rises into the pinch range and one notification dialog
			// appears under the dialogue object.
			StaffOperationEvaluator.Instance.troubleMode = StaffOperationEvaluator.TroubleMode.Alway;
			var work = Asset<NpcState>("ChefWork");
			StaffNpc(cafe, k.chef, work, Selector(When(work,
				new StaffTryTransitionTrouble(),
				new NpcWaitGameTime { waitGameTime = new SharedGameTime { Value = new GameTime(TimeSpan.FromHours(8)) }, nextState = S(work) })));
			EngineHost.Step(5);
			Assert.True(StaffConditionRepository.Instance.Find(k.chef).InTrouble);
			Assert.Equal(1, dialogs.transform.childCount);
			Assert.Equal("NotificationDialog(Clone)", dialogs.transform.GetChild(0).name);
		}

		/// <summary>The dialogue manager and texts of the Common scene the notices go through; the notices land under the returned object.</summary>
		static GameObject Notices()
		{
			// The cafe status reads its notice texts through this reference, with an empty key.
			Set(CafeWorksStatus.Instance, "textReference", new LocalizedTextReference(Asset<LocalizedTextPath>("MenuTexts"), string.Empty));
			Resources.Register(BuildInformation.resourcePath, Asset<BuildInformation>("BuildInformation"));
			Make<LocalizedTextRepository>("LocalizedTextRepository");
			var dialogs = new GameObject("DialogueManager");
			// Built inactive so that the creator's parent and the notification prefab are set
			// before either component wakes. Dialogs are created as children of this object, which
			// tests count.
			dialogs.SetActive(false);
			Set(dialogs.AddComponent<DialogueCreator>(), "parent", dialogs.transform);
			Set(dialogs.AddComponent<DialogueManager>(), "notificationDialog", EngineHost.CreatePrefab("NotificationDialog"));
			dialogs.SetActive(true);
			return dialogs;
		}

		[Fact]
		public void ChefCooksFromTheStockAndWhenItRunsOutTheOrderIsMarkedShortAndANoticeIsRaised()
		{
			// The flour is sweet and soft, and the kitchen's stock repository lists only it. The
			// cake made from one flour needs exactly the single unit added to the inventory, so
			// the first order uses up the stock and the second finds none.
			var cafe = BuildCafe(1);
			var flour = Asset<Foodstuff>("Flour");
			flour.taste = cafe.sweet;
			flour.mouthfeel = Asset<Mouthfeel>("Soft");
			var k = BuildKitchen(cafe, flour);
			var dialogs = Notices();
			// Plain is the only added value, at index 0.
			var plain = FoodstuffAddedValueRepository.Instance.Find(0);
			var flourCake = new Dish();
			var param = new DishProducer.ProduceParam { recipe = cafe.cake, musicActionSuccessRate = 1f };
			param.usedFoodstuffs[0] = new ProducedFoodstuff(flour, plain);
			// The produced cake records flour in its first used-foodstuff slot.
			flourCake.OnProduced(param, 3, 3, null, cafe.sweet, cafe.sweet, null, null, 0);
			EngineHost.Step();   // the inventory starts empty on its Start
			ItemInventory.Instance.AddFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(flour, plain), 1), false);
			var idle = Asset<NpcState>("ChefIdle");
			StaffNpc(cafe, k.chef, idle, ChefTree(cafe, idle));
			var first = OrderRepository.Instance.CreateOrder();
			first.orderDish = (Dish)flourCake.Clone();
			cafe.waitCookingList.Enqueue(first);

			// The chef cooks the first order onto the serving list. The served cake used the flour
			// and the stock is left empty.
			StepUntil(() => first.orderList == cafe.waitServingList);
			Assert.Same(cafe.cake, first.serveDish.Recipe);
			Assert.Same(flour, first.serveDish.UsedFoodstuffs[0].Foodstuff);
			Assert.Empty(ItemInventory.Instance.StockFoodstuffList);
			Assert.False(first.foodStuffsShortage);

			var second = OrderRepository.Instance.CreateOrder();
			second.orderDish = (Dish)flourCake.Clone();
			cafe.waitCookingList.Enqueue(second);
			// With no flour left, the second order is flagged short and one notice dialog appears.
			StepUntil(() => second.foodStuffsShortage);
			Assert.Equal(1, dialogs.transform.childCount);   // the shortage notice
		}

	}
}
