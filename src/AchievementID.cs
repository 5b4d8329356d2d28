/*
 * Members take implicit values counting up from zero, so reordering them shifts every later value.
 */
namespace BRIMELIN
{
	/// <summary>
	/// 実績(名前がSteamの実績名、値がAchievementServiceの表の位置)
	/// </summary>
	public enum AchievementID
	{
		RecipeCollector,
		FoodstuffCollector,
		PopularShop,
		HardWorker,
		CustomerVoicerHappiness,
		ColorfulMenu,
		DishInfluence,
	}
}
