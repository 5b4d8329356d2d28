/*
 * Data asset for one staff operation outcome. It holds the operation's category, success flag and
 * occurrence rates for normal and trouble states. It also holds the fail-rate, trouble-rate,
 * evaluation and time modifiers it applies, and its start and finish effects.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/StaffOperation")]
    public class StaffOperation : ImportableObjectBase
    {
        public bool success;                            // trueで「成功」、falseで「失敗」
        public Category category;                       // 操作の種類
        public float occurrenceRate;                    // 発生率
        public float occurrenceRateOnTrouble;           // 発生率(トラブル時)
        public int addEvaluationPoints;                 // 評価ポイント加算値
        public float addFailRate;                       // 調理失敗確率補正
        public float addFailRateOnTrouble;              // 調理失敗確率補正(トラブル時)
        public float addTrobuleRiseRate;                // トラブル発生率上昇値
        public GameTime time;                           // 操作時間
        public GameTime addTime;                        // バイト操作時間追加分
        public GameTime addTimeOnTrouble;               // バイト操作時間追加分(トラブル時)
        public OrderModify orderModify;                 // 注文の変更
        public EmotionEffect startEmotion;              // 操作開始時の演出
        public EmotionEffect finishEmotion;             // 操作終了時の演出

        public enum Category
        {
            None, Order, Serve, Cook,
        }

        public enum OrderModify
        {
            None, ChangeOrderDish, ChangeServeDish, ServeFaildDish,
        }

        /// <summary>
        /// Display names indexed by Category value; the four entries must stay in the order of the
        /// enum's four members.
        /// </summary>
        public static readonly string[] CategoryNames =
        {
            "なし", "注文", "配膳","調理"
        };

        /// <summary>
        /// Display names indexed by OrderModify value, in the same order as that enum's members.
        /// </summary>
        public static readonly string[] OrderModifyNames =
        {
            "なし", "注文変更", "配膳変更","失敗料理配膳"
        };

        /// <summary>
        /// 発生率を取得する
        /// </summary>
        /// <param name="trouble"></param>
        /// <returns></returns>
        public float GetOccurrenceRate(bool trouble)
        {
            // Uses the trouble-time rate while the staff is in trouble, and the normal rate
            // otherwise.
            return trouble ? occurrenceRateOnTrouble : occurrenceRate;
        }
    }
}
