using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 味リストのScriptableObject
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/TasteList")]
    public class TasteList : ImportableObjectList<Taste> { }
}
