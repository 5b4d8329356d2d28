/*
 * Root savedata record with one sub-record per game system: timer, weather, quests, characters,
 * cafe reputation, menu and works, staff, recipes, order history, character roles, item
 * conditions, animals, foodstuffs and their spawns, field drops, field obstacles, dragon status,
 * inventory and help tips. Each field holds the serializable record for that system, and most of
 * them wrap a list of per-object conditions.
 */
using System;
namespace BRIMELIN
{
	[Serializable]
	public class GameSavedataSavedata : Savedata
	{
		public GameTimerSavedata gameTimer;
		public WeatherSavedata weather;
		public QuestConditionRepositorySavedata questConditionRepository;
		public CharacterConditionRepositorySavedata characterConditionRepository;
		public CafeReputationSavedata cafeReputation;
		public CafeMenuSavedata cafeMenu;
		public StaffConditionRepositorySavedata staffConditionRepository;
		public RecipeConditionRepositorySavedata recipeConditionRepository;
        public OrderHistorySavedata orderHistory;
        public CharacterRollDefinerSavedata characterRollDefiner;
        public ItemConditionRepositorySavedata itemConditionRepository;
        public AnimalConditionRepositorySavedata animalConditionRepository;
        public FoodstuffConditionRepositorySavedata foodstuffConditionRepository;
        public FoodstuffSpawnConditionRepositorySavedata foodstuffSpawnConditionRepository;
        public FieldDropItemConditionRepositorySavedata fieldDropItemConditionRepository;
        public FieldObstacleConditionRepositorySavedata fieldObstacleConditionRepository;
        public DragonStatusSavedata dragonStatus;
        public ItemInventorySavedata itemInventory;
		public HelpTipsConditionRepositorySavedata helpTipsConditionRepository;
		public CafeWorksRepositorySavedata cafeWorksRepository;
	}
}
