/*
 * Scene-level tests of the game clock, weather, inventory, creatures, rewards and sleep, each
 * built in code and then run frame by frame through EngineHost. The static helpers near the top
 * make the objects a scene or asset would hold: Build adds a component while its object is
 * inactive, and repository helpers such as MainQuest, FoodData and AnimalPoints register the
 * master data later helpers read. Order matters where one helper reads another's result: Inventory
 * and Producer read FoodstuffAddedValueRepository.Instance, so FoodData must run before them. Each
 * test then changes state (quest progress, player position, game time) and asserts on what the
 * next steps produce.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BRIMELIN;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds the whole scene it needs from the helpers below instead of loading one.
	/// </summary>
	public class AnimalsTimeTests : EngineTest
	{
		// ---- the objects a scene or an asset would hold, built in code ----

		/// <summary>A component whose serialized fields are filled before it wakes up, as when a scene loads.</summary>
		static T Build<T>(Action<T> data, GameObject go = null) where T : Component
		{
			go = go ?? new GameObject(typeof(T).Name);
			bool active = go.activeSelf;
			// A component added to an inactive object gets no Awake or OnEnable until the object
			// is switched on, so the fields data fills are in place when it wakes.
			go.SetActive(false);
			var c = go.AddComponent<T>();
			// With no data the component wakes with its default field values.
			data?.Invoke(c);
			// A root object is always switched on, even one passed in inactive. A child goes back
			// to the flag it had, so an inactive child keeps its new component asleep.
			go.SetActive(active || go.transform.parent == null);
			return c;
		}

		static GameTimer Clock()
		{
			Spawn<SceneSequencer>();
			return Spawn<GameTimer>();
		}

		static TimeSpan At(int days, int hours, int minutes = 0)
		{
			// At(0, 9) is 9 hours, or 32400 seconds: the 09:00 of day 0 at which the clock test
			// starts.
			return new TimeSpan(days, hours, minutes, 0);
		}

		/// <summary>The main quest (one task at each given progress) and its condition at the given progress.</summary>
		static QuestCondition MainQuest(int progress, params int[] tasks)
		{
			var quest = ScriptableObject.CreateInstance<Quest>();
			// With no tasks given, one task at progress 100000 is made, so the quest always has at
			// least one task.
			foreach (int p in tasks.Length > 0 ? tasks : new[] { 100000 })
			{
				var task = ScriptableObject.CreateInstance<QuestTask>();
				task.progress = p;
				quest.list.Add(task);
			}
			Build<QuestRepository>(c => Set(c, "quests", new List<Quest> { quest }));
			var repo = Build<QuestConditionRepository>(c => Set(c, "questMain", quest));
			// Progress is set on the condition the repository made. Tests keep this returned
			// object and change its progress later to move the story on.
			repo.QuestMainCondition.progress = progress;
			return repo.QuestMainCondition;
		}

		/// <summary>Makes each frame last one second and the game clock run 100 times faster: 50 game minutes a frame.</summary>
		static void FastClock(GameTimer timer)
		{
			EngineHost.FrameTime = 1f;
			// The clock normally runs 30 game seconds per real second. A 1-second frame at scale
			// 100 gives 3000 game seconds, which is the 50 minutes the weather tests divide by.
			timer.LocalTimeScale = 100f;
		}

		/// <summary>Runs the frames and records every weather change with the game time it happened at.</summary>
		static List<(TimeSpan at, WeatherType from, WeatherType to)> WeatherChanges(GameTimer timer, Weather weather, int frames)
		{
			var changes = new List<(TimeSpan, WeatherType, WeatherType)>();
			// The weather in place before the first step is the baseline, so it is not reported as
			// a change.
			var last = weather.CurrentWeather;
			for (int i = 0; i < frames; i++)
			{
				EngineHost.Step();
				// Only one change per frame can be seen. A change and a change back within the
				// same frame leaves no record.
				if (weather.CurrentWeather != last)
				{
					// The time recorded is read after the step, so it can lie up to one frame (50
					// game minutes with FastClock) after the change itself.
					changes.Add((timer.GameTime, last, weather.CurrentWeather));
					last = weather.CurrentWeather;
				}
			}
			return changes;
		}

		static T Asset<T>(string name, Action<T> data = null) where T : ScriptableObject
		{
			var a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			data?.Invoke(a);
			return a;
		}

		/// <summary>The food master data (foods x added values) and the repositories the inventory reads.</summary>
		static (List<Foodstuff> foods, List<FoodstuffAddedValue> values) FoodData(int foods, int values)
		{
			var foodList = Asset<FoodstuffList>("Foods");
			for (int i = 0; i < foods; i++)
			{
				foodList.list.Add(Asset<Foodstuff>("Food" + i));
			}
			var valueList = Asset<FoodstuffAddedValueList>("AddedValues");
			for (int i = 0; i < values; i++)
			{
				// The lambda runs at once inside Asset, so each value takes the current i. This
				// gives the names AddedValue01, AddedValue02 and so on, with addedValue 0, 1 and
				// so on.
				valueList.list.Add(Asset<FoodstuffAddedValue>("AddedValue0" + (i + 1), v => v.addedValue = i));
			}
			Build<FoodstuffRepository>(c => Set(c, "foodstuffList", foodList));
			Build<FoodstuffAddedValueRepository>(c => Set(c, "addedValues", valueList));
			Spawn<FoodstuffConditionRepository>();
			// The two lists are returned so tests can pick foods[i] and values[j] for items and
			// counts.
			return (foodList.list, valueList.list);
		}

		static ItemInventory Inventory(RewardStockList rewards = null)
		{
			// This is read when Inventory is called, so FoodData must have run. The inventory gets
			// a new list asset that holds the same added values.
			var values = FoodstuffAddedValueRepository.Instance;
			return Build<ItemInventory>(c =>
			{
				Set(c, "foodstuffAddedValueList", Asset<FoodstuffAddedValueList>("AddedValues", l => l.list = values.GetList()));
				// rewards stays null unless a test passes a list; only the main-story reward test
				// does.
				Set(c, "rewardStockList", rewards);
			});
		}

		static ItemDataFoodstuff Item(Foodstuff food, FoodstuffAddedValue value, int count)
		{
			return new ItemDataFoodstuff(new ProducedFoodstuff(food, value), count);
		}

		static int Count(ItemDataFoodstuff[] list, Foodstuff food, FoodstuffAddedValue value)
		{
			// Only the first stack with both the food and the added value is counted. A missing or
			// removed stack counts as 0.
			var found = Array.Find(list, i => i.ProducedFoodstuff.Foodstuff == food && i.ProducedFoodstuff.AddedValue == value);
			return found == null ? 0 : found.Count;
		}

		/// <summary>The spawn points of the creatures and their conditions; the first one starts tamed for good.</summary>
		static AnimalSpawnPoint[] AnimalPoints(int count, int tamedDays = 3)
		{
			var list = Asset<AnimalSpawnPointList>("AnimalSpawnPoints");
			for (int i = 0; i < count; i++)
			{
				// Every point gets the same tamedDays. The tamed-days test passes 2.
				list.list.Add(Asset<AnimalSpawnPoint>("Animal" + i, p => p.tamedDays = tamedDays));
			}
			Build<AnimalConditionRepository>(c =>
			{
				Set(c, "animalSpawnPointList", list);
				Set(c, "animalConditions", new List<AnimalCondition>());
			});
			return list.list.ToArray();
		}

		static PlayerController Player(Vector3 at)
		{
			var go = new GameObject("Player");
			go.tag = "Player";
			go.transform.position = at;
			// Controls are off before the player wakes. Tests move the player only by setting
			// transform.position.
			return Build<PlayerController>(c => Set(c, "isEnableControll", false), go);
		}

		/// <summary>The sound player, the options it reads its volumes from, and the named sounds in the "audios/se" bundle.</summary>
		static void Sound(params string[] clips)
		{
			Spawn<OptionInfo>();
			Spawn<SEPlayer>();
			Spawn<AssetBundleRepository>();
			// The voice clip is 100 samples long. It is registered on every call, beside the named
			// se clips.
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/nonplayablese"), "assets/brimelin/audios/nonplayablese/voice.wav", AudioClip.Create("Voice", 100, 1, 44100, false));
			// With no names, one clip called Silence is registered, so the se bundle always holds
			// at least one clip.
			foreach (string clip in clips.Length > 0 ? clips : new[] { "Silence" })
			{
				// Each clip is 441000 mono samples at 44100 Hz: ten seconds.
				AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", clip, "wav"), AudioClip.Create(clip, 441000, 1, 44100, false));
			}
		}

		static void GameStartLoaded()
		{
			Build<GameStartPrefabInstantiator>(c => Set(c, "assetBundleNames", new List<string>()));
		}

		/// <summary>The producer's tables: one foodstuff per point, always of the first added value.</summary>
		static void Producer()
		{
			FoodstuffSpawnRatioList Ratios(int rows)
			{
				var l = Asset<FoodstuffSpawnRatioList>("Ratios");
				for (int i = 0; i < rows; i++)
				{
					// Each row holds a single ratio: 1000, except row 4, which holds 0. With one
					// column per row there is only one entry to draw.
					l.list.Add(Asset<FoodstuffSpawnRatio>("Ratio" + i, r => r.ratios = new[] { i == 4 ? 0 : 1000 }));
				}
				return l;
			}
			// This is read at call time, so FoodData must have run first.
			var values = FoodstuffAddedValueRepository.Instance.GetList();
			Build<FoodstuffProducer>(c =>
			{
				Set(c, "foodstuffAddedValueList", Asset<FoodstuffAddedValueList>("AddedValues", l => l.list = values));
				Set(c, "foodstuffSpawnRatioList", Ratios(5));
				// The spawn table gets 5 rows and the added-value table gets 15.
				Set(c, "foodstuffAddedValueRatioList", Ratios(15));
			});
		}

		static FoodstuffSpawnPoint FoodPoint(Foodstuff food, int count, int respawnHour = 24)
		{
			// The meat-bird and wall tests pass count 0 for the point their creature drops meat
			// from.
			return Asset<FoodstuffSpawnPoint>("Point", p =>
			{
				p.foodstuffs = new[] { food };
				p.fixedSpawnNum = count;
				p.respawnHour = respawnHour;
			});
		}

		static void FoodPoints(params FoodstuffSpawnPoint[] points)
		{
			Build<FoodstuffSpawnConditionRepository>(c =>
			{
				Set(c, "foodstuffSpawnPointList", Asset<FoodstuffSpawnPointList>("FoodPoints", l => l.list.AddRange(points)));
				// The tests here pass no points. The plant list holds one entry whose counts array
				// is empty.
				Set(c, "plantProductionList", Asset<PlantProductionList>("Plants", l => l.list.Add(Asset<PlantProduction>("Plant", p => p.counts = new int[0]))));
			});
		}

		/// <summary>A spawned creature as its prefab holds it: a root, the body with the script, and the agent it follows.</summary>
		static T Creature<T>(Vector3 at, Action<T> data, AnimalSpawnPoint point, FieldAnimalParamBase param) where T : FieldAnimalBase
		{
			var root = new GameObject(typeof(T).Name + "(Clone)");
			root.transform.position = at;
			var body = new GameObject("Body");
			body.transform.SetParent(root.transform, false);
			// With gravity off the body stays at its spawn height.
			body.AddComponent<Rigidbody>().useGravity = false;
			// A trigger collider on the body is what the player's collider touches.
			body.AddComponent<SphereCollider>().isTrigger = true;
			var agent = new GameObject("Agent");
			agent.transform.SetParent(root.transform, false);
			var nav = agent.AddComponent<UnityEngine.AI.NavMeshAgent>();
			// The script sits on the Body child, not on the root. Tests reach the root through
			// transform.parent, as the meat-bird test does when it checks the root is destroyed.
			var animal = Build<T>(c =>
			{
				Set(c, "dummyAgent", nav);
				data?.Invoke(c);
			}, body);
			// Param and SpawnPoint are set after Build has woken the component, so its Awake and
			// OnEnable run without them.
			animal.Param = param;
			animal.SpawnPoint = point;
			return animal;
		}

		/// <summary>A creature prefab: the model replacer the spawner calls and the creature's script.</summary>
		static GameObject AnimalPrefab<T>(string name, Action<T> data = null) where T : FieldAnimalBase
		{
			var prefab = EngineHost.CreatePrefab(name);
			// The replacer type is found by name in the assembly that holds FieldAnimalBase, then
			// added by Type.
			prefab.AddComponent(typeof(FieldAnimalBase).Assembly.GetType("BRIMELIN.ModelPrefabReplacer"));
			var animal = prefab.AddComponent<T>();
			data?.Invoke(animal);
			return prefab;
		}

		/// <summary>A spawner with one area (rarity 4) that spawns up to <paramref name="count"/> creatures at once.</summary>
		static FieldAnimalSpawner Spawner(GameObject prefab, AnimalSpawnPoint[] points, bool tamedArea, Vector3 at, int count)
		{
			var spawnerObject = new GameObject("Spawner");
			spawnerObject.transform.position = at;
			var area = Build<SpawnArea>(a =>
			{
				// Spawn count and active cap are both count. The one rarity row has probability 1,
				// so every creature spawned is rarity 4, which the proximity test checks.
				Set(a, "defaultSpawnCount", count);
				Set(a, "maxActiveAnimalCount", count);
				Set(a, "probabilities", new[] { new SpawnArea.RarityProbability { rarity = 4, probability = 1f } });
			}, new GameObject("Area"));
			// The area object is built as a root, which switches it on, and only then placed under
			// the spawner.
			area.transform.SetParent(spawnerObject.transform, false);
			return Build<FieldAnimalSpawner>(c =>
			{
				Set(c, "prefab", prefab);
				Set(c, "animalSpawnPoints", points);
				// One second between spawns. The proximity test's 120 frames give the spawner two
				// seconds.
				Set(c, "spawnInterval", 1f);
				Set(c, "isTamedArea", tamedArea);
			}, spawnerObject);
		}

		/// <summary>A text the tables would hold ("#" texts are taken as they are).</summary>
		static LocalizedTextReference Text(string text)
		{
			return new LocalizedTextReference(null, "#" + text);
		}

		/// <summary>Stands for a dialog prefab: the test presses a button as the player would.</summary>
		sealed class Answered : DialogueBase
		{
			public override void OnEnterButton(int index)
			{
				// The dialog leaves the manager before its element handles the press, so whatever
				// the press starts finds it already gone.
				SingletonMonoBehaviour<DialogueManager>.Instance.RemoveDialogue(this);
				this.dialogueElement.OnEnterButton(index);
			}

			public static void Press(int index)
			{
				// Presses a button on the newest dialog. The test fails if no dialog is open.
				var dialog = SingletonMonoBehaviour<DialogueManager>.Instance.GetLastItemInList();
				Assert.NotNull(dialog);
				dialog.OnEnterButton(index);
			}
		}

		/// <summary>The common scene's text tables, sounds, pause, dialogs and action log.</summary>
		static ActionLogWindow CommonUi()
		{
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			Spawn<LocalizedTextRepository>();
			Sound();
			Spawn<PauseManager>();
			var dialog = EngineHost.CreatePrefab("Dialog");
			dialog.AddComponent<Answered>();
			var dialogs = new GameObject("Dialogs");
			// The creator and the manager share the Dialogs object and the one Answered prefab.
			Build<DialogueCreator>(c => { Set(c, "parent", dialogs.transform); Set(c, "dialoguePrefab", dialog); }, dialogs);
			Build<DialogueManager>(c => Set(c, "horizontalDialogBox", dialog), dialogs);
			var panel = EngineHost.CreatePrefab("ActionLogPanel");
			panel.AddComponent<CanvasGroup>();
			var logPanel = panel.AddComponent<ActionLogPanel>();
			// The panel's text and icon live on separate new objects, outside the prefab.
			Set(logPanel, "logText", new GameObject("Text").AddComponent<Text>());
			Set(logPanel, "panelImage", panel.AddComponent<Image>());
			Set(logPanel, "itemIcon", new GameObject("Icon").AddComponent<Image>());
			return Build<ActionLogWindow>(c =>
			{
				Set(c, "ActionLogPanel", panel);
				// Four empty sprite slots for the recipe-piece icons.
				Set(c, "actionLogSprite", Asset<ActionLogSprite>("LogSprites", a => Set(a, "recipePieceIcons", new Sprite[4])));
			});
		}

		static Recipe[] Recipes(params string[] names)
		{
			// Each recipe's display name is its own name as a "#" text.
			var recipes = Array.ConvertAll(names, n => Asset<Recipe>(n, r => r.localizedName = Text(n)));
			Build<RecipeRepository>(c =>
			{
				Set(c, "recipeList", Asset<RecipeList>("Recipes", l => l.list.AddRange(recipes)));
				Set(c, "unidentifiedNames", ScriptableObject.CreateInstance<LocalizedTextPath>());
			});
			// The condition repository is spawned after the recipe list exists. Tests Find one
			// condition per recipe.
			Spawn<RecipeConditionRepository>();
			return recipes;
		}

		static ItemDataDish Dish(Recipe recipe, int rank)
		{
			var dish = new Dish();
			Set(dish, "recipe", recipe);
			// The trade test compares this rank: of the asked recipe's dishes, the lowest-ranked
			// one is handed over.
			Set(dish, "rank", rank);
			Set(dish, "dishAddedValue", Asset<DishAddedValue>("Plain", v => v.localizedName = Text("{1}")));
			Set(dish, "tasteCombination", Asset<TasteCombination>("Combination", v => v.localizedName = Text("")));
			// Each dish item has a count of 1.
			return new ItemDataDish(dish, 1);
		}

		static PresentItemService Presents()
		{
			var service = Spawn<PresentItemService>();
			// Each reward handed out adds one action-log panel, which LogCount counts.
			service.recipeFragmentText = Text("piece {1} of {0}");
			service.recipeText = Text("recipe {0}");
			service.deliverDishText = Text("handed {0}");
			service.foodstuffText = Text("got {0}");
			return service;
		}

		/// <summary>The conversation's machine after the talk: it hands out the reward of the chosen daily block.</summary>
		static ConversationSequencer Conversation()
		{
			var go = new GameObject("ConversationSequencer");
			var fsm = go.AddComponent<PlayMakerFSM>();
			return Build<ConversationSequencer>(c => Set(c, "conversationSequencerFSM", fsm), go);
		}

		static void GiveReward()
		{
			var fsm = new GameObject("RewardFsm").AddComponent<PlayMakerFSM>();
			// Call this only after a block has been selected on the conversation sequencer, since
			// it hands out that block's reward.
			fsm.Fsm.AddState("Present", new BRIMELIN.PlaymakerIntegration.PresentItemFromSelectionConversation());
			EngineHost.Step(2);
		}

		static int LogCount(ActionLogWindow log)
		{
			// GetComponentsInChildren leaves out inactive objects by default, so only active
			// panels are counted.
			return log.GetComponentsInChildren<ActionLogPanel>().Length;
		}

		/// <summary>The field's sky (uSky objects, the main camera's sky effects) and the weather controller with one look per kind of weather.</summary>
		static WeatherController Sky(float sunnyExposure, float cloudyExposure, float rainyExposure)
		{
			var sky = new GameObject("uSky");
			sky.AddComponent<uSkyPro>();
			sky.AddComponent<usky.uSkyLighting>();
			sky.AddComponent<usky.uSkyClouds2D>();
			var sun = new GameObject("Sun");
			sun.AddComponent<Light>();
			sun.AddComponent<usky.uSkySun>();
			var moon = new GameObject("Moon");
			moon.AddComponent<Light>();
			moon.AddComponent<usky.uSkyMoon>();
			var camera = new GameObject("Main Camera");
			// The MainCamera tag is what Camera.main looks for.
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<usky.uSkyLightShafts>();
			camera.AddComponent<usky.uSkyFogGradient>();
			var controller = new GameObject("Weather");
			new GameObject("Wind", typeof(WindZone)).transform.SetParent(controller.transform);
			return Build<WeatherController>(c =>
			{
				// The array the controller already holds is read by reflection while the
				// controller is still inactive, and its entries are filled in place.
				var looks = (Array)typeof(WeatherController).GetField("weatherSettings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
				// Looks are taken in order: the first gets sunnyExposure, the second
				// cloudyExposure, the third rainyExposure. The tests pass 1, 0.6 and 0.3 and read
				// the one in use back from uSkyPro.instance.Exposure.
				float[] exposures = { sunnyExposure, cloudyExposure, rainyExposure };
				for (int i = 0; i < looks.Length; i++)
				{
					var look = looks.GetValue(i);
					Set(look, "exposure", exposures[i]);
					// Two empty cloud-texture slots and new gradients for all five colours.
					Set(look, "cloudsTexture", new Texture[2]);
					foreach (string gradient in new[] { "lightColor", "skyColor", "equatorColor", "groundColor", "fogColor" })
					{
						Set(look, gradient, new Gradient());
					}
				}
			}, controller);
		}

		static Sprite Icon(string name)
		{
			// A 4 x 4 sprite. Only its name matters, since the HUD tests compare sprite names.
			var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
			sprite.name = name;
			return sprite;
		}

		/// <summary>The HUD's weather icon: one sprite per weather.</summary>
		static (Image current, Image previous) WeatherHud(params WeatherType[] kinds)
		{
			// The HUD is set to show.
			Spawn<OptionInfo>().IsShowHUD = true;
			var current = new GameObject("Current").AddComponent<Image>();
			var previous = new GameObject("Previous").AddComponent<Image>();
			var hud = new GameObject("TimeWeatherUI");
			var weatherUi = Build<WeatherUIController>(c =>
			{
				// One sprite per given kind, named after the kind, so a test reads
				// hud.current.sprite.name to see which weather is shown.
				Set(c, "weatherSprites", Array.ConvertAll(kinds, k => new WeatherUIController.WeatherSprite { type = k, sprite = Icon(k.ToString()) }));
				Set(c, "currentWeatherImg", current);
				Set(c, "previousWeatherImg", previous);
			}, new GameObject("WeatherUI"));
			var visible = Build<MenuUIVisibleAttachment>(c =>
			{
				// The fade images, parents and texts are empty arrays.
				Set(c, "fadeImages", new Image[0]);
				Set(c, "uiParents", new GameObject[0]);
				Set(c, "fadeTexts", new Text[0]);
			}, new GameObject("Visible"));
			Build<TimeWeatherUIManager>(c =>
			{
				Set(c, "weatherUI", weatherUi);
				Set(c, "visibleAttachment", visible);
			}, hud);
			return (current, previous);
		}

		/// <summary>The charging beast as its prefab holds it: body, head trigger, the dragon's attack point, its effects.</summary>
		static Zukkidon Beast(Vector3 at, AnimalSpawnPoint point, GameObject dropItem)
		{
			var spark = EngineHost.CreatePrefab("Spark");
			spark.AddComponent<ParticleSystem>();
			var go = new GameObject("Zukkidon");
			// The object stays inactive until every part and field is set, Param included. The
			// beast then wakes with all of them in place.
			go.SetActive(false);
			go.transform.position = at;
			go.AddComponent<Rigidbody>().isKinematic = true;
			var particles = go.AddComponent<PlayParticleAttachment>();
			Set(particles, "defaultPrefab", spark);
			var attack = new GameObject("DragonAttack");
			attack.transform.SetParent(go.transform, false);
			attack.AddComponent<AttackObjectParam>();
			attack.AddComponent<FieldActionDragonAttackObject>();
			var head = new GameObject("Head");
			head.transform.SetParent(go.transform, false);
			// The head trigger sits 0.5 ahead along +z, the way the beast faces towards the player
			// in both beast tests.
			head.transform.localPosition = new Vector3(0, 0, 0.5f);
			head.AddComponent<BoxCollider>().isTrigger = true;
			var beast = go.AddComponent<Zukkidon>();
			Set(head.AddComponent<ZukkidonHead>(), "zukkidon", beast);
			Set(beast, "particleAttachment", particles);
			Set(beast, "attackEffectPrefab", EngineHost.CreatePrefab("Dust"));
			// The spark prefab serves both as the particles' default and as the discontent
			// emotion.
			Set(beast, "emotionDiscontent", spark);
			Set(beast, "textReference", Text("{0} was knocked away"));
			Set(beast, "dropItem", dropItem);
			beast.Param = ScriptableObject.CreateInstance<ZukkidonParam>();
			go.SetActive(true);
			// The dish test passes null, and then SpawnPoint is never set. The wall test passes a
			// point whose food point gives the meat.
			if (point != null)
			{
				beast.SpawnPoint = point;
			}
			return beast;
		}

		/// <summary>Stands for the transition of the dragonfly's controller asset: its take-off (PreMove) leads into Move.</summary>
		sealed class TakeOff : StateMachineBehaviour
		{
			public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				// normalizedTime reaches 1 once the PreMove clip has played through. In the
				// dragonfly test that clip lasts 0.5 s, so Move starts half a second after
				// take-off.
				if (stateInfo.normalizedTime >= 1f)
				{
					animator.Play("Move");
				}
			}
		}

		// ---- T1 the game clock ----

		[Fact]
		public void GameClockRunsAndTurnsTheHudClock()
		{
			var timer = Clock();
			var parent = new GameObject("Hud").AddComponent<RectTransform>();
			var image = new GameObject("Clock").AddComponent<Image>();
			var hud = Build<TimeUIController>(c => { Set(c, "timeImg", image); Set(c, "uiParent", parent); });

			// Sixty frames. The assertion below counts them as one real second, so the default
			// frame is 1/60 s. The hand's -135 degrees reads back as 225, because eulerAngles
			// gives 0 to 360.
			EngineHost.Step(60);

			// one real second is 30 game seconds (120 real seconds per game hour); the day starts at 09:00
			Assert.Equal(At(0, 9).TotalSeconds + 30, timer.GameTime.TotalSeconds, 0);
			// 09:00 is 3/8 of the day: the hand turns back 135 degrees
			Assert.Equal(225f, image.rectTransform.eulerAngles.z, 0);
		}

		// ---- T2 weather ----

		[Fact]
		public void WeatherChangesByItsTableNeverStraightBetweenSunAndRain()
		{
			// A fixed seed gives the same sequence of draws on every run.
			UnityEngine.Random.InitState(15);
			var timer = Clock();
			var weather = Spawn<Weather>();
			FastClock(timer);

			// 30 * 24 * 60 / 50 = 864 frames of 50 game minutes each: 30 game days.
			var changes = WeatherChanges(timer, weather, 30 * 24 * 60 / 50);

			Assert.True(changes.Count > 10);
			var previous = TimeSpan.Zero;
			foreach (var c in changes)
			{
				// Both directions are checked by flag, from sunny to rainy and from rainy to
				// sunny.
				Assert.False(Weather.HasWeatherFlag(c.from, WeatherFlags.Sunny) && Weather.HasWeatherFlag(c.to, WeatherFlags.Rainy));
				Assert.False(Weather.HasWeatherFlag(c.from, WeatherFlags.Rainy) && Weather.HasWeatherFlag(c.to, WeatherFlags.Sunny));
				// Changes are at least 300 game minutes (5 hours) apart. previous starts at zero
				// and the clock already stands at 09:00, so the first change always passes this
				// check.
				Assert.True((c.at - previous).TotalMinutes >= 300);
				previous = c.at;
			}
			// After the loop, PreviousWeather is the weather before the last change.
			Assert.Equal(changes[changes.Count - 1].from, weather.PreviousWeather);
		}

		[Fact]
		public void WeatherTableDrawFollowsTheRowShares()
		{
			UnityEngine.Random.InitState(3);
			// A row from Sunny with shares of 15, 25 and 60, which sum to 100.
			var row = new WeatherTransition(WeatherType.Sunny,
				new WeatherTransition.Data(WeatherType.Cloudy, 15),
				new WeatherTransition.Data(WeatherType.SunnyStrongWind, 25),
				new WeatherTransition.Data(WeatherType.Sunny, 60));
			var counts = new Dictionary<WeatherType, int>();
			// 20000 draws, so a count divided by 200 is its percent. For example, 3000 Cloudy
			// draws read as 15.
			for (int i = 0; i < 20000; i++)
			{
				var next = row.Next();
				counts[next] = (counts.TryGetValue(next, out int n) ? n : 0) + 1;
			}
			Assert.Equal(3, counts.Count);
			Assert.InRange(counts[WeatherType.Cloudy] / 200f, 14f, 16f);
			Assert.InRange(counts[WeatherType.SunnyStrongWind] / 200f, 24f, 26f);
			Assert.InRange(counts[WeatherType.Sunny] / 200f, 59f, 61f);
		}

		[Fact]
		public void WeatherStaysFixedDuringThePrologueAndChangesAfterIt()
		{
			UnityEngine.Random.InitState(15);
			// Progress 10000, with tasks at 10000, 11000 and 20000.
			var quest = MainQuest(10000, 10000, 11000, 20000);
			var timer = Clock();
			var weather = Spawn<Weather>();
			Spawn<QuestFixedWeatherUpdater>();
			FastClock(timer);

			// 10 * 24 * 60 / 50 = 288 frames, or 10 game days, with no change at progress 10000.
			Assert.Empty(WeatherChanges(timer, weather, 10 * 24 * 60 / 50));
			Assert.True(weather.IsFixedWeather);

			// Progress 11000 reaches the next task, and after that the weather changes again.
			quest.progress = 11000;
			Assert.NotEmpty(WeatherChanges(timer, weather, 10 * 24 * 60 / 50));
			Assert.False(weather.IsFixedWeather);
		}
	
		[Fact]
		public void StorySceneForcesItsWeatherOnTheSkyAndTheHud()
		{
			Clock();
			var weather = Spawn<Weather>();
			Spawn<DragonStatus>();
			// The exposure in use shows which weather's look is on: 1 for sunny, 0.6 for cloudy,
			// 0.3 for rainy.
			var controller = Sky(1f, 0.6f, 0.3f);
			var hud = WeatherHud(WeatherType.Sunny, WeatherType.Rainy);
			// One step puts the starting sunny weather on the sky and the HUD.
			EngineHost.Step();
			Assert.Equal(1f, uSkyPro.instance.Exposure);
			Assert.Equal("Sunny", hud.current.sprite.name);

			// the story scene's starter: rain for this scene
			var starter = new GameObject("ConversationStarter").AddComponent<ConversationStarter>();
			// The field is set after the starter has woken, because its object is active. The two
			// steps below still see rain, so the field is read later than Awake.
			starter.weather = WeatherType.Rainy;
			EngineHost.Step(2);

			Assert.Equal(WeatherType.Rainy, weather.CurrentWeather);
			Assert.Equal(0.3f, uSkyPro.instance.Exposure);
			// The forced change has finished within the two steps.
			Assert.False(weather.IsForceChange);
			Assert.Equal("Rainy", hud.current.sprite.name);
			Assert.Equal("Sunny", hud.previous.sprite.name);
			Assert.True(hud.previous.enabled);
			// 240 frames, four real seconds, after which the previous-weather icon is hidden.
			EngineHost.Step(60 * 4);
			Assert.False(hud.previous.enabled);
		}

		[Fact]
		public void SkyBlendsIntoTheNewWeatherOverThreeSeconds()
		{
			Clock();
			var weather = Spawn<Weather>();
			Sound();
			GameStartLoaded();
			Spawn<BGMPlayer>();
			Spawn<BGMManager>();
			Sky(1f, 0.6f, 0.3f);
			EngineHost.Step();

			var flowchart = Spawn<Fungus.Flowchart>();
			// A Fungus block with one ChangeFixedWeather command set to Cloudy.
			var change = flowchart.AddBlock("Cloud").AddCommand<BRIMELIN.FungusIntegration.ChangeFixedWeather>();
			change.weatherType = WeatherType.Cloudy;
			flowchart.ExecuteBlock("Cloud");
			// 90 frames is 1.5 s, halfway through the 3-second blend. A straight blend from 1 to
			// 0.6 would be at 0.8 here; the range asks only that it is neither at the start nor at
			// the end.
			EngineHost.Step(90);
			Assert.InRange(uSkyPro.instance.Exposure, 0.65f, 0.95f);
			// 185 frames in all, past the 180 of three seconds, so the cloudy look is fully on.
			EngineHost.Step(95);
			Assert.Equal(0.6f, uSkyPro.instance.Exposure);
			Assert.True(weather.IsFixedWeather);
		}

		// ---- I1 inventory ----

		[Fact]
		public void InventoryStocksTheRewardWhenTheMainStoryAdvances()
		{
			var quest = MainQuest(100, 100, 200, 300);
			var (foods, values) = FoodData(2, 2);
			// A reward at progress 200: 5 of foods[1] with values[0].
			var reward = Asset<RewardStock>("Reward", r =>
			{
				r.progress = 200;
				r.list = new[] { new RewardStock.Data { foodstuff = foods[1], addedValue = values[0], count = 5 } };
			});
			var inventory = Inventory(Asset<RewardStockList>("Rewards", l => l.list = new[] { reward }));

			// At progress 100 nothing is stocked or held yet.
			EngineHost.Step();
			Assert.Empty(inventory.StockFoodstuffList);
			Assert.Empty(inventory.PlayerFoodstuffList);

			// Past the reward's progress of 200.
			quest.progress = 201;
			EngineHost.Step();
			Assert.Equal(5, Count(inventory.StockFoodstuffList, foods[1], values[0]));
			Assert.Single(inventory.StockFoodstuffList);

			// Another frame at the same progress does not add the reward again; the count stays 5.
			EngineHost.Step();
			Assert.Equal(5, Count(inventory.StockFoodstuffList, foods[1], values[0]));
		}

		[Fact]
		public void InventoryCapsFoodDishesAndMarksTheFirstPickUp()
		{
			var (foods, values) = FoodData(1, 2);
			var inventory = Inventory();
			EngineHost.Step();
			var condition = FoodstuffConditionRepository.Instance.Find(foods[0]);

			// 90 and then 30 into the stock is capped at 100.
			inventory.AddFoodstuff(Item(foods[0], values[1], 90), false);
			inventory.AddFoodstuff(Item(foods[0], values[1], 30), false);
			Assert.Equal(100, Count(inventory.StockFoodstuffList, foods[0], values[1]));
			// Adding to the stock (false) does not mark the food as obtained.
			Assert.False(condition.Obtained);

			// 40 and then 20 for the player is capped at 50, and a player pickup marks the food
			// obtained.
			inventory.AddFoodstuff(Item(foods[0], values[1], 40), true);
			inventory.AddFoodstuff(Item(foods[0], values[1], 20), true);
			Assert.Equal(50, Count(inventory.PlayerFoodstuffList, foods[0], values[1]));
			Assert.True(condition.Obtained);

			// Taking 70 from 50 removes the whole entry.
			inventory.RemoveFoodstuff(Item(foods[0], values[1], 70), true);
			Assert.Empty(inventory.PlayerFoodstuffList);

			// 110 dishes are added with no recipe; only 104 are kept.
			for (int i = 0; i < 110; i++)
			{
				inventory.AddDish(new ItemDataDish(null, 1));
			}
			Assert.Equal(104, inventory.DishList.Length);
		}
	
		// ---- A1 spawning creatures, T4 tamed days ----

		[Fact]
		public void CreaturesSpawnWhenThePlayerComesNearAndGoWhenTheyLeave()
		{
			var points = AnimalPoints(3);
			GameStartLoaded();
			// The player starts 130 from the spawner at z = 30.
			var player = Player(new Vector3(0, 0, -100));
			var prefab = AnimalPrefab<FieldAnimalBase>("Bird");
			var spawner = Spawner(prefab, points, false, new Vector3(0, 0, 30), 3);

			EngineHost.Step(10);
			Assert.Empty(spawner.GetComponentsInChildren<FieldAnimalBase>());

			// Now 15 from the spawner.
			player.transform.position = new Vector3(0, 0, 15);
			EngineHost.Step(120);
			var animals = spawner.GetComponentsInChildren<FieldAnimalBase>();
			// the first creature is tamed: it belongs to the tamed area, not here
			Assert.Equal(2, animals.Length);
			// Two creatures for three points, because the first point's creature is tamed.
			Assert.Equal(2, spawner.ActiveAnimalCount);
			Assert.All(animals, a => Assert.Equal(4, (int)typeof(FieldAnimalBase).GetField("rarity", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a)));
			// The flags follow the points: the tamed first one is not spawned, the other two are.
			Assert.Equal(new[] { false, true, true }, Array.ConvertAll(points, p => AnimalConditionRepository.Instance.GetCondition(p).IsSpawned));

			// After the player moves away, two frames are enough to remove every creature and
			// clear every IsSpawned flag.
			player.transform.position = new Vector3(0, 0, -100);
			EngineHost.Step(2);
			Assert.Empty(spawner.GetComponentsInChildren<FieldAnimalBase>());
			Assert.All(points, p => Assert.False(AnimalConditionRepository.Instance.GetCondition(p).IsSpawned));
		}

		[Fact]
		public void TamedCreaturesGoWildAfterTheirTamedDaysButTheFirstStays()
		{
			var timer = Clock();
			var points = AnimalPoints(2, tamedDays: 2);
			var first = AnimalConditionRepository.Instance.GetCondition(points[0]);
			var second = AnimalConditionRepository.Instance.GetCondition(points[1]);
			// The second is tamed by hand. The first is tamed from the start by AnimalPoints.
			second.IsTamed = true;

			var days = new List<int>();
			for (int day = 1; day <= 4; day++)
			{
				// 03:00 is before the daily update at 04:00, 05:00 after it
				timer.ResetGameTime(day, 3, 0, 0);
				// Before the daily update.
				EngineHost.Step();
				days.Add(second.TamedDays);
				timer.ResetGameTime(day, 5, 0, 0);
				EngineHost.Step();
				days.Add(second.TamedDays);
			}
			// Day 1: 0, then 1 after the update. Day 2: 1, then 2. Day 3: 2, then the update finds
			// tamedDays 2 reached and it goes wild, giving 0. Day 4 stays 0.
			Assert.Equal(new[] { 0, 1, 1, 2, 2, 0, 0, 0 }, days);
			Assert.False(second.IsTamed);
			// The first creature stays tamed although the same days passed for it.
			Assert.True(first.IsTamed);
		}
	
		// ---- T4 the world regrows over days ----

		[Fact]
		public void PickedTreesAndHolesBearAgainAfterTheirRespawnHours()
		{
			var timer = Clock();
			FieldDropItemSpawnPoint Point(FieldDropItemSpawnPoint.DropperType type)
			{
				return Asset<FieldDropItemSpawnPoint>(type.ToString(), p =>
				{
					p.dropperType = type;
					// Each point gets its own food point with a 24-hour respawn.
					p.spawnPoint = Asset<FoodstuffSpawnPoint>("Fruits", f => f.respawnHour = 24);
				});
			}
			var tree = Point(FieldDropItemSpawnPoint.DropperType.kTree);
			var hole = Point(FieldDropItemSpawnPoint.DropperType.kHole);
			Build<FieldDropItemConditionRepository>(c => Set(c, "fieldDropItemSpawnPointList",
				Asset<FieldDropItemSpawnPointList>("DropPoints", l => l.list.AddRange(new[] { tree, hole }))));
			EngineHost.Step();
			var trees = FieldDropItemConditionRepository.Instance.GetCondition(tree);
			var holes = FieldDropItemConditionRepository.Instance.GetCondition(hole);

			int treeFruits = 0;
			// Picks until empty and counts the picks. A tree bears 1 to 3 fruits, a hole 1 to 2.
			for (; !trees.IsEmptyFruitsForPlayer(); treeFruits++)
			{
				trees.PickFruitsForPlayer();
			}
			Assert.InRange(treeFruits, 1, 3);
			int holeFruits = 0;
			for (; !holes.IsEmptyFruitsForDragon(); holeFruits++)
			{
				holes.PickFruitsForDragon();
			}
			Assert.InRange(holeFruits, 1, 2);

			// Day 1 at 08:00 is 23 hours after the picks at 09:00 of day 0, so both are still
			// empty.
			timer.ResetGameTime(1, 8, 0, 0);
			EngineHost.Step();
			Assert.True(trees.IsEmptyFruitsForPlayer());
			Assert.True(holes.IsEmptyFruitsForDragon());

			// 09:01 of day 1 is just past 24 hours, so both bear again.
			timer.ResetGameTime(1, 9, 1, 0);
			EngineHost.Step();
			Assert.False(trees.IsEmptyFruitsForPlayer());
			Assert.False(holes.IsEmptyFruitsForDragon());
		}

		[Fact]
		public void DragonManureLiesReadyEachMorningByWhatTheDragonAte()
		{
			var timer = Clock();
			var dragon = Spawn<DragonStatus>();
			var items = Spawn<ItemConditionRepository>();
			EngineHost.Step();
			var manure = items.GetDragonManureSpawnCondition();
			// what the baby dragon ate in the day: rank 3 in all
			Set(dragon, "totalEatFoodRank", 3);

			// 05:00 of day 1: no manure yet.
			timer.ResetGameTime(1, 5, 0, 0);
			EngineHost.Step();
			Assert.Equal(0, manure.Count);

			timer.ResetGameTime(1, 6, 1, 0);
			EngineHost.Step();
			// At 06:01, an eaten rank of 3 has produced 2.
			Assert.Equal(2, manure.Count);

			// not picked up: the next morning adds none
			Set(dragon, "totalEatFoodRank", 7);
			// Day 2 at 06:30 with the 2 still lying there: the count stays 2 though the rank is
			// now 7.
			timer.ResetGameTime(2, 6, 30, 0);
			EngineHost.Step();
			Assert.Equal(2, manure.Count);

			// Picked up. At 06:30 of day 3, rank 7 gives 3.
			manure.Count = 0;
			timer.ResetGameTime(3, 6, 30, 0);
			EngineHost.Step();
			Assert.Equal(3, manure.Count);
		}

		// ---- A3 the meat bird ----

		[Fact]
		public void MeatBirdTouchedByThePlayerDropsMeatAndVanishes()
		{
			Clock();
			var (foods, values) = FoodData(1, 1);
			var inventory = Inventory();
			Producer();
			FoodPoints();
			GameStartLoaded();
			Sound();
			var points = AnimalPoints(2);
			// The bird's point drops from a food point for foods[0] with count 0.
			points[1].spawnPoint = FoodPoint(foods[0], 0);
			var meat = EngineHost.CreatePrefab("Meat");
			meat.AddComponent<FoodstuffSpawner>();
			// The player starts 20 from the bird.
			var player = Player(new Vector3(0, 0, 20));
			// The player's collider is what touches the bird's trigger.
			player.gameObject.AddComponent<CapsuleCollider>();
			var bird = Creature<Yakidori>(Vector3.zero, c =>
			{
				Set(c, "dropItem", meat);
				Set(c, "effectPlayer", new GameObject("Cry").AddComponent<MotionEffectPlaySound>());
			}, points[1], ScriptableObject.CreateInstance<YakidoriParam>());
			// The root is kept because the script sits on Body and the root is what gets
			// destroyed.
			var root = bird.transform.parent.gameObject;
			EngineHost.Step(10);
			// Unity's == gives true against null for a destroyed object, so this comparison tells
			// whether the root still exists.
			Assert.True(root != null);

			player.transform.position = bird.transform.position;
			EngineHost.Step(120);

			Assert.True(root == null);
			var dropped = UnityEngine.Object.FindObjectsOfType<FoodstuffSpawner>();
			Assert.Single(dropped);
			// The dropped meat is a dynamic spawner and gives item data.
			Assert.True(dropped[0].IsDynamicSpawn);
			Assert.NotNull(dropped[0].AddItemData());
			// One of the food reaches the player.
			Assert.Equal(1, Count(inventory.PlayerFoodstuffList, foods[0], values[0]));
			// Right after a drop, the point's drop time check gives false.
			Assert.False(AnimalConditionRepository.Instance.GetCondition(points[1]).CheckDropItemTimeSpan());
		}
	
		// ---- A2 the tamed bird ----

		[Fact]
		public void TamedBirdsSleepAtTheirNestAtNightAndAWildOneInTheTamedAreaVanishes()
		{
			var timer = Clock();
			Sound("FieldExtinction");
			GameStartLoaded();
			var points = AnimalPoints(3);
			AnimalConditionRepository.Instance.GetCondition(points[1]).IsTamed = true;
			// 22:00 of day 0: night.
			timer.ResetGameTime(0, 22, 0, 0);
			var nest = new Vector3(-7.93f, 10.29f, 15.08f);
			// The player stands 8 from the nest and the spawner 5 to its side.
			Player(nest + new Vector3(0, 0, 8));
			var puff = EngineHost.CreatePrefab("Puff");
			var prefab = AnimalPrefab<Tamagodori>("Tamagodori", t =>
			{
				Set(t, "attackEffectPrefab", puff);
				Set(t, "effectPlayer", t.gameObject.AddComponent<MotionEffectPlaySound>());
			});
			var spawner = Spawner(prefab, points, true, nest + new Vector3(5, 0, 0), 3);

			EngineHost.Step(30);
			var birds = spawner.GetComponentsInChildren<Tamagodori>();
			// the two tamed birds come; the wild one does not
			Assert.Equal(2, birds.Length);
			// Both tamed birds sit within 0.2 of the nest.
			Assert.All(birds, b => Assert.True(Vector3.Distance(b.transform.position, nest) < 0.2f));

			// The second bird goes wild while in the tamed area. Two frames later it has vanished
			// and left a puff.
			AnimalConditionRepository.Instance.GetCondition(points[1]).IsTamed = false;
			EngineHost.Step(2);
			birds = spawner.GetComponentsInChildren<Tamagodori>();
			Assert.Single(birds);
			// The one left is the bird of the first point.
			Assert.Same(AnimalConditionRepository.Instance.GetCondition(points[0]), birds[0].Condition);
			Assert.NotNull(GameObject.Find("Puff(Clone)"));
		}
	
		// ---- A5 the ambient creatures ----

		[Fact]
		public void SeagullCirclesAboveItsAreaAndCries()
		{
			UnityEngine.Random.InitState(5);
			Sound("MotionKittiwakeCry");
			var points = AnimalPoints(1);
			Player(new Vector3(0, 0, -10));
			GameStartLoaded();
			var prefab = AnimalPrefab<Umineko>("Umineko", u => Set(u, "audioSource", u.gameObject.AddComponent<AudioSource>()));
			// The spawner gets no spawn points. The gull takes its param from animalParam, set
			// just after.
			var spawner = Spawner(prefab, new AnimalSpawnPoint[0], false, Vector3.zero, 1);
			Set(spawner, "animalParam", ScriptableObject.CreateInstance<UminekoParam>());
			var area = spawner.GetComponentInChildren<SpawnArea>();
			// The spawner sits at the origin, so the area's centre is at (3, 0, 4) in world space.
			area.transform.localPosition = new Vector3(3, 0, 4);
			area.gameObject.AddComponent<SpawnAreaUminekoParam>();

			EngineHost.Step(2);
			var gull = spawner.GetComponentInChildren<Umineko>();
			float height = gull.transform.position.y;
			Assert.InRange(height, 5f, 10f);
			var seen = new List<Vector3>();
			bool cried = false;
			// 3600 frames, 60 seconds. In every frame the gull stays on the ellipse at its first
			// height.
			for (int i = 0; i < 60 * 60; i++)
			{
				EngineHost.Step();
				var p = gull.transform.position;
				// on the ellipse 10 wide, 5 deep around the area
				float e = (p.x - 3) * (p.x - 3) / 100f + (p.z - 4) * (p.z - 4) / 25f;
				// e is x²/100 + z²/25 around the area's centre, so half-widths are 10 along x and
				// 5 along z; the band allows 2 percent.
				Assert.InRange(e, 0.98f, 1.02f);
				Assert.Equal(height, p.y, 3);
				cried |= gull.GetComponent<AudioSource>().isPlaying;
				// One sample every 300 frames (5 s), 12 in all, so a 20-second turn is sampled at
				// each quarter.
				if (i % 300 == 0)
				{
					seen.Add(p);
				}
			}
			Assert.True(cried);
			// one turn takes 20 seconds: the gull came round to both sides
			Assert.Contains(seen, p => p.x > 9f);
			// At most 13 and at least -7 along x: 9 and -3 take the far sides with room to spare.
			Assert.Contains(seen, p => p.x < -3f);
		}

		[Fact]
		public void FluffFloatsAndIsEatenByTheRiddenDragon()
		{
			Clock();
			var dragon = Spawn<DragonStatus>();
			var player = Player(new Vector3(0, 0, 5));
			var erase = EngineHost.CreatePrefab("Erase");
			var go = new GameObject("Watabou");
			go.AddComponent<Rigidbody>().useGravity = false;
			// The fluff gets a gravity-free body and the erase effect before it wakes.
			var fluff = Build<Watabou>(w => Set(w, "effectItemErase", erase), go);
			fluff.Param = ScriptableObject.CreateInstance<WatabouParam>();

			// After 60 frames it has floated away from the origin.
			EngineHost.Step(60);
			Assert.True(fluff != null);
			Assert.NotEqual(Vector3.zero, fluff.transform.position);

			// 0.5 from the player on foot does not eat it.
			player.transform.position = fluff.transform.position + new Vector3(0, 0, 0.5f);
			EngineHost.Step(10);
			Assert.True(fluff != null);

			// Riding the dragon eats it within two frames and leaves the erase effect.
			dragon.IsRide = true;
			EngineHost.Step(2);
			Assert.True(fluff == null);
			Assert.NotNull(GameObject.Find("Erase(Clone)"));
		}
	
		// ---- T3 sleep to the next morning ----

		static TimeSlot Slot(int fromHour, int toHour)
		{
			return Asset<TimeSlot>("Slot", t =>
			{
				// Hours of the day. An end earlier than the start, such as 21 to 7, runs past
				// midnight.
				t.startTime = new GameTime(TimeSpan.FromHours(fromHour));
				t.endTime = new GameTime(TimeSpan.FromHours(toHour));
			});
		}

		static void Sleep(PlayerSleeper sleeper)
		{
			// Starts the sleep as the bed would. One step later game time is stopped.
			sleeper.SleepStart();
			EngineHost.Step();
			Assert.True(PlayerSleeper.GameTimeStop);
			// the save runs on the worker thread beside the frames
			for (int i = 0; i < 60 * 10 && sleeper.Running; i++)
			{
				EngineHost.Step();
				// The test thread yields a millisecond each frame so the save thread gets time.
				// The loop stops after 600 frames or when the sleep ends.
				System.Threading.Thread.Sleep(1);
			}
			Assert.False(sleeper.Running);
			Assert.False(PlayerSleeper.GameTimeStop);
		}

		[Fact]
		public void SleepingJumpsToTheMorningSavesAndFadesBackIn()
		{
			var timer = Clock();
			MainQuest(100, 100, 200);
			Sound("EventMorning");
			var fade = Spawn<TransitionFadeScreen>();
			Spawn<CafeDailyEvaluationUpdater>();
			Spawn<BackgroundWorkThread>();
			Spawn<GameSavedata>();
			var save = Spawn<GameSaveThread>();
			Spawn<QuestExecuter>();
			var sleeper = Build<PlayerSleeper>(c =>
			{
				// Sleeping time 21:00 to 07:00, café hours 10:00 to 18:00, and at least 6 hours of
				// sleep.
				Set(c, "playerSleepTime", Slot(21, 7));
				Set(c, "cafeBusinessHours", Slot(10, 18));
				Set(c, "minSleepTime", new GameTime(TimeSpan.FromHours(6)));
			});
			EngineHost.Step();
			// 22:30 of day 0, inside the sleeping time.
			timer.ResetGameTime(0, 22, 30, 0);
			string file = SavefileService.GetSavedataDirectory() + GameSavedata.Instance.GetCurrentSaveFileName();
			// Any old save is deleted, so the check below sees the file this sleep wrote.
			if (System.IO.File.Exists(file))
			{
				System.IO.File.Delete(file);
			}

			// the bed (scene data) calls it
			Sleep(sleeper);

			// from 22:30 to the end of the sleeping time at 07:00 is more than the 6 hours least
			Assert.InRange(timer.GameTime, new TimeSpan(1, 7, 0, 0), new TimeSpan(1, 7, 1, 0));
			// From 22:30 to 07:00 is 8.5 hours, above the 6-hour least, so the clock lands at
			// 07:00 of day 1; the file now exists and the save has ended.
			Assert.True(System.IO.File.Exists(file));
			Assert.False(save.InProcess);
			Assert.True(fade.finished);
			Assert.Equal(TransitionFadeScreen.FadeMode.FadeIn, fade.fadeMode);

			// going to bed at 05:00 still sleeps the 6 hours
			timer.ResetGameTime(2, 5, 0, 0);
			Sleep(sleeper);
			// 05:00 plus the 6-hour least is 11:00, later than the slot's 07:00 end.
			Assert.InRange(timer.GameTime, new TimeSpan(2, 11, 0, 0), new TimeSpan(2, 11, 1, 0));
			System.IO.File.Delete(file);
		}
	
		// ---- I2 rewards, I3 trading a dish ----

		[Fact]
		public void ConversationRewardGivesRecipePiecesAWholeRecipeAndFood()
		{
			var log = CommonUi();
			var (foods, values) = FoodData(1, 1);
			var inventory = Inventory();
			var recipes = Recipes("Stew", "Salad");
			Presents();
			var conversation = Conversation();
			EngineHost.Step();

			// Stew gets fragment 2, Salad fragment 4, and no dish is asked for.
			var block = new DailyConversationBlock("Reward", new List<RecipeAndFragment>
			{
				new RecipeAndFragment { recipe = recipes[0], fragmentNo = 2 },
				new RecipeAndFragment { recipe = recipes[1], fragmentNo = 4 },
			}, null);
			block.presentFoodstuff = Item(foods[0], values[0], 3);
			conversation.OnDilayConversationSelected(block);
			GiveReward();

			var stew = RecipeConditionRepository.Instance.Find(recipes[0]);
			var salad = RecipeConditionRepository.Instance.Find(recipes[1]);
			Assert.True(stew.FragmentUnlocked(2));
			Assert.False(stew.FragmentUnlocked(1));
			// One fragment out of several leaves the stew unavailable.
			Assert.False(stew.Available);
			Assert.True(salad.AllFragmentUnlocked);
			Assert.True(salad.Available);
			Assert.Equal(3, Count(inventory.PlayerFoodstuffList, foods[0], values[0]));
			// Three log panels: the two recipe rewards and the food.
			Assert.Equal(3, LogCount(log));
		}

		[Fact]
		public void TradingHandsOverTheLowestDishAndTakesTheFoodOnlyOnYes()
		{
			var log = CommonUi();
			var (foods, values) = FoodData(1, 1);
			var inventory = Inventory();
			var recipes = Recipes("Stew", "Salad");
			Presents();
			Spawn<ConversationEnviroment>().eventNpc = ScriptableObject.CreateInstance<LocalizedTextPath>();
			var conversation = Conversation();
			EngineHost.Step();
			// Two Stew dishes, ranked 3 and 1, and one Salad dish ranked 0.
			var good = Dish(recipes[0], 3);
			var poor = Dish(recipes[0], 1);
			var other = Dish(recipes[1], 0);
			inventory.AddDish(good);
			inventory.AddDish(poor);
			inventory.AddDish(other);
			var flowchart = Spawn<Fungus.Flowchart>();
			flowchart.AddBlock("Trade").AddCommand<BRIMELIN.FungusIntegration.TradeSelect>();

			// The trade asks for a Stew dish and gives 2 of the food.
			ConversationSequencer.Instance.OnDilayConversationSelected(Trade(recipes[0], foods[0], values[0]));
			flowchart.ExecuteBlock("Trade");
			EngineHost.Step();
			// The trade dialog is open and the game is paused.
			Assert.True(PauseManager.IsPaused);
			// Button 1 answers no.
			Answered.Press(1);
			EngineHost.Step();
			GiveReward();
			Assert.False(PauseManager.IsPaused);
			Assert.Equal(ConvesationTrade.TradeResult.No, ConvesationTrade.result);
			// A no changes nothing: three dishes and no food.
			Assert.Equal(3, inventory.DishList.Length);
			Assert.Empty(inventory.PlayerFoodstuffList);

			ConversationSequencer.Instance.OnDilayConversationSelected(Trade(recipes[0], foods[0], values[0]));
			flowchart.ExecuteBlock("Trade");
			EngineHost.Step();
			// Button 0 answers yes.
			Answered.Press(0);
			EngineHost.Step();
			GiveReward();
			Assert.Equal(ConvesationTrade.TradeResult.Yes, ConvesationTrade.result);
			// Only the rank-1 Stew is handed over. The rank-0 Salad stays because it is not the
			// recipe asked for.
			Assert.Equal(new[] { good, other }, inventory.DishList);
			Assert.Equal(2, Count(inventory.PlayerFoodstuffList, foods[0], values[0]));
			// Two log panels from the yes: the dish handed over and the food received.
			Assert.Equal(2, LogCount(log));
		}

		static DailyConversationBlock Trade(Recipe dish, Foodstuff food, FoodstuffAddedValue value)
		{
			// No fragments: the block asks for the given recipe's dish and gives 2 of the food.
			var block = new DailyConversationBlock("Trade", new List<RecipeAndFragment>(), dish);
			block.presentFoodstuff = Item(food, value, 2);
			return block;
		}
	
		// ---- A4 the charging beast ----

		[Fact]
		public void ChargingBeastRushesAtThePlayerAndKnocksADishAway()
		{
			var log = CommonUi();
			FoodData(1, 1);
			var inventory = Inventory();
			var recipes = Recipes("Stew");
			GameStartLoaded();
			Clock();
			// One dragon slot, left null.
			Set(Spawn<DragonStatus>(), "dragons", new GameObject[1]);
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			var player = Player(new Vector3(0, 0, 3));
			player.gameObject.AddComponent<CapsuleCollider>();
			// A kinematic body, so physics does not push the player.
			player.gameObject.AddComponent<CharacterMovement>().GetComponent<Rigidbody>().isKinematic = true;
			EngineHost.Step();
			inventory.AddDish(Dish(recipes[0], 1));
			inventory.AddDish(Dish(recipes[0], 2));
			// The beast starts at the origin with the player 3 ahead along +z. It has no spawn
			// point and no drop item.
			var beast = Beast(Vector3.zero, null, null);

			for (int i = 0; i < 60 * 10 && inventory.DishList.Length == 2; i++)
			{
				// Runs up to 600 frames, stopping as soon as a dish is gone.
				EngineHost.Step();
			}

			Assert.Single(inventory.DishList);
			// Losing the dish writes one log panel.
			Assert.Equal(1, LogCount(log));
			// it ran at the player to do it
			Assert.True(beast.transform.position.z > 1f);
			// The hit left the dust effect.
			Assert.NotNull(GameObject.Find("Dust(Clone)"));
		}
	
		[Fact]
		public void ChargingBeastThatRunsIntoAWallIsStunnedAndDropsMeat()
		{
			Clock();
			var (foods, values) = FoodData(1, 1);
			Inventory();
			Producer();
			FoodPoints();
			GameStartLoaded();
			Sound();
			Set(Spawn<DragonStatus>(), "dragons", new GameObject[1]);
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			var points = AnimalPoints(2);
			points[1].spawnPoint = FoodPoint(foods[0], 0);
			var player = Player(new Vector3(0, 0, 3.5f));
			player.gameObject.AddComponent<CharacterMovement>().GetComponent<Rigidbody>().isKinematic = true;
			var wall = new GameObject("Fence");
			wall.tag = "AnimalObstacle";
			// The fence stands at z = 2, between the beast at 0 and the player at 3.5.
			wall.transform.position = new Vector3(0, 0, 2f);
			wall.AddComponent<BoxCollider>();
			var meat = EngineHost.CreatePrefab("Meat");
			meat.AddComponent<FoodstuffSpawner>();
			EngineHost.Step();
			var beast = Beast(Vector3.zero, points[1], meat);

			// 300 frames, 5 seconds.
			EngineHost.Step(60 * 5);

			// The stunned beast is destroyed and leaves one meat spawner, which gives one of the
			// food.
			Assert.True(beast == null);
			var dropped = UnityEngine.Object.FindObjectsOfType<FoodstuffSpawner>();
			Assert.Single(dropped);
			Assert.NotNull(dropped[0].AddItemData());
			Assert.Equal(1, Count(ItemInventory.Instance.PlayerFoodstuffList, foods[0], values[0]));
		}
	
		[Fact]
		public void DragonflyTakesOffAwayFromThePlayerAndIsGone()
		{
			Clock();
			Set(Spawn<DragonStatus>(), "dragons", new GameObject[1]);
			var player = Player(new Vector3(0, 0, -5));
			var go = new GameObject("Taketonbo");
			// Idle loops for 1 s, PreMove lasts 0.5 s, and Move loops for 1 s.
			var controller = new RuntimeAnimatorController("Taketonbo", new AnimationClip("Idle", 1f, true), new AnimationClip("PreMove", 0.5f), new AnimationClip("Move", 1f, true));
			controller.AddStateBehaviour("PreMove", new TakeOff());
			go.AddComponent<Animator>().runtimeAnimatorController = controller;
			var fly = go.AddComponent<Taketonbo>();
			fly.Param = ScriptableObject.CreateInstance<TaketonboParam>();
			EngineHost.Step(30);
			// With the player 5 away the dragonfly does not move.
			Assert.Equal(Vector3.zero, fly.transform.position);

			// At 1.5 away the take-off starts.
			player.transform.position = new Vector3(0, 0, -1.5f);
			EngineHost.Step(60 * 3);
			var p = fly.transform.position;
			// away from the player along +z, climbing
			Assert.True(p.z > 0.5f);
			// It climbed and moved away along +z, straight from the player.
			Assert.True(p.y > 0.5f);
			Assert.Equal(0f, p.x, 3);

			EngineHost.Step(60 * 10);
			// After 10 more seconds it is destroyed.
			Assert.True(fly == null);
		}
	}
}
