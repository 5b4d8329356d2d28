/*
 * Runtime set of navigation points that a schedule slot can pick from. The list is private and not
 * serialized, and it is cleared on enable and disable, so it holds only points added through Add
 * during the current session. FindUnoccupiedObject asks the occupancy repository which points are
 * in use and returns a random free one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// ナビポイントのグループ
	/// </summary>
	[CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNavigationGroup")]
    public class NpcNavigationGroup : ScriptableObject
    {
        // 所持しているオブジェクト
        private List<NpcNavigationPoint> occupiableObjects = new List<NpcNavigationPoint>();

        // リストを返す
        public List<NpcNavigationPoint> GetList() { return occupiableObjects; }
        
        /// <summary>
        /// 含んでいるかを判定する
        /// </summary>
        public bool HasContain(NpcNavigationPoint point)
        {
            // Membership is read from the point's own groups list, not from this group's list, so
            // the two can disagree if a point was never added here.
            foreach(var gp in point.groups)
            {
                if(gp == this)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// オブジェクトを追加する
        /// </summary>
        public void Add(NpcNavigationPoint occupiableObject) { occupiableObjects.Add(occupiableObject); }

        /// <summary>
        /// オブジェクトを削除する
        /// </summary>
        public void Delete(NpcNavigationPoint occupiableObject) { occupiableObjects.Remove(occupiableObject); }
        
        /// <summary>
        /// 開いているオブジェクトを検索する
        /// </summary>
        public NpcNavigationPoint FindUnoccupiedObject()
        {
            // A point added twice appears twice here and so doubles its chance of being picked.
            var validOccupiableTables = new List<NpcNavigationPoint>();
            foreach (var occupiableObject in occupiableObjects)
            {
                // 使用中のオブジェクトはスキップ
                if (SingletonMonoBehaviour<OccupiablePointConditionRepository>.Instance.Occupied(occupiableObject)) { continue; }

                // 現在使用していないオブジェクトを追加
                validOccupiableTables.Add(occupiableObject);
            }

            // NULLを返す
			if(validOccupiableTables.Count == 0) { return null; }

			// リストからランダムに取得して返す
			int randomIndex = UnityEngine.Random.Range(0, validOccupiableTables.Count);
			// The integer Random.Range excludes its upper bound, so with 3 free points the index
			// is 0, 1 or 2.
			return validOccupiableTables[randomIndex];
        }

		/// <summary>
		/// オブジェクトを名前から検索して返す
		/// </summary>
		/// <param name="pointName">探すID</param>
		/// <returns>占有オブジェクトポイント</returns>
		public NpcNavigationPoint Find(string pointName)
		{
            foreach (var p in occupiableObjects)
            {
                // Matches by asset name; the first point with that name is returned.
                if (p.name == pointName) { return p; }
            }

            // なければnull
            return null;
        }

		/// <summary>
		/// リストをクリア
		/// </summary>
		public void Clear() { occupiableObjects.Clear(); }

		// クリア機能 シーンを再ロードするとインスペクタは同じものを使用することがあるため..
		private void OnEnable()
		{
			// Clearing in both OnEnable and OnDisable drops points left over from an earlier load
			// of the same asset.
			Clear();
		}

		private void OnDisable()
		{
			Clear();
		}
	}
}
