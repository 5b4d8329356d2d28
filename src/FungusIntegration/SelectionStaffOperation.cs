/*
 * Lets each staff member's condition contribute an operation-evaluation block. Every
 * StaffCondition is asked for a block name, given the success count judged good and the number of
 * recent orders considered. Each non-empty name is added, so several staff can add blocks in one
 * pass.
 */
using System.Collections.Generic;
using Fungus;
using BRIMELIN;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionStaffOperation", "スタッフの作業評価")]
    public class SelectionStaffOperation : DailySelectionBase
    {
        /// <summary>
        /// オーダー数
        /// </summary>
        public int effectiveHistoryCount = 10;

        /// <summary>
        /// 成功判定オーダー数
        /// </summary>
        public int goodSuccessOperationCount = 6;

        public override void OnEnter()
        {
            List<StaffCondition> conditons = SingletonMonoBehaviour<StaffConditionRepository>.Instance.GetList();
            foreach (StaffCondition cond in conditons)
            {
                string blockName = cond.GetOperationEvaluateConversationBlock(goodSuccessOperationCount, effectiveHistoryCount);
                if (string.IsNullOrEmpty(blockName))
                    continue;
                AddSelect(blockName);
            }
            Continue();
        }

        public override string GetSummary()
        {
            // With the defaults the editor shows "Scueess 6/10".
            return "Scueess " + goodSuccessOperationCount + "/" + effectiveHistoryCount;
        }
    }
}
