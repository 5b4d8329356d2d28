/*
 * Importable help tip asset stating when it may be shown (a trigger plus a progress window), which
 * closed tip it follows under the TipsClosed trigger, and whether it is hidden from the help menu
 * list. HelpTipsConditionRepository treats startProgress as inclusive and endProgress as
 * exclusive.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ヘルプ用のTips.
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/HelpTips" )]
    public class HelpTips : ImportableObjectBase
    {
        /// <summary>
        /// 表示条件.
        /// </summary>
        public enum TriggerType
        {
            /// <summary>どのタイミングでも.</summary>
            None,
            /// <summary>cafe入場時.</summary>
            IntoCafe,
            /// <summary>field入場時.</summary>
            IntoField,
            /// <summary>釣りスポットに入った時.</summary>
            IntoFishingPoint,
            /// <summary>イベント終了時.</summary>
            EventEnd,
            /// <summary>TipsClosed条件でしか表示しない.</summary>
            TipsClosed,
            /// <summary>条件なし.導入可能チュートリアル. 初回締切予定.</summary>
            Generic,
            /// <summary>
            /// CookEnd, DragonManure, DailyResult and OpenCookMenu carry no note here; the
            /// repository matches them like any other trigger, by equality.
            /// </summary>
            CookEnd,
            DragonManure,
            DailyResult,
            OpenCookMenu,
        }

        /// <summary>開始時の「ゲーム進行度」(scenario進捗度)条件.</summary>
        public int startProgress;
        /// <summary>終了時の「ゲーム進行度」(scenario進捗度)条件.</summary>
        public int endProgress;

        /// <summary>表示・実行のスタートとなるトリガー.</summary>
        public TriggerType trigger;

        /// <summary>TipsClosed条件で対象となる閉じたTIPSのID.</summary>
        public string closedTargetID;

        /// <summary>指定条件で「ヘルプ用Tipsメニュー」に表示するかどうか.</summary>
        public bool isInvisibleHelpMenu;
    }
}
