/*
 * Sets a Fungus boolean variable to whether the speaker is a staff member whose StaffCondition
 * reports InTrouble. Each early return writes false, so every path assigns the variable.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SpeakerInTrouble", "話者は客か？")]
    public class SpeakerInTrouble : Command
    {
        public BooleanData variable;

        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();

            if (speaker == null)
            {
                variable.Value = false;
                Continue();
                return;
            }

            StaffEntity staff = speaker.GetComponent<StaffEntity>();
            if (staff == null)
            {
                variable.Value = false;
                Continue();
                return;
            }

            // The condition is used without a null check, so Find must return one for any staff
            // that has a StaffEntity.
            StaffCondition cond = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
            if (!cond.InTrouble)
            {
                variable.Value = false;
                Continue();
                return;
            }

            variable.Value = true;
            Continue();
        }

        public override string GetSummary()
        {
            if (variable.booleanRef == null)
                return "Error: 変数の指定がありません。";

            return variable.GetDescription();
        }
    }
}
