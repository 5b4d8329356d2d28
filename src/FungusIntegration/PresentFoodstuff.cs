/*
 * Gives the player num of one foodstuff with a specific added value. It logs the foodstuff's
 * localized details and stores it in ConversationParameter.foodstuff. It then adds an item of that
 * count through ItemInventory.AddFoodstuff. Foodstuff and AddedValue must both be set, as the
 * summary checks.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "PresentFoodstuff",
                 "食材を受け取る")]
    public class PresentFoodstuff : Command
    {
        public ProducedFoodstuff producedFoodstuff;
        public IntegerData num = new IntegerData(1);

        public override void OnEnter()
        {
            Foodstuff foodstuff = producedFoodstuff.Foodstuff;
            FoodstuffAddedValue addedValue = producedFoodstuff.AddedValue;

            string foodstuffName = foodstuff.GetLocalizedName();
            string category1Name = foodstuff.categoryFirst.GetLocalizedName();
            string category2Name = foodstuff.categorySecond.GetLocalizedName();
            string tasteName = foodstuff.taste.GetLocalizedName();
            string mouthfeelName = foodstuff.mouthfeel.GetLocalizedName();
            string valueName = addedValue.GetLocalizedName();

            // The log only reports the item's names, rank and categories; it has no effect on what
            // is added.
            Debug.Log("食材名=" + foodstuffName 
                 + " 付加価値=" + valueName
                 + " 食材ランク=" + foodstuff.rank
                 + " 種別１=" + category1Name
                 + " 種別２=" + category2Name
                 + " 食感 =" + mouthfeelName
                 + " 味=" + tasteName
             );

            // The conversation parameter is set before the inventory change, with the exact
            // foodstuff being given.
            SingletonMonoBehaviour<ConversationParameter>.Instance.foodstuff = producedFoodstuff;

            ItemDataFoodstuff item = new ItemDataFoodstuff(producedFoodstuff, num.Value);
            // The second argument is true, the same flag HasFoodstuff passes for its
            // player-inventory lookups.
            SingletonMonoBehaviour<ItemInventory>.Instance.AddFoodstuff(item, true);
            Continue();
        }

        public override string GetSummary()
        {
            if (producedFoodstuff == null)
            {
                return "Error: producedFoodstuffが設定されていません。";
            }

            if (producedFoodstuff.Foodstuff == null)
            {
                return "Error: Foodstuffが設定されていません。";
            }

            // Unlike HasFoodstuff, this command has no any-value mode, so a null AddedValue is
            // reported as an error.
            if (producedFoodstuff.AddedValue == null)
            {
                return "Error: AddedValueが設定されていません。";
            }

            return producedFoodstuff.Foodstuff.importName + " " + producedFoodstuff.AddedValue.importName + " Num " + num.Value;
        }
    }
}
