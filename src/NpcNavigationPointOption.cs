using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ナビゲーションポイントの固有情報
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNavigationPointOption")]
    public class NpcNavigationPointOption : ScriptableObject
    {

    }
}
