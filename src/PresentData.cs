/*
 * Defines data assets for foodstuff presents and recipe presents, each guarded by a
 * PresentRequirement, plus the lists that group them. PresentRequirementEvaluator.MeetRequirement
 * checks a requirement against current state read from several repositories and returns false at
 * the first unmet condition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/PresentFoodstuff")]
    public class PresentFoodstuff : ImportableObjectBase
    {
        public PresentRequirement requirement;
        public string conversationBlockName;
        public int days;
        public ItemDataFoodstuff reward;
    }

    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/PresentFoodstuffList")]
    public class PresentFoodstuffList : ImportableObjectList<PresentFoodstuff>
    {

    }

    [CreateAssetMenu(menuName = "BRIMELIN/Data/PresentRecipe")]
    public class PresentRecipe : ImportableObjectBase
    {
        public PresentRequirement requirement;
        public string conversationBlockName;
        public List<RecipeAndFragment> rewards;
    }


    [System.Serializable]
    public class PresentRequirement
    {
        [ImportableObjectReference]
        public Character character;
        public int mainQuestProgress;
        public int reputation;
        public int satisfaction;
        [ImportableObjectReference]
        public Recipe tradeDishRecipe;
        public List<RecipeAndFragment> recipeFragments;
        public int staffLevel;      
    }

    class PresentRequirementEvaluator
    {
        /// <summary>
        /// Checks run in this order: main quest progress, reputation, the character's satisfaction,
        /// staff level, then recipe fragments. Each numeric test means at least, so reputation 49
        /// against a requirement of 50 fails, and a threshold of 0 passes any non-negative value.
        /// </summary>
        public static bool MeetRequirement(PresentRequirement requirement)
        {
            var progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTaskProgress;
            if(progress < requirement.mainQuestProgress) {
                return false;
            }

            var reputation = SingletonMonoBehaviour<CafeReputation>.Instance.Reputation;
            if(reputation < requirement.reputation) {
                return false;
            }

            var cond = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(requirement.character);
            if(cond.Satisfaction < requirement.satisfaction) {
                return false;
            }

            // Checked only when a level above 0 is set and the character currently has a game
            // object with a StaffEntity; otherwise this step passes.
            if(requirement.staffLevel > 0) {
                var charaObj = requirement.character.GetGameObject();
                if(charaObj != null) {
                    var staffEntity = charaObj.GetComponent<StaffEntity>();
                    if(staffEntity != null) {
                        var staffCond = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staffEntity.staff);
                        if(staffCond.GetStatus().level < requirement.staffLevel) {
                            return false;
                        }
                    }
                }
            }

            // A null or empty list adds no condition; otherwise every listed fragment must be
            // unlocked.
            if(requirement.recipeFragments != null && requirement.recipeFragments.Count > 0) {
                foreach(var recipeAndFragment in requirement.recipeFragments) {
                    var recipeCondition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipeAndFragment.recipe);
                    if(!recipeCondition.FragmentUnlocked(recipeAndFragment.fragmentNo)) {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/PresentRecipeList")]
    public class PresentRecipeList : ImportableObjectList<PresentRecipe>
    {

    }
}
