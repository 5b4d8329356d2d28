/*
 * Builds a field scene in code (common singletons, a grounded player with its animator, the action
 * manager), then drives keys and frames to check each field action end to end. Field calls Core,
 * Player and Manager and leaves its spawn point in the static spawnPoint, which FoodstuffPoint
 * callers pass on and FishingPoint reads, so Field runs first. Tests place points near the origin,
 * step about ten frames, press Action through Press and answer dialogs with
 * AnsweredDialogue.Answer. Nested component, animator and FSM classes supply the behaviour the
 * actions depend on.
 */
using System;
using System.Collections.Generic;
using BRIMELIN;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The field actions, driven from FieldActionManager and the action's Update reading
	/// the Action button, on a field built in code as the scene would hold it.
	/// </summary>
	public class FieldActionTests : EngineTest
	{
		// ---- what the scene and the data assets would hold ----

		internal static T SetField<T>(T target, string field, object value)
		{
			// Writes the named field through Example.TitleScenes.Set and returns its result typed
			// as T, so an object can be filled and handed on in one expression, as the
			// ActionLogSprite is in Core.
			return Example.TitleScenes.Set(target, field, value);
		}

		internal static object GetField(object target, string field)
		{
			// Reads a named field through Example.TitleScenes.Get; callers cast the result, and a
			// nested object read this way can then be filled with SetField, as the cafe works
			// tutorial is.
			return Example.TitleScenes.Get(target, field);
		}

		/// <summary>Stands for a dialog prefab: the test answers it as the player would press a button.</summary>
		internal sealed class AnsweredDialogue : DialogueBase
		{
			/// <summary>
			/// Removes this dialog from the manager first and only then forwards the index to
			/// dialogueElement, so the manager's dialog count no longer includes this one while
			/// that element's handler runs.
			/// </summary>
			public override void OnEnterButton(int index)
			{
				SingletonMonoBehaviour<DialogueManager>.Instance.RemoveDialogue(this);
				this.dialogueElement.OnEnterButton(index);
			}

			/// <summary>
			/// Answers the newest dialog on the manager's list as a button press at index would, 0
			/// being the first button; the test fails here if no dialog is open.
			/// </summary>
			public static void Answer(int index)
			{
				var dialog = SingletonMonoBehaviour<DialogueManager>.Instance.GetLastItemInList();
				Assert.NotNull(dialog);
				dialog.OnEnterButton(index);
			}
		}

		/// <summary>
		/// Stands for the transitions of the player's controller asset: while IsEvent the event slot ClipIndex plays;
		/// IsJump starts the jump (Jump_a, then Jump_b, which lands into Jump_c on IsEnableLnding), else locomotion.
		/// </summary>
		internal sealed class PlayerTransitions : StateMachineBehaviour
		{
			/// <summary>
			/// Appending a, b or c gives the full path of a jump state that stateInfo.IsName is
			/// matched against.
			/// </summary>
			const string Jump = "Base Layer.Playable.Jump_";

			/// <summary>
			/// Chooses at most one target state per update and plays it from time 0; a null target
			/// means the current state stays.
			/// </summary>
			public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				// Only the base layer takes these transitions; other layers are left alone.
				if (layerIndex != 0)
				{
					return;
				}
				string target;
				// An event wins over jumping: while IsEvent is set, ClipIndex picks the slot, so
				// ClipIndex 1 plays EventBaseClip1.
				if (animator.GetBool("IsEvent"))
				{
					target = "EventBaseClip" + animator.GetInteger("ClipIndex");
				}
				else if (stateInfo.IsName(Jump + "a"))
				{
					// Jump_a is left only after one full play, normalizedTime 1, then Jump_b
					// follows.
					target = stateInfo.normalizedTime >= 1f ? Jump + "b" : null;
				}
				else if (stateInfo.IsName(Jump + "b"))
				{
					// Jump_b loops until IsEnableLnding turns true, then the landing clip Jump_c
					// plays.
					target = animator.GetBool("IsEnableLnding") ? Jump + "c" : null;
				}
				else if (stateInfo.IsName(Jump + "c"))
				{
					// Jump_c returns to Grounded after one full play.
					target = stateInfo.normalizedTime >= 1f ? "Grounded" : null;
				}
				else
				{
					// Any other state, Grounded or an event clip once IsEvent clears, goes to
					// Jump_a on IsJump, otherwise to Grounded.
					target = animator.GetBool("IsJump") ? Jump + "a" : "Grounded";
				}
				// The IsName check stops the state being restarted at time 0 on every update,
				// which would keep normalizedTime from ever reaching 1 and block the jump chain.
				if (target != null && !stateInfo.IsName(target))
				{
					animator.Play(target, 0, 0f);
				}
			}
		}

		/// <summary>Stands for the conversation FSM's property reads: puts the conversation's flowchart into the FSM variable.</summary>
		sealed class GetConversationFlow : HutongGames.PlayMaker.FsmStateAction
		{
			/// <summary>
			/// Copies the conversation's flowchart into the flowchart variable that the Talk and
			/// Wait states share, and fills an empty blockName with Main; Finish marks the action
			/// done so the state's finished transition can fire.
			/// </summary>
			public override void OnEnter()
			{
				var conversation = (Conversation)this.Fsm.Variables.GetFsmObject("conversation").Value;
				this.Fsm.Variables.GetFsmObject("flowchart").Value = conversation.conversationFlow;
				this.Fsm.Variables.GetFsmString("blockName").Value = string.IsNullOrEmpty(this.Fsm.Variables.GetFsmString("blockName").Value) ? "Main" : this.Fsm.Variables.GetFsmString("blockName").Value;
				this.Finish();
			}
		}

		/// <summary>Stands for the conversation FSM's last state: calls ConversationSequencer.Finished and marks the FSM finished.</summary>
		sealed class EndConversation : HutongGames.PlayMaker.FsmStateAction
		{
			public override void OnEnter()
			{
				// Finished is called before the finished flag is raised, so the flag turns true
				// only after the sequencer has been told.
				SingletonMonoBehaviour<ConversationSequencer>.Instance.Finished();
				this.Fsm.Variables.GetFsmBool("finished").Value = true;
				this.Finish();
			}
		}

		/// <summary>Stands for a line of the conversation: it takes a moment before the flow goes on.</summary>
		internal sealed class Line : Fungus.Command
		{
			/// <summary>
			/// Continue is not called here; the coroutine calls it after 0.3 s of scaled time, so
			/// the conversation is still running right after the talk starts, which the talk test
			/// checks.
			/// </summary>
			public override void OnEnter()
			{
				this.StartCoroutine(this.Speak());
			}

			System.Collections.IEnumerator Speak()
			{
				yield return new WaitForSeconds(0.3f);
				this.Continue();
			}
		}

		/// <summary>The conversation sequencer's state machine as its asset would hold it: a talk runs the flowchart's block, then ends.</summary>
		internal static void BuildConversationStateMachine()
		{
			// Needs the ConversationSequencer object that Core creates, so it runs after Field.
			var fsm = GameObject.Find("ConversationSequencer").GetComponent<PlayMakerFSM>();
			// finished starts true, the same value EndConversation leaves at the end of a talk, so
			// before and after a talk look alike.
			fsm.FsmVariables.GetFsmBool("finished").Value = true;
			var flowchart = fsm.FsmVariables.GetFsmObject("flowchart");
			var blockName = fsm.FsmVariables.GetFsmString("blockName");
			// Idle waits for StartConversation; Talk sets the flowchart and runs the block; Wait
			// holds until the flowchart finishes; End reports and goes back to Idle. Talk and Wait
			// receive the same FsmObject, so the flowchart GetConversationFlow writes is the one
			// the Fungus actions read.
			fsm.Fsm.AddState("Idle");
			// GetConversationFlow comes before ExecuteBlock in the state so the flowchart and
			// block name are set before the block is run.
			fsm.Fsm.AddState("Talk", new GetConversationFlow(), new BRIMELIN.PlaymakerIntegration.Fungus.ExecuteBlock { flowchart = flowchart, blockName = blockName });
			fsm.Fsm.AddState("Wait", new BRIMELIN.PlaymakerIntegration.Fungus.WaitFlowchartFinished { flowchart = flowchart });
			fsm.Fsm.AddState("End", new EndConversation());
			fsm.Fsm.AddTransition("Idle", "StartConversation", "Talk");
			fsm.Fsm.AddTransition("Talk", HutongGames.PlayMaker.Fsm.FinishedEventName, "Wait");
			fsm.Fsm.AddTransition("Wait", HutongGames.PlayMaker.Fsm.FinishedEventName, "End");
			fsm.Fsm.AddTransition("End", HutongGames.PlayMaker.Fsm.FinishedEventName, "Idle");
			// Setting both the start state and the current state puts the machine in Idle now, not
			// only on a restart.
			fsm.Fsm.StartState = "Idle";
			fsm.Fsm.SetState("Idle");
		}

		/// <summary>
		/// A bare foodstuff with its own new first category; rank is 1 unless given.
		/// </summary>
		internal static Foodstuff MakeFoodstuff(string name, int rank = 1)
		{
			var foodstuff = ScriptableObject.CreateInstance<Foodstuff>();
			foodstuff.name = name;
			foodstuff.rank = rank;
			foodstuff.categoryFirst = ScriptableObject.CreateInstance<FoodstuffCategoryFirst>();
			return foodstuff;
		}

		/// <summary>The resident singletons of the Common scene the field actions read.</summary>
		internal static void Core(FoodstuffSpawnPoint[] spawnPoints, params Foodstuff[] foodstuffs)
		{
			// The build information asset is registered at its resource path before any singleton
			// is added.
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			// All the singletons live on the one Common object; many are given their data by
			// SetField right after AddComponent.
			var common = new GameObject("Common");
			common.AddComponent<LocalizedTextRepository>();
			common.AddComponent<OptionInfo>();
			var gamePad = ScriptableObject.CreateInstance<KeyBindList>();
			gamePad.keyList = ScriptableObject.CreateInstance<InputKeyList>();
			var keyboard = ScriptableObject.CreateInstance<KeyBindList>();
			// Binds the keys the tests press: W forward, LeftControl walk, Space jump, E Action,
			// Return Decide, Backspace Cancel, H ReturnToCafe. Space is bound to FlapWings too.
			keyboard.list = new[]
			{
				Bind("MoveForward", "W"), Bind("MoveBack", "S"), Bind("MoveLeft", "A"), Bind("MoveRight", "D"),
				Bind("Walk", "LeftControl"), Bind("Jump", "Space"), Bind("Action", "E"), Bind("Whistle", "Q"),
				Bind("FlapWings", "Space"), Bind("Descend", "LeftShift"), Bind("Decide", "Return"), Bind("Cancel", "Backspace"),
				Bind("ReturnToCafe", "H"),
			};
			// The gamepad list repeats every keyboard action with the key None, so both lists hold
			// the same actions in the same order.
			gamePad.list = Array.ConvertAll(keyboard.list, bind => Bind(bind.action, "None"));
			common.AddComponent<KeyBindConditionRepository>();
			// Instance is read right after AddComponent, so these lines need the singleton to be
			// set as soon as it is added.
			SetField(KeyBindConditionRepository.Instance, "gamePadKeybinds", new[] { gamePad });
			SetField(KeyBindConditionRepository.Instance, "windowsKeyBindList", keyboard);
			var inputKeys = common.AddComponent<InputKeyRepository>();
			SetField(inputKeys, "mouseKeyList", ScriptableObject.CreateInstance<InputKeyList>());
			SetField(inputKeys, "gamePadKeyList", ScriptableObject.CreateInstance<InputKeyList>());
			SetField(common.AddComponent<GameStartPrefabInstantiator>(), "assetBundleNames", new List<string>());
			common.AddComponent<SceneSequencer>();
			var dialogPrefab = EngineHost.CreatePrefab("Dialog");
			dialogPrefab.AddComponent<AnsweredDialogue>();
			var creator = common.AddComponent<DialogueCreator>();
			SetField(creator, "parent", common.transform);
			SetField(creator, "dialoguePrefab", dialogPrefab);
			common.AddComponent<DialogueManager>();
			// One main quest with a single task at progress 100; after NewGame its progress is
			// moved to 101, past that task. The quest trigger test starts from 101 and the area
			// limit test picks its text from it.
			var task = ScriptableObject.CreateInstance<QuestTask>();
			task.progress = 100;
			var quest = ScriptableObject.CreateInstance<Quest>();
			quest.list = new List<QuestTask> { task };
			SetField(common.AddComponent<QuestRepository>(), "quests", new List<Quest> { quest });
			var quests = common.AddComponent<QuestConditionRepository>();
			SetField(quests, "questMain", quest);
			quests.NewGame();
			quests.QuestMainCondition.progress = 101;
			// Make sets tipsList before the repository's Awake runs.
			Make<HelpTipsConditionRepository>(("tipsList", ScriptableObject.CreateInstance<HelpTipsList>()));
			common.AddComponent<HelpTipsManager>();
			common.AddComponent<ItemConditionRepository>();
			common.AddComponent<PauseManager>();
			var foodstuffList = ScriptableObject.CreateInstance<FoodstuffList>();
			foodstuffList.list = new List<Foodstuff>(foodstuffs);
			SetField(common.AddComponent<FoodstuffRepository>(), "foodstuffList", foodstuffList);
			var addedValues = ScriptableObject.CreateInstance<FoodstuffAddedValueList>();
			// A single added value; the Ratios tables only ever pick index 0, which is this one.
			addedValues.list = new List<FoodstuffAddedValue> { ScriptableObject.CreateInstance<FoodstuffAddedValue>() };
			SetField(common.AddComponent<FoodstuffAddedValueRepository>(), "addedValues", addedValues);
			SetField(common.AddComponent<FoodstuffConditionRepository>(), "seafoodCategory", ScriptableObject.CreateInstance<FoodstuffCategoryFirst>());
			SetField(common.AddComponent<ItemInventory>(), "foodstuffAddedValueList", addedValues);
			var spawns = common.AddComponent<FoodstuffSpawnConditionRepository>();
			var pointList = ScriptableObject.CreateInstance<FoodstuffSpawnPointList>();
			// Field passes one spawn point, so the repository holds a one-entry list.
			pointList.list = new List<FoodstuffSpawnPoint>(spawnPoints);
			SetField(spawns, "foodstuffSpawnPointList", pointList);
			var plants = ScriptableObject.CreateInstance<PlantProductionList>();
			var production = ScriptableObject.CreateInstance<PlantProduction>();
			// The plant production's task is the same quest task, as are the tutorial's start and
			// end tasks below.
			production.task = task;
			plants.list = new List<PlantProduction> { production };
			SetField(spawns, "plantProductionList", plants);
			// NewGame runs only after both lists are set on the repository.
			spawns.NewGame();
			var producer = common.AddComponent<FoodstuffProducer>();
			SetField(producer, "foodstuffAddedValueList", addedValues);
			// Spawn ratios get 5 entries and added-value ratios 15, each entry a single weight of
			// 1000.
			SetField(producer, "foodstuffSpawnRatioList", Ratios(5));
			SetField(producer, "foodstuffAddedValueRatioList", Ratios(15));
			common.AddComponent<GameTimer>();
			common.AddComponent<DragonStatus>();
			var cafeWorks = common.AddComponent<PlayableCafeWorks>();
			// Reads the private tutorial object and points both its start and end task at the one
			// quest task.
			var tutorial = GetField(cafeWorks, "tutorial");
			SetField(tutorial, "startTask", task);
			SetField(tutorial, "endTask", task);
			var conversation = new GameObject("ConversationSequencer");
			// The object is inactive while its components are added, so when activated the
			// sequencer wakes with its FSM field already set.
			conversation.SetActive(false);
			SetField(conversation.AddComponent<ConversationSequencer>(), "conversationSequencerFSM", conversation.AddComponent<PlayMakerFSM>());
			conversation.SetActive(true);
			var panel = EngineHost.CreatePrefab("ActionLogPanel");
			panel.AddComponent<CanvasGroup>();
			var logPanel = panel.AddComponent<ActionLogPanel>();
			SetField(logPanel, "logText", Child<Text>(panel, "Text"));
			SetField(logPanel, "panelImage", panel.AddComponent<Image>());
			SetField(logPanel, "itemIcon", Child<Image>(panel, "Icon"));
			var log = new GameObject("ActionLogWindow").AddComponent<ActionLogWindow>();
			SetField(log, "ActionLogPanel", panel);
			// SetField returns the sprite asset with four empty recipe piece icons, so it goes
			// onto the window in the same line.
			SetField(log, "actionLogSprite", SetField(ScriptableObject.CreateInstance<ActionLogSprite>(), "recipePieceIcons", new Sprite[4]));
			common.AddComponent<SEPlayer>();
			// No extra names here, so only CafeDoorOpen is registered in the se bundle.
			Sounds();
		}

		/// <summary>The named sounds of the "audios/se" bundle that the field plays.</summary>
		internal static void Sounds(params string[] more)
		{
			// Each call adds an AssetBundleRepository object and registers a 100-sample None clip
			// plus one clip per name; CafeDoorOpen is always there and tests add names such as
			// JingleImportant or TutorialArrow.
			new GameObject("AssetBundleRepository").AddComponent<AssetBundleRepository>();
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/nonplayablese"), "assets/brimelin/audios/nonplayablese/none.wav", AudioClip.Create("None", 100, 1, 44100, false));
			var names = new List<string> { "CafeDoorOpen" };
			names.AddRange(more);
			foreach (var clip in names)
			{
				// Each clip is 4410 samples at 44100 Hz, one tenth of a second.
				AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", clip, "wav"), AudioClip.Create(clip, 4410, 1, 44100, false));
			}
		}

		static KeyBind Bind(string action, string key)
		{
			return new KeyBind { action = action, key = key };
		}

		/// <summary>A scene object whose serialized fields are set before its Awake.</summary>
		internal static T Make<T>(params (string field, object value)[] fields) where T : Component
		{
			// Works because Unity defers Awake and OnEnable of components on an inactive object
			// until it is activated; each tuple is a field name and its value, and with none it is
			// just a named object holding T.
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			var component = go.AddComponent<T>();
			foreach (var (field, value) in fields)
			{
				SetField(component, field, value);
			}
			go.SetActive(true);
			return component;
		}

		internal static T Child<T>(GameObject parent, string name) where T : Component
		{
			// The child is parented before the component is added, so T is created already inside
			// parent's hierarchy.
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform);
			return child.AddComponent<T>();
		}

		/// <summary>Ratio tables that always pick the first foodstuff and the first added value.</summary>
		static FoodstuffSpawnRatioList Ratios(int count)
		{
			// Each entry holds the one weight 1000 and nothing else, so index 0 is the only
			// choice; count only sets how many entries there are.
			var list = ScriptableObject.CreateInstance<FoodstuffSpawnRatioList>();
			list.list = new List<FoodstuffSpawnRatio>();
			for (int i = 0; i < count; i++)
			{
				var ratio = ScriptableObject.CreateInstance<FoodstuffSpawnRatio>();
				ratio.ratios = new[] { 1000 };
				list.list.Add(ratio);
			}
			return list;
		}

		/// <summary>The player of the field scene, on the ground, with the event clips given ("@Name" endings).</summary>
		internal static PlayerController Player(bool onGround, params AnimationClip[] eventClips)
		{
			// The ground box is 100 by 100 on the Ground layer with centre -0.5 and height 1, so
			// its top face is at y = 0, where the player stands; without it nothing is under the
			// player.
			if (onGround)
			{
				var ground = new GameObject("Ground");
				ground.layer = LayerMask.NameToLayer("Ground");
				var box = ground.AddComponent<BoxCollider>();
				box.size = new Vector3(100f, 1f, 100f);
				box.center = new Vector3(0f, -0.5f, 0f);
			}

			var player = new GameObject("Player");
			// Tagged Player and MainCamera; the tests themselves find these objects by name with
			// GameObject.Find.
			player.tag = "Player";
			player.AddComponent<Rigidbody>();
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.transform.position = new Vector3(0f, 2f, -5f);
			// With the capsule's default height of 2 and centre 1, its bottom sits at y = 0 on the
			// ground's top face.
			var capsule = player.AddComponent<CapsuleCollider>();
			capsule.center = new Vector3(0f, 1f, 0f);
			capsule.radius = 0.3f;
			var animator = player.AddComponent<Animator>();
			// The state names are the ones PlayerTransitions plays; Grounded and Jump_b loop,
			// while Jump_a, EventBaseClip0/1 and Jump_c end after one play of 0.2, 1 or 0.2 s.
			var controller = new RuntimeAnimatorController("Player", new AnimationClip("Grounded", 1f, true), new AnimationClip("EventBaseClip0", 1f), new AnimationClip("EventBaseClip1", 1f),
				new AnimationClip("Jump_a", 0.2f), new AnimationClip("Jump_b", 0.5f, true), new AnimationClip("Jump_c", 0.2f));
			controller.SetDefaultState("Grounded");
			// PlayerTransitions drives the state changes; both behaviours are added with null as
			// their state.
			controller.AddStateBehaviour(null, new PlayerTransitions());
			controller.AddStateBehaviour(null, ScriptableObject.CreateInstance<AnimatorStateMachineBehaviour>());
			animator.runtimeAnimatorController = controller;
			// Boy@Idle is always first in the base list, and the event clips passed in follow in
			// the order given.
			var clips = new List<AnimationClip> { new AnimationClip("Boy@Idle", 1f, true) };
			clips.AddRange(eventClips);
			var list = ScriptableObject.CreateInstance<AnimationList>();
			list.baseAnimations = clips.ToArray();
			list.faceAnimations = new AnimationClip[0];
			list.eyeAnimations = new AnimationClip[0];
			SetField(player.AddComponent<EventSceneAnimationChanger>(), "animationList", list);
			var head = new GameObject("LookAt");
			head.transform.SetParent(player.transform);
			// LookAtIK sits on a LookAt child, while the body IK and grounder sit on the player
			// itself.
			head.AddComponent<RootMotion.FinalIK.LookAtIK>();
			player.AddComponent<RootMotion.FinalIK.FullBodyBipedIK>();
			player.AddComponent<RootMotion.FinalIK.GrounderFBBIK>();
			player.AddComponent<PlayerCharacterMovement>();
			// PlayerController is added last, after the movement and IK components it sits beside,
			// and is what the tests read IsEnableControll from.
			return player.AddComponent<PlayerController>();
		}

		/// <summary>The "FieldActionPoints" object with its manager and the guide canvas.</summary>
		internal static FieldActionManager Manager()
		{
			// The guide test searches this canvas for the guide controller, expecting the
			// manager's guide instance to end up under it.
			var canvas = new GameObject("FieldActionGuideCanvas");
			canvas.AddComponent<CanvasScaler>();
			var guide = EngineHost.CreatePrefab("FieldActionGuide");
			guide.AddComponent<UIFollowTarget>();
			var guideController = guide.AddComponent<FieldActionGuideController>();
			SetField(guideController, "horizontalLayoutGroup", guide.AddComponent<HorizontalLayoutGroup>());
			var image = new GameObject("Image");
			image.transform.SetParent(guide.transform);
			SetField(guideController, "image", image.AddComponent<Image>());
			// Each loop name is also the controller field it fills, so a Text is created and wired
			// by the same string; each also gets a LocalizedTextSetter.
			foreach (var textName in new[] { "keyNameText", "fieldActinNameText" })
			{
				var text = new GameObject(textName);
				text.transform.SetParent(guide.transform);
				SetField(guideController, textName, text.AddComponent<Text>());
				text.AddComponent<LocalizedTextSetter>();
			}
			// The tests reach the manager by finding this name with GameObject.Find.
			var manager = new GameObject("FieldActionPoints").AddComponent<FieldActionManager>();
			SetField(manager, "guidePrefab", guide);
			return manager;
		}

		/// <summary>
		/// fixedNum becomes fixedSpawnNum: Field gives 2 unless told, and 1 makes a single pickup
		/// empty the point, as the manure and respawn tests need.
		/// </summary>
		internal static FoodstuffSpawnPoint SpawnPoint(Foodstuff foodstuff, int fixedNum, int respawnHour)
		{
			var point = ScriptableObject.CreateInstance<FoodstuffSpawnPoint>();
			point.foodstuffs = new[] { foodstuff };
			point.fixedSpawnNum = fixedNum;
			point.respawnHour = respawnHour;
			return point;
		}

		/// <summary>A foodstuff point of the field (a FoodstuffSpawner placed with its spawn point).</summary>
		internal static FieldActionPickUp FoodstuffPoint(FoodstuffSpawnPoint spawnPoint, Vector3 position)
		{
			var go = PointObject("FoodstuffPoint", position);
			// Unlike Make, the spawner is added to an active object and only then given its spawn
			// point.
			SetField(go.AddComponent<FoodstuffSpawner>(), "spawnPoint", spawnPoint);
			return PickUp(go);
		}

		internal static GameObject PointObject(string name, Vector3 position)
		{
			var go = new GameObject(name);
			go.transform.position = position;
			// The trigger sphere keeps its default size; points are placed 0.5 to 0.8 from the
			// player at the origin, and the guide test expects one moved to x = 10 to drop out of
			// reach.
			go.AddComponent<SphereCollider>().isTrigger = true;
			return go;
		}

		internal static FieldActionPickUp PickUp(GameObject go)
		{
			// One effect prefab fills all three manure effect slots; the FieldActionGuide beside
			// the action holds the text reference the guide test compares with the shown label.
			var effect = EngineHost.CreatePrefab("ManureEffect");
			var pickUp = go.AddComponent<FieldActionPickUp>();
			SetField(pickUp, "manureEffectPrefabs", new[] { effect, effect, effect });
			go.AddComponent<FieldActionGuide>();
			return pickUp;
		}

		/// <summary>The dragon manure point by the cafe, with the count the 06:00 spawn left; the first approach shows the tip.</summary>
		static FieldActionPickUp ManurePoint(int count)
		{
			// Count is written before the spawner exists; the pickup test expects 2 to become 1,
			// and the full-inventory test expects 2 to stay.
			SingletonMonoBehaviour<ItemConditionRepository>.Instance.GetDragonManureSpawnCondition().Count = count;
			var go = PointObject("ManurePoint", new Vector3(0.5f, 0f, 0f));
			go.AddComponent<DragonManureSpawner>();
			var point = PickUp(go);
			// The ten frames are taken here so callers can press Action straight away.
			EngineHost.Step(10);
			return point;
		}

		/// <summary>The field scene with one foodstuff kind: the common singletons, the player on the ground and the action manager.</summary>
		internal static Foodstuff Field(int fixedNum = 2, int respawnHour = 24, bool ground = true)
		{
			// The single foodstuff and its spawn point; the point goes into the static spawnPoint
			// for the tests' later point builders.
			var apple = MakeFoodstuff("Apple");
			spawnPoint = SpawnPoint(apple, fixedNum, respawnHour);
			Core(new[] { spawnPoint }, apple);
			// Eleven event clips of 0.5 s each, except FishingLoop, which loops at 1 s.
			Player(ground, new AnimationClip("Boy@PickUp", 0.5f), new AnimationClip("Boy@Collect", 0.5f), new AnimationClip("Boy@Call", 0.5f),
				new AnimationClip("Boy@Friendship01", 0.5f), new AnimationClip("Boy@Friendship03", 0.5f), new AnimationClip("Boy@Feed01", 0.5f), new AnimationClip("Boy@PickUp02", 0.5f),
				new AnimationClip("Boy@FishingStart", 0.5f), new AnimationClip("Boy@FishingLoop", 1f, true), new AnimationClip("Boy@FishingRaise", 0.5f), new AnimationClip("Boy@Idle01", 0.5f));
			// Manager comes after the player so the whole field exists before the ten frames
			// below.
			Manager();
			// Ten frames let the new objects run their first updates before a test adds its own
			// points.
			EngineHost.Step(10);
			return apple;
		}

		/// <summary>
		/// Written by each Field call and read through FoodstuffPoint and FishingPoint; being
		/// static it holds the last Field's point, so a test must call Field before using it.
		/// </summary>
		static FoodstuffSpawnPoint spawnPoint;

		internal static void PressAction()
		{
			Press(KeyCode.E);
		}

		/// <summary>
		/// The key is down for exactly one frame and up for the next, so a key read as pressed this
		/// frame is seen once and the release is seen before the next press.
		/// </summary>
		internal static void Press(KeyCode key)
		{
			EngineInput.Press(key);
			EngineHost.Step(1);
			EngineInput.Release(key);
			EngineHost.Step(1);
		}

		static ItemInventory Inventory { get { return SingletonMonoBehaviour<ItemInventory>.Instance; } }

		/// <summary>
		/// Array.Find returns the first carried entry for this foodstuff, so one entry per
		/// foodstuff is assumed; no entry counts as 0.
		/// </summary>
		static int Carried(Foodstuff foodstuff)
		{
			var item = Array.Find(Inventory.PlayerFoodstuffList, i => i.ProducedFoodstuff.Foodstuff == foodstuff);
			return item == null ? 0 : item.Count;
		}

		// ---- the jobs ----

		[Fact]
		public void PickUpFoodstuff_PutsItIntoThePlayersItems()
		{
			var apple = Field();
			// At x = 0.5 the point is beside the player at the origin and within reach once ten
			// frames have passed.
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);

			PressAction();
			// The action is expected to be running right after the press and finished within 40
			// frames, with one apple carried and control back.
			Assert.True(point.IsRunning);
			EngineHost.Step(40);

			Assert.False(point.IsRunning);
			Assert.Equal(1, Carried(apple));
			Assert.True(GameObject.Find("Player").GetComponent<PlayerController>().IsEnableControll);
		}

		[Fact]
		public void MovePlayer_RunsWalksAndJumpsByTheBoundKeys()
		{
			Field();
			var player = GameObject.Find("Player");
			var animator = player.GetComponent<Animator>();
			float forward = 0f;
			// Holds W for 60 frames, with LeftControl when walking, samples Forward while still
			// moving, then releases and waits 30 frames; returns the distance moved along z.
			float Run(bool walk)
			{
				float from = player.transform.position.z;
				EngineInput.Press(KeyCode.W);
				if (walk)
				{
					EngineInput.Press(KeyCode.LeftControl);
				}
				EngineHost.Step(60);
				forward = animator.GetFloat("Forward");
				EngineInput.Release(KeyCode.W);
				EngineInput.Release(KeyCode.LeftControl);
				EngineHost.Step(30);
				return player.transform.position.z - from;
			}

			// Running is expected to cover over 1 unit with Forward near 1; walking at least 0.2
			// with Forward near 0.5.
			Assert.True(Run(false) > 1f);
			Assert.InRange(forward, 0.9f, 1f);
			Assert.True(Run(true) > 0.2f);
			Assert.InRange(forward, 0.4f, 0.6f);

			// One Space press jumps; the highest y over the next 30 frames is kept, then 120
			// frames let the player land.
			Press(KeyCode.Space);
			float top = 0f;
			for (int i = 0; i < 30; i++)
			{
				EngineHost.Step(1);
				top = Mathf.Max(top, player.transform.position.y);
			}
			EngineHost.Step(120);
			Assert.True(top > 0.3f, "jumped " + top);
			Assert.True(player.GetComponent<CharacterMovement>().IsGrounded);
			Assert.True(player.transform.position.y < 0.1f);
		}

		[Fact]
		public void Guide_FollowsTheActionInReachAndHidesWhileItRuns()
		{
			Field();
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);
			// Passing true finds the guide even while it is inactive, which the later checks rely
			// on.
			var guide = GameObject.Find("FieldActionGuideCanvas").GetComponentInChildren<FieldActionGuideController>(true);

			// In reach, the guide is shown, follows the point and shows the point's
			// FieldActionGuide text.
			Assert.True(guide.gameObject.activeSelf);
			Assert.Same(point.transform, guide.GetComponent<UIFollowTarget>().Target);
			var label = (LocalizedTextSetter)GetField(guide, "textSetter");
			Assert.Same(point.GetComponent<FieldActionGuide>().TextReference, GetField(label, "textReference"));

			// The guide hides as soon as the action starts and shows again once it has ended.
			PressAction();
			Assert.False(guide.gameObject.activeSelf);
			EngineHost.Step(40);
			Assert.True(guide.gameObject.activeSelf);

			// Moved 10 away, the point is out of reach and the guide hides within three frames.
			point.transform.position = new Vector3(10f, 0f, 0f);
			EngineHost.Step(3);
			Assert.False(guide.gameObject.activeSelf);
		}

		[Fact]
		public void UseDragonManure_OnAnEmptyPoint_SpendsOneAndImprovesThePoint()
		{
			// fixedNum 1, so the first pickup empties the point.
			Field(fixedNum: 1);
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);
			PressAction();
			EngineHost.Step(40);
			var spawner = point.GetComponent<FoodstuffSpawner>();
			Assert.True(spawner.IsEmptyFoodstuffs());
			// One manure in hand is expected to make the emptied point usable again after two
			// frames.
			Inventory.DragonManure.Count = 1;
			EngineHost.Step(2);
			Assert.True(point.IsLocalEnable);

			// This press opens a confirm dialog and pauses; button 0 confirms, moving the manure
			// onto the spawner, unpausing and disabling the point again.
			PressAction();
			Assert.True(PauseManager.IsPaused);
			AnsweredDialogue.Answer(0);
			EngineHost.Step(40);

			Assert.False(PauseManager.IsPaused);
			Assert.Equal(0, Inventory.DragonManure.Count);
			Assert.Equal(1, spawner.DragonManureCount());
			Assert.False(point.IsLocalEnable);
		}

		[Fact]
		public void PickUpDragonManure_AddsOne()
		{
			Field();
			// The point sits at x 0.5 with a spawn count of 2; one pickup should move one manure
			// into the inventory and leave 1.
			var point = ManurePoint(2);
			PressAction();
			EngineHost.Step(40);

			Assert.Equal(1, Inventory.DragonManure.Count);
			Assert.Equal(1, SingletonMonoBehaviour<ItemConditionRepository>.Instance.GetDragonManureSpawnCondition().Count);
		}

		[Fact]
		public void PickUpRecipeFragment_SetsItsBitAndTheLastOneNotifies()
		{
			Field();
			var recipe = ScriptableObject.CreateInstance<Recipe>();
			var recipeList = ScriptableObject.CreateInstance<RecipeList>();
			recipeList.list = new List<Recipe> { recipe };
			// Make sets the recipe list before the repository wakes, so Find below can see the
			// recipe.
			Make<RecipeRepository>(("recipeList", recipeList));
			var recipes = Make<RecipeConditionRepository>();
			var notice = Make<MenuCommonDialog>();
			var condition = recipes.Find(recipe);
			// Fragments 0 to 2 are set beforehand, so picking fragment 3 completes the recipe;
			// that last piece is expected to raise one notification and remove the point object.
			for (int i = 0; i < 3; i++)
			{
				condition.SetFragment(i, true);
			}
			var go = PointObject("RecipeFragmentPoint", new Vector3(0.5f, 0f, 0f));
			SetField(go.AddComponent<RecipeFragmentSpawner>(), "recipe", recipe);
			SetField(go.GetComponent<RecipeFragmentSpawner>(), "fragmentNo", 3);
			PickUp(go);
			EngineHost.Step(10);

			PressAction();
			EngineHost.Step(40);

			Assert.True(condition.FragmentUnlocked(3));
			Assert.True(condition.AllFragmentUnlocked);
			Assert.Equal(1, SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Notification));
			Assert.True(go == null);
		}

		[Fact]
		public void PickUpScalesFragment_SetsItsBitOnceAndAFoundPieceIsGoneWhenThePlayerComesBack()
		{
			Field();
			var go = PointObject("ScalesFragmentPoint", new Vector3(0.5f, 0f, 0f));
			// Fragment 2 is the one picked; fragment 1 stays unset to show only the picked bit
			// changes.
			SetField(go.AddComponent<ScalesFragmentSpawner>(), "fragmentNo", 2);
			var point = PickUp(go);
			EngineHost.Step(10);
			var scales = SingletonMonoBehaviour<ItemConditionRepository>.Instance.GetScalesFragmentsCondition();

			PressAction();
			EngineHost.Step(40);

			Assert.True(scales.FragmentUnlocked(2));
			Assert.False(scales.FragmentUnlocked(1));
			Assert.False(point.IsLocalEnable);

			// the field loaded again: the found piece's point takes itself away
			var again = PointObject("ScalesFragmentPoint", new Vector3(0.5f, 0f, 0f));
			SetField(again.AddComponent<ScalesFragmentSpawner>(), "fragmentNo", 2);
			PickUp(again);
			EngineHost.Step(10);
			Assert.True(again == null);
		}

		[Fact]
		public void ShakeTree_DropsAFruitToPickUpAndEmptiesTheTree()
		{
			var apple = Field();
			// The tree's spawn point has fixedNum 0, and the repository caps tree fruit at 1.
			var treePoint = ScriptableObject.CreateInstance<FieldDropItemSpawnPoint>();
			treePoint.spawnPoint = SpawnPoint(apple, 0, 24);
			treePoint.dropperType = FieldDropItemSpawnPoint.DropperType.kTree;
			var treeList = ScriptableObject.CreateInstance<FieldDropItemSpawnPointList>();
			treeList.list = new List<FieldDropItemSpawnPoint> { treePoint };
			Make<FieldDropItemConditionRepository>(("fieldDropItemSpawnPointList", treeList), ("playerTreeFruitsSpawnNumMax", 1));
			// The fruit prefab is itself a pickup point, with a spawner that has no spawn point
			// set.
			var fruit = EngineHost.CreatePrefab("Fruit");
			fruit.AddComponent<SphereCollider>().isTrigger = true;
			fruit.AddComponent<FoodstuffSpawner>();
			PickUp(fruit);
			var tree = PointObject("Tree", new Vector3(0.8f, 0f, 0f));
			SetField(tree.AddComponent<FieldDropItemParam>(), "spawnPoint", treePoint);
			var shake = tree.AddComponent<FieldActionShakeTree>();
			SetField(shake, "generateObject", fruit);
			// The offset of -0.5 on x points from the tree at 0.8 back toward the player at the
			// origin.
			SetField(shake, "generatePositionOffset", new Vector3(-0.5f, 0f, 0f));
			EngineHost.Step(10);

			// Shaking is expected to drop one Fruit(Clone) and disable the tree once the action
			// ends.
			PressAction();
			Assert.True(shake.IsRunning);
			EngineHost.Step(40);
			Assert.False(shake.IsRunning);
			Assert.False(shake.IsLocalEnable);
			var dropped = GameObject.Find("Fruit(Clone)");
			Assert.NotNull(dropped);

			// With the tree disabled, the dropped fruit is the action in reach for the next press,
			// which carries one apple and disables the fruit.
			EngineHost.Step(10);
			PressAction();
			EngineHost.Step(40);

			Assert.Equal(1, Carried(apple));
			Assert.False(dropped.GetComponent<FieldActionPickUp>().IsLocalEnable);
		}

		[Fact]
		public void Portal_SendsThePlayerToItsExit()
		{
			Field();
			var exit = new GameObject("Exit").transform;
			exit.position = new Vector3(20f, 0f, 20f);
			// The portal trigger is 3 ahead on z; 90 frames of walking forward are expected to
			// reach it and move the player to the exit at (20, 0, 20), the z range of 20 to 24
			// leaving room for the walk continuing.
			var portal = PointObject("Portal", new Vector3(0f, 0f, 3f));
			SetField(portal.AddComponent<Portal>(), "exitPoint", exit);
			var player = GameObject.Find("Player");

			EngineInput.Press(KeyCode.W);
			EngineHost.Step(90);
			EngineInput.Release(KeyCode.W);
			EngineHost.Step(10);

			Assert.InRange(player.transform.position.x, 19.5f, 20.5f);
			Assert.InRange(player.transform.position.z, 20f, 24f);
		}

		[Fact]
		public void AreaLimit_StopsThePlayerWithTheTextOfTheStoryProgress()
		{
			Field();
			var wall = new GameObject("AreaLimit");
			wall.transform.position = new Vector3(0f, 1f, 2f);
			// The wall is 0.5 deep at z = 2, so its near face is at 1.75; the player is expected
			// to stop before z 1.8.
			wall.AddComponent<BoxCollider>().size = new Vector3(10f, 2f, 0.5f);
			var limit = wall.AddComponent<AreaLimitObstacle>();
			// With progress 101 from Core, the 100 to 200 entry applies, so Limit_Now is the
			// expected text rather than Limit_Early.
			SetField(limit, "progressTextIDs", new[]
			{
				new AreaLimitObstacle.ProgressTextID { holder = new ProgressRange { overProgress = 0, underProgress = 100 }, textID = "Limit_Early" },
				new AreaLimitObstacle.ProgressTextID { holder = new ProgressRange { overProgress = 100, underProgress = 200 }, textID = "Limit_Now" },
			});
			EngineHost.Step(5);
			var player = GameObject.Find("Player");

			EngineInput.Press(KeyCode.W);
			EngineHost.Step(90);
			EngineInput.Release(KeyCode.W);

			var dialogs = SingletonMonoBehaviour<DialogueManager>.Instance;
			// Walking into the limit is expected to open one dialog and pause until that dialog is
			// answered.
			Assert.Equal(1, dialogs.GetCurrentDialogueCount());
			Assert.True(PauseManager.IsPaused);
			Assert.Equal("Limit_Now", ((LocalizedTextReference)GetField(limit, "textReference")).TextID);
			Assert.True(player.transform.position.z < 1.8f, player.transform.position.ToString());
			AnsweredDialogue.Answer(0);
			Assert.False(PauseManager.IsPaused);
		}

		[Fact]
		public void HarvestTheFarm_GrowsWhatWasPickedUpAndPutsTheCropInTheStock()
		{
			var apple = Field();
			// harvestablePickupCount is 1 and one pickup is made below; the yield of the crop
			// production is set to 2.
			SetField(SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance, "harvestablePickupCount", 1);
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			var plants = SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance;
			((PlantProductionList)GetField(plants, "plantProductionList")).list[0].counts = new[] { 2 };
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);
			PressAction();
			EngineHost.Step(40);
			// The picked point is removed so the farm at the same spot is the only action in
			// reach.
			UnityEngine.Object.Destroy(point.gameObject);
			var farm = PointObject("Farm", new Vector3(0.5f, 0f, 0f));
			farm.AddComponent<PlantSpawner>();
			var plant = farm.AddComponent<FieldActionPlant>();
			EngineHost.Step(10);

			// At ResetGameTime(3, 9, 0, 0) nothing is produced yet; at (4, 10, 0, 0) one crop is.
			SingletonMonoBehaviour<GameTimer>.Instance.ResetGameTime(3, 9, 0, 0);
			EngineHost.Step(2);
			Assert.Empty(plants.Find(PlantType.Crops).ProducedFoodstuffs);
			SingletonMonoBehaviour<GameTimer>.Instance.ResetGameTime(4, 10, 0, 0);
			EngineHost.Step(2);
			Assert.Single(plants.Find(PlantType.Crops).ProducedFoodstuffs);

			// Action opens the plant dialog; the harvest button and then button 0 of the next
			// dialog are expected to put the 2 apples of the yield into stock and empty the crop.
			PressAction();
			AnsweredDialogue.Answer(DialoguePopupPlantInfo.HarvestButtonIndex);
			EngineHost.Step(40);
			AnsweredDialogue.Answer(0);
			EngineHost.Step(60);

			Assert.Equal(2, Array.Find(Inventory.StockFoodstuffList, i => i.ProducedFoodstuff.Foodstuff == apple).Count);
			Assert.Empty(plants.Find(PlantType.Crops).ProducedFoodstuffs);
			Assert.False(PauseManager.IsPaused);
			Assert.False(plant.IsRunning);
			Assert.True(GameObject.Find("Player").GetComponent<PlayerController>().IsEnableControll);
		}

		[Fact]
		public void RoomDoor_TakesThePlayerToTheConnectedRoom_UnlessLocked()
		{
			Field();
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			RoomClipRect Room(string name, float x)
			{
				// Each room's rect spans x -3 to 3 and y 0 to 3 around its position, and the two
				// rooms are 20 apart.
				var room = new GameObject(name).AddComponent<RoomClipRect>();
				room.transform.position = new Vector3(x, 0f, 0f);
				SetField(room, "value", new Rect(-3f, 0f, 6f, 3f));
				return room;
			}
			var hall = Room("Hall", 0f);
			var kitchen = Room("Kitchen", 20f);
			// The camera controller starts knowing only the hall; after the door its current rect
			// is expected to be the kitchen.
			var camera = Make<RoomCameraController>(("floorClipRects", new[] { hall }));
			camera.gameObject.name = "RoomController";
			FieldActionRoomEntrance Door(string name, Vector3 at, RoomClipRect to)
			{
				// The warp point is a child 1 behind the door on z; each door gets its own
				// LockedPopup prefab carrying AnsweredDialogue.
				var door = PointObject(name, at).AddComponent<FieldActionRoomEntrance>();
				var warp = Child<Transform>(door.gameObject, "WarpPoint");
				warp.localPosition = new Vector3(0f, 0f, -1f);
				SetField(door, "warpPoint", warp);
				SetField(door, "roomClipRect", to);
				SetField(door, "popupDialog", EngineHost.CreatePrefab("LockedPopup"));
				((GameObject)GetField(door, "popupDialog")).AddComponent<AnsweredDialogue>();
				return door;
			}
			var hallDoor = Door("HallDoor", new Vector3(0.5f, 0f, 0f), kitchen);
			var kitchenDoor = Door("KitchenDoor", new Vector3(20f, 0f, 0f), hall);
			// Each door names the other as its connected entrance, making a two-way pair.
			SetField(hallDoor, "connectedEntrance", kitchenDoor);
			SetField(kitchenDoor, "connectedEntrance", hallDoor);
			var player = GameObject.Find("Player");
			EngineHost.Step(10);

			// Locked, the press opens one popup; after it is answered the player is expected to be
			// still at x 0 with control back.
			hallDoor.IsLocked = true;
			PressAction();
			Assert.Equal(1, SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount());
			AnsweredDialogue.Answer(0);
			EngineHost.Step(40);
			Assert.InRange(player.transform.position.x, -0.1f, 0.1f);
			Assert.True(player.GetComponent<PlayerController>().IsEnableControll);

			// Unlocked, the player is expected at the kitchen door's warp point, (20, 0, -1), as
			// the asserts check.
			hallDoor.IsLocked = false;
			PressAction();
			EngineHost.Step(60);

			Assert.InRange(player.transform.position.x, 19.9f, 20.1f);
			Assert.InRange(player.transform.position.z, -1.1f, -0.9f);
			Assert.Same(kitchen, GetField(camera, "currentRoomClipRect"));
			Assert.True(player.GetComponent<PlayerController>().IsEnableControll);
		}

		[Fact]
		public void LeaveTheField_ForTheCafeStoresTheCarriedFoodAndLoadsTheCafe()
		{
			var apple = Field();
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			Make<QuestExecuter>();
			Make<StockFoodManager>();
			Make<GameSaveThread>();
			var cafe = ScriptableObject.CreateInstance<SceneList>();
			cafe.ScenePaths.Add("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity");
			var sequencer = SingletonMonoBehaviour<SceneSequencer>.Instance;
			sequencer.cafeDailyScene = cafe;
			bool cafeLoaded = false;
			// RegisterScene's callback flips cafeLoaded when the host loads Cafe01.
			EngineHost.RegisterScene("Cafe01", scene => cafeLoaded = true);
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);
			PressAction();
			EngineHost.Step(40);
			// The picked point is removed so the exit is the only action in reach.
			UnityEngine.Object.Destroy(point.gameObject);
			var exit = PointObject("CafeEntrance", new Vector3(-0.5f, 0f, 0f)).AddComponent<FieldActionSceneExit>();
			SetField(exit, "nextScene", cafe);
			SetField(exit, "relocatorName", "FromField");
			EngineHost.Step(10);

			PressAction();
			// Steps up to 600 frames, sleeping 1 ms each so real time passes too, until loading
			// has stopped and the cafe has loaded; the carried apple is then expected in stock.
			for (int i = 0; i < 600 && (sequencer.IsLoading || !cafeLoaded); i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}

			Assert.True(cafeLoaded);
			Assert.False(sequencer.IsLoading);
			Assert.Equal("FromField", sequencer.RelocatorName);
			Assert.Equal(0, Carried(apple));
			Assert.Equal(1, Array.Find(Inventory.StockFoodstuffList, i => i.ProducedFoodstuff.Foodstuff == apple).Count);
		}

		[Fact]
		public void GoHome_FromTheFieldAfterConfirmingReturnsToTheCafe()
		{
			// The test starts from a loaded Field scene before building the field objects.
			EngineHost.LoadScene("Field");
			Field();
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			Make<QuestExecuter>();
			Make<StockFoodManager>();
			Make<GameSaveThread>();
			var cafe = ScriptableObject.CreateInstance<SceneList>();
			cafe.ScenePaths.Add("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity");
			var sequencer = SingletonMonoBehaviour<SceneSequencer>.Instance;
			sequencer.cafeDailyScene = cafe;
			bool cafeLoaded = false;
			EngineHost.RegisterScene("Cafe01", scene => cafeLoaded = true);
			var player = GameObject.Find("Player");
			SetField(player.AddComponent<GoHome>(), "nextScene", cafe);
			EngineHost.Step(5);

			// H is ReturnToCafe: it pauses and asks; button 1 declines, unpausing without loading.
			Press(KeyCode.H);
			Assert.True(PauseManager.IsPaused);
			AnsweredDialogue.Answer(1);
			EngineHost.Step(5);
			Assert.False(PauseManager.IsPaused);
			Assert.False(sequencer.IsLoading);

			// Asked again, button 0 accepts and the cafe is expected to load, leaving the game
			// unpaused.
			Press(KeyCode.H);
			AnsweredDialogue.Answer(0);
			for (int i = 0; i < 600 && (sequencer.IsLoading || !cafeLoaded); i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}

			Assert.True(cafeLoaded);
			Assert.False(PauseManager.IsPaused);
		}

		[Fact]
		public void Elevator_OffersTheOtherFloorsAndTakesThePlayerToTheChosenOne()
		{
			Field();
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			Make<QuestExecuter>();
			var manager = new GameObject("Elevators").AddComponent<ElevatorManager>();
			var group = Child<ElevatorGroup>(manager.gameObject, "Group");
			FieldActionElevator Floor(int floor, Vector3 at)
			{
				var elevator = PointObject("Floor" + floor, at);
				elevator.transform.SetParent(group.transform);
				var stop = elevator.AddComponent<FieldActionElevator>();
				SetField(stop, "floorIndex", floor);
				return stop;
			}
			// Three floors in one group at x 0.5, 30 and 60; from floor 1 the dialog offers the
			// other two, and button 1, the second offered, is expected to land the player at x 60.
			Floor(1, new Vector3(0.5f, 0f, 0f));
			Floor(2, new Vector3(30f, 0f, 0f));
			Floor(3, new Vector3(60f, 0f, 0f));
			var player = GameObject.Find("Player");
			EngineHost.Step(10);

			PressAction();
			Assert.True(PauseManager.IsPaused);
			var dialog = SingletonMonoBehaviour<DialogueManager>.Instance.GetLastItemInList();
			Assert.Equal(2, dialog.DialogueElement.ButtonsText.Count);
			AnsweredDialogue.Answer(1);
			EngineHost.Step(60);

			Assert.False(PauseManager.IsPaused);
			Assert.InRange(player.transform.position.x, 59.9f, 60.1f);
			Assert.True(player.GetComponent<PlayerController>().IsEnableControll);
		}

		[Fact]
		public void QuestTriggerZone_StartsTheStoryOfTheTaskItMeets()
		{
			Field();
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			Make<QuestExecuter>();
			Make<GameSaveThread>();
			Make<CafeReputation>();
			var story = ScriptableObject.CreateInstance<SceneList>();
			story.ScenePaths.Add("Assets/BRIMELIN/Scenes/Story/Story0200.unity");
			bool storyLoaded = false;
			EngineHost.RegisterScene("Story0200", scene => storyLoaded = true);
			var task = ScriptableObject.CreateInstance<QuestTask>();
			// The added task at 200 carries the IntoCustomerRoom trigger and the Story0200 scene;
			// tasks at 300 and 400 follow it in the main quest.
			task.progress = 200;
			task.triggerType = QuestTask.TriggrType.IntoCustomerRoom;
			task.scalesFragmentsNo = -1;
			task.scenes = new List<SceneList> { story };
			var quests = SingletonMonoBehaviour<QuestConditionRepository>.Instance;
			quests.QuestMain.list.Add(task);
			foreach (var later in new[] { 300, 400 })
			{
				var next = ScriptableObject.CreateInstance<QuestTask>();
				next.progress = later;
				quests.QuestMain.list.Add(next);
			}
			// The zone is 3 ahead on z with the same trigger type; walking in is expected to load
			// Story0200 and move progress from 101 to 201.
			var zone = PointObject("RoomZone", new Vector3(0f, 0f, 3f));
			SetField(zone.AddComponent<FieldActionQuestTrigger>(), "triggerType", QuestTask.TriggrType.IntoCustomerRoom);
			var sequencer = SingletonMonoBehaviour<SceneSequencer>.Instance;
			EngineHost.Step(10);
			Assert.Equal(101, quests.QuestMainProgress);

			EngineInput.Press(KeyCode.W);
			for (int i = 0; i < 600 && !storyLoaded; i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			EngineInput.Release(KeyCode.W);

			Assert.True(storyLoaded);
			Assert.Equal(201, quests.QuestMainProgress);
		}

		[Fact]
		public void TalkToACharacter_RunsItsConversationAndGivesControlBack()
		{
			Field();
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			BuildConversationStateMachine();
			var npc = PointObject("Npc", new Vector3(0.6f, 0f, 0f));
			// The npc is inactive while its flowchart, Conversation and trigger are added, so they
			// wake together with conversationFlow already set.
			npc.SetActive(false);
			var flowchart = npc.AddComponent<Fungus.Flowchart>();
			// The Main block holds one Line, so the talk lasts at least that line's 0.3 s wait.
			flowchart.AddBlock("Main").AddCommand<Line>();
			npc.AddComponent<Conversation>().conversationFlow = flowchart;
			npc.AddComponent<ConversationTrigger>();
			var talk = npc.AddComponent<FieldActionConversation>();
			npc.SetActive(true);
			var player = GameObject.Find("Player").GetComponent<PlayerController>();
			var events = new List<string>();
			// The callbacks record order; the start one is expected to see InConversation already
			// true, and the finish one to follow it.
			ConversationSequencer.ConversationCallback onStarted = () => events.Add("started " + ConversationSequencer.InConversation);
			ConversationSequencer.ConversationCallback onFinished = () => events.Add("finished");
			ConversationSequencer.OnStarted += onStarted;
			ConversationSequencer.OnFinished += onFinished;
			EngineHost.Step(10);

			PressAction();
			Assert.True(ConversationSequencer.InConversation);
			Assert.False(player.IsEnableControll);
			Assert.True(talk.IsRunning);
			EngineHost.Step(30);
			// The handlers are static events, so they are removed before the asserts rather than
			// left subscribed.
			ConversationSequencer.OnStarted -= onStarted;
			ConversationSequencer.OnFinished -= onFinished;

			Assert.Equal(new[] { "started True", "finished" }, events);
			Assert.False(ConversationSequencer.InConversation);
			Assert.True(player.IsEnableControll);
			Assert.False(talk.IsRunning);
		}

		/// <summary>A bird of the field asleep at night (as its spawner leaves it), with its catch point; the first spawn point's bird starts tamed.</summary>
		static Tamagodori Bird(bool tamed)
		{
			// Two animal spawn points and an empty condition list; the bird takes point 0 when
			// tamed and point 1 otherwise.
			var animalPoints = ScriptableObject.CreateInstance<AnimalSpawnPointList>();
			animalPoints.list = new List<AnimalSpawnPoint> { ScriptableObject.CreateInstance<AnimalSpawnPoint>(), ScriptableObject.CreateInstance<AnimalSpawnPoint>() };
			Make<AnimalConditionRepository>(("animalSpawnPointList", animalPoints), ("animalConditions", new List<AnimalCondition>()));
			// ResetGameTime(1, 22, 0, 0) is the night time the summary's sleeping bird needs.
			SingletonMonoBehaviour<GameTimer>.Instance.ResetGameTime(1, 22, 0, 0);
			var bird = new GameObject("Tamagodori");
			bird.transform.position = new Vector3(0.6f, 0f, 0f);
			bird.AddComponent<UnityEngine.AI.NavMeshAgent>();
			bird.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Tamagodori", new AnimationClip("Idle", 1f, true), new AnimationClip("Move", 1f, true), new AnimationClip("Get", 0.5f));
			var tamagodori = bird.AddComponent<Tamagodori>();
			tamagodori.Spawner = new GameObject("AnimalSpawner").AddComponent<FieldAnimalSpawner>();
			tamagodori.SpawnPoint = animalPoints.list[tamed ? 0 : 1];
			// The catch point keeps its world position when parented, so it sits on the bird 0.6
			// from the player.
			var catchPoint = PointObject("CatchPoint", new Vector3(0.6f, 0f, 0f));
			catchPoint.transform.SetParent(bird.transform);
			catchPoint.AddComponent<FieldActionPointCatch>();
			catchPoint.AddComponent<FieldActionGuide>();
			return tamagodori;
		}

		[Fact]
		public void CatchAWildBird_TamesItAndTheBirdGoesAway()
		{
			Field();
			// JingleImportant is added to the se bundle for this catch.
			Sounds("JingleImportant");
			var tamagodori = Bird(tamed: false);
			var wildPoint = ((AnimalSpawnPointList)GetField(SingletonMonoBehaviour<AnimalConditionRepository>.Instance, "animalSpawnPointList")).list[1];
			var action = tamagodori.GetComponentInChildren<FieldActionPointCatch>();
			EngineHost.Step(10);

			// Catching is expected to run, then within 60 frames destroy the bird, mark point 1's
			// condition tamed and give control back.
			PressAction();
			Assert.True(action.IsRunning);
			EngineHost.Step(60);

			Assert.True(tamagodori == null);
			Assert.True(SingletonMonoBehaviour<AnimalConditionRepository>.Instance.GetCondition(wildPoint).IsTamed);
			Assert.True(GameObject.Find("Player").GetComponent<PlayerController>().IsEnableControll);
		}

		/// <summary>The food stock menu scene as it would hold it: MenuStockFood with the common canvas and the stock list (grid, tabs, scroll bar).</summary>
		static void StockFoodMenu(Scene scene)
		{
			// The root stays inactive until every field is wired, so no component of the page
			// wakes early.
			var page = new GameObject("StockFood");
			page.SetActive(false);
			var menu = page.AddComponent<MenuStockFood>();
			var canvas = Child<MenuCommonCanvasSetter>(page, "CommonCanvas");
			Set(canvas, "menuIcon", Child<Image>(canvas.gameObject, "MenuIcon"));
			Set(canvas, "mainTitle", Child<LocalizedTextSetter>(canvas.gameObject, "MainTitle"));
			Set(canvas, "subTitle", Child<LocalizedTextSetter>(canvas.gameObject, "SubTitle"));
			Set(canvas, "inputUIChanger", Child<ControllerUIChanger>(canvas.gameObject, "Navi"));
			Set(menu, "commonCanvas", canvas);
			var stock = Child<MenuStockFoodList>(page, "StockList");
			// The stock list is deactivated here and left so when the page activates.
			stock.gameObject.SetActive(false);
			var list = Child<MenuItemFoodList>(stock.gameObject, "FoodList");
			Set(list, "parent", Child<RectTransform>(list.gameObject, "Grid"));
			var element = EngineHost.CreatePrefab("FoodElement");
			var itemElement = element.AddComponent<ItemListElement>();
			Set(itemElement, "numText", Child<Text>(element, "Num"));
			Set(itemElement, "image", element.AddComponent<Image>());
			Set(list, "itemElementPrefab", element);
			var scroll = Child<MenuScrollBar>(list.gameObject, "ScrollBar");
			// The loop names are the scroll bar's own field names, each a RectTransform with an
			// Image.
			foreach (var end in new[] { "start", "end", "bar" })
			{
				var arrow = Child<RectTransform>(scroll.gameObject, end);
				arrow.gameObject.AddComponent<Image>();
				Set(scroll, end, arrow);
			}
			Set(list, "scrollbar", scroll);
			Set(list, "cursor", Child<RectTransform>(list.gameObject, "Cursor"));
			Set(list, "cursorBackGround", Child<RectTransform>(list.gameObject, "CursorBack"));
			var window = Child<SupportWindowSetter>(list.gameObject, "Window");
			foreach (var image in new[] { "image", "flavorFlame", "backFlame" })
			{
				Set(window, image, Child<Image>(window.gameObject, image));
			}
			foreach (var text in new[] { "flavorText", "mainText", "subText" })
			{
				Set(window, text, Child<Text>(window.gameObject, text));
			}
			Set(window, "recipeRank", Child<MenuRecipeRankSetter>(window.gameObject, "RecipeRank"));
			var foodRank = Child<MenuFoodRankSetter>(window.gameObject, "FoodRank");
			var points = Child<MenuPointSetter>(foodRank.gameObject, "Points");
			// Ten star images fill pointUIs.
			var stars = new Image[10];
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i] = Child<Image>(points.gameObject, "Star" + i);
			}
			Set(points, "pointUIs", stars);
			Set(points, "parent", points.gameObject.AddComponent<RectTransform>());
			Set(foodRank, "pointSetter", points);
			Set(window, "foodRank", foodRank);
			Set(list, "windowSetter", window);
			var sort = Child<MenuSortText>(list.gameObject, "Sort");
			Set(sort, "sortText", sort.gameObject.AddComponent<Text>());
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.ID });
			Set(list, "sortText", sort);
			Set(stock, "foodList", list);
			// Tabs is a separate root object, activated once its fields are set.
			var tabs = new GameObject("Tabs");
			tabs.SetActive(false);
			var tabIcon = tabs.AddComponent<MenuTabIconFilter>();
			var icon = EngineHost.CreatePrefab("TabIcon");
			icon.AddComponent<Image>();
			Set(tabIcon, "iconPrefab", icon);
			Set(tabIcon, "headerText", Child<Text>(tabs, "Header"));
			var icons = ScriptableObject.CreateInstance<MenuTabIconInfoList>();
			Set(icons, "iconsInfo", new[] { new MenuTabIconInfo { id = "MenuTabIcon_All" } });
			Set(tabIcon, "iconsData", icons);
			tabs.SetActive(true);
			var changer = Child<MenuCategoryChanger>(stock.gameObject, "Category");
			var categories = ScriptableObject.CreateInstance<MenuTabCategoryList>();
			// One category entry, null.
			Set(categories, "categoryFirst", new FoodstuffCategoryFirst[] { null });
			Set(changer, "tabIcon", tabIcon);
			Set(changer, "categoryList", categories);
			Set(stock, "categoryChanger", changer);
			Set(stock, "progressHolder", Child<ProgressRangeHolder>(stock.gameObject, "ThrowRange"));
			Set(menu, "listObj", stock);
			page.SetActive(true);
		}

		/// <summary>The cafe's food stock box as the scene holds it: its mark (first child) for the "!" state UI prefab.</summary>
		static FieldActionStockFood StockBox(string menuPath)
		{
			// The state UI prefab has two sprite children, one frame sprite and nine icons.
			var stateUI = EngineHost.CreatePrefab("CafeStateUI");
			foreach (var part in new[] { "StateFlame", "StateIcon" })
			{
				Child<SpriteRenderer>(stateUI, part);
			}
			var state = stateUI.AddComponent<CafeStateUI>();
			Set(state, "frames", new Sprite[1]);
			Set(state, "icons", new Sprite[9]);
			var box = PointObject("StockBox", new Vector3(0.5f, 0f, 0f));
			// Mark is added before any other child, so it is the box's first child.
			Child<Transform>(box, "Mark");
			var action = box.AddComponent<FieldActionStockFood>();
			box.AddComponent<FieldActionGuide>();
			Set(action, "stateUIPrefab", stateUI);
			Set(action, "stockFoodScenePath", menuPath);
			return action;
		}

		[Fact]
		public void StoreFoodInTheCafeStock_ThroughItsMenuAndBackToTheField()
		{
			var apple = Field();
			// The apple gets a Taste for the menu to read.
			apple.taste = ScriptableObject.CreateInstance<Taste>();
			Make<StockFoodManager>();
			Make<MenuBlurController>();
			const string menuPath = "Assets/BRIMELIN/Scenes/Menu/MenuStockFood.unity";
			EngineHost.RegisterScene(menuPath, StockFoodMenu);
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);
			PressAction();
			EngineHost.Step(40);
			UnityEngine.Object.Destroy(point.gameObject);
			var action = StockBox(menuPath);
			var player = GameObject.Find("Player").GetComponent<PlayerController>();
			EngineHost.Step(10);

			PressAction();
			Assert.True(action.IsRunning);
			// Waits up to 600 frames for the menu scene to appear; by then the apple is expected
			// in stock and the player without control.
			for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType<MenuStockFood>() == null; i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			EngineHost.Step(5);
			Assert.Equal(0, Carried(apple));
			Assert.Equal(1, Array.Find(Inventory.StockFoodstuffList, i => i.ProducedFoodstuff.Foodstuff == apple).Count);
			Assert.False(player.IsEnableControll);
			// Backspace is Cancel: the menu is expected to close, unpause and give control back.
			Press(KeyCode.Backspace);
			EngineHost.Step(10);

			Assert.Null(UnityEngine.Object.FindObjectOfType<MenuStockFood>());
			Assert.False(PauseManager.IsPaused);
			Assert.False(action.IsRunning);
			Assert.True(player.IsEnableControll);
		}

		/// <summary>The gallery scene as it would hold it: MenuGalleryView with the common canvas and the story list.</summary>
		static void GalleryMenu(Scene scene)
		{
			var root = new GameObject("Gallery");
			root.SetActive(false);
			var canvas = Child<MenuCommonCanvasSetter>(root, "CommonCanvas");
			Set(canvas, "menuIcon", Child<Image>(canvas.gameObject, "MenuIcon"));
			Set(canvas, "mainTitle", Child<LocalizedTextSetter>(canvas.gameObject, "MainTitle"));
			Set(canvas, "subTitle", Child<LocalizedTextSetter>(canvas.gameObject, "SubTitle"));
			var changer = Child<ControllerUIChanger>(canvas.gameObject, "Navi");
			// The controller UI changer gets empty button, text and key arrays.
			Set(changer, "buttonImage", new Image[0]);
			Set(changer, "buttonText", new Text[0]);
			Set(changer, "uiKeyInfo", new MenuControllerKey[0]);
			Set(canvas, "inputUIChanger", changer);
			var item = EngineHost.CreatePrefab("StoryItem");
			item.AddComponent<RectTransform>();
			var element = item.AddComponent<MenuItemElement>();
			Set(element, "nameText", Child<Text>(item, "Name"));
			Set(element, "image", Child<Image>(item, "Image"));
			var stories = Child<MenuStoryListController>(root, "Stories");
			Set(stories, "storyName", Child<Text>(stories.gameObject, "StoryName"));
			Set(stories, "storyText", Child<Text>(stories.gameObject, "StoryText"));
			var sort = Child<MenuSortText>(stories.gameObject, "Sort");
			Set(sort, "sortText", Child<Text>(sort.gameObject, "SortText"));
			Set(sort, "sortOrder", new[] { MenuSortText.SortType.New, MenuSortText.SortType.Old });
			Set(stories, "sortText", sort);
			Set(stories, "screenShot", Child<Image>(stories.gameObject, "Shot"));
			var scroll = Child<MenuScrollBar>(stories.gameObject, "ScrollBar");
			foreach (var end in new[] { "start", "end", "bar" })
			{
				var arrow = Child<RectTransform>(scroll.gameObject, end);
				arrow.gameObject.AddComponent<Image>();
				Set(scroll, end, arrow);
			}
			Set(stories, "scrollBar", scroll);
			Set(stories, "itemPrefab", item);
			Set(stories, "itemParent", Child<RectTransform>(stories.gameObject, "Items"));
			Set(stories, "cursor", Child<RectTransform>(stories.gameObject, "Cursor"));
			var view = root.AddComponent<MenuGalleryView>();
			Set(view, "storyController", stories);
			Set(view, "canvasSetter", canvas);
			root.SetActive(true);
		}

		[Fact]
		public void Gallery_OpensTheStoryAlbumAndGivesControlBackWhenClosed()
		{
			Field();
			Make<MenuBlurController>();
			Make<GallerySceneManager>();
			const string galleryPath = "Assets/BRIMELIN/Scenes/UI/Gallery.unity";
			EngineHost.RegisterScene(galleryPath, GalleryMenu);
			// The first main task's name is Meet, and a sprite is registered under the same name
			// in lower case in menusprites/story.
			SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMain.list[0].localizedName.TextID = "Meet";
			AssetBundle.Register(AssetBundleEntity.GetPath("menusprites/story/meet"), Utility.GetAssetBundleAssetPath("menusprites/story/meet", "png"), Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero));
			var album = PointObject("Album", new Vector3(0.5f, 0f, 0f));
			var action = album.AddComponent<FieldActionGallery>();
			album.AddComponent<FieldActionGuide>();
			Set(action, "galleryScenePath", galleryPath);
			var player = GameObject.Find("Player").GetComponent<PlayerController>();
			EngineHost.Step(10);

			PressAction();
			Assert.True(action.IsRunning);
			// Waits up to 600 frames for the gallery scene; it is then expected open, paused and
			// without player control until Backspace closes it.
			for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType<MenuGalleryView>() == null; i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(1);
			}
			EngineHost.Step(5);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<MenuGalleryView>());
			Assert.True(PauseManager.IsPaused);
			Assert.False(player.IsEnableControll);
			Press(KeyCode.Backspace);
			EngineHost.Step(10);

			Assert.Null(UnityEngine.Object.FindObjectOfType<MenuGalleryView>());
			Assert.False(PauseManager.IsPaused);
			Assert.False(action.IsRunning);
			Assert.True(player.IsEnableControll);
		}

		/// <summary>A fishing point of the field as the scene holds it: the pond's spawner, its placing parameters, the float, fish and effect prefabs.</summary>
		static FieldActionFishing FishingPoint(int chanceRate)
		{
			// chanceRate is passed through: the strike test uses 100, the no-bite test 0.
			Make<FishActionParam>();
			var pond = PointObject("FishingPoint", new Vector3(0.5f, 0f, 0f));
			// The pond's spawner reads the static spawnPoint, so Field must run first.
			SetField(pond.AddComponent<FoodstuffSpawner>(), "spawnPoint", spawnPoint);
			var param = pond.AddComponent<FishingPointParam>();
			Set(param, "floatPosition", new Vector3(0f, 0f, 1f));
			Set(param, "chanceGameMinutes", 1);
			Set(param, "chanceRate", chanceRate);
			var fishing = pond.AddComponent<FieldActionFishing>();
			pond.AddComponent<FieldActionGuide>();
			var floatPrefab = EngineHost.CreatePrefab("FishingFloat");
			// Idle is the default float state; the strike test waits for Pulling.
			var floatController = new RuntimeAnimatorController("Float", new AnimationClip("Idle", 1f, true), new AnimationClip("Poke", 0.5f), new AnimationClip("Pulling", 1f));
			floatController.SetDefaultState("Idle");
			floatPrefab.AddComponent<Animator>().runtimeAnimatorController = floatController;
			Set(fishing, "fishingFloatPrefab", floatPrefab);
			Set(fishing, "fishModelPrefab", EngineHost.CreatePrefab("FishModel"));
			foreach (var effect in new[] { "startEffectPrefab", "idleEffectPrefab", "raiseEffectPrefab" })
			{
				Set(fishing, effect, EngineHost.CreatePrefab(effect));
			}
			// The creator's dialog prefab carries AnsweredDialogue, so the fishing dialog can be
			// answered in the tests.
			Set(fishing, "dialoguePrefab", GetField(SingletonMonoBehaviour<DialogueCreator>.Instance, "dialoguePrefab"));
			var emotion = ScriptableObject.CreateInstance<EmotionEffect>();
			emotion.prefab = EngineHost.CreatePrefab("Surprise");
			Set(fishing, "emotionData", emotion);
			return fishing;
		}

		[Fact]
		public void Fishing_StrikeWhileTheFloatIsPulledLandsAFish()
		{
			var fish = Field(fixedNum: 1);
			var fishing = FishingPoint(100);
			var pond = fishing.gameObject;
			var player = GameObject.Find("Player").GetComponent<PlayerController>();
			EngineHost.Step(10);

			PressAction();
			Assert.True(fishing.IsRunning);
			var floatAnimator = pond.transform.Find("FishingFloat(Clone)").GetComponent<Animator>();
			// Waits up to 3000 frames for the float's Pulling state, then strikes with Action.
			for (int i = 0; i < 3000 && !floatAnimator.GetCurrentAnimatorStateInfo(0).IsName("Pulling"); i++)
			{
				EngineHost.Step();
			}
			Assert.True(floatAnimator.GetCurrentAnimatorStateInfo(0).IsName("Pulling"));
			Assert.False(player.IsEnableControll);
			PressAction();
			EngineHost.Step(60);
			AnsweredDialogue.Answer(0);
			EngineHost.Step(5);

			// After the dialog is answered the fish is expected carried and recorded in
			// FishActionParam.
			Assert.Equal(1, Carried(fish));
			Assert.Same(fish, SingletonMonoBehaviour<FishActionParam>.Instance.fishFoodStuff.Foodstuff);
			Assert.False(fishing.IsRunning);
			Assert.True(player.IsEnableControll);
		}

		/// <summary>Stands for the prefab's inspector wiring: the hide animation's end closes the farm's info dialog.</summary>
		sealed class PlantInfoHideWiring : MonoBehaviour
		{
			/// <summary>
			/// Hooks HideComplete to the popup's OnHideComplete; both components are added to the
			/// prefab before this one.
			/// </summary>
			void Awake()
			{
				this.GetComponent<GUIAnimationController>().HideComplete.AddListener(this.GetComponent<DialoguePopupPlantInfo>().OnHideComplete);
			}
		}

		/// <summary>The farm's info dialog as its prefab holds it: header, gauge, three buttons (harvest, manure, cancel), cursor, hide animation.</summary>
		static GameObject PlantInfoDialogPrefab()
		{
			var prefab = EngineHost.CreatePrefab("DialogPlantInfo");
			prefab.AddComponent<GUIAnimationController>();
			var popup = prefab.AddComponent<DialoguePopupPlantInfo>();
			prefab.AddComponent<PlantInfoHideWiring>();
			var keys = ScriptableObject.CreateInstance<MenuControllerKey>();
			keys.keys = new ControllerUIData.Key[0];
			keys.textIds = new string[0];
			Set(popup, "uiKeyInfo", keys);
			var gauge = Child<HealthGauge>(prefab, "Gauge");
			Set(gauge, "gaugeUI", Child<Image>(gauge.gameObject, "Fill"));
			Set(gauge, "secondGugeUI", Child<Image>(gauge.gameObject, "SecondFill"));
			Set(popup, "gauge", gauge);
			Set(popup, "cursor", Child<RectTransform>(prefab, "Cursor"));
			Set(popup, "headerText", Child<Text>(prefab, "Header"));
			Set(popup, "iconImage", Child<Image>(prefab, "Icon"));
			Set(popup, "plantIcons", new Sprite[2]);
			// Three buttons in the order the summary names: harvest, manure, cancel.
			var buttons = new ColorButton[3];
			for (int i = 0; i < buttons.Length; i++)
			{
				var button = Child<RectTransform>(prefab, "Button" + i).gameObject;
				button.AddComponent<Image>();
				buttons[i] = button.AddComponent<ColorButton>();
			}
			Set(popup, "buttons", buttons);
			return prefab;
		}

		[Fact]
		public void UseManureOnAPlant_SpendsOneAndShortensTheGrowthByADay()
		{
			Field();
			SetField(SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance, "harvestablePickupCount", 1);
			var dialogs = SingletonMonoBehaviour<DialogueManager>.Instance;
			// The manager gets a navi frame and the creator's dialog prefab as its manure box, so
			// that confirm can be answered with AnsweredDialogue.
			var navi = Child<NaviFlameUI>(dialogs.gameObject, "Navi");
			Set(navi, "buttonImage", new Image[0]);
			Set(navi, "buttonText", new Text[0]);
			Set(dialogs, "naviFlame", navi);
			Set(dialogs, "useDragonManureDialogBox", GetField(SingletonMonoBehaviour<DialogueCreator>.Instance, "dialoguePrefab"));
			Make<MenuBlurController>();
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);
			PressAction();
			EngineHost.Step(40);
			UnityEngine.Object.Destroy(point.gameObject);
			var farm = PointObject("Farm", new Vector3(0.5f, 0f, 0f));
			farm.AddComponent<PlantSpawner>();
			var plant = farm.AddComponent<FieldActionPlant>();
			SetField(plant, "infoDialoguePrefab", PlantInfoDialogPrefab());
			EngineHost.Step(10);
			// At ResetGameTime(2, 9, 0, 0) the crop has some growth to measure.
			SingletonMonoBehaviour<GameTimer>.Instance.ResetGameTime(2, 9, 0, 0);
			EngineHost.Step(2);
			var crops = SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance.Find(PlantType.Crops);
			float grown = crops.ProduceElapsedMinutes();
			Inventory.DragonManure.Count = 1;

			// Action opens the plant dialog, Return presses Decide, and button 0 confirms the
			// manure.
			PressAction();
			EngineHost.Step(2);
			Press(KeyCode.Return);
			AnsweredDialogue.Answer(0);
			EngineHost.Step(2);
			// Elapsed minutes are expected to grow by 24 * 60 = 1440, one day, to precision 0, the
			// nearest whole minute.
			Assert.Equal(grown + 24 * 60, crops.ProduceElapsedMinutes(), 0);
			EngineHost.Step(70);
			// Backspace closes the dialog; then no dialog, no pause and no running action are
			// expected.
			Press(KeyCode.Backspace);
			EngineHost.Step(30);

			Assert.Equal(0, Inventory.DragonManure.Count);
			Assert.Equal(0, dialogs.GetCurrentDialogueCount());
			Assert.False(PauseManager.IsPaused);
			Assert.False(plant.IsRunning);
		}

		// ---- the rules they rest on ----
		[Fact]
		public void StockBoxMark_ShowsWhenTheSceneStartsWithTheQuestFoodCarriedButNotStocked()
		{
			var apple = Field();
			Sounds("TutorialArrow");
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			Make<QuestExecuter>();
			Make<GameSaveThread>();
			var task = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTask;
			// The current main task asks for one apple.
			task.food = apple;
			task.foodNum = 1;
			var sequencer = SingletonMonoBehaviour<SceneSequencer>.Instance;
			sequencer.AddDontDestroyScene(SceneManager.GetActiveScene().name);
			var cafe = ScriptableObject.CreateInstance<SceneList>();
			cafe.ScenePaths.Add("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity");
			sequencer.cafeDailyScene = cafe;
			FieldActionStockFood box = null;
			EngineHost.RegisterScene("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity", scene => box = StockBox("Assets/BRIMELIN/Scenes/Menu/MenuStockFood.unity"));
			// Loads the cafe, waits for a new box and the end of loading, gives 60 frames, then
			// reports whether the box's state UI, inactive included, is shown.
			bool Mark()
			{
				box = null;
				sequencer.StartChangeScene(cafe);
				for (int i = 0; i < 600 && (box == null || sequencer.IsLoading); i++)
				{
					EngineHost.Step();
					System.Threading.Thread.Sleep(1);
				}
				EngineHost.Step(60);
				return box.GetComponentInChildren<CafeStateUI>(true).gameObject.activeSelf;
			}

			Assert.False(Mark());
			// At x -0.3 the point is nearer the player than a box at 0.5.
			var point = FoodstuffPoint(spawnPoint, new Vector3(-0.3f, 0f, 0f));
			EngineHost.Step(10);
			PressAction();
			EngineHost.Step(40);
			Assert.Equal(1, Carried(apple));
			// The apple is carried but not stocked, so the mark is now expected to show.
			Assert.True(Mark());
		}

		[Fact]
		public void Fishing_StrikingWithoutABiteOrJumpingOffLandsNothing()
		{
			var fish = Field(fixedNum: 1);
			// chanceRate 0, so no bite comes in the 120 frames each pass waits.
			var fishing = FishingPoint(0);
			var player = GameObject.Find("Player").GetComponent<PlayerController>();
			EngineHost.Step(10);

			// Action strikes with nothing and Space jumps off; each pass expects fishing to end
			// with nothing carried and no dialog.
			foreach (var key in new[] { KeyCode.E, KeyCode.Space })
			{
				PressAction();
				EngineHost.Step(120);
				Assert.True(fishing.IsRunning);
				Assert.False(player.IsEnableControll);
				Press(key);
				EngineHost.Step(60);

				Assert.False(fishing.IsRunning);
				Assert.True(player.IsEnableControll);
				Assert.Equal(0, Carried(fish));
				Assert.Equal(0, SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount());
			}
		}

		[Fact]
		public void CatchPoint_OfABirdAlreadyTamedIsRemoved()
		{
			Field();
			// The bird uses point 0; its catch point is expected gone within ten frames, leaving
			// the manager no action while the bird stays.
			var tamagodori = Bird(tamed: true);
			EngineHost.Step(10);

			Assert.Null(tamagodori.GetComponentInChildren<FieldActionPointCatch>());
			Assert.Null(GameObject.Find("FieldActionPoints").GetComponent<FieldActionManager>().GetConnectedFieldAction());
			Assert.NotNull(tamagodori);
		}


		[Fact]
		public void PickUpDragonManure_WhenFull_ShowsTheLimitDialogInstead()
		{
			Field();
			var point = ManurePoint(2);
			// Full inventory: the press is expected to show one dialog instead of picking up,
			// leaving the spawn count at 2.
			Inventory.DragonManure.Count = Inventory.ItemDragonManureMax;

			PressAction();
			Assert.Equal(1, SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount());
			Assert.True(PauseManager.IsPaused);
			AnsweredDialogue.Answer(0);
			EngineHost.Step(40);

			Assert.False(PauseManager.IsPaused);
			Assert.False(point.IsRunning);
			Assert.Equal(Inventory.ItemDragonManureMax, Inventory.DragonManure.Count);
			Assert.Equal(2, SingletonMonoBehaviour<ItemConditionRepository>.Instance.GetDragonManureSpawnCondition().Count);
		}

		[Fact]
		public void Manager_ChoosesTheHighestPriorityThenTheNearest()
		{
			Field();
			FieldAction Action(string name, float distance, int priority)
			{
				var action = PointObject(name, new Vector3(distance, 0f, 0f)).AddComponent<FieldAction>();
				action.Priority = priority;
				return action;
			}
			// Disabled is nearest at 0.1 with priority 5 but cannot be chosen; priority 2 beats
			// Low's 1 though Low is nearer, and of Near at 0.6 and Far at 0.9 the nearer wins.
			var low = Action("Low", 0.2f, 1);
			var far = Action("Far", 0.9f, 2);
			var near = Action("Near", 0.6f, 2);
			var disabled = Action("Disabled", 0.1f, 5);
			disabled.IsLocalEnable = false;
			EngineHost.Step(10);

			var manager = GameObject.Find("FieldActionPoints").GetComponent<FieldActionManager>();
			Assert.Same(near, manager.GetConnectedFieldAction());
			// Only the chosen action is expected to be IsActive.
			Assert.True(near.IsActive);
			Assert.False(far.IsActive || low.IsActive || disabled.IsActive);
		}

		[Fact]
		public void Action_IsRefusedWhileThePlayerIsNotGrounded()
		{
			// No ground box: the player stays in the air, and Action is expected to start nothing.
			var apple = Field(ground: false);
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);

			PressAction();
			EngineHost.Step(40);

			Assert.False(GameObject.Find("Player").GetComponent<CharacterMovement>().IsGrounded);
			Assert.False(point.IsRunning);
			Assert.Equal(0, Carried(apple));
		}

		[Fact]
		public void EmptiedPoint_RefillsOnlyAfterItsRespawnHours()
		{
			// After the one pickup the point is expected empty and disabled.
			var apple = Field(fixedNum: 1, respawnHour: 24);
			var point = FoodstuffPoint(spawnPoint, new Vector3(0.5f, 0f, 0f));
			EngineHost.Step(10);
			var spawner = point.GetComponent<FoodstuffSpawner>();
			var timer = SingletonMonoBehaviour<GameTimer>.Instance;

			PressAction();
			EngineHost.Step(40);
			Assert.Equal(1, Carried(apple));
			Assert.True(spawner.IsEmptyFoodstuffs());
			Assert.False(point.IsLocalEnable);

			// At ResetGameTime(1, 8, 0, 0) it is still expected empty; at (1, 9, 30, 0) it is
			// refilled and enabled again.
			timer.ResetGameTime(1, 8, 0, 0);
			EngineHost.Step(2);
			Assert.True(spawner.IsEmptyFoodstuffs());

			timer.ResetGameTime(1, 9, 30, 0);
			EngineHost.Step(2);
			Assert.False(spawner.IsEmptyFoodstuffs());
			Assert.True(point.IsLocalEnable);
		}
	}
}
