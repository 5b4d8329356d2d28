/*
 * Data asset describing one character: display prefabs, icon, taste, temperature and mouthfeel
 * preferences, customer type, spawn requirement and a daily conversation prefab. At runtime it
 * also tracks the ConversationActor objects that represent the character. currentActor is kept as
 * the highest-priority actor, and GetGameObject, GetActor and GetDailyConversationText read it.
 * Name lookups prefer an attached ConversationCharacterName over the asset's own localized name.
 * OnDisable clears the actor tracking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRIMELIN.FungusIntegration;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Character")]
    public class Character : ImportableObjectBase
    {
        public GameObject characterHolder;
        public GameObject characterHolderAfter;
        public Sprite characterIcon;

        [ImportableObjectReference]
        public Personality personality;
        [ImportableObjectReference]
        public GustatorySense gustatorySense;

        [ImportableObjectReference]
        public Taste favoritedTaste;
        [ImportableObjectReference]
        public Taste unfavoritedTaste;

        [ImportableObjectReference]
        public DishTemperature favoritedTemperature;
        [ImportableObjectReference]
        public DishTemperature unfavoritedTemperature;

        [ImportableObjectReference]
        public Mouthfeel favoritedMouthfeel;
        [ImportableObjectReference]
        public Mouthfeel unfavoritedMouthfeel;

        [ImportableObjectReference]
        public CustomerType customerType;

        public ChairOffsetHelper.BodyType chairOffsetBodyType = ChairOffsetHelper.BodyType.Medium;

        public SpawnRequirement spawnRequirement;

        public GameObject dailyConversationPrefab;

        /// <summary>
        /// Runtime-only actor list; it stays null until the first AddActor call.
        /// </summary>
        private List<ConversationActor> actors;
        private ConversationActor currentActor;
        private ConversationCharacterName characterName;

        /// <summary>
        /// Runtime lists. Initialize empties presentRecipes but leaves presentFoodstuffs as they
        /// are.
        /// </summary>
        private List<PresentRecipe> presentRecipes = new List<PresentRecipe>();
        private List<PresentFoodstuff> presentFoodstuffs = new List<PresentFoodstuff>();

        public List<PresentRecipe> PresentRecipes
        {
            get { return presentRecipes; }
        }

        public List<PresentFoodstuff> PresentFoodstuffs
        {
            get { return presentFoodstuffs; }
        }

        public GameObject GetGameObject()
        {
            if (currentActor != null)
            {
                return currentActor.gameObject;
            }

            return null;
        }

        /// <summary>
        /// Checks for any registered actor with exactly this priority, not only the current one.
        /// </summary>
        public bool ExistGameObject(ConversationActor.ActorPriority priority)
        {
            var existWithImportance = actors.Find(x => x.priority == priority);
            return existWithImportance != null;
        }

        public void SetCharacterName(ConversationCharacterName characterName)
        {
            this.characterName = characterName;
        }

        public string DefaultNameTextID
        {
            get { return localizedName.TextID; }
        }

        /// <summary>
        /// A renamed character is read from the attached ConversationCharacterName; without one,
        /// the asset's localizedName is used.
        /// </summary>
        public string GetNameTextID()
        {
            if (characterName != null)
            {
                return characterName.NameTextID;
            }
            else
            {
                return localizedName.TextID;
            }
        }

        /// <summary>
        /// Renaming needs a ConversationCharacterName set through SetCharacterName first. Without
        /// one, this logs an error and changes nothing.
        /// </summary>
        public void SetNameTextID(string nameTextID)
        {
            if (characterName == null)
            {
                Debug.LogError("characterName == null");
                return;
            }

            characterName.NameTextID = nameTextID;
        }

        /// <summary>
        /// Duplicates are ignored. A new actor becomes current only with a strictly higher
        /// priority, so on a tie the earlier actor stays current.
        /// </summary>
        public void AddActor(ConversationActor actor)
        {
            if (actors == null)
            {
                actors = new List<ConversationActor>();
            }

            var exists = actors.Exists(x => x == actor);
            if (exists)
            {
                return;
            }

            if (currentActor != null)
            {
                if (currentActor.priority < actor.priority)
                {
                    currentActor = actor;
                }
            }
            else
            {
                currentActor = actor;
            }

            actors.Add(actor);
        }

        public void RemoveActor(ConversationActor actor)
        {
            if (actor == null)
            {
                return;
            }

            if (actors == null)
            {
                return;
            }

            int actorIndex = -1;
            for (int i = 0; i < actors.Count; i++)
            {
                var elem = actors[i];
                if (elem == actor)
                {
                    actorIndex = i;
                    break;
                }
            }

            if (actorIndex >= 0)
            {
                actors.RemoveAt(actorIndex);
            }

            // A replacement is chosen only when the removed actor was the current one. It is the
            // remaining actor with the highest priority, the first in list order on ties, or null
            // when none remain.
            if (currentActor == actor)
            {
                currentActor = null;

                int maxPriority = Int32.MinValue;
                foreach (var elem in actors)
                {
                    if (maxPriority < (int)elem.priority)
                    {
                        currentActor = elem;
                        maxPriority = (int)elem.priority;
                    }
                }
            }
        }

        public LocalizedTextPath GetDailyConversationTextPath()
        {
            if (dailyConversationPrefab == null)
            {
                return null;
            }

            var conv = dailyConversationPrefab.GetComponent<Conversation>();
            if (conv == null)
            {
                return null;
            }

            return conv.localizedText.TextPath;
        }

        public ConversationActor GetActor()
        {
            return currentActor;
        }

        /// <summary>
        /// Drops the runtime actor references when the asset is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            if (actors != null)
            {
                actors.Clear();
            }

            currentActor = null;
        }

        /// <summary>
        /// Reads the first command of the named block in the current actor's conversation as a Say,
        /// and pairs its textID with the character's text path from CharacterRepository. It needs a
        /// current actor that has a ConversationTrigger and contains that block.
        /// </summary>
        public LocalizedTextReference GetDailyConversationText(string blockName)
        {
            var text = new LocalizedTextReference();
            var holder = GetGameObject();
            var trigger = holder.GetComponent<ConversationTrigger>();
            var block = trigger.conversation.FindFlowBlock(blockName);
            text.TextPath = CharacterRepository.Instance.FindTextPath(this);
            var say = block.commandList[0] as Say;
            text.TextID = say.textID;

            return text;
        }

        /// <summary>
        /// Serialized conditions for the character to appear: main quest progress, reputation and
        /// cafe arrival times.
        /// </summary>
        [Serializable]
        public struct SpawnRequirement
        {
            public int questMainProgress;
            public int reputation;
            public List<GameTime> cafeArrivalTimes;
        }

        /// <summary>
        /// Chooses the after prefab once main quest progress reaches the spawn requirement. For
        /// example, requirement 5 with progress 5 or more gives characterHolderAfter. With no after
        /// prefab, the base holder is always returned.
        /// </summary>
        public GameObject GetCurrentHolder()
        {
            if (characterHolderAfter == null)
            {
                return characterHolder;
            }

            var questMainProgress = QuestConditionRepository.Instance.QuestMainProgress;

            bool isAfter = spawnRequirement.questMainProgress <= questMainProgress;
            if (isAfter && characterHolderAfter != null)
            {
                return characterHolderAfter;
            }

            return characterHolder;
        }

        public void Initialize()
        {
            presentRecipes.Clear();
        }
    }
}
