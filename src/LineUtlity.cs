/*
 * Two vector helpers for a line through start and end. Distance gives the perpendicular distance
 * from a point to the infinite line, and ClosestPoint projects a point onto the segment, clamping
 * to its ends. NpcNavigationPointLink uses Distance to find which corner segment a position is
 * nearest.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 線分ユーティリティ
    /// </summary>
    public class LineUtlity
    {
        /// <summary>
        /// 線分から距離を求める
        /// </summary>
        /// <param name="start">線分始点</param>
        /// <param name="end">線分終点</param>
        /// <param name="point">求める座標</param>
        /// <returns></returns>
        public static float Distance(Vector3 start, Vector3 end, Vector3 point)
        {
            //線分の最初から最後までのベクトルを求める
            Vector3 StartToEndBaseVector = end - start;
            //指定点から最初の地点までのベクトルを求める
            Vector3 PointToStartVector = point - start;
            //上記2つの外積を求める
            Vector3 Cross = Vector3.Cross(StartToEndBaseVector, PointToStartVector);
            //絶対値を求める
            float crossMagnitude = Cross.magnitude;
            // The cross product's length is |AB| times the point's height above the line, so
            // dividing by |AB| leaves that height; start (0,0,0), end (2,0,0) and point (1,3,0)
            // give 6 / 2 = 3. The line is not clamped to the segment, and equal start and end make
            // a 0 / 0 division that yields NaN.
            float startToEnd = StartToEndBaseVector.magnitude;

            //距離を求める
            var distance = crossMagnitude / startToEnd;
            return distance;
        }

        /// <summary>
        /// 線分上の座標を求める
        /// </summary>
        /// <param name="result">結果</param>
        /// <param name="start">線分始点</param>
        /// <param name="end">線分終点</param>
        /// <param name="point">求める座標</param>
        /// <returns>求めた結果が線分上かどうか</returns>
        public static bool ClosestPoint(out Vector3 result, Vector3 start, Vector3 end, Vector3 point)
        {
            // 始点から求めたい座標
            Vector3 startToPointVector = point - start;

            // 線分
            Vector3 startToEndVector = end - start;

            // 求めたい座標の始点からの距離（内積を使って射影ベクトルを求める）
            float projection = Vector3.Dot(startToPointVector, startToEndVector);
            // A negative dot product means the point lies behind start, so start is returned with
            // false.
            if (projection < 0)
            {
                result = start;
                return false;
            }

            // 線分終点と始点の距離
            float startToEndVectorDistance = startToEndVector.magnitude;

            // 始点から求める座標までの距離を角度と線分の長さから求める
            float projectionOnSegment = projection / startToEndVectorDistance;

            // projectionOnSegment is the distance along the segment; at or past the segment's
            // length, end is returned with false.
            if (projectionOnSegment >= startToEndVectorDistance)
            {
                result = end;
                return false;
            }

            // 始点から求める座標までの距離を割合で求める
            float p = projectionOnSegment / startToEndVectorDistance;
            // Example: start (0,0,0), end (4,0,0) and point (1,2,0) give dot 4, distance 1, p 0.25
            // and result (1,0,0).
            result = start + startToEndVector * p;
            return true;
        }
    }
}
