/*
 * Data asset pairing a main Taste with a sub Taste, each field tagged with
 * ImportableObjectReference.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 味の組み合わせデータ
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/Data/TasteCombination")]
    public class TasteCombination : ImportableObjectBase
    {
        [ImportableObjectReference]
        public Taste mainTaste;                         // 主となる味
        [ImportableObjectReference]
        public Taste subTaste;                          // 副となる味
    }
}
