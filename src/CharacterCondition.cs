/*
 * Per-character runtime state that is saved with the game. It covers satisfaction, arrival,
 * last-meal and last-foodstuff-present times, a custom display name, the ordered recipes and the
 * meal state. OnSave turns the character and recipes into saved references and each GameTime into
 * its Ticks. OnLoad restores them through Savedata's reference loaders and SetTicks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    [Serializable]
    public class CharacterCondition : ISavedataSerializer
    {
        [ImportableObjectReference]
        [SerializeField]
        Character character = null;

        [SerializeField]
        float satisfaction = 0;

        [SerializeField]
        GameTime cafeArrivalTime;

        [SerializeField]
        GameTime lastAteTime;

        [SerializeField]
        string arrangementName;

        [SerializeField]
        GameTime lastFoodstuffPresentTime;

        [SerializeField]
        List<Recipe> orderedRecipes = new List<Recipe>();

        [SerializeField]
        MealState mealState;

        public CharacterCondition() { }

        public CharacterCondition(Character character)
        {
            this.character = character;
        }

        public float Satisfaction
        {
            get { return satisfaction; }
            set { satisfaction = value; }
        }

        public GameTime LastAteTime
        {
            get { return lastAteTime; }
            set { lastAteTime = value; }
        }

        public GameTime CafeArrivalTime
        {
            get { return cafeArrivalTime; }
            set { cafeArrivalTime = value; }
        }

        public GameTime LastFoodstuffPresentTime
        {
            get { return lastFoodstuffPresentTime; }
            set { lastFoodstuffPresentTime = value; }
        }

        public List<Recipe> OrderedRecipes
        {
            get { return orderedRecipes; }
        }

        /// <summary>
        /// The most recently appended recipe, or null when the list is null or empty.
        /// </summary>
        public Recipe LastOrderedRecipes
        {
            get
            {
                if (orderedRecipes == null)
                {
                    return null;
                }

                if (orderedRecipes.Count == 0)
                {
                    return null;
                }

                return orderedRecipes[orderedRecipes.Count - 1];
            }
        }

        public MealState MealState
        {
            set { mealState = value; }
            get { return mealState; }
        }

        public Character Character
        {
            get { return character; }
        }

        /// <summary>
        /// The setter swaps the half-width yen sign for the full-width one. OnLoad assigns the
        /// field directly, so loaded names skip this step.
        /// </summary>
        public string ArrangementName
        {
            set
            {
                arrangementName = value.Replace('¥', '￥');
            }
            get { return arrangementName; }
        }

        /// <summary>
        /// A non-empty arrangement name wins. Otherwise the character's current name ID is looked
        /// up in the conversation environment's name table.
        /// </summary>
        public string GetCharacterName()
        {
            if (string.IsNullOrEmpty(ArrangementName))
            {
                LocalizedTextReference name = new LocalizedTextReference(ConversationEnviroment.Instance.charactorNames, character.GetNameTextID());
                return LocalizedTextRepository.Find(name);
            }
            else
            {
                return ArrangementName;
            }
        }

        public Savedata OnSave()
        {
            var sd = new CharacterConditionSavedata();
            sd.character = Savedata.SaveReference(character);
            sd.satisfaction = satisfaction;
            sd.cafeArrivalTime = cafeArrivalTime.Ticks;
            sd.lastAteTime = lastAteTime.Ticks;

            sd.orderedRecipes = Savedata.SaveReferenceList(orderedRecipes);
            sd.arrangementName = arrangementName;
            sd.lastFoodstuffPresentTime = lastFoodstuffPresentTime.Ticks;
            return sd;
        }

        /// <summary>
        /// Expects the CharacterConditionSavedata type named by GetSavedataType. orderedRecipes is
        /// replaced by a list built from the saved references.
        /// </summary>
        public void OnLoad(Savedata ld)
        {
            var sd = ld as CharacterConditionSavedata;
            Savedata.LoadReference(out character, sd.character);
            satisfaction = sd.satisfaction;
            cafeArrivalTime.SetTicks( sd.cafeArrivalTime);
            lastAteTime.SetTicks(sd.lastAteTime);
            arrangementName = sd.arrangementName;

            Savedata.LoadReferenceList(out orderedRecipes, sd.orderedRecipes);
            lastFoodstuffPresentTime.SetTicks(sd.lastFoodstuffPresentTime);
        }

        public Type GetSavedataType()
        {
            return typeof(CharacterConditionSavedata);
        }
    }
}
