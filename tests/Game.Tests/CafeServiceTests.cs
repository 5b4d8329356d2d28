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
	/// The cafe service (issue 10): customers, orders, staff, seats and NPC movement, run by Npc and the
	/// BehaviorDesigner stand-in over trees built here from the project's tasks, as the tree assets hold them.
	/// </summary>
	public class CafeServiceTests : EngineTest
	{
		// ---------------------------------------------------------------- world (what the cafe scene and its assets hold)

		static T Make<T>(string name, Action<T> init = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			var c = go.AddComponent<T>();
			if (init != null)
			{
				init(c);
			}
			go.SetActive(true);
			return c;
		}

		static T Asset<T>(string name) where T : ScriptableObject
		{
			var a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			return a;
		}

		static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		static SharedNpcState S(NpcState s) { return new SharedNpcState { Value = s }; }

		sealed class Cafe
		{
			public NpcNavigationArea area;
			public NpcNavigationGroup seatGroup;
			public NpcNavigationPoint entrance;
			public NpcNavigationPoint exit;
			public List<NpcNavigationPoint> seats = new List<NpcNavigationPoint>();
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
			public NpcNotify served;
			public GameTimer timer;
		}

		static NpcNavigationPoint Point(Cafe cafe, string name, Vector3 position, NpcNavigationGroup group = null)
		{
			var p = Asset<NpcNavigationPoint>(name);
			p.area = cafe.area;
			p.position = position;
			p.rotation = Quaternion.identity;
			p.links = new List<NpcNavigationPointLink>();
			p.groups = new List<NpcNavigationGroup>();
			if (group != null)
			{
				p.groups.Add(group);
				var seat = Asset<Seat>(name + "Seat");
				seat.offset = Asset<SeatOffset>("offset");
				seat.offset.height = 0.5f;
				seat.offset.chairOffset = Asset<ChairOffset>("chair");
				p.option = seat;
			}
			cafe.area.navigatioPoints.Add(p);
			// the point's object in the loaded cafe scene
			Make<NpcNavigationPointEntity>(name, e => e.navigationPoint = p).transform.position = position;
			return p;
		}

		static Dish MenuDish(Recipe recipe, Taste main, int rank)
		{
			var dish = new Dish();
			dish.OnProduced(new DishProducer.ProduceParam { recipe = recipe, musicActionSuccessRate = 1f }, rank, 3, null, main, main, null, null, 0);
			return dish;
		}

		static Cafe BuildCafe(int seatCount = 2)
		{
			var cafe = new Cafe();
			var scene = Asset<NpcNavigationScene>("Cafe01");
			cafe.area = Asset<NpcNavigationArea>("CafeHall");
			cafe.area.navigatioPoints = new List<NpcNavigationPoint>();
			scene.AddArea(cafe.area);
			cafe.seatGroup = Asset<NpcNavigationGroup>("CustomerSeat");
			cafe.entrance = Point(cafe, "Entrance", new Vector3(0, 0, 0));
			cafe.exit = Point(cafe, "Exit", new Vector3(0, 0, -2));
			for (int i = 0; i < seatCount; i++)
			{
				cafe.seats.Add(Point(cafe, "Seat" + i, new Vector3(2 + i, 0, 3), cafe.seatGroup));
			}

			Make<SceneSequencer>("SceneSequencer");
			cafe.timer = Make<GameTimer>("GameTimer");
			cafe.timer.ResetGameTime(0, 10, 0, 0);
			Make<NpcNavigationPointRepository>("NpcNavigationPointRepository", r => r.scenes.Add(scene));
			Make<OccupiablePointConditionRepository>("OccupiablePointConditionRepository");
			Make<NpcSystem>("NpcSystem");
			Make<CustomerSpawner>("CustomerSpawner", c => c.customerSeatGroup = cafe.seatGroup);

			cafe.sweet = Asset<Taste>("Sweet");
			cafe.sour = Asset<Taste>("Sour");
			cafe.cake = Asset<Recipe>("Cake");
			cafe.soup = Asset<Recipe>("Soup");
			cafe.cakeDish = MenuDish(cafe.cake, cafe.sweet, 3);
			cafe.soupDish = MenuDish(cafe.soup, cafe.sour, 3);
			Make<DishEvaluator>("DishEvaluator", d =>
			{
				Set(d, "unconfirmedDish", new Dish());
				Set(d, "failedDish", new Dish());
			});
			Make<CafeMenu>("CafeMenu", m => Set(m, "dishs", new Dish[] { cafe.cakeDish, cafe.soupDish, null, null, null, null, null, null, null, null }));

			cafe.customer = Asset<Character>("Mia");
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
			foreach (var (name, lower, upper) in new[] { ("Bad", -100, 0), ("Good", 1, 60), ("Great", 61, 100) })
			{
				var e = Asset<Evaluation>(name);
				e.lower = lower;
				e.upper = upper;
				cafe.evaluations.list.Add(e);
			}
			Make<OrderEvaluator>("OrderEvaluator", o => Set(o, "orderEvaluationList", cafe.evaluations));

			cafe.waitOrderList = OrderListOf("WaitOrder");
			cafe.waitCookingList = OrderListOf("WaitCooking");
			cafe.waitServingList = OrderListOf("WaitServing");
			cafe.waitCleanUpList = OrderListOf("WaitCleanUp");
			cafe.served = Asset<NpcNotify>("Served");
			return cafe;
		}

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
			foreach (var name in trees)
			{
				prefab.AddComponent<BehaviorTree>().BehaviorName = name;
			}
			prefab.AddComponent<Npc>();
			var pool = Asset<NpcPool>("CustomerPool");
			pool.npcPrefab = prefab;
			pool.poolSize = size;
			return pool;
		}

		static List<Npc> Pooled(NpcPool pool)
		{
			return new List<Npc>(pool.GetPoolEntity().GetComponentsInChildren<Npc>(true));
		}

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

		static NpcStateSelector Selector(params NpcStateSequence[] sequences)
		{
			var root = new NpcStateSelector();
			foreach (var s in sequences)
			{
				root.AddChild(s);
			}
			return root;
		}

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
			public NpcState enter = Asset<NpcState>("CustomerEnter");
			public NpcState order = Asset<NpcState>("CustomerOrder");
			public NpcState eat = Asset<NpcState>("CustomerEat");
			public NpcState timeOut = Asset<NpcState>("CustomerTimeOut");
			public NpcState leave = Asset<NpcState>("CustomerLeave");
		}

		static CustomerStates CustomerTree(Cafe cafe, NpcPool pool, Npc npc)
		{
			var st = new CustomerStates();
			st.order.sitting = true;
			st.eat.sitting = true;
			var seat = new SharedNpcNavigationPoint();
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
					new NpcMove { target = new SharedNpcNavigationPoint { Value = cafe.exit }, nextState = S(st.leave) }),
				When(st.leave,
					new SetCustomerLeaveTime(),
					new ClearOrder(),
					new DespawnCustomer { pool = pool }));
			return st;
		}

		static List<Order> HistoryOf()
		{
			var list = new List<Order>();
			for (int i = 0; i < OrderHistory.Instance.Count; i++)
			{
				list.Add(OrderHistory.Instance[i]);
			}
			return list;
		}

		void StepUntil(Func<bool> done, int maxFrames = 2000)
		{
			for (int i = 0; i < maxFrames && !done(); i++)
			{
				EngineHost.Step();
			}
			Assert.True(done(), "condition not reached in " + maxFrames + " frames" + (this.Exceptions.Count > 0 ? "; first exception: " + this.Exceptions[0] : ""));
		}

		// ---------------------------------------------------------------- J2 customer visit

		[Fact]
		public void CustomerSitsOrdersByTasteIsServedEatsAndLeavesWithEvaluatedOrder()
		{
			var cafe = BuildCafe(1);
			var pool = CustomerPool(1, "Customer");
			var npc = Pooled(pool)[0];
			var st = CustomerTree(cafe, pool, npc);

			var go = CharacterNpcSpawnService.Spawn(pool, cafe.customer, cafe.entrance, "Customer", st.enter);
			Assert.Same(npc.gameObject, go);

			StepUntil(() => npc.state == st.order && !cafe.waitOrderList.Empty);
			Assert.True(OccupiablePointConditionRepository.Instance.Occupied(cafe.seats[0]));
			Assert.Equal(cafe.seats[0].position.x, npc.transform.position.x, 3);
			var order = OrderRepository.Instance.Find(npc.GetComponent<OrderContractor>().orderReference);
			Assert.Same(cafe.customer, order.customer);
			Assert.Same(cafe.cake, order.orderDish.Recipe);          // the sweet dish: the customer likes sweet

			// the server brings the dish and notifies the customer (SpawnOrderDish / NpcSentNotify)
			cafe.waitOrderList.Remove(order);
			order.serveDish = (Dish)cafe.cakeDish.Clone();
			Assert.True(npc.ReceiveNotify(cafe.served));

			StepUntil(() => npc.IsDespawned);
			Assert.Equal(Order.OrderResult.AteDish, order.result);
			Assert.True(order.evaluatedPoint > 30);
			Assert.Equal("Great", order.evaluation.name);
			Assert.Contains(order, HistoryOf());
			Assert.False(OccupiablePointConditionRepository.Instance.Occupied(cafe.seats[0]));
			Assert.True(order.leaveTime.Ticks > 0);
			Assert.False(npc.gameObject.activeSelf);
		}
	}
}
