/*
 * Adds the trouble conversation of every staff member whose condition reports InTrouble, in the
 * order StaffConditionRepository lists them.
 */
using System.Collections.Generic;
using Fungus;
using BRIMELIN;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionStaffTrouble", "店員トラブル状態")]
    public class SelectionStaffTrouble : DailySelectionBase
    {
        public override void OnEnter()
        {
            List<StaffCondition> conditons = SingletonMonoBehaviour<StaffConditionRepository>.Instance.GetList();
            foreach (StaffCondition cond in conditons)
            {
                if (cond.InTrouble)
                {
                    AddSelect(cond.staff.GetTroubleConversation());
                }
            }
            Continue();
        }
    }
}
