using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// テイスト(TasteCombination)リストScriptableObject
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/TasteCombinationList")]
    public class TasteCombinationList : ImportableObjectList<TasteCombination> { }
}
