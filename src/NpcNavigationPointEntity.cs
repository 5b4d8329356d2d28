/*
 * Component that binds a GameObject to a navigation point asset. Awake registers it on the point
 * and OnDestroy removes that registration, and GetColor gives the point's area colour.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// NPCポイントゲームオブジェクトと紐づけるクラス
    /// </summary>
    public class NpcNavigationPointEntity : MonoBehaviour
    {
        /// <summary>
        /// ポイント
        /// </summary>
        public NpcNavigationPoint navigationPoint;

        /// <summary>
        /// 初期化
        /// </summary>
        protected virtual void Awake()
        {
			if(navigationPoint == null) { return; }

			// The first entity to wake keeps the point; a second one is logged and not registered.
			if(navigationPoint.GetGameObject() != null)
			{
				Debug.LogError("既に他のナビゲーションポイントが割当られています。 EntityName="+this.name + " navigationPointName=" + navigationPoint.name + " assigned=" + navigationPoint.GetGameObject().name);
				return;
			}

			navigationPoint.SetGameObject(this);
		}

        /// <summary>
        /// 使用されなくなったときポイント側からの参照外す
        /// </summary>
        protected virtual void OnDestroy()
        {
			if(navigationPoint == null) { return; }

            // Only the registered entity clears the link, so destroying a rejected duplicate
            // leaves the registration intact.
            if(navigationPoint.GetGameObject() == this.gameObject)
			{
				navigationPoint.SetGameObject(null);
			}
		}

        /// <summary>
        /// エリアの色を取得する
        /// </summary>
        /// <returns>色</returns>
        public Color GetColor()
        {
            // White is the fallback when the point or its area is missing.
            if(navigationPoint == null) { return Color.white; }

            if(navigationPoint.area == null) { return Color.white; }

            return navigationPoint.area.color;
        }
    }
}
