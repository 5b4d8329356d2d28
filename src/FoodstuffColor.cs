/*
 * Importable asset holding one display color for foodstuffs, created from the BRIMELIN/Data asset
 * menu.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 食材の表示色.
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/FoodstuffColor" )]
    public class FoodstuffColor : ImportableObjectBase
    {
        public Color color;
    }
}
