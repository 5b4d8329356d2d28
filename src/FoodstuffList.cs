using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 食材リスト.
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/Lists/FoodstuffList" )]
    public class FoodstuffList : ImportableObjectList<Foodstuff>
    {
    }
}
