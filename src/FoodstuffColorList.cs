using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 食材の色のリスト.
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/Lists/FoodstuffColorList" )]
    public class FoodstuffColorList : ImportableObjectList<FoodstuffColor>
    {
    }
}
