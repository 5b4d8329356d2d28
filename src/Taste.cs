using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// テイストID
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Taste")]
    public class Taste : ImportableObjectBase { }
}
