/*
 * Asset for one navigation point: position, rotation, owning area, the groups it belongs to and
 * links to other points with corner paths. At runtime a NpcNavigationPointEntity registers itself
 * here so the point can return its GameObject. Link lookups find the link leading to a given
 * point. FindClosestAreaEntrance adds the path length along such a link, to an entrance of this
 * point's area, to that entrance's recorded distance to the goal area.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	/// <summary>
	/// 占有可能なオブジェクトを検索しやすくするクラス
	/// </summary>
	[CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNavigationPoint")]
    public class NpcNavigationPoint : ImportableObjectBase
    {
        /// <summary>
        /// Npcが占有することが出来るオブジェクトのグループ
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("occupiableObjectGroups")]
        public List<NpcNavigationGroup> groups;

        /// <summary>
        /// 固有の情報
        /// </summary>
        public NpcNavigationPointOption option;

        /// <summary>
        /// ナビポインタがある地区
        /// </summary>
        public NpcNavigationArea area;

        /// <summary>
        /// 位置
        /// </summary>
        public Vector3 position;

        /// <summary>
        /// 回転
        /// </summary>
        public Quaternion rotation;

        /// <summary>
        /// 他のナビゲーションポイントまでの距離
        /// </summary>
        public List<NpcNavigationPointLink> links;

        /// <summary>
        /// 所持しているゲームオブジェクト
        /// </summary>
        private NpcNavigationPointEntity entity;

        /// <summary>
        /// マップ
        /// </summary>
        public NpcNavigationScene Scene { get { return area.scene; } }

        /// <summary>
        /// 空きがあるか
        /// </summary>
        public bool IsOccupiablePoint
        {
            // True when groups holds at least one non-null entry; a null or empty list, or a list
            // of only nulls, gives false.
            get
            {
                if(groups == null) { return false; }
                if(groups.Count == 0) { return false; }

                foreach(var group in groups)
                {
                    if(group == null) { continue; }
                    return true;
                }
                return false;
            }
        }

        public NpcNavigationPoint()
        {

        }

        /// <summary>
        /// Sets only area and position; groups, links and rotation keep their defaults.
        /// </summary>
        public NpcNavigationPoint(NpcNavigationArea area, Vector3 position)
        {
            this.area = area;
            this.position = position;

        }

        /// <summary>
        /// ゲームオブジェクトを設定する
        /// </summary>
        /// <param name="entity">エンティティ</param>
        public void SetGameObject(NpcNavigationPointEntity entity)
        {
            this.entity = entity;
        }

        /// <summary>
        /// ゲームオブジェクトを取得する
        /// </summary>
        /// <returns>ゲームオブジェクト</returns>
        public GameObject GetGameObject()
        {
            // Unity's null check also treats a destroyed entity as null here.
            if(entity == null) { return null; }

            return entity.gameObject;
        }

        /// <summary>
        /// ポイントを含むリンクを検索
        /// </summary>
        /// <param name="point">検索対象</param>
        /// <returns>リンク</returns>
        public NpcNavigationPointLink FindLink(NpcNavigationPoint point)
        {
            // Returns the first link to the point, or null when none leads there.
            return links.Find(path => path.toPoint == point);
        }

        /// <summary>
        /// コーナーポイントを取得
        /// </summary>
        /// <param name="point">MoveエリアまでもしくはMoveエリアから</param>
        /// <returns>コーナーポイントリスト</returns>
        public Vector3[] FindCorners(NpcNavigationPoint point)
        {
            var link = links.Find(path => path.toPoint == point);
            // The array itself is returned, so changes the caller makes to it alter the link's
            // corners.
            if(link != null) { return link.corners; }
            return null;
        }

        /// <summary>
        /// 指定したポイントへ向かっている途中のコーナーのインデックスを探す
        /// </summary>
        /// <param name="point">重要なポイント 必ず通るポイント</param>
        /// <param name="position">現在地</param>
        /// <returns></returns>
        public int FindNextCornerIndex(NpcNavigationPoint point, Vector3 position)
        {
            var link = links.Find(path => path.toPoint == point);
            // With no link to the point, the first corner index is returned.
            if(link == null) { return 0; }
            return link.FindNextCornerIndex(position);
        }

        /// <summary>
        /// 近くの出入り口を見つける
        /// </summary>
        /// <param name="goleArea">行きたいエリア</param>
        /// <param name="position">所持しているナビ時点</param>
        /// <returns>出入り口</returns>
        public NpcNavigationArea.NpcNavigationAreaEntrance FindClosestAreaEntrance(NpcNavigationArea goleArea, Vector3 position)
        {
            float closestValue = float.MaxValue;
            NpcNavigationArea.NpcNavigationAreaEntrance closestArea = null;

            // 侵入エリアを一つずつ回す
            foreach(var entrance in area.entrances)
            {
                // Entrances that this point has no link to are skipped.
                var toEntrance = FindLink(entrance.entrancePoint);
                if(toEntrance == null) { continue; }

                float distance = toEntrance.CalculateDistance(position);
                // The total is the path from position to the entrance plus the entrance's recorded
                // distance to the goal; 5 along the link and 10 recorded give 15. An entrance with
                // no entry for the goal adds 0.
                distance += entrance.DistanceToArea(goleArea);

                // デバッグなので同じ場合は最新を...
                if(Mathf.Abs(distance - closestValue) < 0.2f && entrance.area == goleArea)
                { 
                    distance = closestValue;
                    closestArea = entrance;
                    continue;
                }

                // 現在地から出入り口経由での引数で渡されたエリアまでの合計距離
                if(distance < closestValue)
                {
                    closestValue = distance;
                    closestArea = entrance;
                }
            }

            return closestArea;
        }
	}
}
