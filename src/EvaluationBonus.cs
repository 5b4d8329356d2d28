using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// Asset pairing a dish category and a taste with bonusPoint, the value to add for that
    /// pairing; it holds data only.
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/Data/EvaluationBonus")]
    public class EvaluationBonus : ImportableObjectBase
    {
        //-------------------------------------------------
        // Editor settings.
        //-------------------------------------------------
        // 料理の分類.
        public DishCategory category;

        // 料理の味覚.
        public Taste taste;

        // 加算値.
        public int bonusPoint;
    }
}
