/*
 * Asset listing the navigation areas of one scene. AddArea sets each area's scene back-reference,
 * which NpcNavigationPoint.Scene reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ナビゲーションシーン
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNavigationScene")]
    public class NpcNavigationScene : ScriptableObject
    {
        /// <summary>
        /// 全部のナビエリア
        /// </summary>
        public List<NpcNavigationArea> areas = new List<NpcNavigationArea>();

        /// <summary>
        /// エリアを追加
        /// </summary>
        /// <param name="area">エリア</param>
        public void AddArea(NpcNavigationArea area)
        {
            // There is no duplicate check, so adding an area twice lists it twice.
            area.scene = this;
            areas.Add(area);
        }
    }
}
