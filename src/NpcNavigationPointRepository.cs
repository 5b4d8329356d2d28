using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	/// <summary>
	/// 全てのナビゲーションシーンを管理するクラス
	/// </summary>
	public class NpcNavigationPointRepository : SingletonMonoBehaviour<NpcNavigationPointRepository>
	{
		/// <summary>
		/// 全てのシーン
		/// </summary>
		public List<NpcNavigationScene> scenes = new List<NpcNavigationScene>();

        /// <summary>
        /// シーンを追加
        /// </summary>
        /// <param name="scene">シーン</param>
        public void AddScene(NpcNavigationScene scene)
        {
            scenes.Add(scene);
        }
    }
}
