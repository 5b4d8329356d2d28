/*
 * Turns game events into achievement unlocks. Each handler checks one condition against another
 * singleton's state and, if it holds, asks AchievementService to unlock the matching ID. Quest
 * achievements come from the serialized quests table, which pairs a task with an ID. The
 * dish-colour achievement comes from a table of starting colours and the colours that count as a
 * change. Since Unlock ignores IDs that are already unlocked, handlers can fire repeatedly.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    public class AchievementUnlocker : SingletonMonoBehaviour<AchievementUnlocker>
    {
        public AchievementQuestTask[] quests;
        [SerializeField] DishInfluenceDragonColor[] dishInfluenceDragonColors;

        public void OnQuestTaskComplete(QuestTask task)
        {
            for (int i = 0; i < quests.Length; i++) {
                var quest = quests[i];
                // Tasks are compared by reference, and the first matching entry wins.
                if (quest.task == task) {
                    AchievementService.Instance.Unlock(quest.id);
                    break;
                }
            }
        }

        public void OnRecipeAvailable()
        {
            if (RecipeConditionRepository.Instance.IsAllRecipAvailabled())
                AchievementService.Instance.Unlock(AchievementID.RecipeCollector);
        }

        public void OnObtainedFoodsutff()
        {
            if (FoodstuffConditionRepository.Instance.EvaluateAllFoodstuffObtained())
                AchievementService.Instance.Unlock(AchievementID.FoodstuffCollector);
        }

        public void OnArriveCustomer()
        {
            // The threshold is inclusive: the 50th visitor unlocks it and 49 does not.
            if (CafeReputation.Instance.VisitorCount >= 50)
                AchievementService.Instance.Unlock(AchievementID.PopularShop);
        }

        public void OnUpdateWorkCount()
        {
            // Uses today's total only, so 50 works must fall on a single day.
            if (CafeWorksRepository.Instance.TodaysTotalCount >= 50)
                AchievementService.Instance.Unlock(AchievementID.HardWorker);
        }

        public void OnEvaluateCustomerVoice(CustomerVoiceEvaluation evaluation)
        {
            if (evaluation.id == CustomerVoiceID.A)
                AchievementService.Instance.Unlock(AchievementID.CustomerVoicerHappiness);
        }

        public void OnAddCafeMenu()
        {
            var menus = CafeMenu.Instance.GetDishs();
            // Every menu slot must hold a dish with a recipe, and the first empty slot returns
            // without unlocking. An empty array unlocks at once because the loop never runs.
            for (int i = 0; i < menus.Length; i++) {
                if (menus[i] == null)
                    return;
                if (menus[i].Recipe == null)
                    return;
            }
            AchievementService.Instance.Unlock(AchievementID.ColorfulMenu);
        }

        public void OnChangedDragonColor()
        {
            // With no table configured, colour changes never unlock anything.
            if (dishInfluenceDragonColors == null)
                return;

            for (int i = 0; i < dishInfluenceDragonColors.Length; i++) {
                var ele = dishInfluenceDragonColors[i];
                // Example: an entry with startColor A and unlockColors B and C unlocks when the
                // dragon started as A and is now C. If it started as B, the entry is skipped.
                if ((int)ele.startColor == DragonStatus.Instance.StartBodyColor &&
                    ele.EvaluateUnlockColor(DragonStatus.Instance.CurrentBodyColor)) {
                    AchievementService.Instance.Unlock(AchievementID.DishInfluence);
                    break;
                }
            }
        }

        [Serializable]
        public class AchievementQuestTask
        {
            [ImportableObjectReference]
            public QuestTask task;
            public AchievementID id;
        }

        [Serializable]
        public class DishInfluenceDragonColor
        {
            public DragonStatus.BodyPrimaryColorId startColor;
            public DragonStatus.BodyPrimaryColorId[] unlockColors;

            /// <summary>
            /// Returns true when the given colour, compared as an int, equals any listed unlock
            /// colour; a null list gives false.
            /// </summary>
            public bool EvaluateUnlockColor(int dragonBodyColor)
            {
                if (unlockColors == null)
                    return false;

                for (int i = 0; i < unlockColors.Length; i++) {
                    if ((int)unlockColors[i] == dragonBodyColor)
                        return true;
                }

                return false;
            }
        }
    }
}
