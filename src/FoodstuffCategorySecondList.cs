using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 食材種類分けの種別２リスト.
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/Lists/FoodstuffCategorySecondList" )]
    public class FoodstuffCategorySecondList : ImportableObjectList<FoodstuffCategorySecond>
    {
    }
}
