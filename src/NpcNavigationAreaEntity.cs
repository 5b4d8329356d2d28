/*
 * Component linking a scene GameObject to a navigation area asset through its area field.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ナビゲーションエリアエンティティクラス
    /// </summary>
    public class NpcNavigationAreaEntity : MonoBehaviour
    {
        public NpcNavigationArea area;
    }
}
