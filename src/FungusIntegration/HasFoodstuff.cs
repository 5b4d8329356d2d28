/*
 * Checks whether the player inventory, the food cabinet or both hold at least num of a foodstuff,
 * and writes the answer to a boolean variable. A null AddedValue means any added value: GetCount
 * then sums counts over every added value in the repository's range. Whatever the result, a
 * concrete foodstuff is also stored in ConversationParameter.foodstuff.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "HasFoodstuff",
                 "食材をもっているか確認(AddedValue=None 全ての付加価値)")]
    public class HasFoodstuff : Command
    {
        /// <summary>
        /// Selects which inventories OnEnter counts; Both adds the player and cabinet counts
        /// together.
        /// </summary>
        public enum TargetInventory
        {
            Both = 0,
            Player = 1,
            FoodCabinet = 2
        };

        public ProducedFoodstuff producedFoodstuff;
        public TargetInventory targetInventory = TargetInventory.Both;
        public BooleanData resultVariable;

        /// <summary>
        /// Defaults to a literal 1, so an unchanged command passes as soon as one matching item
        /// exists.
        /// </summary>
        public IntegerData num = new IntegerData(1);
        public override void OnEnter()
        {
            int totalCount = 0;
            // Both passes both tests, so the counts are summed; for example, 2 carried plus 3 in
            // the cabinet gives 5.
            if ((targetInventory == TargetInventory.Both) || (targetInventory == TargetInventory.Player))
            {
                totalCount += GetCount(producedFoodstuff, true);
            }

            if ((targetInventory == TargetInventory.Both) || (targetInventory == TargetInventory.FoodCabinet))
            {
                totalCount += GetCount(producedFoodstuff, false);
            }

            // AddedValue=None 全ての付加価値
            if (producedFoodstuff.AddedValue != null)
            {
                // 食材情報を送る
                SingletonMonoBehaviour<ConversationParameter>.Instance.foodstuff = producedFoodstuff;
            }
            else
            {
                // 食材情報を送る
                FoodstuffAddedValue addedValue = SingletonMonoBehaviour<FoodstuffAddedValueRepository>.Instance.Find(SingletonMonoBehaviour<FoodstuffAddedValueRepository>.Instance.AddedValueMin);
                // For an any-value check, the foodstuff is paired with the repository's minimum
                // added value to give a concrete entry for ConversationParameter.
                ProducedFoodstuff addedProducedFoodstuff = new ProducedFoodstuff(producedFoodstuff.Foodstuff, addedValue);
                SingletonMonoBehaviour<ConversationParameter>.Instance.foodstuff = addedProducedFoodstuff;
            }

            // The comparison is inclusive: with num 3, exactly 3 items gives true.
            if (totalCount >= (int)num)
            {
                resultVariable.Value = true;
            }
            else
            {
                resultVariable.Value = false;
            }

            Continue();
        }

        /// <summary>
        /// Called from OnEnter with player set to true for the player inventory and false for the
        /// food cabinet.
        /// </summary>
        public int GetCount(ProducedFoodstuff producedFoodstuff, bool player)
        {
            if (producedFoodstuff.AddedValue != null)
            {
                // For a specific added value, the lookup item carries num as its count, but only
                // the found entry's Count is returned, or 0 when nothing matches.
                ItemDataFoodstuff item = new ItemDataFoodstuff(producedFoodstuff, num.Value);
                ItemDataFoodstuff itemData = SingletonMonoBehaviour<ItemInventory>.Instance.FindFoodstuff(item, player);
                if (itemData != null)
                {
                    return itemData.Count;
                }
                return 0;
            }
            int totalCount = 0;
            // AddedValue=None 全ての付加価値
            FoodstuffAddedValueRepository repository = SingletonMonoBehaviour<FoodstuffAddedValueRepository>.Instance;
            // The range runs from AddedValueMin through AddedValueMax; for example, min 0 and max 2
            // checks the values 0, 1 and 2.
            for (int i = repository.AddedValueMin; i <= repository.AddedValueMax; i++)
            {
                FoodstuffAddedValue addedValue = repository.Find(i);
                ProducedFoodstuff addedProducedFoodstuff = new ProducedFoodstuff(producedFoodstuff.Foodstuff, addedValue);
                ItemDataFoodstuff item = new ItemDataFoodstuff(addedProducedFoodstuff, 1);
                ItemDataFoodstuff itemData = SingletonMonoBehaviour<ItemInventory>.Instance.FindFoodstuff(item, player);
                if (itemData != null)
                {
                    totalCount += itemData.Count;
                }
            }
            return totalCount;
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

            if (resultVariable.booleanRef == null)
            {
                return "Error: 変数の指定がありません。";
            }

            string foodstuffName = "Any";
            if (producedFoodstuff.AddedValue != null)
            {
                foodstuffName = producedFoodstuff.AddedValue.importName;
            }

            // The summary shows 'Any' in place of the added value when none is set.
            return producedFoodstuff.Foodstuff.importName + " " + foodstuffName + " Num " + num.Value + ":" + targetInventory.ToString() + ":" + resultVariable.GetDescription();
        }
    }
}
