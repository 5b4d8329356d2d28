/*
 * Adds the block of the first configured time slot that contains the current game time.
 */
using System.Collections.Generic;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionTimeSlot", "時間帯毎メッセージ対応")]
    public class SelectionTimeSlot : DailySelectionBase
    {
        [System.Serializable]
        public struct TimeSlotBlock
        {
            public TimeSlot timeSlot;
            public string blockName;
        }

        public List<TimeSlotBlock> blocks = new List<TimeSlotBlock>();

        public override void OnEnter()
        {
            System.TimeSpan time = SingletonMonoBehaviour<GameTimer>.Instance.GameTime;
            // Only the first match is used, so with overlapping slots the earlier list entry wins;
            // a time inside no slot adds nothing.
            foreach (TimeSlotBlock slot in blocks)
            {
                if (slot.timeSlot.Within(time))
                {
                    AddSelect(slot.blockName);
                    break;
                }
            }
            Continue();
        }
    }
}
