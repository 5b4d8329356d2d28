/*
 * Serves the foodstuffs of a FoodstuffList asset to the rest of the game, leaving out any entry
 * flagged unused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 食材リポジトリ.
    /// </summary>
    public class FoodstuffRepository : SingletonMonoBehaviour<FoodstuffRepository>
    {
        [SerializeField]
        FoodstuffList foodstuffList = null;
                

        /// <summary>全ての登録済み食材を取得.</summary>
        public List<Foodstuff> FindAll()
        {
            // List.FindAll builds a new list on each call, so callers may change it without
            // touching the asset.
            return foodstuffList.list.FindAll( ( foodstuff ) => {
                return foodstuff.unused == false;
            } );
        }
    }
}
