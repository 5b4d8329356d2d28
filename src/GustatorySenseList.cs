using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 味覚リスト.
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/Lists/GustatorySenseList" )]
    public class GustatorySenseList : ImportableObjectList<GustatorySense>
    {
    }
}
