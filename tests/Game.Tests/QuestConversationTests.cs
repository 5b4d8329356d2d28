/*
 * Tests quests, conversations and stories: each test builds scene objects, assets, Fungus
 * flowcharts and PlayMaker FSMs in code, steps EngineHost frame by frame and asserts on the game
 * state. Most tests start with Common, which registers the cafe and field scenes, builds the main
 * quest from the given tasks and activates the resident objects along with the conversation
 * sequencer's FSM. Speakers, Rewards, Pantry and CafeStandards add what only some tests need, and
 * Rewards must come after Common. Talks start through FieldActionConversation.Talk, or through a
 * scene change that a due task turns into a story. Static hooks that outlive a test are reset
 * before reuse, and StepWhile fails a test whose condition never clears.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BRIMELIN;
using BRIMELIN.FungusIntegration;
using BRIMELIN.PlaymakerIntegration;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Quests, conversations and story scenes: QuestExecuter, ConversationSequencer and its FSM,
	/// the Fungus commands and PlayMaker actions, on flowcharts and FSMs built here as their assets hold them.
	/// </summary>
	public class QuestConversationTests : EngineTest
	{
		// ---------------------------------------------------------------- world

		static T Asset<T>(string name) where T : ScriptableObject
		{
			// Each call makes a fresh in-memory instance, so tests share an asset only when one is
			// passed around; the given name is the label the builders below put on their assets.
			T asset = ScriptableObject.CreateInstance<T>();
			asset.name = name;
			return asset;
		}

		/// <summary>
		/// The entries are the given scene paths in order. List("Story01", StoryPath) gives a
		/// one-scene story, and passing two lists to Task gives a story whose scenes the two-scene
		/// test sees become active one after the other.
		/// </summary>
		static SceneList List(string name, params string[] paths)
		{
			SceneList list = Asset<SceneList>(name);
			list.ScenePaths.AddRange(paths);
			return list;
		}

		/// <summary>
		/// A quest task at the given progress mark, with the given trigger (None when omitted) and
		/// story scenes. The marks used here are 10000, 20000, 30000 and 90000. A main condition of
		/// 10001 lies just past the first mark, and it is the 20000 task the tests make fire, after
		/// which the progress is asserted to read 20001.
		/// </summary>
		static QuestTask Task(int progress, QuestTask.TriggrType trigger = QuestTask.TriggrType.None, params SceneList[] scenes)
		{
			QuestTask task = Asset<QuestTask>("Task" + progress);
			task.progress = progress;
			task.triggerType = trigger;
			task.scalesFragmentsNo = -1;
			// A new list is built from the array, so with no scenes given the task has an empty
			// scene list.
			task.scenes = new List<SceneList>(scenes);
			return task;
		}

		/// <summary>
		/// Characters are bare assets; tests set whatever else they need (arrangement name,
		/// personality, customer type, gifts) on the returned asset or through the repositories.
		/// </summary>
		static Character Chara(string name)
		{
			return Asset<Character>(name);
		}

		/// <summary>A built-in PlayMaker action as the asset holds it (Set*Value, CallMethod, compare-and-send).</summary>
		sealed class Do : FsmStateAction
		{
			/// <summary>
			/// Runs once per entry into the state, against the owning Fsm, so the lambdas below can
			/// read and write that FSM's variables and send events through it.
			/// </summary>
			readonly Action<Fsm> body;
			public Do(Action<Fsm> body) { this.body = body; }
			/// <summary>
			/// The action is marked finished before the body runs, so a state holding only this
			/// action completes even when the body sends an event. The switch states below have no
			/// FINISHED transition and move on by the event their body sends; the other states move
			/// on by FINISHED.
			/// </summary>
			public override void OnEnter()
			{
				this.Finish();
				this.body(this.Fsm);
			}
		}

		/// <summary>
		/// The engine host builds a scene when its path is loaded; the active scene names compared
		/// below are the file names, e.g. "Cafe01" for CafePath.
		/// </summary>
		const string CafePath = "Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity";
		const string FieldPath = "Assets/BRIMELIN/Scenes/Field/Field.unity";
		const string StoryPath = "Assets/BRIMELIN/Scenes/Story/Story01.unity";

		/// <summary>
		/// Set by Common: the main quest holding the given tasks, and the cafe and field daily
		/// scene lists, which the sequencer is given and which tests reuse as a story's next scene.
		/// </summary>
		Quest main;
		SceneList cafe;
		SceneList field;

		// The resident objects of the Common scene that quests and conversations go through, and the
		// conversation sequencer's FSM as its asset holds it.
		void Common(params QuestTask[] tasks)
		{
			// Runs first, so listeners left over from an earlier test are gone before this test's
			// conversations start.
			ForgetConversationListeners();
			// Each daily scene holds one marker object. Tests that need more in the cafe register
			// its path again after Common.
			EngineHost.RegisterScene(CafePath, s => new GameObject("CafeCounter"));
			EngineHost.RegisterScene(FieldPath, s => new GameObject("FieldGround"));
			this.cafe = List("CafeDaily", CafePath);
			this.field = List("FieldDaily", FieldPath);
			this.main = Asset<Quest>("Main");
			this.main.list.AddRange(tasks);

			// The object stays inactive while components are added and their fields are set, so
			// none of them wakes before the others exist and are filled; SetActive(true) at the
			// end wakes them together.
			GameObject common = new GameObject("Common");
			common.SetActive(false);
			SceneSequencer sequencer = common.AddComponent<SceneSequencer>();
			sequencer.cafeDailyScene = this.cafe;
			sequencer.fieldDailyScene = this.field;
			common.AddComponent<BackgroundWorkThread>();
			common.AddComponent<GameSaveThread>();
			common.AddComponent<GameSavedata>();
			common.AddComponent<GameTimer>();
			common.AddComponent<CafeReputation>();
			common.AddComponent<TransitionFadeScreen>();
			// An empty list, so the instantiator is given no bundle names to work through.
			Set(common.AddComponent<GameStartPrefabInstantiator>(), "assetBundleNames", new List<string>());
			Set(common.AddComponent<QuestRepository>(), "quests", new List<Quest>() { this.main });
			Set(common.AddComponent<QuestConditionRepository>(), "questMain", this.main);
			common.AddComponent<QuestExecuter>();
			common.AddComponent<PresentItemService>();
			Set(common.AddComponent<HelpTipsConditionRepository>(), "tipsList", ScriptableObject.CreateInstance<HelpTipsList>());
			common.AddComponent<HelpTipsManager>();
			common.AddComponent<AchievementService>();
			// Starts with no achievement tasks; the story test that checks an unlock replaces this
			// array after Common.
			common.AddComponent<AchievementUnlocker>().quests = new AchievementUnlocker.AchievementQuestTask[0];
			common.AddComponent<GallerySceneManager>();
			common.AddComponent<DragonStatus>();
			common.AddComponent<Weather>();
			// Added while the object is still inactive, so the sequencer and its FSM are complete
			// before anything wakes.
			ConversationSequencerWithFsm(common);
			common.SetActive(true);
			// One frame after activation, before the test goes on to use these components through
			// their Instance properties.
			EngineHost.Step();
		}

		// The conversation events are static, and the camera that listens to them lives for the whole run
		// (it never lets go): back to a first start.
		static void ForgetConversationListeners()
		{
			// Both private static event fields are set to null by reflection, which drops every
			// subscriber at once. If either field were absent, GetField would return null and
			// SetValue would throw, so the test would fail at setup.
			foreach (string name in new[] { "OnStarted", "OnFinished" })
			{
				typeof(ConversationSequencer).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			}
		}

		// Idle -StartConversation-> daily quest check -> a story scene, or the daily flowchart (its start
		// block, the candidate the selector picks) -> rewards -> Finished; StopConversation stops the blocks.
		static void ConversationSequencerWithFsm(GameObject common)
		{
			// The states below share the FSM's variables by name: "conversation", "flowchart",
			// "questScene", "selectedBlock", "storyBlock", "dailyBlock", "blockName" and
			// "finished".
			PlayMakerFSM fsm = common.AddComponent<PlayMakerFSM>();
			common.AddComponent<ConversationSequencer>().conversationSequencerFSM = fsm;
			FsmVariables v = fsm.FsmVariables;
			FsmObject questScene = v.GetFsmObject("questScene");
			FsmObject flowchart = v.GetFsmObject("flowchart");
			FsmString selected = v.GetFsmString("selectedBlock");
			Fsm f = fsm.Fsm;
			// Idle sets "finished" to true each time it is entered, including the return from End
			// after every conversation.
			f.AddState("Idle", new Do(x => v.GetFsmBool("finished").Value = true));
			// Copies the conversation's flowchart into "flowchart", which every Fungus action
			// below reads. "conversation" must hold a Conversation when StartConversation arrives:
			// a null value makes the member access throw, and another type fails the cast.
			f.AddState("DailyQuest", new Do(x => flowchart.Value = ((Conversation)v.GetFsmObject("conversation").Value).conversationFlow));
			// The static IsStoryConversation flag picks the branch: a story plays the flowchart's
			// Main block, and a daily talk first asks the quest executer.
			f.AddState("StoryOrDaily", new Do(x => x.Event(ConversationSequencer.IsStoryConversation ? "STORY" : "DAILY")));
			// The executer's answer for this daily talk is written to "questScene": a scene list
			// when a task triggered by the talk fires, and null otherwise, which is what
			// QuestOrDaily tests for.
			f.AddState("Quest", new QuestExecuterOnDailyConversation() { result = questScene });
			f.AddState("QuestOrDaily", new Do(x => x.Event(questScene.Value != null ? "QUEST" : "DAILY")));
			// A fired task hands its scene list to the scene sequencer and the conversation goes
			// straight to End. This is why the first test finds InConversation false once the
			// story has loaded.
			f.AddState("ChangeScene", new StartChangeScene() { sceneList = questScene });
			// A story always starts at the block named "Main", the block StoryScene builds.
			f.AddState("Story", new Do(x => v.GetFsmString("storyBlock").Value = "Main"));
			f.AddState("RunStory", new BRIMELIN.PlaymakerIntegration.Fungus.ExecuteBlock() { flowchart = flowchart, blockName = v.GetFsmString("storyBlock") });
			// An empty or null "blockName" falls back to "Daily"; any other value runs that block
			// in Daily's place.
			f.AddState("Daily", new Do(x => v.GetFsmString("dailyBlock").Value = string.IsNullOrEmpty(v.GetFsmString("blockName").Value) ? "Daily" : v.GetFsmString("blockName").Value));
			f.AddState("RunDaily", new BRIMELIN.PlaymakerIntegration.Fungus.ExecuteBlock() { flowchart = flowchart, blockName = v.GetFsmString("dailyBlock") });
			// WaitFlowchartFinished holds until no block of the flowchart is executing, so every
			// Selection command in Daily has filled the selector before the pick. A MoveTo at the
			// end of Daily therefore delays the pick, and the candidate tests read the list during
			// that delay.
			f.AddState("WaitDaily", new BRIMELIN.PlaymakerIntegration.Fungus.WaitFlowchartFinished() { flowchart = flowchart });
			// RandomSelect names the block to run. GetComponentInChildren also searches the
			// conversation object itself, where NewConversation puts the selector. In the selector
			// test every pick leads to a run, so a candidate without a block is never chosen.
			f.AddState("Select", new Do(x => selected.Value = ((Conversation)v.GetFsmObject("conversation").Value).GetComponentInChildren<ConversationSelector>().RandomSelect()));
			f.AddState("RunSelected", new BRIMELIN.PlaymakerIntegration.Fungus.ExecuteBlock() { flowchart = flowchart, blockName = selected });
			// WaitBlockFinished waits for the selected block alone. Present then hands out what a
			// selected gift offers, as the recipe-piece and foodstuff gift tests check after the
			// talk.
			f.AddState("WaitSelected", new BRIMELIN.PlaymakerIntegration.Fungus.WaitBlockFinished() { flowchart = flowchart, blockName = selected });
			f.AddState("Present", new PresentItemFromSelectionConversation());
			f.AddState("WaitStory", new BRIMELIN.PlaymakerIntegration.Fungus.WaitFlowchartFinished() { flowchart = flowchart });
			f.AddState("Stop", new BRIMELIN.PlaymakerIntegration.Fungus.StopAllBlocks() { flowchart = flowchart });
			// End tells the sequencer the talk is over and returns to Idle. Every path ends here:
			// ChangeScene, WaitStory, Present and Stop.
			f.AddState("End", new Do(x => ConversationSequencer.Instance.Finished()));
			f.AddTransition("Idle", "StartConversation", "DailyQuest");
			f.AddTransition("DailyQuest", Fsm.FinishedEventName, "StoryOrDaily");
			f.AddTransition("StoryOrDaily", "STORY", "Story");
			f.AddTransition("StoryOrDaily", "DAILY", "Quest");
			f.AddTransition("Quest", Fsm.FinishedEventName, "QuestOrDaily");
			f.AddTransition("QuestOrDaily", "QUEST", "ChangeScene");
			f.AddTransition("QuestOrDaily", "DAILY", "Daily");
			f.AddTransition("ChangeScene", Fsm.FinishedEventName, "End");
			f.AddTransition("Story", Fsm.FinishedEventName, "RunStory");
			f.AddTransition("RunStory", Fsm.FinishedEventName, "WaitStory");
			f.AddTransition("WaitStory", Fsm.FinishedEventName, "End");
			f.AddTransition("Daily", Fsm.FinishedEventName, "RunDaily");
			f.AddTransition("RunDaily", Fsm.FinishedEventName, "WaitDaily");
			f.AddTransition("WaitDaily", Fsm.FinishedEventName, "Select");
			f.AddTransition("Select", Fsm.FinishedEventName, "RunSelected");
			f.AddTransition("RunSelected", Fsm.FinishedEventName, "WaitSelected");
			f.AddTransition("WaitSelected", Fsm.FinishedEventName, "Present");
			f.AddTransition("Present", Fsm.FinishedEventName, "End");
			f.AddTransition("End", Fsm.FinishedEventName, "Idle");
			// This transition has no source state, unlike the chain above. StopConversation leads
			// to Stop, which stops every block of the current flowchart before End.
			f.AddTransition(null, "StopConversation", "Stop");
			f.AddTransition("Stop", Fsm.FinishedEventName, "End");
		}

		/// <summary>A conversation prefab: the Conversation, its flowchart and the selector the Selection commands fill.</summary>
		static Conversation NewConversation(GameObject owner)
		{
			// One object carries both the Conversation and the ConversationSelector that the
			// Selection commands fill, with the flowchart on a child. Tests that inspect
			// candidates fetch the selector with GetComponent on this object.
			GameObject go = new GameObject("Conversation");
			go.transform.SetParent(owner.transform);
			Conversation conversation = go.AddComponent<Conversation>();
			go.AddComponent<ConversationSelector>();
			// The flowchart starts with no blocks; callers add Daily, Main or line blocks to it.
			conversation.conversationFlow = new GameObject("Flowchart").AddComponent<Fungus.Flowchart>();
			conversation.conversationFlow.transform.SetParent(go.transform);
			return conversation;
		}

		static GameObject Npc(Character character)
		{
			// The object takes the character's name; OneLine builds its text table path from it,
			// e.g. "conversation/Baker".
			GameObject npc = new GameObject(character.name);
			npc.AddComponent<ConversationActor>().character = character;
			return npc;
		}

		static void Player()
		{
			// Only the tag is set; the object has no components.
			GameObject player = new GameObject("Player");
			player.tag = "Player";
		}

		/// <summary>
		/// Steps one frame at a time while busy holds, for at most frames steps (300 by default),
		/// then asserts it no longer holds. A condition still true after the budget fails the test
		/// instead of hanging it, and a condition already false takes no step.
		/// </summary>
		void StepWhile(Func<bool> busy, int frames = 300)
		{
			for (int i = 0; i < frames && busy(); i++)
			{
				EngineHost.Step();
			}
			Assert.False(busy());
		}

		// ---------------------------------------------------------------- jobs

		[Fact]
		public void TalkingToTheTasksCharacterStartsItsStorySceneWhenItsConditionsHold()
		{
			// Set when the engine host builds the story scene, i.e. once a load of StoryPath has
			// begun.
			bool storyLoaded = false;
			EngineHost.RegisterScene(StoryPath, s => storyLoaded = true);
			Character baker = Chara("Baker");
			// The task fires on a daily talk with the baker when the cafe's reputation is at least
			// 10. Here it is exactly 10; the trigger test shows 9 is refused.
			QuestTask talk = Task(20000, QuestTask.TriggrType.DailyConversation, List("Story01", StoryPath));
			talk.conversationCharacter = baker;
			talk.reputation = 10f;
			// The task sits between the 10000 and 30000 marks, and progress 10001 is set just
			// below so that it is the one that fires.
			Common(Task(10000), talk, Task(30000), Task(90000));
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;
			CafeReputation.Instance.Reputation = 10f;
			Player();
			GameObject npc = Npc(baker);
			Conversation conversation = NewConversation(npc);

			// the field action's press on the baker
			Assert.True(FieldActionConversation.Talk(npc, conversation));
			// Both halves matter: the story scene must have been built, and the sequencer must
			// have finished loading it.
			StepWhile(() => !storyLoaded || SceneSequencer.Instance.IsLoading);

			// The task's mark plus one: 20000 becomes 20001 once it fires.
			Assert.Equal(20001, QuestConditionRepository.Instance.QuestMainProgress);
			Assert.True(QuestExecuter.Instance.InQuestConversetion);
			Assert.Equal("Story01", SceneManager.GetActiveScene().name);
			// The daily conversation has ended through ChangeScene and End, while the quest
			// conversation goes on in the story.
			Assert.False(ConversationSequencer.InConversation);
		}

		const string Story2Path = "Assets/BRIMELIN/Scenes/Story/Story02.unity";

		// A story scene: its ConversationStarter and the conversation whose Main block the story plays.
		static Action<Scene> StoryScene(Action<Fungus.Block, GameObject> lines)
		{
			// The returned builder runs when the story scene is built. The stage stays inactive
			// while its ConversationStarter gets a conversation and the Main block gets its
			// commands, and is activated only afterwards.
			return scene =>
			{
				GameObject stage = new GameObject("ConversationStarter");
				stage.SetActive(false);
				ConversationStarter starter = stage.AddComponent<ConversationStarter>();
				starter.conversation = NewConversation(stage);
				// The Main block and the stage are passed in so that a test can add commands
				// acting on the stage, or keep the block for later checks.
				lines(starter.conversation.conversationFlow.AddBlock("Main"), stage);
				stage.SetActive(true);
			};
		}

		[Fact]
		public void AStoryPlaysItsScenesInTurnThenJumpsTheClockRewardsAndGoesOn()
		{
			// Each story scene holds one two-second MoveTo, so each stays active long enough for
			// the waits below to see it before the next scene loads.
			EngineHost.RegisterScene(StoryPath, StoryScene((b, stage) => Line<MoveTo>(b, c => { c._targetObject = stage; c._toPosition = Vector3.one; c._duration = 2f; })));
			EngineHost.RegisterScene(Story2Path, StoryScene((b, stage) => Line<MoveTo>(b, c => { c._targetObject = stage; c._toPosition = Vector3.one; c._duration = 2f; })));
			QuestTask story = Task(20000, QuestTask.TriggrType.IntoCafe, List("Story01", StoryPath), List("Story02", Story2Path));
			// Three game hours are added when the story ends: from day 2 at 9:00 the clock is
			// asserted to read day 2 at 12:00.
			story.elapsedTime = new GameTime(TimeSpan.FromHours(3));
			Common(Task(10000), story, Task(30000), Task(90000));
			// Set after Common, which creates this.cafe: the story leads back to the cafe's daily
			// scene.
			story.nextScene = this.cafe;
			Recipe stew = Asset<Recipe>("Stew");
			stew.localizedName = new LocalizedTextReference(null, "#Stew");
			// Fragment 4 of the stew is the story's reward. The recipe is asserted unavailable
			// until the cafe has faded in, and available afterwards.
			story.presentRecipes.Add(new RecipeAndFragment() { recipe = stew, fragmentNo = 4 });
			// With no characters, Speakers gives only the message window, the character
			// repositories and the player.
			Speakers();
			Rewards(stew);
			PresentItemService.Instance.recipeText = new LocalizedTextReference(null, "#{0} learned");
			// Replaces the empty achievement list that Common set, tying this task to PopularShop.
			AchievementUnlocker.Instance.quests = new[] { new AchievementUnlocker.AchievementQuestTask() { task = story, id = AchievementID.PopularShop } };
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;
			GameTimer.Instance.ResetGameTime(2, 9, 0, 0);

			// the cafe door on the way in
			SceneSequencer.Instance.StartChangeScene(QuestExecuter.Instance.OnEixtScene(this.cafe));
			// OnEixtScene(cafe) answers which scene lists leaving through the cafe door leads to.
			// With this IntoCafe task due, StartChangeScene is expected to load the story instead
			// of the cafe. The two waits then pass only when Story01 and afterwards Story02 become
			// the active scene.
			StepWhile(() => SceneManager.GetActiveScene().name != "Story01");
			StepWhile(() => SceneManager.GetActiveScene().name != "Story02");
			Assert.True(QuestExecuter.Instance.InQuestConversetion);
			StepWhile(() => SceneManager.GetActiveScene().name != "Cafe01" || SceneSequencer.Instance.IsLoading);

			// Back in the cafe the quest conversation flag is off again, the progress is past the
			// task, and the clock shows 9:00 plus three hours.
			Assert.False(QuestExecuter.Instance.InQuestConversetion);
			Assert.Equal(20001, QuestConditionRepository.Instance.QuestMainProgress);
			Assert.Equal(2, GameTimer.Instance.GameTime.Days);
			Assert.Equal(12, GameTimer.Instance.GameTime.Hours);
			// The finished-story time is a GameTime whose ticks are read as a TimeSpan; its hour
			// matches the clock's 12.
			Assert.Equal(12, new TimeSpan(QuestConditionRepository.Instance.QuestMainCondition.storyConvesationFinishedTime.Ticks).Hours);
			Assert.False(SceneSequencer.Instance.IsEventScene);
			Assert.True(AchievementService.Instance.IsUnlocked(AchievementID.PopularShop));
			// the task's recipe once the cafe has faded in
			Assert.False(RecipeConditionRepository.Instance.Find(stew).Available);
			// Waits until the fade screen is in FadeIn mode and has finished. Only then is the
			// stew asserted available, with a single action log panel reporting the reward.
			StepWhile(() => TransitionFadeScreen.Instance.fadeMode != TransitionFadeScreen.FadeMode.FadeIn || !TransitionFadeScreen.Instance.finished);
			Assert.True(RecipeConditionRepository.Instance.Find(stew).Available);
			Assert.Single(ActionLogWindow.Instance.GetComponentsInChildren<ActionLogPanel>());
		}

		// The daily flowchart: the Daily block gathers candidates with the given commands; a block per name
		// holds a line.
		static Conversation DailyConversation(GameObject npc, Action<Fungus.Block> selections, params string[] lineBlocks)
		{
			// Candidates come from the Daily block's commands. Every other block holds one Say
			// whose text is its own name, so Runs can count which candidate played.
			Conversation conversation = NewConversation(npc);
			selections(conversation.conversationFlow.AddBlock("Daily"));
			foreach (string name in lineBlocks)
			{
				conversation.conversationFlow.AddBlock(name).AddCommand<Fungus.Say>().storyText = name;
			}
			return conversation;
		}

		static int Runs(Conversation conversation, string block)
		{
			// GetExecutionCount counts how many times the block has run. FindBlock needs a block
			// with that name; without one, the call on its result would throw.
			return conversation.conversationFlow.FindBlock(block).GetExecutionCount();
		}

		[Fact]
		public void ADailyTalkPicksALineThatFitsAndRunsIt()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			// Progress is exactly 20000, where Early's range ends and Middle's begins. Only Middle
			// is expected to run, so a range's lower bound counts as inside and its upper bound as
			// outside.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 20000;
			// Sunny weather keeps the Rainy candidate out.
			Weather.Instance.SetWeather(WeatherType.Sunny);
			Player();
			GameObject npc = Npc(Chara("Baker"));
			Conversation conversation = DailyConversation(npc, daily =>
			{
				SelectionQuestProgress progress = daily.AddCommand<SelectionQuestProgress>();
				progress.quest = this.main;
				progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Early", overProgress = 0, underProgress = 20000 });
				progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Middle", overProgress = 20000, underProgress = 30000 });
				SelectionWeather weather = daily.AddCommand<SelectionWeather>();
				weather.weatherBlocks.Add(new SelectionWeather.WeatherBlock() { weather = WeatherType.Rainy, blockName = "Rain" });
			}, "Early", "Middle", "Rain");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			StepWhile(() => ConversationSequencer.InConversation);

			// Exactly one line block ran, and the sequencer still names Middle as the daily block
			// after the talk.
			Assert.Equal(1, Runs(conversation, "Middle"));
			Assert.Equal(0, Runs(conversation, "Early") + Runs(conversation, "Rain"));
			Assert.Equal("Middle", ConversationSequencer.Instance.GetDailyConversationBlock().blockName);
			// None of these tasks has a trigger, so a daily talk leaves the progress where it was.
			Assert.Equal(20000, QuestConditionRepository.Instance.QuestMainProgress);
		}

		[Fact]
		public void TheSelectorPicksAtRandomAmongTheCandidatesThatHaveABlock()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			QuestConditionRepository.Instance.QuestMainCondition.progress = 20000;
			Player();
			GameObject npc = Npc(Chara("Baker"));
			Conversation conversation = DailyConversation(npc, daily =>
			{
				SelectionQuestProgress progress = daily.AddCommand<SelectionQuestProgress>();
				progress.quest = this.main;
				// All four ranges span 0 to 90000, so every name is a candidate at 20000; only
				// "NoSuchBlock" has no block.
				foreach (string name in new[] { "A", "B", "C", "NoSuchBlock" })
				{
					progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = name, overProgress = 0, underProgress = 90000 });
				}
			}, "A", "B", "C");

			// A fixed seed keeps the 30 picks the same on every run.
			UnityEngine.Random.InitState(7);
			// Each talk returns to Idle before the next begins, so the picks never overlap.
			for (int i = 0; i < 30; i++)
			{
				Assert.True(FieldActionConversation.Talk(npc, conversation));
				StepWhile(() => ConversationSequencer.InConversation);
			}

			// every candidate comes up, the last one too, and a name without a block never does
			Assert.Equal(30, Runs(conversation, "A") + Runs(conversation, "B") + Runs(conversation, "C"));
			// 30 runs in total across A, B and C means no pick ever landed on the missing block.
			// Each count falls between 4 and 20 against an even share of 10, so every candidate, C
			// included, is drawn.
			Assert.All(new[] { "A", "B", "C" }, name => Assert.InRange(Runs(conversation, name), 4, 20));
		}

		[Fact]
		public void ATaskStartsOnlyOnItsTriggerInItsTimeSlotAfterItsWaitDaysWithEnoughReputation()
		{
			SceneList scene = List("Story01", StoryPath);
			// The task needs a field entry, the 10:00–14:00 slot, two days since the last story
			// and a reputation of 10.
			QuestTask task = Task(20000, QuestTask.TriggrType.IntoField, scene);
			task.timeSlot = Asset<TimeSlot>("Noon");
			task.timeSlot.startTime = new GameTime(TimeSpan.FromHours(10));
			task.timeSlot.endTime = new GameTime(TimeSpan.FromHours(14));
			task.waitDays = 2;
			task.reputation = 10f;
			Common(Task(10000), task, Task(30000), Task(90000));
			QuestCondition condition = QuestConditionRepository.Instance.QuestMainCondition;
			condition.progress = 10001;
			// The last story ended on day 1 at 12:00, so day 3 is the first day at least two days
			// later.
			condition.storyConvesationFinishedTime = new GameTime(new TimeSpan(1, 12, 0, 0));
			// a flowchart's EvaluateQuest on the field-entry trigger, writing its result into two variables
			Fungus.Flowchart flowchart = new GameObject("Flowchart").AddComponent<Fungus.Flowchart>();
			// EvaluateQuest writes whether a task fired into "found" and the task's scene list
			// into "next", through the Fungus references set on its fields below.
			Fungus.BooleanVariable found = flowchart.AddVariable<Fungus.BooleanVariable>("found");
			SceneListVariable next = flowchart.AddVariable<SceneListVariable>("next");
			EvaluateQuest evaluate = flowchart.AddBlock("Evaluate").AddCommand<EvaluateQuest>();
			Set(evaluate, "triggerType", QuestTask.TriggrType.IntoField);
			Set(evaluate, "result", new Fungus.BooleanData() { booleanRef = found });
			Set(evaluate, "resultSceneList", new SceneListData() { sceneListRef = next });
			// Each evaluation resets the clock to the given day and hour and sets the reputation.
			// It then runs the block and expects it to finish at once, with no frame stepped.
			Func<int, int, float, bool> evaluateAt = (day, hour, reputation) =>
			{
				GameTimer.Instance.ResetGameTime(day, hour, 0, 0);
				CafeReputation.Instance.Reputation = reputation;
				flowchart.ExecuteBlock("Evaluate");
				Assert.False(flowchart.HasExecutingBlocks());
				return found.Value;
			};

			Assert.False(evaluateAt(3, 9, 10f));   // before the time slot
			Assert.False(evaluateAt(2, 11, 10f));  // one day after the last story, two to wait
			Assert.False(evaluateAt(3, 11, 9f));   // reputation short
			task.triggerType = QuestTask.TriggrType.IntoCafe;
			Assert.False(evaluateAt(3, 11, 10f));  // another trigger
			// None of the refused evaluations moved the progress off 10001.
			Assert.Equal(10001, condition.progress);
			task.triggerType = QuestTask.TriggrType.IntoField;
			// Day 3 at 11:00, reputation 10 and the field trigger together pass: the task's own
			// scene list comes back, and the progress moves to 20001.
			Assert.True(evaluateAt(3, 11, 10f));
			Assert.Same(scene, next.Value);
			Assert.Equal(20001, condition.progress);
		}

		[Fact]
		public void QuestCharactersAppearEachMorningOnlyWithinTheirProgressWindow()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			// The mayor is given a prefab to spawn from and a progress window of 20000 to 30000.
			QuestNpc mayor = Asset<QuestNpc>("Mayor");
			mayor.overProgress = 20000;
			mayor.underProgress = 30000;
			mayor.uniqueNpcPrefab = EngineHost.CreatePrefab("Mayor");
			// the baker, listed first, already walks the cafe as a customer: it is left there
			Character baker = Chara("Baker");
			QuestNpc bakerQuest = Asset<QuestNpc>("BakerQuest");
			bakerQuest.character = baker;
			bakerQuest.overProgress = 10000;
			bakerQuest.underProgress = 30000;
			// The cafe is registered again so that building it places the baker as an actor of
			// NpcAI priority.
			EngineHost.RegisterScene(CafePath, s => Npc(baker).GetComponent<ConversationActor>().priority = ConversationActor.ActorPriority.NpcAI);
			QuestNpcList list = Asset<QuestNpcList>("QuestNpcs");
			list.list.Add(bakerQuest);
			list.list.Add(mayor);
			GameObject npcs = new GameObject("Npcs");
			npcs.AddComponent<NpcSystem>();
			npcs.AddComponent<QuestNpcSpawner>().questNpcList = list;
			// One frame so the NPC system and the spawner start before the first morning.
			EngineHost.Step();

			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;
			// At progress 10001 the morning is expected to bring a clone of the mayor's prefab and
			// an entity for it, and no entity for the baker.
			SceneSequencer.Instance.StartCafeMorning();
			StepWhile(() => SceneManager.GetActiveScene().name != "Cafe01" || SceneSequencer.Instance.IsLoading);
			Assert.NotNull(GameObject.Find("Mayor(Clone)"));
			Assert.NotNull(mayor.GetEntity());
			Assert.Null(bakerQuest.GetEntity());

			// At 20001 the mayor's clone is expected to be gone within 60 frames of the next
			// morning, and its entity with it.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 20001;
			SceneSequencer.Instance.StartCafeMorning();
			StepWhile(() => SceneSequencer.Instance.IsLoading || GameObject.Find("Mayor(Clone)") != null, 60);
			Assert.Null(mayor.GetEntity());
		}

		/// <summary>The asset's typewriter (wait, add one to the shown length, compare, loop): one more character a frame.</summary>
		sealed class TypeOut : FsmStateAction
		{
			/// <summary>
			/// text holds the UguiNovelText whose generator is advanced; length holds the full
			/// length that the SetText state writes.
			/// </summary>
			public FsmObject text;
			public FsmInt length;
			public override void OnUpdate()
			{
				// Each update shows one more character and finishes once the shown length reaches
				// the full length, so an 8-character line takes 8 updates. A full length of 0
				// still shows one character before finishing.
				Utage.UguiNovelTextGenerator generator = ((Utage.UguiNovelText)this.text.Value).TextGenerator;
				generator.LengthOfView++;
				if (generator.LengthOfView >= this.length.Value)
				{
					this.Finish();
				}
			}
		}

		// The message window and its FSM as the asset holds it: StartMessage -> set the text, fit the
		// window -> type it out with the speaker's lips moving -> wait for any key -> finished.
		static Utage.UguiNovelText MessageWindows(GameObject common)
		{
			// The window is built inactive with an 800 by 200 rect and is activated only once its
			// FSM and variables are in place.
			GameObject windowObject = new GameObject("MessageWindow", typeof(RectTransform));
			windowObject.SetActive(false);
			((RectTransform)windowObject.transform).sizeDelta = new Vector2(800f, 200f);
			MessageWindow window = windowObject.AddComponent<MessageWindow>();
			window.defaultSkin = ScriptableObject.CreateInstance<MessageWindowSkin>();
			window.frameImage = windowObject.AddComponent<UnityEngine.UI.Image>();
			window.tailImage = new GameObject("Tail").AddComponent<UnityEngine.UI.Image>();
			Utage.UguiNovelText text = new GameObject("Text", typeof(RectTransform)).AddComponent<Utage.UguiNovelText>();
			text.transform.SetParent(windowObject.transform);
			PlayMakerFSM fsm = windowObject.AddComponent<PlayMakerFSM>();
			window.messageWindowFSM = fsm;
			FsmVariables v = fsm.FsmVariables;
			// "text" and "window" are filled here; "length" and "talker" are filled by the SetText
			// state for Type and Wait to use.
			FsmObject textObject = v.GetFsmObject("text");
			textObject.Value = text;
			FsmGameObject windowGo = v.GetFsmGameObject("window");
			windowGo.Value = windowObject;
			FsmInt length = v.GetFsmInt("length");
			FsmGameObject speaker = v.GetFsmGameObject("talker");
			Fsm f = fsm.Fsm;
			f.AddState("Idle", new Do(x => v.GetFsmBool("finished").Value = true));
			// SetText's three actions run in order: write the message with none of it shown and
			// report its length, fit the window to the text, then fetch the current speaker into
			// "talker".
			f.AddState("SetText", new UtageNovelTextSet() { text = textObject, message = v.GetFsmString("message"), resultTextLength = length, LengthOfView = 0 },
				new FitMessageWindowSize() { text = textObject, messageWindow = windowGo }, new ConversationGetSpeaker() { result = speaker });
			// Lip sync starts on entering Type and runs while TypeOut reveals the text. Wait stops
			// it and then waits for any key, whose NEXT event returns to Idle.
			f.AddState("Type", new StartLipSync() { speaker = speaker }, new TypeOut() { text = textObject, length = length });
			f.AddState("Wait", new StopLipSync() { speaker = speaker }, new MessageWindowWaitAnyKey() { sendEvent = new FsmEvent("NEXT") });
			// StartMessage and Close have no source state; every other transition here leads on
			// from one named state.
			f.AddTransition(null, "StartMessage", "SetText");
			f.AddTransition(null, "Close", "Idle");
			f.AddTransition("SetText", Fsm.FinishedEventName, "Type");
			f.AddTransition("Type", Fsm.FinishedEventName, "Wait");
			f.AddTransition("Wait", "NEXT", "Idle");
			// The options and the window manager go on the object passed in, which is Speakers'
			// Characters object. The manager knows only this one window.
			common.AddComponent<OptionInfo>();
			common.AddComponent<MessageWindowManager>().messageWindowList = new List<MessageWindow>() { window };
			windowObject.SetActive(true);
			return text;
		}

		// A conversation's text table in the localized text bundles.
		static LocalizedTextPath Lines(string path, params string[] pairs)
		{
			// The text path asset and its table both take the path as their name; the table maps
			// each ID to its line.
			LocalizedTextPath textPath = Asset<LocalizedTextPath>(path);
			textPath.Path = path;
			BRIMELIN.TextAsset table = Asset<BRIMELIN.TextAsset>(path);
			// pairs alternates ID and text, e.g. ("Line01", "Thanks!", "Line02", "Pity."). An odd
			// count makes pairs[i + 1] run past the end and throw.
			for (int i = 0; i < pairs.Length; i += 2)
			{
				table.Add(pairs[i], pairs[i + 1]);
			}
			// The table is registered in the English texts bundle under an asset path built from
			// path, e.g. "assets/brimelin/localize/texts/en/conversation/Baker.asset" for
			// "conversation/Baker".
			AssetBundle.Register(AssetBundleEntity.GetPath("localize/texts/en"), "assets/brimelin/localize/texts/en/" + path + ".asset", table);
			// Texts runs after the registration, so the repositories start over with this table
			// already registered.
			Texts();
			return textPath;
		}

		// The texts open their bundles once, at the first start of the game.
		static void Texts()
		{
			// BuildInformation is registered at its resource path before the repositories are
			// reset.
			Resources.Register(BuildInformation.resourcePath, ScriptableObject.CreateInstance<BuildInformation>());
			foreach (var s in new[] { Tuple.Create(typeof(LocalizedTextRepository), "initialized"), Tuple.Create(typeof(LocalizedTextRepository), "textDictionary"), Tuple.Create(typeof(LocaleRepository), "initialized") })
			{
				// By reflection on private statics, the bool flags go back to false and the
				// dictionary to null, so Initialize below runs as it would on a first start.
				FieldInfo field = s.Item1.GetField(s.Item2, BindingFlags.Static | BindingFlags.NonPublic);
				field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
			}
			LocalizedTextRepository.Initialize();
		}

		// The characters, their names and the conversation's text parameters, and the message window.
		static Utage.UguiNovelText Speakers(params Character[] all)
		{
			// No gift list: the character repository's presentRecipes is set to null.
			return Speakers(null, all);
		}

		static Utage.UguiNovelText Speakers(PresentRecipeList gifts, params Character[] all)
		{
			// the text parser's hook is static and its owner lives for the whole run: back to a first start
			Utage.TextParser.CallbackCalcExpression = null;
			GameObject names = new GameObject("Characters");
			// Inactive while the repositories get their lists and the message window is built on
			// it; the player is made only after activation.
			names.SetActive(false);
			CharacterList characters = Asset<CharacterList>("Characters");
			// The characters the repository knows are exactly those passed in.
			characters.list.AddRange(all);
			CharacterRepository repository = names.AddComponent<CharacterRepository>();
			Set(repository, "characterList", characters);
			Set(repository, "presentRecipes", gifts);
			names.AddComponent<CharacterConditionRepository>();
			names.AddComponent<CharacterRollDefiner>();
			names.AddComponent<ConversationParameter>();
			Utage.UguiNovelText text = MessageWindows(names);
			names.SetActive(true);
			Player();
			// One frame after activation, before the caller sets arrangement names or starts a
			// talk.
			EngineHost.Step();
			return text;
		}

		// A daily conversation whose only fitting candidate says one line of its text table.
		Conversation OneLine(GameObject npc, string line)
		{
			Conversation conversation = DailyConversation(npc, daily =>
			{
				SelectionQuestProgress progress = daily.AddCommand<SelectionQuestProgress>();
				progress.quest = this.main;
				// The single range from 0 to 90000 makes "Line" the only candidate at every
				// progress the tests use.
				progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Line", overProgress = 0, underProgress = 90000 });
			});
			// The text table path comes from the NPC's name, so each NPC gets its own table; the
			// line is stored under the ID Line01.
			conversation.localizedText = new LocalizedTextReference(Lines("conversation/" + npc.name, "Line01", line), string.Empty);
			// BRIMELIN's Say looks its text up by ID in the conversation's table, where Fungus.Say
			// shows its literal storyText.
			conversation.conversationFlow.AddBlock("Line").AddCommand<BRIMELIN.FungusIntegration.Say>().textID = "Line01";
			return conversation;
		}

		static EventSceneAnimationChanger Model(GameObject owner)
		{
			// The controller has an idle loop and the two event base clips. The changer's
			// animation list is empty, and in the lip sync test only IsAutoLipSync is read from
			// it.
			GameObject model = new GameObject("Model");
			model.transform.SetParent(owner.transform);
			Animator animator = model.AddComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController("Npc", new AnimationClip("Idle", 1f, true), new AnimationClip("EventBaseClip0", 1f), new AnimationClip("EventBaseClip1", 1f));
			EventSceneAnimationChanger changer = model.AddComponent<EventSceneAnimationChanger>();
			Set(changer, "animationList", ScriptableObject.CreateInstance<AnimationList>());
			return changer;
		}

		[Fact]
		public void ALineIsShownWithNamesExpandedTypedOutWithLipSyncAndWaitsForAKey()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Character ann = Chara("Ann");
			Character baker = Chara("Baker");
			Utage.UguiNovelText text = Speakers(ann, baker);
			// Arrangement names are what reach the screen: Ann's is "Ann" and the baker's is "Mr.
			// Bun".
			CharacterRollDefiner.Instance.playerCharacter = ann;
			CharacterConditionRepository.Instance.Find(ann).ArrangementName = "Ann";
			CharacterConditionRepository.Instance.Find(baker).ArrangementName = "Mr. Bun";
			GameObject npc = Npc(baker);
			EventSceneAnimationChanger lips = Model(npc);
			// <param=PlayerName> is expanded to the player character's arrangement name, giving
			// "Hi, Ann!", which is eight characters long.
			Conversation conversation = OneLine(npc, "Hi, <param=PlayerName>!");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			// Four frames in, the speaker name is set and the text is fully written, but only 1 to
			// 7 characters are shown, with lip sync running.
			EngineHost.Step(4);
			MessageWindow window = MessageWindowManager.Instance.Find(null);
			Assert.Equal("Mr. Bun", window.messageWindowFSM.FsmVariables.GetFsmString("speakerName").Value);
			Assert.Equal("Hi, Ann!", new Utage.TextData(text.text).NoneMetaString);
			Assert.InRange(text.TextGenerator.LengthOfView, 1, 7);
			Assert.True(lips.IsAutoLipSync);

			// Twelve more frames are enough for all 8 characters. The window then waits for a key,
			// with lip sync stopped and the conversation still open.
			EngineHost.Step(12);
			Assert.Equal(8, text.TextGenerator.LengthOfView);
			Assert.False(lips.IsAutoLipSync);
			Assert.True(ConversationSequencer.InConversation);

			// Space answers the Wait state, and the talk is then expected to end within 10 frames.
			EngineInput.Press(KeyCode.Space);
			StepWhile(() => ConversationSequencer.InConversation, 10);
			Assert.True(window.Finished);
		}

		[Fact]
		public void AfterATradeTheCharacterSaysOnlyTheLineForTheAnswerGiven()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Character baker = Chara("Baker");
			Utage.UguiNovelText text = Speakers(Chara("Ann"), baker);
			// Only the baker's arrangement name is set; the player's is left as it is.
			CharacterConditionRepository.Instance.Find(baker).ArrangementName = "Mr. Bun";
			GameObject npc = Npc(baker);
			Conversation conversation = DailyConversation(npc, daily =>
			{
				SelectionQuestProgress progress = daily.AddCommand<SelectionQuestProgress>();
				progress.quest = this.main;
				progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Line", overProgress = 0, underProgress = 90000 });
			});
			// Two lines in the table: Line01 for the yes answer and Line02 for the no answer.
			conversation.localizedText = new LocalizedTextReference(Lines("conversation/" + npc.name, "Line01", "Thanks!", "Line02", "Pity."), string.Empty);
			Fungus.Block line = conversation.conversationFlow.AddBlock("Line");
			// The Line block holds both answers in order. With the answer No, TradeYes is expected
			// to pass without showing, and TradeNo to show "Pity." and stay active while it waits
			// for a key.
			Line<TradeYes>(line, c => c.textID = "Line01");
			Line<TradeNo>(line, c => c.textID = "Line02");
			// the answer TradeSelect took from the player's dialog
			ConvesationTrade.result = ConvesationTrade.TradeResult.No;

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			// Twenty frames cover the Daily block, the pick and typing out the five characters of
			// "Pity.".
			EngineHost.Step(20);
			Assert.Equal("Pity.", new Utage.TextData(text.text).NoneMetaString);
			Assert.IsType<TradeNo>(line.activeCommand);
			EngineInput.Press(KeyCode.Space);
			StepWhile(() => ConversationSequencer.InConversation, 10);
			Assert.False(ConversationSequencer.InConversation);
		}

		[Fact]
		public void NamesFollowTheChosenPlayerAndTheHelperSpeaksUnderItsOwnName()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Character boy = Chara("Boy");
			Character girl = Chara("Girl");
			Character helper = Chara("HelperEntity");
			Utage.UguiNovelText text = Speakers(boy, girl, helper);
			CharacterRollDefiner roles = CharacterRollDefiner.Instance;
			roles.boyCharacter = boy;
			roles.girlCharacter = girl;
			roles.helperEntityCharacter = helper;
			// SetPlayerGirl makes the girl the player character.
			roles.SetPlayerGirl();
			// Kai is the boy's arrangement name and Mia the girl's.
			CharacterConditionRepository.Instance.Find(boy).ArrangementName = "Kai";
			CharacterConditionRepository.Instance.Find(girl).ArrangementName = "Mia";
			// the helper's actor in a scene stands for whichever child the player did not choose
			GameObject npc = Npc(helper);
			// PlayerName becomes Mia and HelperName becomes Kai. "Nope" is no known parameter and
			// is not replaced; the assertion spells out the text the parser writes in its place.
			Conversation conversation = OneLine(npc, "<param=PlayerName> and <param=HelperName>: <param=Nope>");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			// Two frames are enough for the speaker name and the full text to be set.
			EngineHost.Step(2);

			// The helper's actor speaks as Kai, the boy's arrangement name.
			Assert.Equal("Kai", MessageWindowManager.Instance.Find(null).messageWindowFSM.FsmVariables.GetFsmString("speakerName").Value);
			Assert.Equal("Mia and Kai: 未知のパラメタ = Nope", new Utage.TextData(text.text).NoneMetaString);
		}

		static T Line<T>(Fungus.Block block, Action<T> init) where T : Fungus.Command
		{
			// Fungus runs a block's commands in the order they are added, so each Line call
			// appends one step to the block.
			T command = block.AddCommand<T>();
			init(command);
			return command;
		}

		[Fact]
		public void AStorysBubblesFadesAndTweensDoTheirWorkAndTheStoryGoesOn()
		{
			// A half-second particle system, so a non-looping bubble plays out soon after it
			// appears.
			GameObject bubble = EngineHost.CreatePrefab("Surprise");
			ParticleSystem particles = bubble.AddComponent<ParticleSystem>();
			ParticleSystem.MainModule particlesMain = particles.main;
			particlesMain.duration = 0.5f;
			EmotionEffect surprise = Asset<EmotionEffect>("Surprise");
			surprise.prefab = bubble;
			// Filled by the story scene's builder when the scene loads; both stay null until then,
			// which the first wait below allows for.
			GameObject actor = null;
			Fungus.Block main = null;
			EngineHost.RegisterScene(StoryPath, StoryScene((b, stage) =>
			{
				main = b;
				// The story scene's main camera, placed at (0, 1, -5).
				GameObject camera = new GameObject("Camera");
				camera.tag = "MainCamera";
				camera.AddComponent<Camera>().transform.position = new Vector3(0f, 1f, -5f);
				actor = new GameObject("Baker");
				actor.transform.SetParent(stage.transform);
				// The story: a looping bubble, a half-second walk to x = 2, a half-second fade out
				// and fade in, a stop of the looping bubble, and a last bubble the block waits
				// for.
				Line<Emotion>(b, c => { c.target = actor; c.emotionEffect = surprise; c.loop = true; });
				Line<MoveTo>(b, c => { c._targetObject = actor; c._toPosition = new Vector3(2f, 0f, 0f); c._duration = 0.5f; });
				Line<BRIMELIN.FungusIntegration.FadeOut>(b, c => c.durationSeconds = 0.5f);
				Line<BRIMELIN.FungusIntegration.FadeIn>(b, c => c.durationSeconds = 0.5f);
				Line<StopEmotion>(b, c => c.target = actor);
				Line<Emotion>(b, c => { c.target = actor; c.emotionEffect = surprise; c.waitUntilFinished = true; });
			}));
			QuestTask story = Task(20000, QuestTask.TriggrType.IntoCafe, List("Story01", StoryPath));
			Common(Task(10000), story, Task(30000), Task(90000));
			story.nextScene = this.field;
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;

			// Leaving the cafe with this IntoCafe task due leads into the story; the task's
			// nextScene is the field.
			SceneSequencer.Instance.StartChangeScene(QuestExecuter.Instance.OnEixtScene(this.cafe));
			// Waits until the scene is built and its Main block is running.
			StepWhile(() => main == null || !main.IsExecuting());
			// Six frames in, the looping bubble is out and the walk is part way: x is between 0.1
			// and 1.9 on the way to 2.
			EngineHost.Step(6);
			Assert.NotNull(GameObject.Find("Surprise(Clone)"));
			Assert.IsType<MoveTo>(main.activeCommand);
			Assert.InRange(actor.transform.position.x, 0.1f, 1.9f);

			// Once the walk ends, the actor stands at (2, 0, 0) and the fade out has started.
			StepWhile(() => main.activeCommand is MoveTo);
			Assert.Equal(new Vector3(2f, 0f, 0f), actor.transform.position);
			Assert.Equal(TransitionFadeScreen.FadeMode.FadeOut, TransitionFadeScreen.Instance.fadeMode);
			// The first wait runs until FadeIn is the active command, the second until it is done.
			StepWhile(() => !(main.activeCommand is BRIMELIN.FungusIntegration.FadeIn));
			StepWhile(() => main.activeCommand is BRIMELIN.FungusIntegration.FadeIn);
			Assert.Equal(TransitionFadeScreen.FadeMode.FadeIn, TransitionFadeScreen.Instance.fadeMode);
			// the looping bubble stops; the last one holds the story until it has played out
			EngineHost.Step(2);
			// Counting the stage's whole subtree, one bubble is left, the last one, while its
			// Emotion command is still active.
			Assert.Single(actor.transform.parent.GetComponentsInChildren<EmotionEffectEntity>());
			Assert.IsType<Emotion>(main.activeCommand);
			// The story's next scene is the field, which is expected to load within 600 frames.
			StepWhile(() => SceneManager.GetActiveScene().name != "Field" || SceneSequencer.Instance.IsLoading, 600);
		}

		[Fact]
		public void TheConversationTakesTheFieldCameraAndGivesItBack()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Character ann = Chara("Ann");
			Speakers(ann);
			CharacterRollDefiner.Instance.playerCharacter = ann;
			// Made before the talk so that it is in place when the conversation starts.
			new GameObject("ConversationCamera").AddComponent<ConversationMainCamera>();
			// the field's camera rig: free look -> pivot -> camera
			GameObject rig = new GameObject("FreeLookCameraRig");
			// The two rig components the talk is expected to switch off and then back on.
			UnityStandardAssets.Cameras.FreeLookCam freeLook = rig.AddComponent<UnityStandardAssets.Cameras.FreeLookCam>();
			UnityStandardAssets.Cameras.ProtectCameraFromWallClip wallClip = rig.AddComponent<UnityStandardAssets.Cameras.ProtectCameraFromWallClip>();
			GameObject pivot = new GameObject("Pivot");
			pivot.transform.SetParent(rig.transform);
			GameObject cameraObject = new GameObject("MainCamera");
			cameraObject.tag = "MainCamera";
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.fieldOfView = 60f;
			cameraObject.transform.SetParent(pivot.transform);
			// The camera's home position (0, 2, -4) and its field of view of 60 are what the end
			// of the talk is expected to restore.
			cameraObject.transform.position = new Vector3(0f, 2f, -4f);
			GameObject npc = Npc(Chara("Baker"));
			Conversation conversation = DailyConversation(npc, daily =>
			{
				SelectionQuestProgress progress = daily.AddCommand<SelectionQuestProgress>();
				progress.quest = this.main;
				progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Close", overProgress = 0, underProgress = 90000 });
			});
			// The only candidate moves the main camera from x = 0 to (1, 1.5, 1) over one second,
			// so 30 frames in it is part way, with x between 0.2 and 0.8.
			Line<MoveTo>(conversation.conversationFlow.AddBlock("Close"), c => { c._targetObject = cameraObject; c._toPosition = new Vector3(1f, 1.5f, 1f); c._duration = 1f; });
			// the story's staged camera, switched on by its line
			GameObject staged = new GameObject("CloseUp");
			// The close-up camera stays inactive until the middle of the talk; its field of view
			// is 30.
			staged.SetActive(false);
			staged.AddComponent<Camera>().fieldOfView = 30f;
			staged.AddComponent<ConversationCamera>();
			// One frame so the conversation camera and the rig are running before the talk.
			EngineHost.Step();

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			EngineHost.Step(30);
			Assert.True(ConversationSequencer.InConversation);
			Assert.False(freeLook.enabled);
			Assert.False(wallClip.enabled);
			Assert.InRange(cameraObject.transform.position.x, 0.2f, 0.8f);
			// Switching on the staged camera is expected to give the main camera its field of view
			// of 30.
			staged.SetActive(true);
			EngineHost.Step();
			Assert.Equal(30f, camera.fieldOfView);

			// After the talk both rig components are on again, and the camera is back under the
			// pivot at its home position with a field of view of 60.
			StepWhile(() => ConversationSequencer.InConversation);
			Assert.True(freeLook.enabled);
			Assert.True(wallClip.enabled);
			Assert.Same(pivot.transform, cameraObject.transform.parent);
			Assert.Equal(new Vector3(0f, 2f, -4f), cameraObject.transform.position);
			Assert.Equal(60f, camera.fieldOfView);
			// The ConversationMainCamera made in this test outlives it, so the static events are
			// cleared once more before the next test.
			ForgetConversationListeners();
		}

		[Fact]
		public void AStoryWalksTheActorInItsClipWhoseEventsChangeTheFaceThenStandsItIdle()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			// The actor is named Baker; its model child stays inactive until the animator, the
			// changer and the event receiver are all set.
			GameObject actor = new GameObject("Baker");
			GameObject model = new GameObject("Model");
			model.SetActive(false);
			model.transform.SetParent(actor.transform);
			// A half-second looping walk whose event at 0.1 s calls ChangeEmotion with "Smile".
			AnimationClip walk = new AnimationClip("Baker@Walk", 0.5f, true);
			walk.AddEvent(new AnimationEvent() { time = 0.1f, functionName = "ChangeEmotion", stringParameter = "Smile" });
			AnimationClip idle = new AnimationClip("Baker@Idle", 1f, true);
			Animator animator = model.AddComponent<Animator>();
			// The controller offers idle, the two event base clips and a face clip.
			animator.runtimeAnimatorController = new RuntimeAnimatorController("Npc", idle, new AnimationClip("EventBaseClip0", 1f), new AnimationClip("EventBaseClip1", 1f), new AnimationClip("EventFaceClip", 1f));
			AnimationList list = ScriptableObject.CreateInstance<AnimationList>();
			// The base clips are idle then walk; the face and eye lists each hold Normal then
			// Smile, so Smile is index 1 in both.
			list.baseAnimations = new[] { idle, walk };
			list.faceAnimations = new[] { new AnimationClip("Face@Normal", 1f), new AnimationClip("Face@Smile", 1f) };
			list.eyeAnimations = new[] { new AnimationClip("Eye@Normal", 1f), new AnimationClip("Eye@Smile", 1f) };
			EventSceneAnimationChanger changer = model.AddComponent<EventSceneAnimationChanger>();
			Set(changer, "animationList", list);
			model.AddComponent<CharacterAnimationEventsReceiver>();
			model.SetActive(true);
			Fungus.Flowchart flowchart = new GameObject("Flowchart").AddComponent<Fungus.Flowchart>();
			Line<MoveTo>(flowchart.AddBlock("Main"), c =>
			{
				c._targetObject = actor;
				c._toPosition = new Vector3(0f, 0f, 2f);
				c._duration = 1f;
				// MoveTo asks for "@Walk" at the start and "@Idle" at the end, each from the
				// clip's beginning; the asserts expect the clips "Baker@Walk" and "Baker@Idle" to
				// be used.
				c.startAnimation = "@Walk";
				c.startAnimationOption.normalizedTime = 0f;
				c.stopAnimation = "@Idle";
				c.stopAnimationOption.normalizedTime = 0f;
			});
			EngineHost.Step();

			flowchart.ExecuteBlock("Main");
			// Ten frames in, the walk is playing and its event has fired: the face is Smile, and
			// EyeClipIndex is 1, Smile's place in the eye list.
			EngineHost.Step(10);
			Assert.Same(walk, changer.CurrentBaseClip);
			Assert.Equal("Baker@Walk", animator.GetCurrentAnimatorClipInfo(0)[0].clip.name);
			Assert.Equal("Smile", changer.CurrentFaceClipName);
			Assert.Equal(1, animator.GetInteger("EyeClipIndex"));
			// When the walk ends, the changer has switched to Baker@Idle and the animator plays
			// the idle clip.
			StepWhile(() => flowchart.HasExecutingBlocks());
			Assert.Equal("Baker@Idle", changer.CurrentBaseClipName);
			Assert.Same(idle, animator.GetCurrentAnimatorClipInfo(0)[0].clip);
		}

		[Fact]
		public void TheCafesCameraFollowsThePlayerAcrossTheFloorUpToItsWallsAndHoldsStillInATalk()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Speakers();
			GameObject player = new GameObject("Player");
			player.tag = "Player";
			GameObject cameraObject = new GameObject("MainCamera");
			cameraObject.tag = "MainCamera";
			Camera camera = cameraObject.AddComponent<Camera>();
			// The camera sits 8 units in front of the player's plane at z = 0, with a 16:9 view.
			camera.aspect = 16f / 9f;
			cameraObject.transform.position = new Vector3(0f, 2f, -8f);
			RoomClipRect floor = new GameObject("Floor").AddComponent<RoomClipRect>();
			// The floor runs from x = -20 to x = 20 (x from -20, width 40); those are the walls
			// the camera keeps within.
			Set(floor, "value", new Rect(-20f, 0f, 40f, 10f));
			GameObject rig = new GameObject("RoomCamera");
			rig.SetActive(false);
			RoomCameraController room = rig.AddComponent<RoomCameraController>();
			Set(room, "floorClipRects", new[] { floor });
			Set(room, "isDebugDraw", false);
			Set(room, "target", player);
			rig.SetActive(true);
			// halfView is the distance in x from the camera's centre to the right edge of its view
			// at depth 8, the player's plane.
			float halfView = camera.ViewportToWorldPoint(new Vector3(1f, 0f, 8f)).x - cameraObject.transform.position.x;

			// With the player at x = 10, the camera is expected to stop 0.6 halfView short of the
			// player, at 10 - 0.6 halfView, keeping its z of -8.
			player.transform.position = new Vector3(10f, 0f, 0f);
			EngineHost.Step();
			Assert.Equal(10f - halfView * 0.6f, cameraObject.transform.position.x, 3);
			Assert.Equal(-8f, cameraObject.transform.position.z, 3);
			// At x = 19 the camera is expected to stop at 20 - halfView, which puts the right edge
			// of the view exactly on the wall at 20.
			player.transform.position = new Vector3(19f, 0f, 0f);
			EngineHost.Step();
			Assert.Equal(20f - halfView, cameraObject.transform.position.x, 3);

			// a talk holds the camera where it is; its end lets it follow again
			GameObject npc = Npc(Chara("Baker"));
			Conversation conversation = DailyConversation(npc, daily =>
			{
				SelectionQuestProgress progress = daily.AddCommand<SelectionQuestProgress>();
				progress.quest = this.main;
				progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Step", overProgress = 0, underProgress = 90000 });
			});
			// The talk's only line is a half-second MoveTo of the NPC, so the talk lasts several
			// frames.
			Line<MoveTo>(conversation.conversationFlow.AddBlock("Step"), c => { c._targetObject = npc; c._toPosition = Vector3.one; c._duration = 0.5f; });
			Assert.True(FieldActionConversation.Talk(npc, conversation));
			// The player jumps to x = 0 during the talk, but the camera is expected to stay at 20
			// - halfView.
			player.transform.position = new Vector3(0f, 0f, 0f);
			EngineHost.Step();
			Assert.True(ConversationSequencer.InConversation);
			Assert.Equal(20f - halfView, cameraObject.transform.position.x, 3);
			// One frame after the talk ends, the camera has followed the player to x = 0 and now
			// trails it by 0.6 halfView on the side it came from.
			StepWhile(() => ConversationSequencer.InConversation);
			EngineHost.Step();
			Assert.Equal(halfView * 0.6f, cameraObject.transform.position.x, 3);
			// The static conversation events are cleared at the end, as in the field camera test.
			ForgetConversationListeners();
		}

		[Fact]
		public void TheFieldCameraTurnsAsTheOptionsSayAndItsResetKeyPutsItBehindThePlayer()
		{
			GameObject player = new GameObject("Player");
			// The player faces yaw 90, the camera reset key is bound to R, and left-right turning
			// is reversed in the options.
			player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			new GameObject("KeyBinds").AddComponent<KeyBindConditionRepository>();
			Set(KeyBindConditionRepository.Instance, "initialized", true);
			cInput.SetKey("CameraReset", "R");
			new GameObject("Options").AddComponent<OptionInfo>().IsCameraLRReverse = true;
			GameObject rig = new GameObject("FreeLookCameraRig");
			rig.SetActive(false);
			UnityStandardAssets.Cameras.FreeLookCam freeLook = rig.AddComponent<UnityStandardAssets.Cameras.FreeLookCam>();
			freeLook.SetTarget(player.transform);
			// FreeLookCamInfoSetter is expected to copy the options' rotate speed into the rig's
			// TurnSpeed; FreeLookCamAngleReset responds to the reset key.
			rig.AddComponent<FreeLookCamInfoSetter>();
			rig.AddComponent<FreeLookCamAngleReset>();
			rig.SetActive(true);
			EngineHost.Step();
			Assert.Equal(OptionInfo.Instance.CameraRotateSpeed, freeLook.TurnSpeed);

			// Two frames of Mouse X at 10, then released: the rig's yaw is expected to end between
			// 180 and 359.
			EngineInput.SetAxis("Mouse X", 10f);
			EngineHost.Step(2);
			EngineInput.SetAxis("Mouse X", 0f);
			float turned = rig.transform.eulerAngles.y;
			Assert.InRange(turned, 180f, 359f);
			// R is expected to bring the rig back to the player's yaw of 90, to one decimal place.
			EngineInput.Press(KeyCode.R);
			EngineHost.Step(2);
			Assert.Equal(90f, rig.transform.eulerAngles.y, 1);
		}

		// What a reward goes through: the recipes and their records, the action log, the sound player
		// (its options come with the message windows).
		static void Rewards(params Recipe[] recipes)
		{
			// Texts runs first, so the localized repositories start over before the reward texts
			// are used.
			Texts();
			GameObject common = new GameObject("Rewards");
			// Inactive until the recipe repository, the sound player and the action log window all
			// have their fields.
			common.SetActive(false);
			RecipeList list = Asset<RecipeList>("Recipes");
			list.list.AddRange(recipes);
			RecipeRepository repository = common.AddComponent<RecipeRepository>();
			Set(repository, "recipeList", list);
			Set(repository, "unidentifiedNames", Asset<LocalizedTextPath>("Unidentified"));
			common.AddComponent<RecipeConditionRepository>();
			common.AddComponent<SEPlayer>();
			common.AddComponent<AssetBundleRepository>();
			// Two 100-sample mono clips at 44100 Hz are registered, one in the non-playable SE
			// bundle and one in the SE bundle.
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/nonplayablese"), "assets/brimelin/audios/nonplayablese/voice.wav", AudioClip.Create("Voice", 100, 1, 44100, false));
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", "Silence", "wav"), AudioClip.Create("Silence", 100, 1, 44100, false));
			// The log panel prefab: a canvas group plus the panel with its text, image and item
			// icon.
			GameObject panel = EngineHost.CreatePrefab("ActionLogPanel");
			panel.AddComponent<CanvasGroup>();
			ActionLogPanel logPanel = panel.AddComponent<ActionLogPanel>();
			Set(logPanel, "logText", new GameObject("Text").AddComponent<UnityEngine.UI.Text>());
			Set(logPanel, "panelImage", panel.AddComponent<UnityEngine.UI.Image>());
			Set(logPanel, "itemIcon", new GameObject("Icon").AddComponent<UnityEngine.UI.Image>());
			ActionLogWindow log = common.AddComponent<ActionLogWindow>();
			Set(log, "ActionLogPanel", panel);
			ActionLogSprite sprites = Asset<ActionLogSprite>("LogSprites");
			// Four empty icon slots for recipe pieces.
			Set(sprites, "recipePieceIcons", new Sprite[4]);
			Set(log, "actionLogSprite", sprites);
			// This goes through PresentItemService.Instance, which Common makes, so Rewards works
			// only after Common; {0} and {1} are the format slots of the piece message.
			PresentItemService.Instance.recipeFragmentText = new LocalizedTextReference(null, "#{0} piece {1}");
			common.SetActive(true);
		}

		[Fact]
		public void ACharacterGivesARecipePieceOnceAfterTheTalkThatOffersIt()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Recipe stew = Asset<Recipe>("Stew");
			stew.localizedName = new LocalizedTextReference(null, "#Stew");
			Rewards(stew);
			Character baker = Chara("Baker");
			// The baker's gift: the block named Gift, and piece 1 of the stew as the reward.
			BRIMELIN.PresentRecipe gift = Asset<BRIMELIN.PresentRecipe>("BakersStew");
			gift.requirement = new PresentRequirement() { character = baker };
			gift.conversationBlockName = "Gift";
			gift.rewards = new List<RecipeAndFragment>() { new RecipeAndFragment() { recipe = stew, fragmentNo = 1 } };
			PresentRecipeList gifts = Asset<PresentRecipeList>("Gifts");
			gifts.list.Add(gift);
			Speakers(gifts, baker);
			GameObject npc = Npc(baker);
			// The Daily block holds only SelectionPresentRecipe, so Gift is the only block it can
			// offer.
			Conversation conversation = DailyConversation(npc, daily => daily.AddCommand<SelectionPresentRecipe>(), "Gift");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			StepWhile(() => ConversationSequencer.InConversation);
			// Piece 1 is unlocked and piece 0 is not, and one action log panel reports it.
			Assert.Equal(1, Runs(conversation, "Gift"));
			Assert.True(RecipeConditionRepository.Instance.Find(stew).FragmentUnlocked(1));
			Assert.False(RecipeConditionRepository.Instance.Find(stew).FragmentUnlocked(0));
			Assert.Single(ActionLogWindow.Instance.GetComponentsInChildren<ActionLogPanel>());

			// the piece is had: the next talk does not offer it again
			Assert.True(FieldActionConversation.Talk(npc, conversation));
			StepWhile(() => ConversationSequencer.InConversation);
			// The count stays at 1 across the second talk.
			Assert.Equal(1, Runs(conversation, "Gift"));
		}

		[Fact]
		public void AfterAStoryThePlayerStandsAtTheTasksStartPointInTheModelForTheScene()
		{
			// The story's Main block holds a single Fungus Say with no text set.
			EngineHost.RegisterScene(StoryPath, StoryScene((b, stage) => b.AddCommand<Fungus.Say>()));
			// Four model prefabs, all given to the player controller, which is expected to keep
			// one of them.
			GameObject[] models = Array.ConvertAll(new[] { "BoyCafe", "BoyField", "GirlCafe", "GirlField" }, EngineHost.CreatePrefab);
			QuestTask story = Task(20000, QuestTask.TriggrType.IntoCafe, List("Story01", StoryPath));
			// The task names the start point "BedSide", where the player is expected to stand
			// after the story.
			story.playerStartPointName = "BedSide";
			Common(Task(10000), story, Task(30000), Task(90000));
			// the cafe scene: its start points and the player
			PlayerController player = null;
			// The cafe is registered again so that building it gives two start points and a
			// player. The player object stays inactive until its controller has its models.
			EngineHost.RegisterScene(CafePath, scene =>
			{
				new GameObject("DefaultStartPoint").AddComponent<PlayerStartPoint>();
				GameObject bedSide = new GameObject("BedSide");
				bedSide.transform.position = new Vector3(4f, 0f, 2f);
				bedSide.AddComponent<PlayerStartPoint>();
				GameObject go = new GameObject("Player");
				go.SetActive(false);
				go.tag = "Player";
				// A NavMeshAgent on a child; together with one model this makes the player's two
				// children.
				new GameObject("NavMeshAgent").AddComponent<UnityEngine.AI.NavMeshAgent>().transform.SetParent(go.transform);
				go.AddComponent<PlayerModelSelector>();
				player = go.AddComponent<PlayerController>();
				Set(player, "modelPrefabs", models);
				go.SetActive(true);
			});
			story.nextScene = this.cafe;
			Character boy = Chara("Boy");
			Character girl = Chara("Girl");
			Speakers(boy, girl);
			// The girl is made the player below, so the cafe model expected is "GirlCafe".
			CharacterRollDefiner.Instance.boyCharacter = boy;
			CharacterRollDefiner.Instance.girlCharacter = girl;
			CharacterRollDefiner.Instance.SetPlayerGirl();
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;

			SceneSequencer.Instance.StartChangeScene(QuestExecuter.Instance.OnEixtScene(this.cafe));
			StepWhile(() => SceneManager.GetActiveScene().name != "Cafe01" || SceneSequencer.Instance.IsLoading);

			// The player stands at BedSide's (4, 0, 2) rather than the default point, with one
			// model and player control off.
			Assert.Equal(new Vector3(4f, 0f, 2f), player.transform.position);
			Assert.NotNull(player.transform.Find("GirlCafe"));
			Assert.Equal(2, player.transform.childCount);   // its agent and one model
			Assert.False(player.IsEnableControll);
		}

		static TimeSlot Slot(int from, int to)
		{
			// Named by its hours, e.g. "18-6"; the hours are counted from midnight.
			TimeSlot slot = Asset<TimeSlot>(from + "-" + to);
			slot.startTime = new GameTime(TimeSpan.FromHours(from));
			slot.endTime = new GameTime(TimeSpan.FromHours(to));
			return slot;
		}

		[Fact]
		public void CandidatesComeFromTheFirstFittingTimeSlotTheCurrentTaskAndEveryFittingWeather()
		{
			QuestTask task = Task(20000);
			// Three daily blocks: "Errand", an empty name and "NoSuchBlock". Only Errand has a
			// block, and only Errand is expected among the candidates.
			task.dailyConversationBlocks = new[] { "Errand", "", "NoSuchBlock" };
			Common(Task(10000), task, Task(30000), Task(90000));
			// At 10001 the 20000 task is the one whose daily blocks
			// SelectionQuestDailyConversations contributes.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;
			// At 9:00, Night (18–6, across midnight) does not fit, Morning (6–11) fits and comes
			// first, and Day (6–18) also fits. Only the first fitting slot is expected.
			GameTimer.Instance.ResetGameTime(1, 9, 0, 0);
			Weather.Instance.SetWeather(WeatherType.Sunny);
			Player();
			GameObject npc = Npc(Chara("Baker"));
			Conversation conversation = DailyConversation(npc, daily =>
			{
				SelectionTimeSlot time = daily.AddCommand<SelectionTimeSlot>();
				time.blocks.Add(new SelectionTimeSlot.TimeSlotBlock() { timeSlot = Slot(18, 6), blockName = "Night" });
				time.blocks.Add(new SelectionTimeSlot.TimeSlotBlock() { timeSlot = Slot(6, 11), blockName = "Morning" });
				time.blocks.Add(new SelectionTimeSlot.TimeSlotBlock() { timeSlot = Slot(6, 18), blockName = "Day" });
				daily.AddCommand<SelectionQuestDailyConversations>();
				SelectionWeather weather = daily.AddCommand<SelectionWeather>();
				// Sun and Sunshine both match Sunny and are both expected, in list order; Rain is
				// left out.
				weather.weatherBlocks.Add(new SelectionWeather.WeatherBlock() { weather = WeatherType.Sunny, blockName = "Sun" });
				weather.weatherBlocks.Add(new SelectionWeather.WeatherBlock() { weather = WeatherType.Rainy, blockName = "Rain" });
				weather.weatherBlocks.Add(new SelectionWeather.WeatherBlock() { weather = WeatherType.Sunny, blockName = "Sunshine" });
				// the talk's staging takes a moment before the pick
				Line<MoveTo>(daily, c => { c._targetObject = npc; c._toPosition = Vector3.one; c._duration = 1f; });
			}, "Night", "Morning", "Day", "Errand", "Sun", "Rain", "Sunshine");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			// Ten frames in, the Daily block is still in its one-second MoveTo, before the pick.
			EngineHost.Step(10);

			ConversationSelector selector = conversation.GetComponent<ConversationSelector>();
			// The candidates follow the command order: time slot, quest task, then weather.
			Assert.Equal(new[] { "Morning", "Errand", "Sun", "Sunshine" }, selector.list.ConvertAll(c => c.blockName));
			StepWhile(() => ConversationSequencer.InConversation);
		}

		[Fact]
		public void AStoryReplayedFromTheAlbumCanBeCutShortAndGoesBackToTheCafe()
		{
			Fungus.Block main = null;
			EngineHost.RegisterScene(StoryPath, StoryScene((b, stage) =>
			{
				main = b;
				// A 30-second MoveTo keeps the story running long enough to be cut short.
				Line<MoveTo>(b, c => { c._targetObject = stage; c._toPosition = Vector3.one; c._duration = 30f; });
			}));
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			// Progress 30001 is already past the 20000 story.
			QuestConditionRepository.Instance.QuestMainCondition.progress = 30001;
			Speakers();
			// Key binds are marked initialized, with DebugLShift on LeftShift and Cancel on
			// Escape.
			GameObject keys = new GameObject("KeyBinds");
			Set(keys.AddComponent<KeyBindConditionRepository>(), "initialized", true);
			cInput.SetKey("DebugLShift", "LeftShift");
			cInput.SetKey("Cancel", "Escape");
			// Rainy now, so the asserts can check the weather is the same after the replay.
			Weather.Instance.SetWeather(WeatherType.Rainy);

			// the album's play button on the first story
			GallerySceneManager.Instance.PlayGallery(new[] { List("Story01", StoryPath) }, 20000);
			// PlayGallery is given the story list and 20000. Once the story's Main block runs and
			// 30 frames pass, the sequencer reports a story conversation.
			StepWhile(() => main == null || !main.IsExecuting());
			EngineHost.Step(30);
			Assert.True(ConversationSequencer.IsStoryConversation);

			// LeftShift together with Escape cuts the story short, and the cafe is then expected
			// to load.
			EngineInput.Press(KeyCode.LeftShift);
			EngineInput.Press(KeyCode.Escape);
			StepWhile(() => SceneManager.GetActiveScene().name != "Cafe01" || SceneSequencer.Instance.IsLoading);

			// Afterwards gallery mode is off, the weather is still Rainy, and the progress reads
			// 30001 again.
			Assert.False(GallerySceneManager.Instance.IsGalleryMode);
			Assert.Equal(WeatherType.Rainy, Weather.Instance.CurrentWeather);
			Assert.Equal(30001, QuestConditionRepository.Instance.QuestMainProgress);
			// The Main block has stopped, although its 30-second MoveTo had not ended.
			Assert.False(main.IsExecuting());
		}

		[Fact]
		public void ATalkWaitsForOneTweenItLeftRunningAndStopsAnother()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Player();
			GameObject npc = Npc(Chara("Baker"));
			GameObject sign = new GameObject("Sign");
			sign.transform.position = new Vector3(0f, 1f, 0f);
			Conversation conversation = DailyConversation(npc, daily =>
			{
				SelectionQuestProgress progress = daily.AddCommand<SelectionQuestProgress>();
				progress.quest = this.main;
				progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Turn", overProgress = 0, underProgress = 90000 });
			});
			Fungus.Block turn = conversation.conversationFlow.AddBlock("Turn");
			// The turn and the shake start without waiting. WaitTween then waits for the turn on
			// the NPC, and StopTween stops the sign's ten-second shake.
			Line<RotateTo>(turn, c => { c._targetObject = npc; c._toRotation = new Vector3(0f, 90f, 0f); c._duration = 1f; c.waitUntilFinished = false; });
			Line<ShakePosition>(turn, c => { c._targetObject = sign; c.amount = new Vector3(0.2f, 0f, 0f); c._duration = 10f; c.waitUntilFinished = false; });
			Line<WaitTween>(turn, c => c.target = npc);
			Line<StopTween>(turn, c => c.target = sign);

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			// Twenty frames in, the one-second turn is still being waited for.
			EngineHost.Step(20);
			Assert.IsType<WaitTween>(turn.activeCommand);
			StepWhile(() => ConversationSequencer.InConversation, 60);

			// The NPC has finished its turn to yaw 90, and no iTween is left on the sign.
			Assert.Equal(90f, npc.transform.eulerAngles.y, 2);
			Assert.Null(sign.GetComponent<iTween>());
		}

		[Fact]
		public void AnNpcsOwnConversationIsMadeFromItsPrefabAndKnowsItsSpeaker()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Player();
			GameObject bubble = EngineHost.CreatePrefab("Note");
			bubble.AddComponent<ParticleSystem>();
			EmotionEffect note = Asset<EmotionEffect>("Note");
			note.prefab = bubble;
			// the conversation prefab: its flowchart points its bubbles at the variable "self"
			GameObject prefab = EngineHost.CreatePrefab("BakerTalk");
			Conversation template = prefab.AddComponent<Conversation>();
			prefab.AddComponent<ConversationSelector>();
			GameObject flow = new GameObject("Flowchart");
			flow.transform.SetParent(prefab.transform);
			template.conversationFlow = flow.AddComponent<Fungus.Flowchart>();
			// The flowchart's "self" variable starts unset. The Hum bubble targets it, so the
			// bubble lands on the NPC only if the conversation fills it with its speaker.
			Fungus.GameObjectVariable self = template.conversationFlow.AddVariable<Fungus.GameObjectVariable>("self");
			SelectionQuestProgress progress = template.conversationFlow.AddBlock("Daily").AddCommand<SelectionQuestProgress>();
			progress.quest = this.main;
			progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Hum", overProgress = 0, underProgress = 90000 });
			Line<Emotion>(template.conversationFlow.AddBlock("Hum"), c => { c.target = new Fungus.GameObjectData() { gameObjectRef = self }; c.emotionEffect = note; });

			// The NPC's parent; the bubble is counted in its subtree.
			GameObject town = new GameObject("Town");
			GameObject camera = new GameObject("Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>().transform.position = new Vector3(0f, 1f, -5f);
			GameObject npc = Npc(Chara("Baker"));
			npc.transform.SetParent(town.transform);
			// The NPC is inactive while the trigger gets its prefab. After activation and one
			// frame, the trigger's conversation is the one used for the talk.
			npc.SetActive(false);
			ConversationTrigger trigger = npc.AddComponent<ConversationTrigger>();
			trigger.conversationPrefab = prefab;
			npc.SetActive(true);
			EngineHost.Step();

			Assert.True(FieldActionConversation.Talk(npc, trigger.conversation));
			StepWhile(() => ConversationSequencer.InConversation);

			// The conversation is a new instance rather than the prefab's, it ran Hum once, and
			// the one bubble under Town refers to the NPC.
			Assert.NotSame(template, trigger.conversation);
			Assert.Equal(1, Runs(trigger.conversation, "Hum"));
			Assert.Same(npc, Assert.Single(town.GetComponentsInChildren<EmotionEffectEntity>()).ReferenceObj);
		}
	
		// ---------------------------------------------------------------- the remaining daily selections

		// The cafe's yardsticks: its standard reputations per story stage and the order evaluations.
		static void CafeStandards(GameObject common)
		{
			StandardReputationList standards = Asset<StandardReputationList>("Standards");
			// Two standards: from progress 0, reputation 10 and satisfaction 5; from 30000,
			// reputation 50 and satisfaction 40. Each names a block for a bad result and one for a
			// good result.
			standards.list.Add(new StandardReputation() { mainQuestProgress = 0, reputation = 10f, satisfaction = 5f, badReputationConversation = "BadName", goodReputationConversation = "GoodName", badSatisfactionConversation = "Unhappy", goodSatisfactionConversation = "Happy" });
			standards.list.Add(new StandardReputation() { mainQuestProgress = 30000, reputation = 50f, satisfaction = 40f, badReputationConversation = "LaterBadName", goodReputationConversation = "LaterGoodName", badSatisfactionConversation = "LaterUnhappy", goodSatisfactionConversation = "LaterHappy" });
			CafeEvaluator evaluator = common.AddComponent<CafeEvaluator>();
			Set(evaluator, "standardReputationList", standards);
			// A reputation or satisfaction of 100 has its own block, Famous or Delighted.
			Set(evaluator, "highestReputationConversation", new CafeEvaluator.ReputationConversation() { blockName = "Famous", reputation = 100f });
			Set(evaluator, "highestSatisfactionConversation", new CafeEvaluator.SatisfactionConversation() { blockName = "Delighted", satisfaction = 100f });
			EvaluationList evaluations = Asset<EvaluationList>("Evaluations");
			Evaluation bad = Asset<Evaluation>("Bad");
			// Order evaluations: points from -100 to 49 are Bad and from 50 to 100 are Good.
			bad.lower = -100;
			bad.upper = 49;
			Evaluation good = Asset<Evaluation>("Good");
			good.lower = 50;
			good.upper = 100;
			good.good = true;
			evaluations.list.Add(bad);
			evaluations.list.Add(good);
			Set(common.AddComponent<OrderEvaluator>(), "orderEvaluationList", evaluations);
			// The order history that the orders from Ate are added to.
			common.AddComponent<OrderHistory>();
		}

		static Order Ate(Recipe recipe, int day, int hour, int point)
		{
			// One eaten dish of the recipe, served and evaluated at the same game time; e.g.
			// Ate(stew, 2, 7, 80) is day 2 at 7:00 with 80 points.
			Dish dish = new Dish();
			Set(dish, "recipe", recipe);
			GameTime time = new GameTime(new TimeSpan(day, hour, 0, 0));
			return new Order() { ateDish = dish, result = Order.OrderResult.AteDish, serveTime = time, evaluateTime = time, evaluatedPoint = point };
		}

		[Fact]
		public void TheCafesReputationAndTodaysOrdersPutTheirTalksAmongTheCandidates()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			GameObject cafe = new GameObject("Cafe");
			CafeStandards(cafe);
			// The text parser's static hook is cleared before ConversationParameter is added, as
			// Speakers does; this test builds no message window.
			Utage.TextParser.CallbackCalcExpression = null;
			cafe.AddComponent<ConversationParameter>();
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;
			// Reputation 20 is above the 10 of the standard from progress 0, and GoodName is
			// expected.
			CafeReputation.Instance.Reputation = 20f;
			// Day 2 at 9:00, inside MorningGood's 6–11 slot.
			GameTimer.Instance.ResetGameTime(2, 9, 0, 0);
			Recipe stew = Asset<Recipe>("Stew");
			Recipe pie = Asset<Recipe>("Pie");
			// yesterday: pies; today: three stews well liked, one pie poorly
			foreach (Order order in new[] { Ate(pie, 1, 12, 90), Ate(pie, 1, 13, 90), Ate(pie, 1, 14, 90), Ate(pie, 1, 15, 90), Ate(stew, 2, 7, 80), Ate(pie, 2, 7, 0), Ate(stew, 2, 8, 60), Ate(stew, 2, 8, 70) })
			{
				// Day 2's four orders add up to 80 + 0 + 60 + 70 = 210 points, an average of 52.5,
				// inside Good's 50–100, and Praise is expected. Stew was eaten three times that
				// day, more than Fan's 2 but not more than BigFan's 4, and Fan is expected. Over
				// both days pie was eaten five times, yet stew is expected as the dish name.
				OrderHistory.Instance.Add(order);
			}
			Player();
			GameObject npc = Npc(Chara("Baker"));
			Conversation conversation = DailyConversation(npc, daily =>
			{
				daily.AddCommand<SelectionReputation>();
				// Of these four blocks only MorningGood exists, so the other results could add no
				// candidate.
				Line<SelectionTimeSlotCafeReputation>(daily, c => { c.timeSlot = Slot(6, 11); c.goodConversation = "MorningGood"; c.badConversation = "MorningBad"; });
				Line<SelectionTimeSlotCafeReputation>(daily, c => { c.timeSlot = Slot(11, 18); c.goodConversation = "DayGood"; c.badConversation = "DayBad"; });
				Line<SelectionOrderEvaluationAverage>(daily, c => { c.goodConversationBlock = "Praise"; c.badConversationBlock = "Complaint"; c.orderCount = 4; });
				Line<SelectionMostAteDish>(daily, c => c.conversations = new List<SelectionMostAteDish.StaffMostAteDishConversation>()
				{
					new SelectionMostAteDish.StaffMostAteDishConversation() { blockName = "Fan", orderCountOver = 2 },
					new SelectionMostAteDish.StaffMostAteDishConversation() { blockName = "BigFan", orderCountOver = 4 },
				});
				// A one-second MoveTo holds the talk, so the list can be read ten frames in.
				Line<MoveTo>(daily, c => { c._targetObject = npc; c._toPosition = Vector3.one; c._duration = 1f; });
			}, "GoodName", "MorningGood", "Praise", "Fan");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			EngineHost.Step(10);

			Assert.Equal(new[] { "GoodName", "MorningGood", "Praise", "Fan" }, conversation.GetComponent<ConversationSelector>().list.ConvertAll(c => c.blockName));
			// The parameter recipe for dish names is set to stew, the dish eaten most that day.
			Assert.Same(stew, ConversationParameter.Instance.dishNameRecipe);
			StepWhile(() => ConversationSequencer.InConversation);
		}

		[Fact]
		public void ACustomersPersonalityMoodStateAndStayPutTheirTalksAmongTheCandidates()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			CafeStandards(new GameObject("Cafe"));
			Character guest = Chara("Guest");
			// Personality Shy points at the ShyTalk block.
			guest.personality = Asset<Personality>("Shy");
			guest.personality.conversationBlockName = "ShyTalk";
			Character other = Chara("Lodger");
			Speakers(guest, other);
			// Satisfaction 3 is below both standards' 5 and 40. At 20001 the expected block is
			// LaterUnhappy, from the standard at 30000.
			CharacterConditionRepository.Instance.Find(guest).Satisfaction = 3f;
			QuestConditionRepository.Instance.QuestMainCondition.progress = 20001;
			SojournSpanList spans = Asset<SojournSpanList>("Spans");
			// Sojourn spans: the lodger at 10000 and 30000, the guest at 20000.
			spans.list = new List<SojournSpan>() { new SojournSpan() { character = other, questMainProgress = 10000 }, new SojournSpan() { character = guest, questMainProgress = 20000 }, new SojournSpan() { character = other, questMainProgress = 30000 } };
			new GameObject("Sojourn").AddComponent<SojournCustomerSpawner>().spanList = spans;
			NpcConversationBase hungry = Asset<NpcConversationBase>("Hungry");
			hungry.blockName = "HungryTalk";
			NpcState waiting = Asset<NpcState>("WaitOrder");
			// A null entry among the state's conversations is passed over; only HungryTalk is
			// expected from the state.
			waiting.conversations = new List<NpcConversationBase>() { null, hungry };
			// the customer as it stands in the cafe (its walking is not at stake)
			GameObject npc = new GameObject("Guest");
			// Built inactive. The Npc component stays disabled and holds the character, the
			// WaitOrder state and a behaviour tree named Shopping as its current one.
			npc.SetActive(false);
			npc.AddComponent<ConversationActor>().character = guest;
			Npc customer = npc.AddComponent<Npc>();
			customer.enabled = false;
			customer.character = guest;
			customer.SetState(waiting);
			guest.customerType = Asset<CustomerType>("Regular");
			guest.customerType.spawnable = true;
			BehaviorDesigner.Runtime.BehaviorTree shopping = npc.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
			shopping.BehaviorName = "Shopping";
			Set(customer, "currentBehaviorTree", shopping);
			npc.SetActive(true);
			Fungus.BooleanVariable isCustomer = null, isWaiting = null;
			Fungus.StringVariable behavior = null;
			Conversation conversation = DailyConversation(npc, daily =>
			{
				// the speaker's own facts, read into the flowchart's variables
				isCustomer = daily.GetFlowchart().AddVariable<Fungus.BooleanVariable>("isCustomer");
				isWaiting = daily.GetFlowchart().AddVariable<Fungus.BooleanVariable>("isWaiting");
				behavior = daily.GetFlowchart().AddVariable<Fungus.StringVariable>("behavior");
				// These three read facts about the speaker: whether it is a customer, whether it
				// is in WaitOrder, and its behaviour tree's name.
				Line<SpeakerIsCustomer>(daily, c => c.variable = new Fungus.BooleanData() { booleanRef = isCustomer });
				Line<SpeakerStateCompare>(daily, c => { c.npcState = waiting; c.variable = new Fungus.BooleanData() { booleanRef = isWaiting }; });
				Line<SpeakerGetBehaviorName>(daily, c => c.variable = new Fungus.StringData() { stringRef = behavior });
				daily.AddCommand<SelectionPersonality>();
				daily.AddCommand<SelectionSatisfaction>();
				daily.AddCommand<SelectionNpcState>();
				daily.AddCommand<SelectionSojournCustomer>();
				Line<MoveTo>(daily, c => { c._targetObject = npc; c._toPosition = Vector3.one; c._duration = 1f; });
			}, "ShyTalk", "LaterUnhappy", "HungryTalk", "TroubleProgress", "PersonalityB00");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			EngineHost.Step(10);

			// The order follows the commands: personality, satisfaction, state, then sojourn.
			// PersonalityB00 is absent because ShyTalk exists.
			Assert.Equal(new[] { "ShyTalk", "LaterUnhappy", "HungryTalk", "TroubleProgress" }, conversation.GetComponent<ConversationSelector>().list.ConvertAll(c => c.blockName));
			Assert.True(isCustomer.Value);
			Assert.True(isWaiting.Value);
			Assert.Equal("Shopping", behavior.Value);
			StepWhile(() => ConversationSequencer.InConversation);

			// a personality whose talk this flowchart lacks falls back to the default one
			guest.personality.conversationBlockName = "BoldTalk";
			Assert.True(FieldActionConversation.Talk(npc, conversation));
			EngineHost.Step(10);
			// With no BoldTalk block, the personality candidate becomes PersonalityB00, at the
			// head of the list.
			Assert.Equal("PersonalityB00", conversation.GetComponent<ConversationSelector>().list[0].blockName);
			StepWhile(() => ConversationSequencer.InConversation);
		}

		static StaffOperation[] Operations(int successes, int count)
		{
			// The first successes entries succeed and the rest fail; e.g. Operations(7, 10) gives
			// seven successes followed by three failures.
			StaffOperation[] operations = new StaffOperation[count];
			for (int i = 0; i < count; i++)
			{
				operations[i] = Asset<StaffOperation>("Operation" + i);
				operations[i].success = i < successes;
			}
			return operations;
		}

		[Fact]
		public void AStaffsWorkloadTheStaffsRecentWorkAndTheirTroublesPutTheirTalksAmongTheCandidates()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Staff chef = Asset<Staff>("Chef");
			// The chef has a block for good work; the waiter has blocks for trouble and for bad
			// work.
			chef.goodOperationConversation = "ChefDoesWell";
			Staff waiter = Asset<Staff>("Waiter");
			waiter.troubleConversation = "WaiterInTrouble";
			waiter.badOperationConversation = "WaiterDoesBadly";
			GameObject sweat = EngineHost.CreatePrefab("Sweat");
			sweat.AddComponent<ParticleSystem>();
			waiter.troubleEmotion = Asset<EmotionEffect>("Sweat");
			waiter.troubleEmotion.prefab = sweat;
			GameObject cafe = new GameObject("Cafe");
			// Inactive while the staff, order and dish components are set.
			cafe.SetActive(false);
			StaffConditionRepository staffs = cafe.AddComponent<StaffConditionRepository>();
			staffs.staffs = Asset<StaffList>("Staffs");
			staffs.staffs.list.AddRange(new[] { chef, waiter });
			staffs.chef = chef;
			Set(cafe.AddComponent<DishEvaluator>(), "unconfirmedDish", new Dish());
			OrderRepository orders = cafe.AddComponent<OrderRepository>();
			OrderList kitchen = Asset<OrderList>("Kitchen");
			// The kitchen list is marked as the chef's.
			kitchen.chef = true;
			OrderList hall = Asset<OrderList>("Hall");
			cafe.AddComponent<OrderListEntity>().orderList = kitchen;
			cafe.AddComponent<OrderListEntity>().orderList = hall;
			Set(orders, "orderLists", new List<OrderList>() { kitchen, hall });
			cafe.SetActive(true);
			// four orders wait in the kitchen, two for the hall, one of them in the waiter's hands
			for (int i = 0; i < 6; i++)
			{
				(i < 4 ? kitchen : hall).List.Add(new OrderReference(orders.CreateOrder()));
			}
			// The chef succeeded 7 of 10 times, and ChefDoesWell is expected. The waiter succeeded
			// 0 of 4 times and is in trouble, but of the waiter's two blocks only WaiterInTrouble
			// exists.
			staffs.Find(chef).operationHistory.AddRange(Operations(7, 10));
			staffs.Find(waiter).operationHistory.AddRange(Operations(0, 4));
			staffs.Find(waiter).SetTrouble(true);
			Player();
			GameObject npc = new GameObject("Waiter");
			npc.SetActive(false);
			npc.AddComponent<ConversationActor>().character = Chara("Waiter");
			npc.AddComponent<Npc>().enabled = false;
			npc.AddComponent<StaffEntity>().staff = waiter;
			// The waiter carries the sixth order, index 5, the second of the hall's two orders.
			npc.AddComponent<OrderContractor>().SetOrder(orders.GetList()[5], false);
			npc.SetActive(true);
			Fungus.BooleanVariable isStaff = null, inTrouble = null;
			Conversation conversation = DailyConversation(npc, daily =>
			{
				isStaff = daily.GetFlowchart().AddVariable<Fungus.BooleanVariable>("isStaff");
				inTrouble = daily.GetFlowchart().AddVariable<Fungus.BooleanVariable>("inTrouble");
				Line<SpeakerIsStaff>(daily, c => c.variable = new Fungus.BooleanData() { booleanRef = isStaff });
				Line<SpeakerInTrouble>(daily, c => c.variable = new Fungus.BooleanData() { booleanRef = inTrouble });
				SelectionStaffBusyness busyness = daily.AddCommand<SelectionStaffBusyness>();
				// The busyness entries use 2 and 4 as limits, and -1 for the last entry; Busy is
				// the one expected.
				busyness.conversations.Add(new SelectionStaffBusyness.StaffBusynessConversation() { BlockName = "Idle", orderCountLess = 2 });
				busyness.conversations.Add(new SelectionStaffBusyness.StaffBusynessConversation() { BlockName = "Busy", orderCountLess = 4 });
				busyness.conversations.Add(new SelectionStaffBusyness.StaffBusynessConversation() { BlockName = "Swamped", orderCountLess = -1 });
				daily.AddCommand<SelectionStaffOperation>();
				daily.AddCommand<SelectionStaffTrouble>();
				Line<MoveTo>(daily, c => { c._targetObject = npc; c._toPosition = Vector3.one; c._duration = 1f; });
			}, "Busy", "ChefDoesWell", "WaiterInTrouble");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			EngineHost.Step(10);

			// Expected order: busyness, staff work, then trouble. WaiterDoesBadly is absent
			// because it has no block.
			Assert.Equal(new[] { "Busy", "ChefDoesWell", "WaiterInTrouble" }, conversation.GetComponent<ConversationSelector>().list.ConvertAll(c => c.blockName));
			Assert.True(isStaff.Value);
			Assert.True(inTrouble.Value);
			// Runs the talk to its end before the bubble is counted.
			StepWhile(() => ConversationSequencer.InConversation);
			// after the talk the waiter shows the trouble again
			Assert.Same(npc, Assert.Single(UnityEngine.Object.FindObjectsOfType<EmotionEffectEntity>()).ReferenceObj);
		}

		// ---------------------------------------------------------------- story commands that change the game

		[Fact]
		public void AStoryChangesTheMusicTheCafesLookAndTheDragonsColourAndReadsItsGrowth()
		{
			AudioClip sorrow = AudioClip.Create("BgmEventSorrow", 100, 1, 44100, false);
			// a story's own tunes come in the bundles the stage loads ahead
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/nonplayablebgm/bgmeventsorrow"), Utility.GetAssetBundleAssetPath("audios/nonplayablebgm/bgmeventsorrow", "wav"), sorrow);
			GameObject renovated = EngineHost.CreatePrefab("CafeStage2");
			AssetBundle.Register(AssetBundleEntity.GetPath("models/cafe"), Utility.GetAssetBundleAssetPath("models/cafe", "CafeStage2", "prefab"), renovated);
			// Stage2 names the bundle and the prefab the new exterior is loaded from.
			CafeExterior stage2 = Asset<CafeExterior>("Stage2");
			stage2.assetBundleName = "models/cafe";
			stage2.fileName = "CafeStage2";
			// One relay asset links the spawner on the resident object with the building's relayer
			// in the story scene.
			ObjectRelay relay = Asset<ObjectRelay>("CafeExteriorRelay");
			Fungus.IntegerVariable phase = null;
			Fungus.Block main = null;
			GameObject building = null;
			EngineHost.RegisterScene(StoryPath, StoryScene((b, stage) =>
			{
				main = b;
				// the story plays before the cafe's building with its old look
				building = new GameObject("CafeBuilding");
				building.SetActive(false);
				// The building is reached through the relay; its old look is the child CafeStage1.
				building.AddComponent<ObjectRelayer>().relay = relay;
				new GameObject("CafeStage1").transform.SetParent(building.transform);
				building.SetActive(true);
				phase = b.GetFlowchart().AddVariable<Fungus.IntegerVariable>("phase");
				// The story plays the sorrow BGM, swaps the exterior, colours the dragon blue and
				// reads its phase into "phase".
				Line<PlayBGM>(b, c => c.key = BGMKeyName.BgmEventSorrow);
				Line<ReplaceCafeExterior>(b, c => c.cafeExterior = stage2);
				Line<SetDragonBodyColor>(b, c => c.bodyColor = DragonStatus.BodyPrimaryColor.Blue);
				Line<GetDragonPhase>(b, c => c.variable = new Fungus.IntegerData() { integerRef = phase });
			}));
			QuestTask story = Task(20000, QuestTask.TriggrType.IntoCafe, List("Story01", StoryPath));
			Common(Task(10000), story, Task(30000), Task(90000));
			story.nextScene = this.field;
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;
			// The dragon starts Young, the phase the story is expected to read back.
			Set(DragonStatus.Instance, "currentDragonPhase", DragonStatus.DragonPhase.Young);
			// the resident sound and the cafe's look
			GameObject resident = SceneSequencer.Instance.gameObject;
			// These are added to the sequencer's resident object after Common has activated it.
			resident.AddComponent<AssetBundleRepository>();
			BGMPlayer music = resident.AddComponent<BGMPlayer>();
			resident.AddComponent<CafeExteriorSpawner>().cafeExteriorRelay = relay;

			SceneSequencer.Instance.StartChangeScene(QuestExecuter.Instance.OnEixtScene(this.cafe));
			// Waits until Main has run at least once and has stopped.
			StepWhile(() => main == null || main.GetExecutionCount() == 0 || main.IsExecuting());

			// One audio source on the BGM player, playing the sorrow clip.
			AudioSource track = Assert.Single(music.GetComponents<AudioSource>());
			Assert.Same(sorrow, track.clip);
			Assert.True(track.isPlaying);
			// One frame later the building's only descendant is the CafeStage2 clone, and
			// CafeStage1 is gone.
			EngineHost.Step();
			Assert.Equal("CafeStage2(Clone)", Assert.Single(building.GetComponentsInChildren<Transform>(), t => t != building.transform).name);
			// The start, current and next body colours are expected to agree after the colour
			// change.
			Assert.Equal(new[] { 6, 6, 6 }, new[] { DragonStatus.Instance.StartBodyColor, DragonStatus.Instance.CurrentBodyColor, DragonStatus.Instance.NextBodyColor });
			Assert.Equal((int)DragonStatus.DragonPhase.Young, phase.Value);
			// The story then moves on to its next scene, the field.
			StepWhile(() => SceneManager.GetActiveScene().name != "Field" || SceneSequencer.Instance.IsLoading, 600);
		}

		static T Named<T>(string name) where T : ImportableObjectBase
		{
			// Used for the game's named assets (foodstuffs, categories, tastes, grades, recipes),
			// whose names the dialogs and texts show.
			T asset = Asset<T>(name);
			asset.localizedName = new LocalizedTextReference(null, "#" + name);
			return asset;
		}

		// The pantry: an apple in three grades, what the player holds, the cook's last result.
		static Foodstuff Pantry(out FoodstuffAddedValueList grades)
		{
			// The text repositories are reset before the pantry is built.
			Texts();
			Foodstuff apple = Named<Foodstuff>("Apple");
			apple.categoryFirst = Named<FoodstuffCategoryFirst>("Fruit");
			apple.categorySecond = Named<FoodstuffCategorySecond>("Tree");
			apple.taste = Named<Taste>("Sweet");
			apple.mouthfeel = Named<Mouthfeel>("Crisp");
			grades = Asset<FoodstuffAddedValueList>("Grades");
			// Three grades with added values 0, 1 and 2; grade 2 is the one the story gives.
			for (int i = 0; i < 3; i++)
			{
				FoodstuffAddedValue grade = Named<FoodstuffAddedValue>("Grade" + i);
				grade.addedValue = i;
				grades.list.Add(grade);
			}
			// the pantry: foodstuffs, their grades, what the player holds, the cook's last result
			GameObject pantry = new GameObject("Pantry");
			// Inactive while the repositories, the inventory and the cook parameters are set.
			pantry.SetActive(false);
			FoodstuffList foodstuffs = Asset<FoodstuffList>("Foodstuffs");
			foodstuffs.list.Add(apple);
			Set(pantry.AddComponent<FoodstuffRepository>(), "foodstuffList", foodstuffs);
			Set(pantry.AddComponent<FoodstuffAddedValueRepository>(), "addedValues", grades);
			pantry.AddComponent<FoodstuffConditionRepository>();
			Set(pantry.AddComponent<ItemInventory>(), "foodstuffAddedValueList", grades);
			// The cook's last result is 2, which GetCookResult is expected to read.
			pantry.AddComponent<CookActionParam>().CookResult = 2;
			pantry.SetActive(true);
			EngineHost.Step();
			return apple;
		}

		[Fact]
		public void AStoryGivesFoodstuffsCountsThemTakesTheDishesItAskedForAndReadsTheCooking()
		{
			FoodstuffAddedValueList grades = null;
			Foodstuff apple = null;
			Recipe stew = Named<Recipe>("Stew");
			Recipe pie = Named<Recipe>("Pie");
			// Each call makes a new dish of the recipe, so two stews are two separate dishes.
			Func<Recipe, Dish> cooked = recipe =>
			{
				Dish dish = new Dish();
				Set(dish, "recipe", recipe);
				return dish;
			};
			// the story's block: two apples of the top grade for two of the three stews the character asked for
			Fungus.BooleanVariable enough = null;
			// The builder reads apple and grades when the scene is built, after Pantry below has
			// set them; until then both are null.
			Fungus.IntegerVariable result = null;
			Fungus.Block trade = null;
			EngineHost.RegisterScene(StoryPath, StoryScene((b, stage) =>
			{
				trade = b;
				enough = b.GetFlowchart().AddVariable<Fungus.BooleanVariable>("enough");
				result = b.GetFlowchart().AddVariable<Fungus.IntegerVariable>("result");
				// Gives two apples of grade 2, checks for two apples with no grade given into
				// "enough", spends two stews, then reads the cook result.
				Line<BRIMELIN.FungusIntegration.PresentFoodstuff>(b, c => { c.producedFoodstuff = new ProducedFoodstuff(apple, grades.list[2]); c.num = new Fungus.IntegerData(2); });
				Line<HasFoodstuff>(b, c => { c.producedFoodstuff = new ProducedFoodstuff(apple, null); c.num = new Fungus.IntegerData(2); c.resultVariable = new Fungus.BooleanData() { booleanRef = enough }; });
				Line<SpendDish>(b, c => { c.producedDish = cooked(stew); c.num = new Fungus.IntegerData(2); });
				Line<GetCookResult>(b, c => c.cookResult = new Fungus.IntegerData() { integerRef = result });
			}));
			QuestTask story = Task(20000, QuestTask.TriggrType.IntoCafe, List("Story01", StoryPath));
			Common(Task(10000), story, Task(30000), Task(90000));
			story.nextScene = this.field;
			// the story waits for the three stews, each cooked on its own
			story.dish = stew;
			// The task names the stew and a count of three.
			story.dishNum = 3;
			// Pantry runs after Common, so the pantry's components exist before the story loads.
			apple = Pantry(out grades);
			Speakers();
			// The inventory starts with one pie and then three stews, each a separate dish.
			ItemInventory.Instance.AddDish(new ItemDataDish(cooked(pie)));
			for (int i = 0; i < 3; i++)
			{
				ItemInventory.Instance.AddDish(new ItemDataDish(cooked(stew)));
			}
			QuestConditionRepository.Instance.QuestMainCondition.progress = 10001;

			SceneSequencer.Instance.StartChangeScene(QuestExecuter.Instance.OnEixtScene(this.cafe));
			StepWhile(() => trade == null || trade.GetExecutionCount() == 0 || trade.IsExecuting());

			// Afterwards: one apple stack of 2, enough is true, one pie and one stew are left (two
			// stews gone), and the cook result is 2.
			Assert.Equal(2, Assert.Single(ItemInventory.Instance.PlayerFoodstuffList).Count);
			Assert.True(enough.Value);
			Assert.Equal(new[] { pie, stew }, Array.ConvertAll(ItemInventory.Instance.DishList, d => d.Dish.Recipe));
			Assert.Equal(2, result.Value);
			StepWhile(() => SceneManager.GetActiveScene().name != "Field" || SceneSequencer.Instance.IsLoading, 600);
		}

		[Fact]
		public void AStoryHandsOverRecipePiecesTheWholeRecipeAndAScaleFragment()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Recipe stew = Named<Recipe>("Stew");
			Rewards(stew);
			Speakers();
			new GameObject("Items").AddComponent<ItemConditionRepository>();
			Fungus.Flowchart flowchart = new GameObject("Flowchart").AddComponent<Fungus.Flowchart>();
			// learn is true for both gifts; afterPiece and afterAll record whether the recipe is
			// available after each one.
			Fungus.BooleanVariable learn = flowchart.AddVariable<Fungus.BooleanVariable>("learn");
			learn.Value = true;
			Fungus.BooleanVariable afterPiece = flowchart.AddVariable<Fungus.BooleanVariable>("afterPiece");
			Fungus.BooleanVariable afterAll = flowchart.AddVariable<Fungus.BooleanVariable>("afterAll");
			Fungus.Block gifts = flowchart.AddBlock("Gifts");
			// After piece 2 the recipe is expected to stay unavailable; after piece 4 it is
			// available, with all pieces unlocked.
			Line<BRIMELIN.FungusIntegration.PresentRecipe>(gifts, c => { c.recipe = stew; c.fragmentNo = new Fungus.IntegerData(2); c.isAvailable = new Fungus.BooleanData() { booleanRef = learn }; });
			Line<IsRecipeAvailable>(gifts, c => { c.recipe = stew; c.result = new Fungus.BooleanData() { booleanRef = afterPiece }; });
			Line<BRIMELIN.FungusIntegration.PresentRecipe>(gifts, c => { c.recipe = stew; c.fragmentNo = new Fungus.IntegerData(4); c.isAvailable = new Fungus.BooleanData() { booleanRef = learn }; });
			Line<IsRecipeAvailable>(gifts, c => { c.recipe = stew; c.result = new Fungus.BooleanData() { booleanRef = afterAll }; });
			// Scale fragment 3 is given; fragment 2 stays locked.
			Line<PresentScalesFragment>(gifts, c => c.fragmentNo = new Fungus.IntegerData(3));

			// The whole block is expected to finish within one frame.
			flowchart.ExecuteBlock("Gifts");
			EngineHost.Step();

			Assert.False(flowchart.HasExecutingBlocks());
			Assert.False(afterPiece.Value);
			Assert.True(afterAll.Value);
			Assert.True(RecipeConditionRepository.Instance.Find(stew).AllFragmentUnlocked);
			ScalesFragmentsCondition scales = ItemConditionRepository.Instance.GetScalesFragmentsCondition();
			Assert.True(scales.FragmentUnlocked(3));
			Assert.False(scales.FragmentUnlocked(2));
		}

		[Fact]
		public void AStorysFlashTurnsJoltsAndShakesPlayOutAndTheStoryGoesOn()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			// The scene's main camera.
			GameObject camera = new GameObject("Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			GameObject bubble = EngineHost.CreatePrefab("Surprise");
			bubble.AddComponent<ParticleSystem>();
			EmotionEffect surprise = Asset<EmotionEffect>("Surprise");
			surprise.prefab = bubble;
			GameObject stage = new GameObject("Stage");
			GameObject actor = new GameObject("Baker");
			actor.transform.SetParent(stage.transform);
			GameObject door = new GameObject("Door");
			// The door at x = 5 is what LookTo turns the actor toward: from the origin that is
			// along +x, which is yaw 90.
			door.transform.position = new Vector3(5f, 0f, 0f);
			GameObject sign = new GameObject("Sign");
			// Ambient light starts white; the blink turns it red once for 0.1 s and then back.
			RenderSettings.ambientLight = Color.white;
			Fungus.Flowchart flowchart = new GameObject("Flowchart").AddComponent<Fungus.Flowchart>();
			Fungus.Block main = flowchart.AddBlock("Main");
			// The block: one red blink, a looping bubble then its clear, a 0.2 s move from z = -3,
			// a 0.2 s turn toward the door, a 0.2 s turn of the sign from yaw 45, then five
			// half-second punches and shakes the block does not wait for.
			Line<AmbientLightBlink>(main, c => { c.ambientLightColor = Color.red; c.blinkCount = 1; c.blinkInterval = 0.1f; });
			Line<Emotion>(main, c => { c.target = actor; c.emotionEffect = surprise; c.loop = true; });
			Line<ClearEmotion>(main, c => c.target = actor);
			Line<MoveFrom>(main, c => { c._targetObject = actor; c._fromPosition = new Vector3(0f, 0f, -3f); c._duration = 0.2f; });
			Line<LookTo>(main, c => { c._targetObject = actor; c._toTransform = door.transform; c._duration = 0.2f; });
			Line<RotateFrom>(main, c => { c._targetObject = sign; c._fromRotation = new Vector3(0f, 45f, 0f); c._duration = 0.2f; });
			Line<PunchPosition>(main, c => { c._targetObject = door; c.amount = Vector3.up; c._duration = 0.5f; c.waitUntilFinished = false; });
			Line<PunchRotation>(main, c => { c._targetObject = door; c.amount = new Vector3(0f, 30f, 0f); c._duration = 0.5f; c.waitUntilFinished = false; });
			Line<PunchScale>(main, c => { c._targetObject = door; c.amount = Vector3.one; c._duration = 0.5f; c.waitUntilFinished = false; });
			Line<ShakeRotation>(main, c => { c._targetObject = sign; c.amount = new Vector3(0f, 30f, 0f); c._duration = 0.5f; c.waitUntilFinished = false; });
			Line<ShakeScale>(main, c => { c._targetObject = sign; c.amount = Vector3.one; c._duration = 0.5f; c.waitUntilFinished = false; });

			flowchart.ExecuteBlock("Main");
			// After one frame the light is red, the bubble is already cleared, and the actor is on
			// its way from z = -3.
			EngineHost.Step();
			Assert.Equal(Color.red, RenderSettings.ambientLight);
			Assert.Empty(stage.GetComponentsInChildren<EmotionEffectEntity>());
			Assert.IsType<MoveFrom>(main.activeCommand);
			Assert.InRange(actor.transform.position.z, -3f, -0.1f);
			// By the time RotateFrom runs, the actor is back at the origin, faces the door, and
			// the light is white again.
			StepWhile(() => !(main.activeCommand is RotateFrom));
			Assert.Equal(Vector3.zero, actor.transform.position);
			Assert.Equal(90f, actor.transform.eulerAngles.y, 1);
			Assert.Equal(Color.white, RenderSettings.ambientLight);
			// The sign's RotateFrom ends at its own yaw of 0.
			StepWhile(() => flowchart.HasExecutingBlocks());
			Assert.Equal(0f, sign.transform.eulerAngles.y, 1);
			// Three frames into the punches and shakes, the door and the sign are displaced.
			EngineHost.Step(3);
			Assert.NotEqual(0f, door.transform.position.y);
			Assert.NotEqual(0f, door.transform.eulerAngles.y);
			Assert.NotEqual(Vector3.one, door.transform.localScale);
			Assert.NotEqual(Vector3.one, sign.transform.localScale);
			// Once no iTween is left on either object, the position and scales are back where they
			// were.
			StepWhile(() => door.GetComponent<iTween>() != null || sign.GetComponent<iTween>() != null);
			Assert.Equal(new Vector3(5f, 0f, 0f), door.transform.position);
			Assert.Equal(Vector3.one, door.transform.localScale);
			Assert.Equal(Vector3.one, sign.transform.localScale);
		}

		[Fact]
		public void TheDebugFlowchartDressesAndRecoloursTheDragonOpensTheFlavoursAndSwapsThePlayer()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Recipe stew = Named<Recipe>("Stew");
			// Five chef cooks is the stew's hidden flavour requirement; HiddenFlavorAllUnlocked is
			// expected to open the hidden flavour anyway.
			stew.hiddenFlavorRequirementChefCookedCount = 5;
			Rewards(stew);
			Character boy = Chara("Boy");
			Character girl = Chara("Girl");
			Speakers(boy, girl);
			CharacterRollDefiner.Instance.boyCharacter = boy;
			CharacterRollDefiner.Instance.girlCharacter = girl;
			CharacterRollDefiner.Instance.NewGame();
			// Body colour 19 before the block; the asserts expect 0 afterwards.
			DragonStatus.Instance.CurrentBodyColor = 19;
			Fungus.Flowchart flowchart = new GameObject("Flowchart").AddComponent<Fungus.Flowchart>();
			Fungus.Block debug = flowchart.AddBlock("Debug");
			debug.AddCommand<DebugDragonEquipment>();
			debug.AddCommand<DebugDragonRecoloring>();
			debug.AddCommand<HiddenFlavorAllUnlocked>();
			// the menu's entries whose work is switched off: they only pass on
			debug.AddCommand<DishAllUnlocked>();
			debug.AddCommand<DragonManureUnlocked>();
			debug.AddCommand<FoodstuffAllUnlocked>();
			debug.AddCommand<HelpTipsAllUnlocked>();
			debug.AddCommand<RecipeAllUnlocked>();
			debug.AddCommand<SetSelectDragon>();
			debug.AddCommand<ChangePlayerCharacter>();

			// The block is run and given one frame.
			flowchart.ExecuteBlock("Debug");
			EngineHost.Step();

			// Equipment and colours are back to 0, the hidden flavour is open, and the girl is the
			// player character.
			Assert.Equal(new[] { 0, 0 }, new[] { DragonStatus.Instance.CurrentHeadEquipment, DragonStatus.Instance.CurrentNeckEquipment });
			Assert.Equal(new[] { 0, 0 }, new[] { DragonStatus.Instance.CurrentBodyColor, DragonStatus.Instance.NextBodyColor });
			Assert.True(RecipeConditionRepository.Instance.Find(stew).AvailableHiddenFlavor);
			Assert.Same(girl, CharacterRollDefiner.Instance.playerCharacter);
			// A load of the cafe scene follows the block and is awaited here.
			StepWhile(() => SceneManager.GetActiveScene().name != "Cafe01" || SceneSequencer.Instance.IsLoading, 600);
			Assert.Equal("Cafe01", SceneManager.GetActiveScene().name);
		}

		// ---------------------------------------------------------------- PlayMaker actions

		[Fact]
		public void ACharactersStateMachineChimesFadesOutAndCallsThePlayerToATalk()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Rewards();
			Speakers();
			// 441000 samples at 44100 Hz is ten seconds, so the chime is still playing a frame
			// later.
			AudioClip chime = AudioClip.Create("Chime", 441000, 1, 44100, false);
			AssetBundle.Register(AssetBundleEntity.GetPath("audios/se"), Utility.GetAssetBundleAssetPath("audios/se", "Chime", "wav"), chime);
			// the character's conversation prefab
			GameObject prefab = EngineHost.CreatePrefab("BakerCall");
			Conversation template = prefab.AddComponent<Conversation>();
			prefab.AddComponent<ConversationSelector>();
			GameObject flow = new GameObject("Flowchart");
			flow.transform.SetParent(prefab.transform);
			template.conversationFlow = flow.AddComponent<Fungus.Flowchart>();
			template.conversationFlow.AddVariable<Fungus.GameObjectVariable>("self");
			SelectionQuestProgress progress = template.conversationFlow.AddBlock("Daily").AddCommand<SelectionQuestProgress>();
			progress.quest = this.main;
			progress.blocks.Add(new SelectionQuestProgress.QuestProgressRange() { blockName = "Hello", overProgress = 0, underProgress = 90000 });
			template.conversationFlow.AddBlock("Hello").AddCommand<Fungus.Say>().storyText = "Hello";
			// the character with its trigger and its state machine: chime -> fade out -> call
			GameObject npc = Npc(Chara("Baker"));
			// Inactive while the trigger and the FSM are set up; after activation and one frame
			// the FSM is expected to be past Chime.
			npc.SetActive(false);
			ConversationTrigger trigger = npc.AddComponent<ConversationTrigger>();
			trigger.conversationPrefab = prefab;
			PlayMakerFSM fsm = npc.AddComponent<PlayMakerFSM>();
			// The FSM's "trigger" variable holds the ConversationTrigger that StartConversation is
			// given.
			FsmObject triggerObject = fsm.FsmVariables.GetFsmObject("trigger");
			triggerObject.Value = trigger;
			Fsm f = fsm.Fsm;
			f.AddState("Chime", new BRIMELIN.PlaymakerIntegration.Fungus.PlaySE() { fileName = "Chime" });
			f.AddState("Fade", new BRIMELIN.PlaymakerIntegration.Fungus.FadeOut());
			f.AddState("Call", new BRIMELIN.PlaymakerIntegration.StartConversation() { conversationTrigger = triggerObject });
			f.AddState("Done");
			f.AddTransition("Chime", Fsm.FinishedEventName, "Fade");
			f.AddTransition("Fade", Fsm.FinishedEventName, "Call");
			f.AddTransition("Call", Fsm.FinishedEventName, "Done");
			npc.SetActive(true);

			EngineHost.Step();
			Assert.Contains(SEPlayer.Instance.GetComponentsInChildren<AudioSource>(), source => source.isPlaying);
			// PlaySE does not wait for the clip to end: the FSM is already in Fade.
			Assert.Equal("Fade", fsm.ActiveStateName);
			// When Fade ends, the screen is in FadeOut mode and the fade has finished.
			StepWhile(() => fsm.ActiveStateName == "Fade");
			Assert.Equal(TransitionFadeScreen.FadeMode.FadeOut, TransitionFadeScreen.Instance.fadeMode);
			Assert.True(TransitionFadeScreen.Instance.finished);
			// The call then runs the trigger's conversation to its end, and Hello has run once.
			StepWhile(() => fsm.ActiveStateName != "Done" || ConversationSequencer.InConversation);
			Assert.Equal(1, Runs(trigger.conversation, "Hello"));
		}

		[Fact]
		public void ACharacterGivesFoodstuffsAfterTheTalkThatOffersThemThenWaitsItsDays()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			FoodstuffAddedValueList grades;
			Foodstuff apple = Pantry(out grades);
			Rewards();
			PresentItemService.Instance.foodstuffText = new LocalizedTextReference(null, "#{0} got");
			Character baker = Chara("Baker");
			BRIMELIN.PresentFoodstuff gift = Asset<BRIMELIN.PresentFoodstuff>("BakersApples");
			gift.requirement = new PresentRequirement() { character = baker };
			gift.conversationBlockName = "Apples";
			// The gift gives two apples of grade 1, with three days between gifts.
			gift.days = 3;
			gift.reward = new ItemDataFoodstuff(new ProducedFoodstuff(apple, grades.list[1]), 2);
			// The gift is added to the baker's own list, while the recipe gift above went in
			// through Speakers.
			baker.PresentFoodstuffs.Add(gift);
			Speakers(baker);
			// Day 2 at 9:00 is the day of the first gift.
			GameTimer.Instance.ResetGameTime(2, 9, 0, 0);
			GameObject npc = Npc(baker);
			Conversation conversation = DailyConversation(npc, daily =>
			{
				Fungus.BooleanVariable offered = daily.GetFlowchart().AddVariable<Fungus.BooleanVariable>("offered");
				// SelectionPresentFoodstuff writes whether a gift is offered into "offered";
				// Apples is the only line block.
				Line<SelectionPresentFoodstuff>(daily, c => c.existPresentFoodstuff = new Fungus.BooleanData() { booleanRef = offered });
			}, "Apples");

			Assert.True(FieldActionConversation.Talk(npc, conversation));
			StepWhile(() => ConversationSequencer.InConversation);
			Assert.Equal(1, Runs(conversation, "Apples"));
			Assert.Equal(2, Assert.Single(ItemInventory.Instance.PlayerFoodstuffList).Count);
			Assert.Single(ActionLogWindow.Instance.GetComponentsInChildren<ActionLogPanel>());

			// two days on it is still too soon; on the third it gives again
			GameTimer.Instance.ResetGameTime(4, 9, 0, 0);
			// Day 4 is two days after day 2, under the gift's 3, so Apples does not run. Day 5 is
			// three days after, so Apples runs again and the stack grows to 4.
			Assert.True(FieldActionConversation.Talk(npc, conversation));
			StepWhile(() => ConversationSequencer.InConversation);
			GameTimer.Instance.ResetGameTime(5, 9, 0, 0);
			Assert.True(FieldActionConversation.Talk(npc, conversation));
			StepWhile(() => ConversationSequencer.InConversation);
			Assert.Equal(2, Runs(conversation, "Apples"));
			Assert.Equal(4, Assert.Single(ItemInventory.Instance.PlayerFoodstuffList).Count);
		}

		/// <summary>The restoration dialog's window: its button closes it and answers.</summary>
		sealed class RestorationDialog : DialogueBase
		{
			public override void OnEnterButton(int index)
			{
				// The dialog is removed from the manager before the element gets the button, so
				// the element's answer is handled with this dialog already gone.
				SingletonMonoBehaviour<DialogueManager>.Instance.RemoveDialogue(this);
				this.dialogueElement.OnEnterButton(index);
			}
		}

		[Fact]
		public void AStoryRestoresEachRecipeWhosePiecesAreAllFoundOneDialogAtATime()
		{
			Common(Task(10000), Task(20000), Task(30000), Task(90000));
			Recipe stew = Named<Recipe>("Stew");
			Recipe pie = Named<Recipe>("Pie");
			stew.cookable = pie.cookable = true;
			Rewards(stew, pie);
			Speakers();
			PresentItemService.Instance.recipeText = new LocalizedTextReference(null, "#{0} learned");
			GameObject dialogs = new GameObject("DialogueManager");
			dialogs.SetActive(false);
			// The dialogue manager's object: a pause manager, a creator that parents dialogs under
			// it, and the restoration dialog prefab.
			dialogs.AddComponent<PauseManager>();
			Set(dialogs.AddComponent<DialogueCreator>(), "parent", dialogs.transform);
			GameObject window = EngineHost.CreatePrefab("RestorationDialog");
			window.AddComponent<RestorationDialog>();
			Set(dialogs.AddComponent<DialogueManager>(), "restorationDialog", window);
			dialogs.SetActive(true);
			// Stew has all its pieces and pie only piece 0, so stew is the one recipe expected to
			// be restored.
			RecipeConditionRepository.Instance.Find(stew).UnlockAllFragment();
			RecipeConditionRepository.Instance.Find(pie).SetFragment(0, true);
			Fungus.Flowchart flowchart = new GameObject("Flowchart").AddComponent<Fungus.Flowchart>();
			flowchart.AddBlock("Restore").AddCommand<RecipeUnlocked>();

			// After three frames the game is paused on a dialog naming the stew, and the stew is
			// not yet available.
			flowchart.ExecuteBlock("Restore");
			EngineHost.Step(3);
			Assert.True(PauseManager.IsPaused);
			DialogueBase dialog = DialogueManager.Instance.GetLastItemInList();
			Assert.Equal(stew.GetLocalizedName(), dialog.DialogueElement.MessageText);
			Assert.False(RecipeConditionRepository.Instance.Find(stew).Available);

			// Button 0 closes the dialog: the block ends, the pause lifts, the stew becomes
			// available while the pie does not, and one log panel reports it.
			dialog.OnEnterButton(0);
			EngineHost.Step(3);
			Assert.False(flowchart.HasExecutingBlocks());
			Assert.False(PauseManager.IsPaused);
			Assert.True(RecipeConditionRepository.Instance.Find(stew).Available);
			Assert.False(RecipeConditionRepository.Instance.Find(pie).Available);
			Assert.Single(ActionLogWindow.Instance.GetComponentsInChildren<ActionLogPanel>());
		}
}
}
