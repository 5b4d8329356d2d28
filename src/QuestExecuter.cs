/*
 * QuestExecuter is a singleton that turns game events into quest story scenes. Each event hook
 * maps to a TriggrType and calls UpdateQuestCondition. If automatic starts are enabled, that
 * method scans every QuestCondition for a current task whose trigger and conditions match, applies
 * task-start side effects, and calls StartQuest. StartQuest moves the condition's progress past
 * the task and returns its first scene, remembering the task so OnStoryConversationFinished can
 * step through the remaining scenes. When the last scene ends, that method sets the game clock to
 * the completion time, records the finish time, may save, queues recipe presents for the next
 * fade-in, and checks Auto tasks before returning the next scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class QuestExecuter : SingletonMonoBehaviour<QuestExecuter>
    {
        /// <summary>
        /// QuestConditionMonitor toggles this flag. When it is false, every trigger hook that goes
        /// through UpdateQuestCondition returns null.
        /// </summary>
        public bool EnableStartStoryConversation
        {
            get { return enableStartStoryConversetion; }
            set { enableStartStoryConversetion = value; }
        }

        /// <summary>
        /// True from the moment StartQuest stores a task until OnStoryConversationFinished clears
        /// it after that task's last scene.
        /// </summary>
        public bool InQuestConversetion
        {
            get { return currentTask != null; }
        }

        /// <summary>
        /// Only floor index 1 counts as entering the cafe. Every other floor returns null.
        /// </summary>
        public SceneList OnElevatorOut(int floorIndex)
        {
            if (floorIndex == 1)
            {
                return UpdateQuestCondition(QuestTask.TriggrType.IntoCafe);
            }

            return null;
        }

        public SceneList OnEixtScene(SceneList nextScene)
        {
            // The next scene is compared by reference with the sequencer's daily cafe and field
            // scenes. Any other scene returns null.
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.cafeDailyScene == nextScene)
            {
                return UpdateQuestCondition(QuestTask.TriggrType.IntoCafe);
            }
            else
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.fieldDailyScene == nextScene)
            {
                return UpdateQuestCondition(QuestTask.TriggrType.IntoField);
            }

            return null;
        }

        public SceneList OnDailyConversation(GameObject interactObject)
        {
            return UpdateQuestCondition(QuestTask.TriggrType.DailyConversation, interactObject);
        }

        public SceneList OnPlayerSleep()
        {
            // Sleeping only triggers a check when PlayerSleeper judges the current game time to be
            // in the wake-up range. Otherwise nothing is evaluated.
            if (!SingletonMonoBehaviour<PlayerSleeper>.Instance.InRangePlayerWakeupTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime))
            {
                return null;
            }

            return UpdateQuestCondition(QuestTask.TriggrType.PlayerSleep);
        }
        public SceneList OnCookEnd()
        {
            return UpdateQuestCondition(QuestTask.TriggrType.CookEnd);
        }
        public SceneList OnGiveDragonDish()
        {
            return UpdateQuestCondition(QuestTask.TriggrType.GiveDragonDish);
        }
        public SceneList OnOrderingEnd()
        {
            return UpdateQuestCondition(QuestTask.TriggrType.OrderingEnd);
        }
        public SceneList OnServingEnd()
        {
            return UpdateQuestCondition(QuestTask.TriggrType.ServingEnd);
        }
        public SceneList OnCleaningEnd()
        {
            return UpdateQuestCondition(QuestTask.TriggrType.CleaningEnd);
        }
        public SceneList OnTrigger(QuestTask.TriggrType type)
        {
            // General entry point that evaluates any trigger type the caller names.
            return UpdateQuestCondition(type);
        }

        /// <summary>
        /// 強制的にゲーム開始のクエストタスクを開始する
        /// </summary>
        public SceneList OnGameStart()
        {
            // The progress-0 task of the main quest is passed explicitly. This bypasses trigger
            // matching, condition checks and the EnableStartStoryConversation flag.
            var questCondition = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainCondition;
            var startTask = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMain.GetCurrentTask(0);
            return StartQuest(questCondition, startTask);
        }

        /// <summary>
        /// ストーリー会話終了時に次に再生するシーンを返す
        /// </summary>
        public SceneList OnStoryConversationFinished(out string playerStartPointName)
        {
            // Any presents still waiting from an earlier task are dropped here. Only a task
            // completing in this call can queue new ones.
            SceneList nextScene = null;
            playerStartPointName = "DefaultStartPoint";
            presentRecipes = null;

            if (currentTask != null)
            {
                // Steps to the next scene of the running task. For scenes [A, B], the first call
                // returns B; the second call reaches index 2, which is not below the count of 2,
                // so the task completes. A null entry also ends the task at that point.
                ++questConversetionSceneIndex;
                if (questConversetionSceneIndex < currentTask.scenes.Count)
                {
                    var nextChain = currentTask.scenes[questConversetionSceneIndex];
                    if (nextChain != null)
                    {
                        return nextChain;
                    }
                }
                // Moves the game clock forward to the completion time that QuestTask computes from
                // the current time.
                var completionTime = currentTask.GetCompletionTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
                SingletonMonoBehaviour<GameTimer>.Instance.ResetGameTime(completionTime.Days, completionTime.Hours, completionTime.Minutes, completionTime.Seconds);
                var questCondition = SingletonMonoBehaviour<QuestConditionRepository>.Instance.Find(currentQuest);
                // This timestamp becomes the base for the waitDays check on this quest's next
                // task.
                questCondition.storyConvesationFinishedTime = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
                if (!string.IsNullOrEmpty(currentTask.playerStartPointName))
                {
                    playerStartPointName = currentTask.playerStartPointName;
                }

                // Auto-save is skipped during debug auto-play, even for tasks marked autoSave.
                if (!ConversationSequencer.IsDebugAutoPlay && currentTask.autoSave)
                {
                    SingletonMonoBehaviour<GameSaveThread>.Instance.StartSave();
                }

                SingletonMonoBehaviour<AchievementUnlocker>.Instance.OnQuestTaskComplete(currentTask);

                // The next scene and the presents are read before currentTask is cleared, because
                // they come from the finished task.
                nextScene = currentTask.nextScene;
                presentRecipes = currentTask.presentRecipes;
                currentTask = null;
                questConversetionSceneIndex = 0;
            }

            // This runs on every call, even when no task was running. If an Auto task starts, its
            // first scene is returned; the help-tip and dialog notifications are skipped and the
            // finished task's nextScene is not returned.
            var nextEventScene = UpdateQuestCondition(QuestTask.TriggrType.Auto);
            if (nextEventScene != null)
            {
                return nextEventScene;
            }

            SingletonMonoBehaviour<HelpTipsManager>.Instance.OnTrigger(HelpTips.TriggerType.EventEnd, DialogueManager.Timing.OnEventSceneFinished);
            DialogReserver.EventSceneFinished();
            return nextScene;
        }

        /// <summary>
        /// The first condition in repository list order whose current task passes wins. The out
        /// parameter and the return value are both null when nothing matches.
        /// </summary>
        public QuestTask FindMeetCondisionTask(out QuestCondition questCondition, QuestTask.TriggrType triggerType, System.TimeSpan gameTime, GameObject interactObject = null)
        {
            var questConditionRepository = SingletonMonoBehaviour<QuestConditionRepository>.Instance;
            var questConditions = questConditionRepository.GetList();

            foreach (var condition in questConditions)
            {
                var quest = condition.quest;
                // Conditions whose quest has no current task for their progress are skipped.
                var task = quest.GetCurrentTask(condition.progress);
                if (task == null)
                {
                    continue;
                }
                if (EvaluateComplateTask(condition, task, triggerType, gameTime, interactObject))
                {
                    questCondition = condition;
                    return task;
                }
            }

            questCondition = null;
            return null;
        }

        /// <summary>
        /// The trigger must match exactly. DailyConversation also requires the interacted object to
        /// carry a ConversationActor for conversationCharacter. All other checks are shared with
        /// the method below.
        /// </summary>
        public bool EvaluateComplateTask(QuestCondition questCondition, QuestTask task, QuestTask.TriggrType triggerType, System.TimeSpan gameTime, GameObject interactObject = null)
        {
            if (task.triggerType != triggerType)
            {
                return false;
            }

            if (task.triggerType == QuestTask.TriggrType.DailyConversation)
            {
                if (interactObject == null)
                {
                    return false;
                }

                var cas = interactObject.GetComponents<ConversationActor>();
                if (cas == null)
                {
                    return false;
                }

                bool in_set = false;
                // A match on any one of the object's actors is enough.
                foreach (var ca in cas)
                {
                    if (task.conversationCharacter == ca.character)
                    {
                        in_set = true;
                        break;
                    }
                }

                if (!in_set)
                {
                    return false;
                }
            }

            return EvaluateComplateTaskWithoutConversation(questCondition, task, gameTime);
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns false at the first one that fails. Most
        /// checks apply only when their task field is set; reputation is checked every time.
        /// </summary>
        public bool EvaluateComplateTaskWithoutConversation(QuestCondition questCondition, QuestTask task, System.TimeSpan gameTime)
        {
            if (task.timeSlot != null)
            {
                if (!task.timeSlot.Within(gameTime))
                {
                    return false;
                }
            }

            // 会話経過時間を満たしていない
            if (questCondition.storyConvesationFinishedTime.Days + task.waitDays > gameTime.Days)
            {
                // Reached when finish day plus waitDays exceeds the current day. For example,
                // finishing on day 5 with waitDays 2 fails on day 6 and passes from day 7.
                return false;
            }

            // 満たしていない条件がある
            if (task.character != null && task.satisfaction > 0)
            {
                // Skipped when no character is set or satisfaction is 0 or less.
                var characterCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(task.character);
                if (characterCondition.Satisfaction < task.satisfaction)
                {
                    return false;
                }
            }
            if (SingletonMonoBehaviour<CafeReputation>.Instance.Reputation < task.reputation)
            {
                return false;
            }
            // A negative number turns this check off, while 0 is a valid fragment number.
            if (task.scalesFragmentsNo >= 0)
            {
                var scalesFragmentsCondition = SingletonMonoBehaviour<ItemConditionRepository>.Instance.GetScalesFragmentsCondition();
                if (!scalesFragmentsCondition.FragmentUnlocked(task.scalesFragmentsNo))
                {
                    return false;
                }
            }
            if (task.recipe != null)
            {
                var condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(task.recipe);
                if (!condition.Available)
                {
                    return false;
                }
            }
            if (task.recipeFragments != null)
            {
                var condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(task.recipeFragments);
                if (!condition.FragmentUnlocked(task.recipeFragmentsNo))
                {
                    return false;
                }
            }
            if (task.food != null)
            {
                var foodList = SingletonMonoBehaviour<ItemInventory>.Instance.StockFoodstuffList;
                int have = 0;
                // Counts are summed over every stock entry of the same foodstuff. For example,
                // entries of 3 and 2 meet a foodNum of 5.
                foreach (var foodstuff in foodList)
                {
                    if (foodstuff.ProducedFoodstuff.Foodstuff == task.food)
                    {
                        have += foodstuff.Count;
                    }
                }

                if (have < task.foodNum)
                {
                    return false;
                }
            }
            if (task.dish != null)
            {
                var dishList = SingletonMonoBehaviour<ItemInventory>.Instance.DishList;
                int have = 0;
                foreach (var dish in dishList)
                {
                    // Dishes are matched by their recipe and counted across all entries, as with
                    // the foodstuff check above.
                    if (dish.Dish.Recipe == task.dish)
                    {
                        have += dish.Count;
                    }
                }
                if (have < task.dishNum)
                {
                    return false;
                }
            }
            if (task.recentDishes != null)
            {
                // The most recently cooked recipe must be exactly this one.
                var cookRecipe = SingletonMonoBehaviour<CookActionParam>.instance.CookRecipe;
                if (task.recentDishes != cookRecipe)
                {
                    return false;
                }
            }
            return true;
        }

        void Start()
        {
            // Subscribes to a static event, so OnDestroy must remove the handler to keep a
            // destroyed instance from being called.
            SceneSequencer.OnFadeInFinished += OnFadeInFinished;
        }

        void OnDestroy()
        {
            SceneSequencer.OnFadeInFinished -= OnFadeInFinished;
        }

        /// <summary>
        /// Delivers the queued presents once, at the first fade-in after a task completes, and then
        /// clears them.
        /// </summary>
        void OnFadeInFinished()
        {
            if (presentRecipes == null)
            {
                return;
            }

            SingletonMonoBehaviour<PresentItemService>.instance.Present(presentRecipes, null);

            presentRecipes = null;
        }

        SceneList UpdateQuestCondition(QuestTask.TriggrType triggerType, GameObject interactObject = null)
        {
            if (!EnableStartStoryConversation)
            {
                return null;
            }

            QuestCondition meetCondition;
            // A single snapshot of game time is used for every check in this scan.
            var gameTime = SingletonMonoBehaviour<GameTimer>.Instance.GameTime;
            var meetTask = FindMeetCondisionTask(out meetCondition, triggerType, gameTime, interactObject);
            if (meetTask != null)
            {
                // The recent dish is removed before StartQuest changes progress, while the recipe
                // match still holds.
                EvaluateTaskOnQuestStart(meetTask);
                return StartQuest(meetCondition, meetTask);
            }
            return null;
        }

        public SceneList StartQuest(QuestCondition questCondition, QuestTask task)
        {
            if (task == null)
            {
                // A null task means the task for the condition's stored progress; if there is
                // none, nothing starts.
                task = questCondition.quest.GetCurrentTask(questCondition.progress);
                if (task == null)
                {
                    return null;
                }
            }

            var gameTime = SingletonMonoBehaviour<GameTimer>.Instance.GameTime;

            // Progress moves just past the task. For example, a task at 1000 leaves the condition
            // at 1001. IsLastQuest can then pin it to LastQuest's progress instead.
            questCondition.progress = task.progress + 1;
            questCondition.triggeredTime = new GameTime(gameTime);

            if (questCondition.quest.IsLastQuest(questCondition.progress))
            {
                questCondition.progress = questCondition.quest.LastQuest.progress;
            }

            // If the first scene entry is null, progress still advances, but null is returned and
            // the completion steps in OnStoryConversationFinished never run for this task.
            if (task.scenes != null && task.scenes[0] != null)
            {
                currentTask = task;
                currentQuest = questCondition.quest;
                questConversetionSceneIndex = 0;
                return currentTask.scenes[0];
            }

            return null;
        }

        void EvaluateTaskOnQuestStart(QuestTask task)
        {
            // Only when the task asks for removal and the last cooked recipe is the required one
            // is the dish last made with it taken from the inventory.
            if (task.recentDishes != null && task.isRemoveRecentDish)
            {
                var recipe = SingletonMonoBehaviour<CookActionParam>.instance.CookRecipe;
                if (task.recentDishes == recipe)
                {
                    var dishes = SingletonMonoBehaviour<ItemInventory>.Instance.DishList;

                    var cond = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);
                    var dish = cond.LastMadeDish;

                    var item = System.Array.Find(dishes, (ItemDataDish itme) => { return itme.Dish == dish; });
                    SingletonMonoBehaviour<ItemInventory>.Instance.RemoveDish(item);
                }
            }
        }

        /// <summary>
        /// These three fields hold the running story between StartQuest and the end of its last
        /// scene.
        /// </summary>
        private QuestTask currentTask;
        private Quest currentQuest;
        private int questConversetionSceneIndex;
        /// <summary>
        /// Presents waiting for the next fade-in; they are cleared after delivery and at the start
        /// of OnStoryConversationFinished.
        /// </summary>
        List<RecipeAndFragment> presentRecipes;
        /// <summary>
        /// クエストによるストーリー会話の自動開始するか
        /// </summary>
        private bool enableStartStoryConversetion = true;
    }
}
