/*
 * Serializable path from one navigation point to another, stored as corner positions with a length
 * per segment. FindNextCornerIndex finds the segment a position lies closest to and returns the
 * corner at its far end. CalculateDistance uses that corner to measure the remaining path.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// Npcナビゲーションポイント間の距離を持つクラス
    /// </summary>
    [System.Serializable]
    public class NpcNavigationPointLink
    {
        public NpcNavigationPoint fromPoint;
        public NpcNavigationPoint toPoint;
        public float distance;
        public Vector3[] corners;
        public float[] cornerDistances;

        /// <summary>
        /// コーナーポイントを検索
        /// </summary>
        /// <param name="position">現在地</param>
        /// <returns>コーナーポイントのインデックス</returns>
        public int FindNextCornerIndex(Vector3 position)
        {
            // Two corners give index 1 and one corner gives 0; an empty array gives -1.
            if(corners.Length <= 2) { return corners.Length - 1; }

            // 全てのコーナーと現在地との距離を検索
            float smallest = float.MaxValue;
            int cornerIndex = 1;
            // Distances are to the infinite lines through each pair, from LineUtlity.Distance;
            // ties keep the earlier segment.
            for(int i = 1; i < corners.Length; ++i)
            {
                var point1 = corners[i - 1];
                var point2 = corners[i];
                float temp = LineUtlity.Distance(point1, point2, position);
                if(temp < smallest)
                {
                    smallest = temp;
                    cornerIndex = i;
                }
            }
            return cornerIndex;
        }

        /// <summary>
        /// 距離を計算
        /// </summary>
        /// <param name="position">計算元</param>
        /// <returns>計算結果</returns>
        public float CalculateDistance(Vector3 position)
        {
            // リンクの最初に近いコーナーのインデックスを求める
            var index = FindNextCornerIndex(position);

            // 座標とリンクのコーナーまでの距離
            float cornerDistance = 0;

            // 最初の距離を求める
            if(index >= 0 && index < corners.Length)
            {
                cornerDistance = Vector3.Distance(position, corners[index]);
            }

            // コーナー間の距離を足す
            for(; index < corners.Length-1; ++index)
            {
                cornerDistance += cornerDistances[index];
            }
            return cornerDistance;
        }
    }
}
