using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ナビゲーションのルート
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNavigationRoute")]
    public class NpcNavigationRoute : ScriptableObject
    {
        /// <summary>
        /// ナビゲーションポインのリスト
        /// </summary>
        public List<NpcNavigationPoint> points;
    }
}
