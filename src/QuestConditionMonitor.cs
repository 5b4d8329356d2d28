/*
 * Shows, in debug builds only, an on-screen IMGUI panel for one serialized quest that lets you
 * view and edit its progress and reports which start conditions of its current task pass. Start
 * registers the window with IMGUIWindowOwner and subscribes to SceneSequencer.OnStartedScenes, so
 * the window is added again each time scenes start. OnDestroy removes that subscription. Each draw
 * pass reads and writes the QuestCondition held by QuestConditionRepository, can ask QuestExecuter
 * to start the quest and hand the returned scene to SceneSequencer, and can request an NPC reset.
 * The OK/NG verdicts use comparisons like those in
 * QuestExecuter.EvaluateComplateTaskWithoutConversation.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    public class QuestConditionMonitor : MonoBehaviour
    {
        /// <summary>
        /// Quest this panel inspects. When it is null, the title reads "None" and every row shows
        /// zeros or placeholder labels.
        /// </summary>
        [SerializeField]
        Quest targetQuest;

        /// <summary>
        /// Reached through the OnStartedScenes subscription made in Start, so the window entry is
        /// added again each time scenes start.
        /// </summary>
        void OnStartedScenes()
        {
            InitDebugWindow();
        }

        void Start()
        {
            // Release builds stop here, so they never subscribe to scene starts and never add a
            // window.
            if (!Debug.isDebugBuild) return;

            // The instance is tested before use, so the monitor still works without a
            // SceneSequencer. In that case the window is added only once, by the call below.
            var ss = SingletonMonoBehaviour<SceneSequencer>.CheckInstance;
            if (ss)
            {
                ss.OnStartedScenes += OnStartedScenes;
            }

            InitDebugWindow();
        }

        void OnDestroy()
        {
            // This also runs in release builds, where Start never subscribed. Removing a handler
            // that was never added is a no-op for C# events.
            var ss = SingletonMonoBehaviour<SceneSequencer>.CheckInstance;
            if (ss)
            {
                ss.OnStartedScenes -= OnStartedScenes;
            }
        }

        void InitDebugWindow()
        {
            var owner = IMGUIWindowOwner.Instance;
            // No window is added when there is no owner, or when the animation viewer is running.
            if (owner && !SceneSequencer.IsInAnimationViewer())
            {
                var size = owner.GuiScreenSize;

                var windowSize = new Vector2(300, 144);
                // Anchors the window to the bottom-right corner of the GUI screen. For example, a
                // 1920x1080 screen gives a rect starting at (1620, 936) that is 300 wide and 144
                // tall.
                var windowRect = new Rect(size.x - windowSize.x, size.y - windowSize.y, windowSize.x, windowSize.y);
                var title = (targetQuest != null) ? targetQuest.name : "None";

                var entry = new IMGUIWindowOwner.Entry(windowRect, title, WindowCallback);

                owner.AddEntry(entry);
            }
        }

        void Update()
        {
            if (!Debug.isDebugBuild) return;
        }

        /// <summary>
        /// IMGUI calls this on every GUI event. Each control therefore reads the stored value and
        /// writes any edit back within the same pass.
        /// </summary>
        void WindowCallback(int windowID)
        {
            QuestCondition questCondition = null;
            GUILayout.BeginHorizontal();
            // Writes straight into QuestExecuter. Unchecking it makes UpdateQuestCondition return
            // null, so game events stop starting story conversations.
            SingletonMonoBehaviour<QuestExecuter>.Instance.EnableStartStoryConversation =
                GUILayout.Toggle(SingletonMonoBehaviour<QuestExecuter>.Instance.EnableStartStoryConversation, "Enable");
            // The press is only recorded here. It is acted on after the progress row, so
            // StartQuest sees any progress edit made in the same pass.
            bool pressStart = GUILayout.Button("Start");
            GUILayout.EndHorizontal();

            int currentProgress = 0;
            if (targetQuest != null)
            {
                questCondition = SingletonMonoBehaviour<QuestConditionRepository>.Instance.Find(targetQuest);
                currentProgress = questCondition.progress;
            }

            var currentTask = (targetQuest != null) ? targetQuest.GetCurrentTask(questCondition.progress) : null;

            // Shows the progress number of the task that GetCurrentTask resolves. The text field
            // below shows the raw stored progress, which can differ.
            GUILayout.Label(string.Format("Progress {0:00000}", (currentTask != null) ? currentTask.progress : 0));

            GUILayout.BeginHorizontal();

            // Any text that parses as an integer is written to the condition immediately.
            var progressText = GUILayout.TextField(currentProgress.ToString());
            if (int.TryParse(progressText, out currentProgress))
            {
                if (questCondition != null)
                {
                    questCondition.progress = currentProgress;
                }
            }
            if (GUILayout.Button("<<"))
            {
                // These two buttons jump to the progress value of the previous or next task,
                // relative to the value currently shown.
                var prevTask = targetQuest.GetPrevTask(currentProgress);
                currentProgress = prevTask.progress;
                questCondition.progress = currentProgress;
            }
            if (GUILayout.Button(">>"))
            {
                var nextTask = targetQuest.GetNextTask(currentProgress);
                currentProgress = nextTask.progress;
                questCondition.progress = currentProgress;
            }
            if (GUILayout.Button("-"))
            {
                // Clamped at zero, so pressing "-" at 0 keeps 0. The "+" button below has no upper
                // limit.
                --currentProgress;
                if (currentProgress < 0)
                {
                    currentProgress = 0;
                }
                questCondition.progress = currentProgress;
            }
            if (GUILayout.Button("+"))
            {
                ++currentProgress;
                questCondition.progress = currentProgress;
            }

            GUILayout.EndHorizontal();

            if (pressStart)
            {
                if (questCondition != null)
                {
                    // Passing a null task makes StartQuest pick the task for the condition's
                    // stored progress. It returns that task's first scene, or null.
                    var startScene = SingletonMonoBehaviour<QuestExecuter>.Instance.StartQuest(questCondition, null);
                    if (startScene != null)
                    {
                        SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(startScene);
                    }
                }
            }

            // Placeholder values shown when there is no quest or no current task.
            string taskName = "なし";
            string character = "なし";
            string triggerName = "なし";
            string timeSlot = String.Empty;
            int waitTime = 0;
            int elapsedTime = 0;

            int playerSatisfaction = 0;
            int characterSatisfaction = 0;
            int currentReputation = 0;
            int requiredReputation = 0;

            string timeSlotText = "time OK";

            string recipeName = "なし";
            bool cookableRecipe = true;

            if (targetQuest != null)
            {
                var task = targetQuest.GetCurrentTask(questCondition.progress);
                if (task != null)
                {
                    taskName = task.importName;
                    if (task.character != null)
                    {
                        character = task.character.importName;
                        characterSatisfaction = (int)task.satisfaction;
                        playerSatisfaction = (int)SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(task.character).Satisfaction;
                    }
                    triggerName = task.triggerType.ToString();
                    timeSlot = task.gameTimeStop ? "時間停止" : string.Empty;

                    waitTime = task.waitDays;
                    // Whole game days since this quest's last story conversation ended. For
                    // example, day 12 minus day 9 gives 3, which passes when waitDays is 3 or
                    // less.
                    elapsedTime = SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Days - questCondition.storyConvesationFinishedTime.Days;

                    requiredReputation = (int)task.reputation;
                    currentReputation = (int)SingletonMonoBehaviour<CafeReputation>.Instance.Reputation;

                    if (task.timeSlot != null)
                    {
                        // The verdict is argument 5 but is printed first, giving a row such as
                        // "time OK <slot> 06:00-10:30".
                        timeSlotText = string.Format("time {5} {0} {1:00}:{2:00}-{3:00}:{4:00}"
                        , task.timeSlot.importName
                        , task.timeSlot.startTime.Hours, task.timeSlot.startTime.Minutes
                        , task.timeSlot.endTime.Hours, task.timeSlot.endTime.Minutes
                        , task.timeSlot.Within(SingletonMonoBehaviour<GameTimer>.Instance.GameTime) ? "OK" : "NG");
                    }

                    if (task.recipe != null)
                    {
                        var recipeCondition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(task.recipe);
                        recipeName = task.recipe.importName;
                        cookableRecipe = recipeCondition.Available;
                    }
                }
            }
            GUILayout.Label(taskName);
            GUILayout.Label(string.Format("{0} {1}", triggerName, timeSlot));
            // The days row is NG while elapsed days are fewer than waitDays. For example, 2/3 is
            // NG and 3/3 is OK.
            GUILayout.Label(string.Format("days {2} {0}/{1} ", elapsedTime, waitTime, (elapsedTime < waitTime) ? "NG" : "OK"));
            GUILayout.Label(timeSlotText);
            GUILayout.Label(string.Format("repu {2} {0}/{1} ", currentReputation, requiredReputation, currentReputation < requiredReputation ? "NG" : "OK"));
            GUILayout.Label(string.Format("sati {3} {0} {1}/{2}", character, playerSatisfaction, characterSatisfaction, playerSatisfaction < characterSatisfaction ? "NG" : "OK"));
            GUILayout.Label(string.Format("recip {1} {0}", recipeName, cookableRecipe ? "OK" : "NG"));

            if (GUILayout.Button("NPCリセット"))
            {
                // The reset is only requested when no conversation is running and an NpcSystem
                // exists.
                if (!ConversationSequencer.InConversation && SingletonMonoBehaviour<NpcSystem>.CheckInstance != null)
                {
                    SingletonMonoBehaviour<NpcSystem>.Instance.StartNpcReset();
                }
            }

            // Called last so the controls above receive their clicks before the window handles
            // dragging.
            GUI.DragWindow();
        }
    }
}
