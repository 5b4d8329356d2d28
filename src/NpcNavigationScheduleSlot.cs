/*
 * Schedule slot with a time range, a default state and weighted groups of navigation points.
 * ChoicePoint takes one random free point from each group, then picks one of those by weight, or
 * uniformly when every weight is zero. SetResult writes the chosen point and its state, falling
 * back to the slot's own state. When no group has a free point, only the state is written.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// グループと重みクラス
	/// </summary>
	[Serializable]
	public class OccupiableObjectGroupWeight
	{
		/// <summary>
		/// グループ
		/// </summary>
		public NpcNavigationGroup group;

		/// <summary>
		/// 重み
		/// </summary>
		public float weight;

		/// <summary>
		/// 状態
		/// </summary>
		public NpcState state;
	}

	/// <summary>
	/// 時間スロット
	/// </summary>
	[CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNavigationScheduleSlot")]
    public class NpcNavigationScheduleSlot : ScriptableObject
    {
        /// <summary>
        /// スロットが開始するタイミング終了するタイミング
        /// </summary>
        [ImportableObjectReference]
        public TimeSlot timeSlot;

        /// <summary>
        /// 状態
        /// </summary>
        public NpcState state;

        /// <summary>
        /// 時間スロットのグループと重み
        /// </summary>
        public List<OccupiableObjectGroupWeight> groups;

        /// <summary>
        /// Pairs a free point with its group's weight and state for the weighted pick.
        /// </summary>
        private class NavigationPointWeight
        {
            public NpcNavigationPoint npcNavigationPoint;
            public float weight;

            public NpcState state;
        }

        // ポイント選択
        public void ChoicePoint(ref NpcNavigationScheduleResult result)
        {
            // データの初期化
            List<NavigationPointWeight> points = new List<NavigationPointWeight>();
            float totalWeight = 0f;

            // 一時データに保存
            for (int i = 0; i < groups.Count; ++i)
            {
                // 定義しているデータ
                var data = groups[i];
                if (data == null) { continue; }
                if (data.group == null) { continue; }

                // 空いているポイントを検索
                var point = data.group.FindUnoccupiedObject();
                // Groups with no free point are dropped, so their weight does not count toward the
                // total.
                if (point == null)
                {
                    // 見つからない場合は次の候補へ
                    continue;
                }

                // 新しいデータを生成
                var pointWeight = new NavigationPointWeight();
                pointWeight.weight = data.weight;
                pointWeight.npcNavigationPoint = point;
                pointWeight.state = data.state;

                // 合計を計算
                totalWeight += data.weight;

                // データを保持
                points.Add(pointWeight);
            }

            // 見つからない場合はAI内で現在地つまりその場所で待機させる
            if (points.Count == 0)
            {
                // navigationPoint is left as the caller set it, so the NPC stays where it is.
                result.state = state;
                return;
            }

            // 有効データがある
            if (totalWeight == 0f)
            {
                // ランダムで選択
                int index = UnityEngine.Random.Range(0, points.Count);
                var navigationPoint = points[index];
                SetResult(ref result, navigationPoint);
                return;
            }

            // ウエイトで選択
            float random = UnityEngine.Random.Range(0f, 1f);
            // Example: weights 2, 1 and 1 total 4; a random 0.6 scales to 2.4, which passes the
            // running sum 2 and stops at 3, picking the second point.
            float scaleResult = totalWeight * random;

            // ターゲット初期化
            float start = 0f;

            // Scaleの結果から目的のゾーンを選択する
            foreach (var data in points)
            {
                // 目的が見つかった
                start += data.weight;
                // The float Random.Range includes 1, so scaleResult can equal the total, and <=
                // lets the last entry match it. A random 0 picks the first entry even when its
                // weight is 0.
                if (scaleResult <= start)
                {
                    // 目標を決定
                    SetResult(ref result, data);
                    return;
                }
            }
        }

        // 結果を取る
        private void SetResult(ref NpcNavigationScheduleResult result, NavigationPointWeight point)
        {
            // ポイントを初期化
            result.navigationPoint = point.npcNavigationPoint;

            // データに状態が指定されていなかったら指定した値を使う
            if (point.state == null)
            {
                // A group without a state uses the slot's state.
                result.state = state;
                return;
            }

            // 指定した行動に移行する
            result.state = point.state;
        }
    }
}
