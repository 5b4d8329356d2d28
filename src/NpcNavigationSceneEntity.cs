using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ナビゲーションシーンエンティティクラス
    /// </summary>
    public class NpcNavigationSceneEntity : MonoBehaviour
    {
        /// <summary>
        /// ナビゲーションシーン
        /// </summary>
        public NpcNavigationScene scene;
    }
}
