/*
 * Asset describing one navigation area in a scene: its points, display colour, a runtime room clip
 * and its entrances. Each entrance records the area it is entered from, the point crossed on
 * entry, the point where objects appear and recorded distances to other areas. FindEntrance first
 * looks for an entrance from the requested area and otherwise falls back to the entrance with the
 * smallest recorded distance to it. NpcNavigationPoint uses the same entrance data when choosing a
 * route to another area.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ナビゲーションエリア
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNavigationArea")]
    public class NpcNavigationArea : ScriptableObject
    {
        /// <summary>
        /// ナビゲーションのシーン
        /// </summary>
        public NpcNavigationScene scene;

        /// <summary>
        /// エリアにかぶっているナビゲーションポイントのリスト
        /// </summary>
        public List<NpcNavigationPoint> navigatioPoints;

        /// <summary>
        /// ルームのクリップ
        /// </summary>
        RoomClipRect roomClipRect;

        /// <summary>
        /// エリアの色
        /// </summary>
        public Color color = new Color(1, 0, 0, 1);

        /// <summary>
        /// 大部屋から入ってくる時の位置
        /// </summary>
        [System.Serializable]
        public class NpcNavigationAreaEntrance
        {
            /// <summary>
            /// エントランスがあるエリア
            /// </summary>
            public NpcNavigationArea area;

            /// <summary>
            /// エリア侵入時のナビゲーションポイント
            /// </summary>
            public NpcNavigationPoint entrancePoint;

            /// <summary>
            /// ルーム前出現オブジェクト
            /// </summary>
            public NpcNavigationPoint appearancePoint;

            /// <summary>
            /// 大部屋からこの部屋へワープして来るか
            /// </summary>
            public bool warp;

            /// <summary>
            /// 大部屋もしくは現在のエリアから催し物エリアまでの距離
            /// </summary>
            public List<DistanceToArea> distanceToAreas;

            /// <summary>
            /// Returns the first recorded distance for the area, or 0 when none is recorded, which
            /// a summed total cannot tell apart from a real zero.
            /// </summary>
            public float DistanceToArea(NpcNavigationArea area)
            {
                foreach(var entrance in distanceToAreas)
                {
                    if(entrance.area == area)
                    {
                        return entrance.distance;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// ほかのエリアまでの距離
        /// </summary>
        [System.Serializable]
        public class DistanceToArea
        {
            /// <summary>
            /// 到着先
            /// </summary>
            public NpcNavigationArea area;

            /// <summary>
            /// 到着先までの距離
            /// </summary>
            public float distance;
        }

        /// <summary>
        /// 侵入位置
        /// </summary>
        public List<NpcNavigationAreaEntrance> entrances = new List<NpcNavigationAreaEntrance>();

        /// <summary>
        /// 出入り口を追加する
        /// </summary>
        /// <param name="area">侵入元エリア</param>
        /// <param name="entrancePoint">エリアに侵入するポイント</param>
        /// <param name="appearancePoint">ゲームオブジェクト出現ポイント</param>
        public void AddEntrance(NpcNavigationArea area, NpcNavigationPoint entrancePoint, NpcNavigationPoint appearancePoint)
        {
            // warp keeps its default of false and distanceToAreas is not created here. Adding the
            // same area twice adds a second entrance, and FindEntrance returns the first.
            var entranceData = new NpcNavigationAreaEntrance();
            entranceData.area = area;
            entranceData.entrancePoint = entrancePoint;
            entranceData.appearancePoint = appearancePoint;
            entrances.Add(entranceData);
        }

        public NpcNavigationAreaEntrance FindEntrance(NpcNavigationArea area)
        {
            // A direct match on the entrance's source area wins over any distance comparison.
            var entrance = entrances.Find(ent => ent.area == area);
            if(entrance != null)
            {
                return entrance;
            }

            // Without a direct match, the choice falls to recorded distances.
            entrance = FindClosestEntrance(area);
            if(entrance == null)
            {
                Debug.LogError("エリア " + this.name + " から " + area.name + " までのエントランスが見つかりません");
            }

            return entrance;
        }

        private NpcNavigationAreaEntrance FindClosestEntrance(NpcNavigationArea area)
        {
            // Starting at float.MaxValue lets any recorded distance win. Only the first entry for
            // the area in each entrance is compared, and ties keep the earlier entrance; distances
            // 12 and 8 pick the second entrance. Returns null when no entrance records the area.
            float closestValue = float.MaxValue;
            NpcNavigationAreaEntrance closestArea = null;

            // 侵入エリアを一つずつ回す
            foreach(var entrance in entrances)
            {
                // 各エリア侵入エリアを回す
                foreach(var tmpAreaData in entrance.distanceToAreas)
                {
                    // 引数のエリアを検索
                    if(tmpAreaData.area != area) { continue; }

                    // 現在地から出入り口経由での引数で渡されたエリアまでの合計距離
                    if(tmpAreaData.distance < closestValue)
                    {
                        closestValue = tmpAreaData.distance;
                        closestArea = entrance;
                    }
                    break;
                }
            }
            return closestArea;
        }


        /// <summary>
        /// clipRectを設定する
        /// </summary>
        /// <param name="roomClipRect">clip</param>
        public void SetRoomClipRect(RoomClipRect roomClipRect)
        {
            // roomClipRect is private without SerializeField, so Unity does not save it with the
            // asset; it holds only what is set at runtime.
            this.roomClipRect = roomClipRect;
        }

        /// <summary>
        /// cliprectを返す
        /// </summary>
        /// <returns>clipRect</returns>
        public RoomClipRect GetRoomClipRect()
        {
            return roomClipRect;
        }
    }
}
