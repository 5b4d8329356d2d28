/*
 * Tests the dragon's status, its companion AI, feeding, growth, riding and field actions by
 * building small scenes in code and stepping the engine frame by frame. Each test first builds its
 * scene, either the bare status singletons through BabyDragon or the full field through
 * FieldWithDragon, which spawns a dragon from prefabs that DragonPrefab and its variants assemble.
 * FieldWithDragon must run before the AI state machine is built, because the machine is attached
 * to the dragon that the switcher spawns. DragonStatus and GameTimer are singletons shared by the
 * whole scene, so each test resets health itself before it measures any change. Game time is moved
 * only through At, and every other frame comes from EngineHost.Step.
 */
using System;
using System.Collections.Generic;
using BRIMELIN;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The dragon: its status kept by DragonStatus.Update over game time, its feeding and growth,
	/// on the common singletons the field scene holds (built in FieldActionTests).
	/// </summary>
	public class DragonTests : EngineTest
	{
		/// <summary>
		/// The scene's single DragonStatus, read through the singleton base on every call so that
		/// it always reflects the current scene.
		/// </summary>
		static DragonStatus Status { get { return SingletonMonoBehaviour<DragonStatus>.Instance; } }

		/// <summary>
		/// The scene's game clock; At uses it to jump straight to a given day and hour.
		/// </summary>
		static GameTimer Timer { get { return SingletonMonoBehaviour<GameTimer>.Instance; } }

		/// <summary>The common scene with the baby dragon selected and rested, as SwitchDoragons leaves it.</summary>
		static void BabyDragon()
		{
			// An empty spawn-point array gives the common scene with no foodstuff in it.
			FieldActionTests.Core(new FoodstuffSpawnPoint[0]);
			// Two frames let the singletons finish starting up before the dragon is selected.
			EngineHost.Step(2);
			// Index 0 is the baby slot, matching the first entry of the prefab array used in
			// FieldWithDragon.
			Status.SelectDragon = 0;
			// The status tests count from this full value; for the baby dragon it is 50.
			Status.ResetHealth();
		}

		/// <summary>Stands for the dragon's controller asset: while IsEvent the event slot ClipIndex plays, else locomotion.</summary>
		sealed class DragonTransitions : StateMachineBehaviour
		{
			/// <summary>
			/// Runs on each update of a state and forces the animator's layer 0 onto the state
			/// chosen by the IsEvent and ClipIndex parameters.
			/// </summary>
			public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				// For example, IsEvent true with ClipIndex 1 gives "EventBaseClip1"; IsEvent false
				// always gives the looping "Grounded" state.
				string target = animator.GetBool("IsEvent") ? "EventBaseClip" + animator.GetInteger("ClipIndex") : "Grounded";
				// The IsName check means Play is called only when the state changes, so an event
				// clip is not restarted from time 0 on every frame.
				if (layerIndex == 0 && !stateInfo.IsName(target))
				{
					animator.Play(target, 0, 0f);
				}
			}
		}

		/// <summary>The prefab of the baby dragon as its asset holds it: AI with its state machine, movement, navigation, event animations.</summary>
		static GameObject DragonPrefab(string name, DragonStatus.DragonPhase phase, params string[] eventClips)
		{
			// Builds the dragon as a prefab, so SwitchDoragons later spawns it as a clone named
			// name + "(Clone)", which some tests look up by that name.
			var dragon = EngineHost.CreatePrefab(name);
			// The "Dragon" tag is checked again after a ride ends, because riding switches the tag
			// to "Player".
			dragon.tag = "Dragon";
			dragon.AddComponent<Rigidbody>();
			var capsule = dragon.AddComponent<CapsuleCollider>();
			// With a centre 1 unit up and a radius of 0.3, the capsule keeps the body above the
			// ground plane.
			capsule.center = new Vector3(0f, 1f, 0f);
			capsule.radius = 0.3f;
			var animator = dragon.AddComponent<Animator>();
			// One looping locomotion clip and two event slots: DragonTransitions can only reach
			// EventBaseClip0 and EventBaseClip1, so ClipIndex must stay 0 or 1.
			var controller = new RuntimeAnimatorController("Dragon01", new AnimationClip("Grounded", 1f, true), new AnimationClip("EventBaseClip0", 1f), new AnimationClip("EventBaseClip1", 1f));
			controller.SetDefaultState("Grounded");
			// A null state attaches the transition behaviour at controller level, so it runs
			// whatever state is playing.
			controller.AddStateBehaviour(null, new DragonTransitions());
			animator.runtimeAnimatorController = controller;
			// The clip names join the prefab name and the suffix, for example "Dragon01@Eat". Idle
			// loops over 1 second and each event clip lasts 0.5 seconds.
			var clips = new List<AnimationClip> { new AnimationClip(name + "@Idle", 1f, true) };
			foreach (var clip in eventClips)
			{
				clips.Add(new AnimationClip(name + clip, 0.5f));
			}
			var list = ScriptableObject.CreateInstance<AnimationList>();
			list.baseAnimations = clips.ToArray();
			// The animation list is set through a private field, which is the same way the asset
			// would supply it.
			FieldActionTests.SetField(dragon.AddComponent<EventSceneAnimationChanger>(), "animationList", list);
			dragon.AddComponent<AudioSource>();
			dragon.AddComponent<UnityEngine.AI.NavMeshAgent>();
			// Empty child transforms for the bones the head look, the IK and the rider attachment
			// look up by name; riding parents the player to Chara_AttachBone.
			foreach (var bone in new[] { "Jaw", "Head", "Chara_AttachBone" })
			{
				FieldActionTests.Child<Transform>(dragon, bone);
			}
			FieldActionTests.Child<RootMotion.FinalIK.LookAtIK>(dragon, "LookAt");
			dragon.AddComponent<RootMotion.FinalIK.GrounderQuadruped>();
			dragon.AddComponent<DragonFinalIKLookAt>();
			dragon.AddComponent<PlayMakerFSM>();
			dragon.AddComponent<DragonCharacterMovement>();
			var ai = dragon.AddComponent<DragonAIController>();
			FieldActionTests.SetField(ai, "phase", phase);
			// One emotion effect per value of EmotionEffectType below Num, each named after its
			// value. The Joy effect's prefab is therefore "EmotionJoy", and it is found as
			// "EmotionJoy(Clone)" after the dragon is called.
			var effects = new EmotionEffect[(int)DragonAIController.EmotionEffectType.Num];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = ScriptableObject.CreateInstance<EmotionEffect>();
				effects[i].name = ((DragonAIController.EmotionEffectType)i).ToString();
				effects[i].prefab = EngineHost.CreatePrefab("Emotion" + effects[i].name);
			}
			FieldActionTests.SetField(ai, "emotionEffects", effects);
			return dragon;
		}

		/// <summary>Stands for the asset's bool test run every frame: sends the event while the FSM variable is true.</summary>
		sealed class WhenTrue : HutongGames.PlayMaker.FsmStateAction
		{
			/// <summary>
			/// The name of the FSM bool read on every update.
			/// </summary>
			readonly string variable;
			/// <summary>
			/// The event sent to the FSM for as long as the bool stays true.
			/// </summary>
			readonly string eventName;

			public WhenTrue(string variable, string eventName)
			{
				this.variable = variable;
				this.eventName = eventName;
			}

			/// <summary>
			/// Checked on every frame the owning state is active, so the event fires as soon as the
			/// bool turns true, with no wait for the state to finish.
			/// </summary>
			public override void OnUpdate()
			{
				// GetFsmBool looks the variable up by name on each call, so the dragon's code can
				// set isBedTime at any time.
				if (this.Fsm.Variables.GetFsmBool(this.variable).Value)
				{
					this.Fsm.Event(this.eventName);
				}
			}
		}

		/// <summary>
		/// The state names the dragon's AI sends and expects, one FSM state each; names the AI uses
		/// that are missing from this list would have nowhere to go.
		/// </summary>
		static readonly string[] AiStates =
		{
			"FollowPlayer", "ShortBreak", "Call", "Rest", "FoolAround", "CheckMoveInterestedObject", "MoveInterestedObject",
			"SniffInterestedObject", "FieldObjectAttack", "FieldObjectSearch", "FieldObjectBite", "FindDragonAutoAction",
			"FindDragonAutoAttackAction", "FindDragonAutoSearchAction", "FindDragonBiteAction", "GotoBed", "Sleep",
			"TiredAction", "DoubtAction", "StruggleAction", "EmotionActionJoy", "EmotionActionAngry", "EmotionActionSad",
		};

		/// <summary>
		/// The companion AI's state machine as its asset would hold it: it idles until an order or a call; every state ends back in FollowPlayer,
		/// which hands over to the search for a field action, or at bed time goes to bed, sleeps, and is back in the morning;
		/// the interest check leads to the object or back.
		/// </summary>
		static void BuildAiStateMachine(HutongGames.PlayMaker.Fsm fsm)
		{
			// Only FollowPlayer carries the bed-time check, so bed time is noticed only once the
			// dragon has gone back to following.
			foreach (var state in AiStates)
			{
				if (state == "FollowPlayer")
				{
					fsm.AddState(state, new WhenTrue("isBedTime", "BedTime"));
				}
				else
				{
					fsm.AddState(state);
				}
				// For example, "Rest" ends on "RestFinished" and goes to FollowPlayer.
				fsm.AddTransition(state, state + "Finished", "FollowPlayer");
			}
			fsm.AddTransition("FollowPlayer", "FollowPlayerFinished", "FindDragonAutoAction");
			// The check either finds an object and goes to it, or finds none and goes back to
			// following.
			fsm.AddTransition("CheckMoveInterestedObject", "FindMoveInterestedObject", "MoveInterestedObject");
			fsm.AddTransition("CheckMoveInterestedObject", "NotFindMoveInterestedObject", "FollowPlayer");
			fsm.AddTransition("MoveInterestedObject", "MoveInterestedObjectFinished", "SniffInterestedObject");
			fsm.AddTransition("FollowPlayer", "BedTime", "GotoBed");
			// GotoBed leaves only on IsInBed, so the dragon keeps walking to bedPosition until it
			// arrives; the bed test relies on this.
			fsm.AddTransition("GotoBed", "IsInBed", "Sleep");
			fsm.AddTransition("Sleep", "IsGetup", "FollowPlayer");
			// Idle has no transitions of its own, so the AI stays in it until an order, a call or
			// a test sets a state.
			fsm.AddState("Idle");
			fsm.StartState = "Idle";
		}

		/// <summary>The field with the player (calling the dragon with the whistle) and the baby dragon spawned by SwitchDoragons.</summary>
		static DragonAIController FieldWithDragon(Vector3 dragonAt, GameObject firstDragon = null)
		{
			// FieldActionTests.Field adds the player and the field singletons to the loaded scene,
			// and the rest of this method relies on them.
			EngineHost.LoadScene("Field");
			FieldActionTests.Field();
			var player = GameObject.Find("Player");
			player.AddComponent<DragonCallController>();
			var switcher = new GameObject("Dragons");
			// The switcher stays inactive while its private fields are set, because it reads them
			// once it is activated at the end.
			switcher.SetActive(false);
			var switchDragons = switcher.AddComponent<SwitchDoragons>();
			// There are five slots, one for each phase slot of the status, and only the first two
			// are filled. SelectDragon 0 spawns firstDragon (the baby by default) and 1 spawns the
			// boy.
			FieldActionTests.SetField(switchDragons, "dragonPrefabs", new[]
			{
				firstDragon ?? DragonPrefab("Dragon01", DragonStatus.DragonPhase.Baby, "@Friendship01", "@Friendship02", "@Eat"),
				DragonPrefab("Dragon02", DragonStatus.DragonPhase.Boy, "@Friendship01", "@Friendship02", "@Eat"),
				null, null, null,
			});
			FieldActionTests.SetField(switchDragons, "player", player.GetComponent<PlayerController>());
			// Every slot spawns at the same point, so a later swap of phase keeps to the test's
			// placement.
			FieldActionTests.SetField(switchDragons, "generatePosition", new[] { dragonAt, dragonAt, dragonAt, dragonAt, dragonAt });
			var rig = new GameObject("FreeLookCameraRig");
			// The camera rig is given to the switcher, which hands it to the spawned dragon.
			rig.AddComponent<UnityStandardAssets.Cameras.ProtectCameraFromWallClip>();
			FieldActionTests.SetField(switchDragons, "cam", rig.AddComponent<UnityStandardAssets.Cameras.FreeLookCam>());
			// These player components are looked up by the riding and calling code.
			player.AddComponent<NavMeshMoveInvalidator>();
			FieldActionTests.Child<RaldaVo.LocalShaderScript>(player, "Boy_Field");
			switcher.SetActive(true);
			new GameObject("TransitionFadeScreen").AddComponent<TransitionFadeScreen>();
			// Registers 36 short silent clips, 9 motions times 4 phases, so that sound lookups in
			// the audio bundle find an asset. Each clip is 4410 samples at 44100 Hz, which is 0.1
			// second.
			foreach (var clip in DragonSounds())
			{
				AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", clip, "wav"), AudioClip.Create(clip, 4410, 1, 44100, false));
			}
			// One frame spawns the dragon, and only then is its PlayMakerFSM there to be filled
			// with states.
			EngineHost.Step(1);
			BuildAiStateMachine(Status.GetCurrentDragon().GetComponent<PlayMakerFSM>().Fsm);
			// Ten more frames let the AI start up in Idle before the test acts.
			EngineHost.Step(10);
			return Status.GetCurrentDragonAIController();
		}

		/// <summary>The dragon motion sounds of the "audios/se" bundle, by motion and phase.</summary>
		static IEnumerable<string> DragonSounds()
		{
			// The motion names are taken as they stand, including the lower-case "Dragonsad".
			foreach (var motion in new[] { "DragonSleep", "DragonWakeUp", "DragonEat", "DragonHit", "DragonSmash", "DragonCry", "DragonJoy", "DragonAngry", "Dragonsad" })
			{
				foreach (var phase in new[] { "Baby", "Boy", "Young", "Adult" })
				{
					// For example, "DragonEat" with "Boy" gives "DragonEatBoy".
					yield return motion + phase;
				}
			}
		}

		/// <summary>Moves the game clock to the given day and time and lets a frame run.</summary>
		static void At(int days, int hours, int minutes = 0)
		{
			// Seconds are always set to 0, so a time of 12:01 is one minute past a full hour.
			Timer.ResetGameTime(days, hours, minutes, 0);
			// One frame lets DragonStatus.Update notice the new time.
			EngineHost.Step(1);
		}

		[Fact]
		public void DailyStatus_HealthFallsEveryThreeHoursUntilTired_AndTheMorningRestoresIt()
		{
			BabyDragon();
			// The baby dragon's full health is 50.
			Assert.Equal(50, Status.GetHealth());

			// By 11:00 no three-hour tick has applied yet.
			At(0, 11);
			Assert.Equal(50, Status.GetHealth());
			At(0, 12, 1);
			// The first tick, at noon, takes 10.
			Assert.Equal(40, Status.GetHealth());
			// Five more ticks follow: 15:02, 18:02, 21:02, then day 1 at 00:02 and 03:02. For
			// hours 27, 27 / 24 is day 1 and 27 % 24 is hour 3.
			for (int hours = 15; hours <= 27; hours += 3)
			{
				At(hours / 24, hours % 24, 2);
			}
			// From 40, five more ticks end at 0 and not below, and a health of 0 counts as tired.
			Assert.Equal(0, Status.GetHealth());
			Assert.True(Status.IsTired);

			// At one minute before six the dragon is still tired.
			At(1, 5, 59);
			Assert.True(Status.IsTired);
			// At 6:00 the morning reset clears tiredness and fills health back to 50.
			At(1, 6, 0);
			Assert.False(Status.IsTired);
			Assert.Equal(50, Status.GetHealth());
		}

		[Fact]
		public void CallDragon_NearMakesFriendsAndRaisesHealthAndMood()
		{
			// At 0.6 units the dragon is near enough for the call to count as close.
			var dragon = FieldWithDragon(new Vector3(0.6f, 0f, 0f));
			Assert.NotNull(dragon);
			Status.ResetHealth();
			// 50 - 20 leaves 30, so a gain is not hidden by the maximum.
			Status.DecHealth(20);
			// A sad mood before the call shows that the call brings the mood back to Normal.
			Status.Emotion = DragonStatus.EmotionType.Sad;
			int health = Status.GetHealth();

			// Q is the whistle key handled by DragonCallController on the player.
			FieldActionTests.Press(KeyCode.Q);
			EngineHost.Step(60);

			// A close call adds 2 health, for example from 30 to 32.
			Assert.Equal(health + 2, Status.GetHealth());
			Assert.NotNull(GameObject.Find("EmotionJoy(Clone)"));
			Assert.Equal(DragonStatus.EmotionType.Normal, Status.Emotion);
			Assert.True(Status.IsCommunicated);
			// Control is back for both the dragon and the player once the call's reaction has
			// finished within the 60 frames.
			Assert.True(dragon.IsEnableControll);
			Assert.True(GameObject.Find("Player").GetComponent<PlayerController>().IsEnableControll);
		}

		[Fact]
		public void CallDragon_FromFarMakesItComeToThePlayer()
		{
			// At 6 units the dragon is outside the near range, so the call makes it walk over.
			var dragon = FieldWithDragon(new Vector3(6f, 0f, 0f));
			Status.ResetHealth();
			var fsm = dragon.GetComponent<PlayMakerFSM>();
			var player = GameObject.Find("Player");
			EngineHost.Step(60);
			// The 60 frames in Idle show that the dragon does not move before it is called.
			Assert.True(Vector3.Distance(dragon.transform.position, player.transform.position) > 5f);

			FieldActionTests.Press(KeyCode.Q);
			// The call takes the AI from Idle to FollowPlayer at once, within the same frame as
			// the key press.
			Assert.Equal("FollowPlayer", fsm.Fsm.ActiveStateName);
			EngineHost.Step(240);

			// After 240 frames the dragon stands within 2.5 units of the player.
			Assert.True(Vector3.Distance(dragon.transform.position, player.transform.position) < 2.5f, dragon.transform.position.ToString());
		}

		[Fact]
		public void FeedDish_ChangesHealthMoodAndColourStoreByRankAndColour()
		{
			var dragon = FieldWithDragon(new Vector3(1.5f, 0f, 0f));
			Status.ResetHealth();
			// 50 - 30 leaves 20.
			Status.DecHealth(30);
			var giver = FieldActionTests.Make<GiveDragonDishManager>();
			FieldActionTests.Make<QuestExecuter>();
			var recipe = ScriptableObject.CreateInstance<Recipe>();
			recipe.rank = 2;
			recipe.dishColor = ScriptableObject.CreateInstance<DishColor>();
			// The colour is chosen by its import name, and the test expects this name to fill the
			// Blue store.
			recipe.dishColor.importName = "青";
			var addedValue = ScriptableObject.CreateInstance<DishAddedValue>();
			addedValue.addedValue = 1;
			var fsm = dragon.GetComponent<PlayMakerFSM>().Fsm;
			var states = new List<string>();
			EngineHost.Step(1);

			// what the main menu does when the player gives a dish from the list
			Assert.True(giver.SetUpGiveDish(recipe, addedValue, 0));
			// With no quest running, the quest executer returns null for the gift.
			Assert.Null(SingletonMonoBehaviour<QuestExecuter>.Instance.OnGiveDragonDish());
			giver.GiveDishCall();
			// The active FSM state is recorded only when it changes, so the list gives the order
			// of states the dragon passes through.
			for (int i = 0; i < 240; i++)
			{
				EngineHost.Step(1);
				if (states.Count == 0 || states[states.Count - 1] != fsm.ActiveStateName)
				{
					states.Add(fsm.ActiveStateName);
				}
			}

			Assert.False(giver.IsGivingDish);
			Assert.False(Status.IsDishGetApproach);
			// A rank-2 dish brings health from 20 to 35.
			Assert.Equal(20 + 15, Status.GetHealth());
			Assert.Equal(DragonStatus.EmotionType.Joy, Status.Emotion);
			// One dish of this colour puts 10 into the Blue store.
			Assert.Equal(10, Status.BodyColorStrage[(int)DragonStatus.BodyPrimaryColor.Blue]);
			// The joy reaction state must appear among the recorded states.
			Assert.Contains("EmotionActionJoy", states);
			Assert.True(GameObject.Find("Player").GetComponent<PlayerController>().IsEnableControll);
		}

		[Fact]
		public void Growth_ADishThatChangesThePhaseSwapsInTheNextDragon()
		{
			var baby = FieldWithDragon(new Vector3(1.5f, 0f, 0f));
			// The position is moved after spawning; the test expects the next dragon to appear at
			// x 2 and z 1.
			baby.transform.position = new Vector3(2f, 0f, 1f);

			// A rank-2 dish with added value 1 is enough to ask for the baby to grow into the next
			// phase.
			Status.EatFood(2, DragonStatus.BodyPrimaryColor.None, 1);
			Assert.True(Status.IsRequestDragonChange);
			// The swap takes place within the next 120 frames, and the request flag is cleared
			// once it is done.
			EngineHost.Step(120);

			Assert.False(Status.IsRequestDragonChange);
			Assert.Equal(1, Status.SelectDragon);
			Assert.Equal(DragonStatus.DragonPhase.Boy, Status.CurrentDragonPhase);
			var boy = Status.GetCurrentDragon();
			Assert.Equal("Dragon02(Clone)", boy.name);
			Assert.True(boy.activeSelf);
			// The baby object is deactivated, not destroyed, so the old reference can still be
			// read.
			Assert.False(baby.gameObject.activeSelf);
			Assert.Equal(2f, boy.transform.position.x, 3);
			Assert.Equal(1f, boy.transform.position.z, 3);
			// The boy arrives with health 80.
			Assert.Equal(80, Status.GetHealth());
		}

		[Fact]
		public void CompanionAi_FollowsByDaySleepsInItsBedAtNightAndWakesInTheMorning()
		{
			var dragon = FieldWithDragon(new Vector3(4f, 0f, 0f));
			Status.ResetHealth();
			// The private bed position sets where GotoBed has to walk.
			FieldActionTests.SetField(dragon, "bedPosition", new Vector3(-3f, 0f, 2f));
			var fsm = dragon.GetComponent<PlayMakerFSM>().Fsm;
			// Setting FollowPlayer directly skips the Idle wait so that following starts at once.
			fsm.SetState("FollowPlayer");
			EngineHost.Step(180);
			Assert.True(Vector3.Distance(dragon.transform.position, GameObject.Find("Player").transform.position) < 2.5f);

			// 21:00 sets isBedTime, so the WhenTrue check on FollowPlayer sends BedTime and the
			// chain GotoBed, IsInBed, Sleep follows.
			At(0, 21);
			EngineHost.Step(300);
			Assert.Equal("Sleep", fsm.ActiveStateName);
			Assert.True(Status.IsSleep);
			// The dragon ends within 0.5 units of its bed.
			Assert.True(Vector3.Distance(dragon.transform.position, new Vector3(-3f, 0f, 2f)) < 0.5f, dragon.transform.position.ToString());

			// At 6:50 the dragon is still asleep, so waking happens later than the 6:00 health
			// reset.
			At(1, 6, 50);
			EngineHost.Step(2);
			Assert.True(Status.IsSleep);
			// At 7:00 IsGetup takes Sleep back to FollowPlayer.
			At(1, 7);
			EngineHost.Step(2);
			Assert.False(Status.IsSleep);
			Assert.NotEqual("Sleep", fsm.ActiveStateName);
		}

		/// <summary>The young dragon that can be ridden: its own player controller (off while not ridden) and the ride controls, in reach of the action key within 1.5.</summary>
		static GameObject YoungDragonPrefab()
		{
			// The young dragon carries more event clips than the baby, for ground and flight
			// moves.
			var dragon = DragonPrefab("Dragon03", DragonStatus.DragonPhase.Young, "@Friendship01", "@Eat", "@Idle01", "@Run", "@AirIdle", "@FlyGlid", "@Swoop");
			// A second LookAtIK sits on the model child that the ride manager finds by
			// dragonModelName.
			FieldActionTests.Child<RootMotion.FinalIK.LookAtIK>(dragon, "Dragon03_01");
			// The dragon's own PlayerController starts off and is turned on only while the dragon
			// is ridden.
			dragon.AddComponent<PlayerController>().enabled = false;
			var ride = FieldActionTests.Child<DragonRideControlManager>(dragon, "RideControl");
			FieldActionTests.SetField(ride, "dragon", dragon);
			FieldActionTests.SetField(ride, "dragonModelName", "Dragon03_01");
			// The trigger sphere of radius 1.5 is how near the player must be; at 1 unit the
			// dragon is within it.
			var reach = ride.gameObject.AddComponent<SphereCollider>();
			reach.isTrigger = true;
			reach.radius = 1.5f;
			ride.gameObject.AddComponent<DragonRideControl>();
			return dragon;
		}

		[Fact]
		public void RideAndFly_TheActionKeyGetsOn_FlapDescend_TheSameKeyGetsOff_TheDragonStaysOnTheGroundToBeRiddenAgain()
		{
			// The young prefab replaces the baby in slot 0.
			var dragon = FieldWithDragon(new Vector3(1f, 0f, 0f), YoungDragonPrefab());
			Status.ResetHealth();
			var ride = dragon.GetComponentInChildren<DragonRideControlManager>();
			var player = GameObject.Find("Player");

			// The action key inside the trigger starts the ride.
			FieldActionTests.PressAction();
			EngineHost.Step(60);
			Assert.True(Status.IsRide);
			Assert.True(ride.IsDragonControl);
			// The player is parented to the attach bone, and the dragon takes the "Player" tag and
			// its own controller.
			Assert.Same(dragon.transform.Find("Chara_AttachBone"), player.transform.parent);
			Assert.Equal("Player", dragon.tag);
			Assert.True(dragon.GetComponent<PlayerController>().enabled);

			float stamina = Status.GetStamina();
			// The first Space press lifts off, and the second, once in the air, is the flap that
			// costs stamina.
			FieldActionTests.Press(KeyCode.Space);
			EngineHost.Step(10);
			Assert.False(dragon.GetComponent<CharacterMovement>().IsGrounded);
			FieldActionTests.Press(KeyCode.Space);
			EngineHost.Step(5);
			// A flap costs 20, and the range allows up to 0.5 below that and 1.5 above it for
			// recovery during the frames. For example, from 100 the stamina is expected between
			// 79.5 and 81.5.
			Assert.InRange(Status.GetStamina(), stamina - 20f - 0.5f, stamina - 20f + 1.5f);
			float high = dragon.transform.position.y;
			// Holding left shift descends, so after 120 frames the dragon is back on the ground.
			EngineInput.Press(KeyCode.LeftShift);
			EngineHost.Step(120);
			EngineInput.Release(KeyCode.LeftShift);
			Assert.True(high > 0.5f, "flew to " + high);
			Assert.True(dragon.GetComponent<CharacterMovement>().IsGrounded, "at " + dragon.transform.position);

			// The same action key ends the ride.
			FieldActionTests.PressAction();
			EngineHost.Step(60);
			Assert.False(Status.IsRide);
			// The player returns to the parent the dragon has, leaving the attach bone.
			Assert.Same(dragon.transform.parent, player.transform.parent);
			Assert.Equal("Dragon", dragon.tag);
			Assert.True(player.GetComponent<PlayerController>().enabled);
			EngineHost.Step(180);
			Assert.True(dragon.GetComponent<CharacterMovement>().IsGrounded, "at " + dragon.transform.position);
			// The dragon stays within 0.05 of ground height, so it can be mounted again.
			Assert.InRange(dragon.transform.position.y, -0.05f, 0.05f);

			FieldActionTests.PressAction();
			EngineHost.Step(60);
			// The second ride starts from the ground as well.
			Assert.True(Status.IsRide);
			Assert.InRange(dragon.transform.position.y, -0.05f, 0.05f);

			// without the descend key a flap's flight comes back down to the ground by itself
			FieldActionTests.Press(KeyCode.Space);
			EngineHost.Step(10);
			FieldActionTests.Press(KeyCode.Space);
			// Without the descend key the dragon comes down within 600 frames.
			EngineHost.Step(600);
			Assert.True(dragon.GetComponent<CharacterMovement>().IsGrounded, "at " + dragon.transform.position);
		}

		[Fact]
		public void WhileRidden_TheDragonEatsAFloatingFluffForHealthAndStamina()
		{
			var dragon = FieldWithDragon(new Vector3(1f, 0f, 0f), YoungDragonPrefab());
			Status.ResetHealth();
			Status.DecHealth(30);
			// Stamina is lowered as well so that a gain would show; this test checks only health.
			Status.DecStamina(50f);
			// Builds a floating fluff half a unit up and 0.3 ahead of the given point. The object
			// stays inactive until its private fields are set, so the Watabou starts up with them
			// in place.
			Watabou Fluff(Vector3 at)
			{
				var go = new GameObject("Watabou");
				go.SetActive(false);
				go.transform.position = at + new Vector3(0f, 0.5f, 0.3f);
				var rigidbody = go.AddComponent<Rigidbody>();
				// Without gravity the fluff floats where it was put.
				rigidbody.useGravity = false;
				var fluff = go.AddComponent<Watabou>();
				FieldActionTests.SetField(fluff, "param", ScriptableObject.CreateInstance<WatabouParam>());
				FieldActionTests.SetField(fluff, "effectItemErase", EngineHost.CreatePrefab("EraseEffect"));
				go.SetActive(true);
				return fluff;
			}
			var byPlayer = Fluff(GameObject.Find("Player").transform.position);
			EngineHost.Step(10);
			// Unity's overloaded == is used, because a destroyed object compares equal to null; a
			// fluff next to the player survives while no one rides.
			Assert.True(byPlayer != null);

			var ride = dragon.GetComponentInChildren<DragonRideControlManager>();
			// ChangeControl starts the ride without the action key.
			ride.ChangeControl();
			EngineHost.Step(60);
			Assert.True(Status.IsRide);
			var byDragon = Fluff(dragon.transform.position);
			EngineHost.Step(5);

			// The fluff placed at the ridden dragon is eaten within 5 frames, while the one near
			// the player stays.
			Assert.True(byDragon == null);
			Assert.True(byPlayer != null);
			// Eating a fluff adds 5 health: from the maximum minus 30 it ends at the maximum minus
			// 25.
			Assert.Equal(Status.GetHealthMax() - 30 + 5, Status.GetHealth());
			Assert.NotNull(GameObject.Find("EraseEffect(Clone)"));
		}

		/// <summary>The boy dragon, whose shake and tackle clips carry the attack event at their middle.</summary>
		static GameObject BoyDragonPrefab()
		{
			var dragon = DragonPrefab("Dragon02", DragonStatus.DragonPhase.Boy, "@Friendship01", "@Eat", "@Shake", "@Tackle");
			// The attack event sits at 0.25 seconds, the middle of the 0.5-second shake and tackle
			// clips.
			foreach (var clip in dragon.GetComponent<EventSceneAnimationChanger>().AnimationList.baseAnimations)
			{
				if (clip.name.EndsWith("@Shake") || clip.name.EndsWith("@Tackle"))
				{
					clip.AddEvent(new AnimationEvent { time = 0.25f, functionName = "DragonAttackEvent", stringParameter = "Attack" });
				}
			}
			return dragon;
		}

		/// <summary>The grass's drop point (a foodstuff at any hour, at least one when the dragon cuts it) and the fruit prefab it drops.</summary>
		static FieldDropItemSpawnPoint GrassDropPoint(out GameObject fruit)
		{
			// The first foodstuff of the repository is what the grass drops.
			var apple = SingletonMonoBehaviour<FoodstuffRepository>.Instance.FindAll()[0];
			var grassPoint = ScriptableObject.CreateInstance<FieldDropItemSpawnPoint>();
			// Arguments 0 and 24 cover the whole day, so the drop is available at any hour.
			grassPoint.spawnPoint = FieldActionTests.SpawnPoint(apple, 0, 24);
			grassPoint.dropperType = FieldDropItemSpawnPoint.DropperType.kGrass;
			var list = ScriptableObject.CreateInstance<FieldDropItemSpawnPointList>();
			list.list = new List<FieldDropItemSpawnPoint> { grassPoint };
			// A minimum of 1 fruit from cut grass makes sure that at least one fruit is dropped.
			FieldActionTests.Make<FieldDropItemConditionRepository>(("fieldDropItemSpawnPointList", list), ("dragonGrassFruitsSpawnNumMin", 1));
			fruit = EngineHost.CreatePrefab("Fruit");
			// The dropped clone is found by its FoodstuffSpawner, which records the spawn point.
			fruit.AddComponent<FoodstuffSpawner>();
			return grassPoint;
		}

		[Fact]
		public void OrderDragonToCutGrass_ItCutsTheGrassAndDropsAFoodstuff()
		{
			var dragon = FieldWithDragon(new Vector3(-1.5f, 0f, 0f), BoyDragonPrefab());
			Status.ResetHealth();
			GameObject fruit;
			var grassPoint = GrassDropPoint(out fruit);
			// The grass is 0.6 units from the origin, which puts it in reach of the player's order
			// key.
			var grass = FieldActionTests.PointObject("Grass", new Vector3(0.6f, 0f, 0f));
			var param = grass.AddComponent<FieldDropItemParam>();
			FieldActionTests.SetField(param, "spawnPoint", grassPoint);
			FieldActionTests.SetField(param, "generateObject", fruit);
			var movePoint = new GameObject("DragonMovePoint");
			movePoint.transform.SetParent(grass.transform);
			// The dragon walks to this point, 0.8 units from the grass, before it attacks.
			movePoint.transform.localPosition = new Vector3(0.8f, 0f, 0f);
			var cut = grass.AddComponent<FieldActionDragonCutGrass>();
			FieldActionTests.SetField(cut, "dragonMovePoint", movePoint);
			FieldActionTests.SetField(cut, "breakEffectPrefab", EngineHost.CreatePrefab("BreakEffect"));
			EngineHost.Step(10);

			// E orders the dragon to carry out the field action in reach.
			FieldActionTests.Press(KeyCode.E);
			Assert.True(cut.IsRunning);
			// The order takes effect in the same frame: the action runs and the AI is in
			// FieldObjectAttack.
			Assert.Equal(DragonAIController.State.FieldObjectAttack, dragon.CurrentState);
			EngineHost.Step(240);

			// The grass is destroyed once the attack event breaks it.
			Assert.True(grass == null);
			Assert.NotNull(GameObject.Find("BreakEffect(Clone)"));
			var dropped = GameObject.Find("Fruit(Clone)").GetComponent<FoodstuffSpawner>();
			// The drop counts as a dynamic spawn and points back to the grass's spawn point.
			Assert.True(dropped.IsDynamicSpawn);
			Assert.Same(grassPoint.spawnPoint, dropped.SpawnPoint);
			Assert.True(GameObject.Find("Player").GetComponent<PlayerController>().IsEnableControll);
		}

		[Fact]
		public void OrderDragonThroughAHole_ItBringsBackWhatItFound()
		{
			var baby = DragonPrefab("Dragon01", DragonStatus.DragonPhase.Baby, "@Friendship01", "@Eat", "@Hole");
			// The bite event sits at 0.25 seconds of the 0.5-second hole clip, so that clip is
			// where the dragon picks up the find.
			foreach (var clip in baby.GetComponent<EventSceneAnimationChanger>().AnimationList.baseAnimations)
			{
				if (clip.name.EndsWith("@Hole"))
				{
					clip.AddEvent(new AnimationEvent { time = 0.25f, functionName = "DragonBiteActionEvent", stringParameter = "Bite" });
				}
			}
			var dragon = FieldWithDragon(new Vector3(-1.5f, 0f, 0f), baby);
			Status.ResetHealth();
			var apple = SingletonMonoBehaviour<FoodstuffRepository>.Instance.FindAll()[0];
			var holePoint = ScriptableObject.CreateInstance<FieldDropItemSpawnPoint>();
			holePoint.spawnPoint = FieldActionTests.SpawnPoint(apple, 0, 24);
			holePoint.dropperType = FieldDropItemSpawnPoint.DropperType.kHole;
			var list = ScriptableObject.CreateInstance<FieldDropItemSpawnPointList>();
			list.list = new List<FieldDropItemSpawnPoint> { holePoint };
			// No minimum is given here, unlike the grass repository.
			FieldActionTests.Make<FieldDropItemConditionRepository>(("fieldDropItemSpawnPointList", list));
			var fruit = EngineHost.CreatePrefab("Fruit");
			// The rigidbody and the small sphere, centred 0.1 up with a radius of 0.1, let the
			// fruit rest on the ground once it is dropped.
			fruit.AddComponent<Rigidbody>();
			var body = fruit.AddComponent<SphereCollider>();
			body.radius = 0.1f;
			body.center = new Vector3(0f, 0.1f, 0f);
			fruit.AddComponent<FoodstuffSpawner>();
			var hole = FieldActionTests.PointObject("Hole", new Vector3(3f, 0f, 0f));
			// The hole is stretched 8 units along x.
			hole.transform.localScale = new Vector3(8f, 1f, 1f);
			var param = hole.AddComponent<FieldDropItemParam>();
			FieldActionTests.SetField(param, "spawnPoint", holePoint);
			FieldActionTests.SetField(param, "generateObject", fruit);
			var movePoint = FieldActionTests.Child<Transform>(hole, "DragonMovePoint");
			var creep = hole.AddComponent<FieldActionDragonCreepThroughHole>();
			FieldActionTests.SetField(creep, "dragonMovePoint", movePoint.gameObject);
			EngineHost.Step(10);

			FieldActionTests.Press(KeyCode.E);
			// An order at a hole gives FieldObjectSearch rather than an attack.
			Assert.Equal(DragonAIController.State.FieldObjectSearch, dragon.CurrentState);
			EngineHost.Step(120);
			var found = GameObject.Find("Fruit(Clone)");
			Assert.NotNull(found);
			// 120 frames in, the fruit exists and the dragon is holding it in its mouth.
			Assert.True(dragon.IsBiting);
			EngineHost.Step(300);

			Assert.False(dragon.IsBiting);
			// Once released, the fruit has no parent and lies within 3 units of the player.
			Assert.Null(found.transform.parent);
			Assert.True(Vector3.Distance(found.transform.position, GameObject.Find("Player").transform.position) < 3f, found.transform.position.ToString());
			Assert.Same(holePoint.spawnPoint, found.GetComponent<FoodstuffSpawner>().SpawnPoint);
		}

		[Fact]
		public void DragonOwnFieldAction_WhileLookingForOneItCutsNearbyGrassByItself()
		{
			var dragon = FieldWithDragon(new Vector3(-1.5f, 0f, 0f), BoyDragonPrefab());
			Status.ResetHealth();
			GameObject fruit;
			var grassPoint = GrassDropPoint(out fruit);
			// The grass has no FieldAction component, so the player cannot order it; the dragon's
			// own action point is what finds it.
			var grass = new GameObject("WildGrass");
			grass.transform.position = new Vector3(-1f, 0f, 2f);
			FieldActionTests.SetField(grass.AddComponent<FieldDropItemParam>(), "spawnPoint", grassPoint);
			var movePoint = FieldActionTests.Child<Transform>(grass, "DragonMovePoint");
			movePoint.localPosition = new Vector3(0.8f, 0f, 0f);
			var point = grass.AddComponent<DragonActionPointCutGrass>();
			FieldActionTests.SetField(point, "dragonMovePoint", movePoint.gameObject);
			FieldActionTests.SetField(point, "breakEffectPrefab", EngineHost.CreatePrefab("BreakEffect"));
			// Unlike the ordered cut, the action point holds the fruit prefab itself.
			FieldActionTests.SetField(point, "generateObject", fruit);
			EngineHost.Step(10);

			// FollowPlayerFinished hands over to FindDragonAutoAction, which finds the grass
			// without any key press.
			dragon.GetComponent<PlayMakerFSM>().Fsm.SetState("FollowPlayer");
			EngineHost.Step(300);

			Assert.True(grass == null);
			Assert.Same(grassPoint.spawnPoint, GameObject.Find("Fruit(Clone)").GetComponent<FoodstuffSpawner>().SpawnPoint);
		}

		[Fact]
		public void Growth_ByStoryProgress_TheNextFieldHasTheDragonOfThatPhase()
		{
			var baby = FieldWithDragon(new Vector3(2f, 0f, 0f));
			// Range 0 covers progress from 0 to 100 and range 1 covers 100 to 1000; with a main
			// progress of 101, phase index 1 is chosen.
			FieldActionTests.SetField(Status, "daragonPhaseRange", new[]
			{
				new ProgressRange { overProgress = 0, underProgress = 100 },
				new ProgressRange { overProgress = 100, underProgress = 1000 },
			});
			FieldActionTests.BuildConversationStateMachine();
			var storyteller = new GameObject("Story");
			var flowchart = storyteller.AddComponent<Fungus.Flowchart>();
			// A one-line story block is enough to run the conversation to its end.
			flowchart.AddBlock("Main").AddCommand<FieldActionTests.Line>();
			var story = storyteller.AddComponent<Conversation>();
			story.conversationFlow = flowchart;

			// the story scene's starter plays the story; at its end the phase follows the main progress (101)
			SingletonMonoBehaviour<ConversationSequencer>.Instance.StartConversation(story, storyteller, true);
			// 30 frames let the conversation finish, and its end applies the phase.
			EngineHost.Step(30);
			Assert.False(ConversationSequencer.InConversation);
			Assert.Equal(1, Status.SelectDragon);

			// the field scene is loaded again: its dragon switcher brings the dragon of the selected phase
			UnityEngine.Object.Destroy(GameObject.Find("Dragons"));
			EngineHost.Step(1);
			Assert.True(baby == null);
			var switcher = new GameObject("Dragons");
			switcher.SetActive(false);
			var switchDragons = switcher.AddComponent<SwitchDoragons>();
			// The rebuilt switcher follows FieldWithDragon's setup, but with no event clips and
			// Vector3.one as every spawn position.
			FieldActionTests.SetField(switchDragons, "dragonPrefabs", new[] { DragonPrefab("Dragon01", DragonStatus.DragonPhase.Baby), DragonPrefab("Dragon02", DragonStatus.DragonPhase.Boy), null, null, null });
			FieldActionTests.SetField(switchDragons, "player", GameObject.Find("Player").GetComponent<PlayerController>());
			FieldActionTests.SetField(switchDragons, "generatePosition", new[] { Vector3.one, Vector3.one, Vector3.one, Vector3.one, Vector3.one });
			switcher.SetActive(true);
			// Two frames let the switcher spawn the dragon for SelectDragon 1.
			EngineHost.Step(2);

			Assert.Equal("Dragon02(Clone)", Status.GetCurrentDragon().name);
			Assert.Equal(DragonStatus.DragonPhase.Boy, Status.CurrentDragonPhase);
		}

		/// <summary>An obstacle of the field the dragon can be ordered to break, with its lasting condition.</summary>
		static (FieldActionDragonAttackObject, FieldObstacleCondition) Obstacle(float durability)
		{
			var point = ScriptableObject.CreateInstance<FieldObstacleSpawnPoint>();
			var list = ScriptableObject.CreateInstance<FieldObstacleSpawnPointList>();
			list.list = new List<FieldObstacleSpawnPoint> { point };
			// The repository records whether the obstacle's spawn point has been removed for good.
			var obstacles = FieldActionTests.Make<FieldObstacleConditionRepository>(("fieldObstacleSpawnPointList", list));
			var rock = FieldActionTests.PointObject("Rock", new Vector3(0.6f, 0f, 0f));
			var param = rock.AddComponent<AttackObjectParam>();
			FieldActionTests.SetField(param, "spawnPoint", point);
			// The durability is compared with the dragon's physical ability: equal to it breaks,
			// and one more stays.
			FieldActionTests.SetField(param, "durability", durability);
			var movePoint = FieldActionTests.Child<Transform>(rock, "DragonMovePoint");
			movePoint.localPosition = new Vector3(0.8f, 0f, 0f);
			var attack = rock.AddComponent<FieldActionDragonAttackObject>();
			FieldActionTests.SetField(attack, "dragonMovePoint", movePoint.gameObject);
			FieldActionTests.SetField(attack, "breakEffectPrefab", EngineHost.CreatePrefab("BreakEffect"));
			// Ten frames let the rock register before the order key is pressed.
			EngineHost.Step(10);
			// The condition is looked up after the frames so that the test holds the same record
			// the attack updates.
			return (attack, obstacles.GetCondition(point));
		}

		[Fact]
		public void OrderDragonToBreakAnObstacle_OpensThePathForGood()
		{
			FieldWithDragon(new Vector3(-1.5f, 0f, 0f), BoyDragonPrefab());
			Status.ResetHealth();
			// A durability equal to PhysicalAbility is the highest the dragon can still break.
			var (rock, condition) = Obstacle(Status.PhysicalAbility);
			int health = Status.GetHealth();

			FieldActionTests.Press(KeyCode.E);
			EngineHost.Step(240);

			Assert.True(rock == null);
			Assert.True(condition.IsRemoved);
			// The attack costs 4 health whether it breaks the rock or not.
			Assert.Equal(health - 4, Status.GetHealth());
		}

		[Fact]
		public void HealthGauge_ShowsTheDragonsHealthAndWarnsWhenLow()
		{
			FieldWithDragon(new Vector3(2f, 0f, 0f));
			Status.ResetHealth();
			var hud = new GameObject("DragonGauge");
			var fill = FieldActionTests.Child<UnityEngine.UI.Image>(hud, "Fill");
			var gauge = FieldActionTests.Child<HealthGauge>(hud, "Gauge");
			// The gauge draws through this Image's fillAmount and colour.
			FieldActionTests.SetField(gauge, "gaugeUI", fill);
			var filter = gauge.gameObject.AddComponent<DragonHealthGaugeFilter>();
			FieldActionTests.SetField(filter, "healthGauge", gauge);
			FieldActionTests.SetField(filter, "warningColor", Color.red);
			var controller = hud.AddComponent<DragonGaugeController>();
			FieldActionTests.SetField(controller, "healthGauge", filter);
			FieldActionTests.SetField(controller, "visibleAttachment", hud.AddComponent<MenuUIVisibleAttachment>());

			EngineHost.Step(30);
			// Full health gives a fill of 1 with the default white.
			Assert.Equal(1f, fill.fillAmount, 3);
			Assert.Equal(Color.white, fill.color);

			// 50 - 40 leaves 10, which is 10 / 50 = 0.2 of the bar and low enough to turn it red.
			Status.DecHealth(40);
			EngineHost.Step(60);
			Assert.Equal(0.2f, fill.fillAmount, 3);
			Assert.Equal(Color.red, fill.color);
		}

		[Fact]
		public void StaminaGauge_ShowsTheRiddenDragonsStaminaOnceUsed_AndWarnsWhenAFlapIsNoLongerPossible()
		{
			var dragon = FieldWithDragon(new Vector3(1f, 0f, 0f), YoungDragonPrefab());
			// HeadTop is a child the stamina gauge can find on the dragon.
			FieldActionTests.Child<HeadTop>(dragon.gameObject, "HeadTop");
			Status.ResetHealth();
			var hud = new GameObject("DragonGauge");
			var gauge = FieldActionTests.Child<DragonStaminaGauge>(hud, "StaminaGauge");
			var icon = FieldActionTests.Child<UnityEngine.UI.Image>(gauge.gameObject, "Icon");
			var gauges = new[] { FieldActionTests.Child<UnityEngine.UI.Image>(gauge.gameObject, "Gauge0"), FieldActionTests.Child<UnityEngine.UI.Image>(gauge.gameObject, "Gauge1") };
			var iconDefault = Sprite.Create(new Texture2D(8, 8), new Rect(0f, 0f, 8f, 8f), Vector2.zero);
			var iconWarning = Sprite.Create(new Texture2D(8, 8), new Rect(0f, 0f, 8f, 8f), Vector2.zero);
			// A balloon draws from fill 0.1 when empty to 0.9 when full, and the same settings are
			// used for all four.
			var balloon = new DragonStaminaGauge.StaminaBalloon { fillAmountMin = 0.1f, fillAmountMax = 0.9f };
			Set(gauge, "icon", icon);
			Set(gauge, "iconDefault", iconDefault);
			Set(gauge, "iconWarning", iconWarning);
			Set(gauge, "flame", FieldActionTests.Child<UnityEngine.UI.Image>(gauge.gameObject, "Flame"));
			Set(gauge, "flameBack", FieldActionTests.Child<UnityEngine.UI.Image>(gauge.gameObject, "FlameBack"));
			Set(gauge, "gauges", gauges);
			Set(gauge, "balloons", new[] { balloon, balloon, balloon, balloon });
			// Only the Young phase has colours: green for the first gauge and blue for the second.
			Set(gauge, "gaugesInfo", new[] { new DragonStaminaGauge.StaminaGaugeInfo { phase = DragonStatus.DragonPhase.Young, gaugesColor = new[] { Color.green, Color.blue } } });
			var controller = hud.AddComponent<DragonGaugeController>();
			Set(controller, "staminaGauge", gauge);
			Set(controller, "visibleAttachment", hud.AddComponent<MenuUIVisibleAttachment>());
			EngineHost.Step(10);
			// The stamina gauge stays hidden while no one rides.
			Assert.False(gauge.gameObject.activeSelf);

			var ride = dragon.GetComponentInChildren<DragonRideControlManager>();
			ride.ChangeControl();
			EngineHost.Step(60);
			// Riding alone does not show it; stamina has to be used first.
			Assert.False(gauge.gameObject.activeSelf);
			FieldActionTests.Press(KeyCode.Space);
			EngineHost.Step(10);
			FieldActionTests.Press(KeyCode.Space);
			EngineHost.Step(40);

			// of 100, about 80 left: the first of two balloons full, the second at its share of the rest
			Assert.True(gauge.gameObject.activeSelf);
			// Two balloons of 50 each: for example, a stamina of 80 gives 80 / 50 - 1 = 0.6 for
			// the second.
			float second = Status.GetStamina() / 50f - 1f;
			Assert.Equal(0.9f, gauges[0].fillAmount, 3);
			// 0.1 + 0.8 × 0.6 = 0.58 for that example, checked to two places.
			Assert.Equal(0.1f + 0.8f * second, gauges[1].fillAmount, 2);
			Assert.Equal(Color.blue, gauges[1].color);
			Assert.Same(iconDefault, icon.sprite);

			// Brings stamina to 10, below the 20 a flap needs.
			Status.DecStamina(Status.GetStamina() - 10f);
			EngineHost.Step(40);
			Assert.False(gauges[1].gameObject.activeSelf);
			// With too little for a flap, the second balloon is hidden, the first turns red and
			// the icon switches to the warning sprite.
			Assert.Equal(Color.red, gauges[0].color);
			Assert.Same(iconWarning, icon.sprite);
		}

		// ---- the rules they rest on ----

		[Fact]
		public void OrderDragonToBreakAnObstacle_TooStrongForItStays()
		{
			FieldWithDragon(new Vector3(-1.5f, 0f, 0f), BoyDragonPrefab());
			Status.ResetHealth();
			// One point more than the dragon's ability leaves the rock standing and its condition
			// not removed.
			var (rock, condition) = Obstacle(Status.PhysicalAbility + 1);
			int health = Status.GetHealth();

			FieldActionTests.Press(KeyCode.E);
			EngineHost.Step(240);

			Assert.True(rock != null);
			Assert.False(condition.IsRemoved);
			Assert.Equal(health - 4, Status.GetHealth());
		}

		[Fact]
		public void Flap_CostsTheFlyingStaminaAndIsRefusedWithoutIt()
		{
			var dragon = FieldWithDragon(new Vector3(1f, 0f, 0f), YoungDragonPrefab());
			Status.ResetHealth();
			var ride = dragon.GetComponentInChildren<DragonRideControlManager>();
			ride.ChangeControl();
			EngineHost.Step(60);
			// The young dragon's flap costs 20 stamina.
			Assert.Equal(20f, Status.GetFlyNeedStamina());
			int health = Status.GetHealth();

			FieldActionTests.Press(KeyCode.Space);
			EngineHost.Step(10);
			Assert.False(dragon.GetComponent<CharacterMovement>().IsGrounded);
			// Leaves 10 stamina in the air, half of what a flap needs.
			Status.DecStamina(Status.GetStamina() - 10f);
			FieldActionTests.Press(KeyCode.Space);
			EngineHost.Step(5);

			// The refused flap takes nothing, so stamina stays between 10 and 11, and health is
			// not used in its place.
			Assert.InRange(Status.GetStamina(), 10f, 11f);
			Assert.Equal(health, Status.GetHealth());
			EngineHost.Step(60);
			// Without the flap the dragon comes back down within 60 frames.
			Assert.True(dragon.GetComponent<CharacterMovement>().IsGrounded);
		}

		[Fact]
		public void EatFood_RaisesHealthByTheTableOfTheDishRank_AndSetsTheMood()
		{
			BabyDragon();
			// 50 - 40 leaves 10.
			Status.DecHealth(40);
			Assert.Equal(10, Status.GetHealth());

			// A rank-0 dish gives no health and makes the dragon angry.
			Status.EatFood(0, DragonStatus.BodyPrimaryColor.None, 0);
			Assert.Equal(10, Status.GetHealth());
			Assert.Equal(DragonStatus.EmotionType.Angry, Status.Emotion);

			// Rank 1 gives 5 and joy: 10 to 15.
			Status.EatFood(1, DragonStatus.BodyPrimaryColor.None, 0);
			Assert.Equal(15, Status.GetHealth());
			Assert.Equal(DragonStatus.EmotionType.Joy, Status.Emotion);

			// Rank 3 gives 15: 15 to 30.
			Status.EatFood(3, DragonStatus.BodyPrimaryColor.None, 0);
			Assert.Equal(30, Status.GetHealth());

			// Rank 15 brings health to the maximum of 50 and not above.
			Status.EatFood(15, DragonStatus.BodyPrimaryColor.None, 0);
			Assert.Equal(50, Status.GetHealth());
		}

		[Fact]
		public void Growth_AtSixInTheMorning_RaisesMaxHealthOnlyAfterEnoughMeals()
		{
			BabyDragon();
			// With no meals, the morning check leaves the maximum at 50.
			At(1, 6);
			Assert.Equal(50, Status.GetHealthMax());

			Status.EatFood(1, DragonStatus.BodyPrimaryColor.None, 0);
			// A meal during the day counts only at the next morning; 23:00 still shows 50.
			At(1, 23);
			Assert.Equal(50, Status.GetHealthMax());
			At(2, 6);
			// The morning after a meal raises the maximum by 1, to 51, and health follows it.
			Assert.Equal(51, Status.GetHealthMax());
			Assert.Equal(51, Status.GetHealth());

			// A morning with no meal since the last growth leaves 51.
			At(3, 6);
			Assert.Equal(51, Status.GetHealthMax());
		}

		[Fact]
		public void ColourDrift_ThreeDishesOfAColourStepTheNextBodyColourTowardIt()
		{
			BabyDragon();
			// The baby starts with Red as its next colour.
			Assert.Equal((int)DragonStatus.BodyPrimaryColorId.Red, Status.NextBodyColor);

			Status.EatFood(1, DragonStatus.BodyPrimaryColor.Blue, 0);
			Status.EatFood(1, DragonStatus.BodyPrimaryColor.Blue, 0);
			// After two blue dishes the next colour is 0.
			Assert.Equal(0, Status.NextBodyColor);
			Status.EatFood(1, DragonStatus.BodyPrimaryColor.Blue, 0);
			// The third blue dish steps it to 1.
			Assert.Equal(1, Status.NextBodyColor);

			Status.EatFood(1, DragonStatus.BodyPrimaryColor.Green, 0);
			Status.EatFood(1, DragonStatus.BodyPrimaryColor.Blue, 0);
			// The expected stores after four blue dishes and one green dish, one entry per colour.
			Assert.Equal(new[] { 0, 10, 5, 0, 0 }, Status.BodyColorStrage);
		}

		/// <summary>
		/// Stands for the data that applies the next body colour (no class in src does: the members it uses are public and
		/// have no caller): the dragon takes on its next colour and the achievement unlocker hears of the change.
		/// </summary>
		static void ApplyNextBodyColour()
		{
			// The next colour becomes the current one; then the unlocker is told of the change.
			Status.CurrentBodyColor = Status.NextBodyColor;
			SingletonMonoBehaviour<AchievementUnlocker>.Instance.OnChangedDragonColor();
		}

		[Fact]
		public void ColourDrift_TurningBlueByDishesUnlocksTheAchievement()
		{
			BabyDragon();
			var game = new GameObject("Achievements");
			game.AddComponent<AchievementService>();
			var unlocker = game.AddComponent<AchievementUnlocker>();
			// The achievement's rule: starting from Red, turning Blue or Green unlocks it.
			Set(unlocker, "dishInfluenceDragonColors", new[]
			{
				new AchievementUnlocker.DishInfluenceDragonColor
				{
					startColor = DragonStatus.BodyPrimaryColorId.Red,
					unlockColors = new[] { DragonStatus.BodyPrimaryColorId.Blue, DragonStatus.BodyPrimaryColorId.Green },
				},
			});
			EngineHost.Step(1);

			// Fifteen blue dishes take the next colour to 5.
			for (int i = 0; i < 15; i++)
			{
				Status.EatFood(1, DragonStatus.BodyPrimaryColor.Blue, 0);
			}
			Assert.Equal(5, Status.NextBodyColor);
			ApplyNextBodyColour();
			// Colour 5 is not in the rule's list, so applying it unlocks nothing.
			Assert.False(AchievementService.Instance.IsUnlocked(AchievementID.DishInfluence));

			// Three more blue dishes reach the Blue id.
			for (int i = 0; i < 3; i++)
			{
				Status.EatFood(1, DragonStatus.BodyPrimaryColor.Blue, 0);
			}
			Assert.Equal((int)DragonStatus.BodyPrimaryColorId.Blue, Status.NextBodyColor);
			ApplyNextBodyColour();
			// The start colour stays Red after the change, which is the start colour the rule asks
			// for.
			Assert.Equal((int)DragonStatus.BodyPrimaryColorId.Red, Status.StartBodyColor);
			Assert.True(AchievementService.Instance.IsUnlocked(AchievementID.DishInfluence));
		}
	}
}
