/*
 * Removes num of a dish from the item inventory. It logs the localized name of the dish's recipe,
 * wraps the dish and count in an ItemDataDish, and hands it to ItemInventory.RemoveDish before
 * continuing.
 */
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "SpendDish",
                 "料理を消費する")]
    public class SpendDish : Command
    {
        public Dish producedDish;

        /// <summary>
        /// Defaults to a literal 1, so one dish is removed unless changed.
        /// </summary>
        public IntegerData num = new IntegerData(1);

        public override void OnEnter()
        {
            Recipe recipe = producedDish.Recipe;
            string recipeName = recipe.GetLocalizedName();

            UnityEngine.Debug.Log("元レシピ名=" + recipeName);

            for (int i = 0; i < num.Value; i++)
            {
                ItemDataDish item = System.Array.Find(SingletonMonoBehaviour<ItemInventory>.Instance.DishList, d => d.Dish == producedDish);
                SingletonMonoBehaviour<ItemInventory>.Instance.RemoveDish(item);
            }
            Continue();
        }

        public override string GetSummary()
        {
            if (producedDish == null)
            {
                return "Error: producedDishが設定されていません。";
            }

            if (producedDish.Recipe == null)
            {
                return "Error: Foodstuffが設定されていません。";
            }

            return producedDish.Recipe.importName + " Num " + num.Value;
        }
    }
}
