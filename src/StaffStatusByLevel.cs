/*
 * Serializable per-level stats row held in StaffLevel's list. The rates are fractions, which the
 * debug monitor multiplies by 100 for display, and the maximum operation time defaults to one
 * hour.
 */
using System;

namespace BRIMELIN
{
    /// <summary>
    /// レベル毎のスタッフ能力
    /// </summary>
    [Serializable]
    public class StaffStatusByLevel
    {
        public int level;                               // レベル
        public int requirementExperiences;              // 必要経験値
        public float operationFailRate;                 // 操作失敗率
        public float troubleTransitionRate;             // トラブル発生率
        public float operationFailRateOnTrouble;        // 操作失敗率(トラブル時)
        public GameTime maxOperationTime = new GameTime(new TimeSpan(1, 0, 0));    // 最大操作時間
    }
}
